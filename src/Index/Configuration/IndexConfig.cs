/*
 * Holds an INI-style configuration as a two-level dictionary of section, then key, then string
 * value, optionally bound to a file path. The constructor loads the file if it exists or writes it
 * out empty otherwise. Get and Set convert typed values to and from strings, with booleans stored
 * as "1" or "0". Dispose or the finalizer saves the dictionary back to the file once. Read and
 * Write are static and work on any path and dictionary.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.IO;

namespace Index.Configuration
{
	public class IndexConfig : IDisposable
	{
		public readonly string Name;
		/// <summary>
		/// Load replaces this whole dictionary with a freshly read one rather than merging into it.
		/// </summary>
		private Dictionary<string, Dictionary<string, string>> Collection = new Dictionary<string, Dictionary<string, string>>();
		private bool IsDisposed = false;

		public IndexConfig(string filename = null)
		{
			// Without a filename, Name stays null, so Save and Load do nothing and the settings
			// live only in memory.
			if (string.IsNullOrEmpty(filename)) return;

			Name = filename;
			if (File.Exists(Name)) Load();
			else Save();
		}

		public bool Contains(string section)
		{
			return (Collection.ContainsKey(section));
		}

		public bool Contains(string section, string key)
		{
			return ((Contains(section)) && (Collection[section].ContainsKey(key)));
		}

		public void Remove(string section)
		{
			Collection.Remove(section);
		}

		public void Remove(string section, string key)
		{
			// The section must already exist, because its indexer is read first; removing the last
			// key also drops the section itself.
			if ((Collection[section].Count < 2) && (Collection[section].ContainsKey(key))) Remove(section);
			else Collection[section].Remove(key);
		}

		/// <summary>
		/// A missing key is stored with the fallback before it is returned, so it appears in later
		/// reads and in the saved file. An unparsable stored value gives default(T), not the
		/// fallback: "abc" read as int gives 0.
		/// </summary>
		public T Get<T>(string section, string key, T fallback = default)
		{
			object value = default(T);
			Type type = typeof(T);

			if (!Contains(section, key))
			{
				Set(section, key, fallback);
				return (fallback);
			}

			switch (type.Name.ToLower())
			{
				case "boolean":
					string strbool = Collection[section][key];
					// Only "1" or "true" in any case gives true; "yes", "0" or anything else gives
					// false.
					value = ((strbool.Length > 0) && ((strbool == "1") || (strbool.ToLower() == "true")));
					break;

				default:
					try { value = Convert.ChangeType(Collection[section][key], type); }
					catch (InvalidCastException) { value = default(T); }
					catch (FormatException) { value = default(T); }
					break;
			}
			
			return ((T)value);
		}

		/// <summary>
		/// Null becomes an empty string, but Read skips empty values, so such a key does not
		/// survive a save and reload.
		/// </summary>
		public void Set<T>(string section, string key, T value)
		{
			Type type = typeof(T);
			string strvalue = string.Empty;

			switch (type.Name.ToLower())
			{
				case "boolean": strvalue = ((value.ToString().ToLower() == "true") ? "1" : "0"); break;
				default:
					if (value != null)
					strvalue = value.ToString(); break;
			}

			if (Contains(section))
			{
				if (Contains(section, key)) Collection[section][key] = strvalue;
				else Collection[section].Add(key, strvalue);
			}
			else Collection.Add(section, new Dictionary<string, string>() { { key, strvalue } });
		}

		private void Dispose(bool disposing)
		{
			// The flag makes Save run only once, whether Dispose or the finalizer gets here first.
			if (!IsDisposed)
			{
				IsDisposed = true;

				Save();
				Collection.Clear();
			}
		}

		~IndexConfig() { Dispose(false); }

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public void Save()
		{
			if (!string.IsNullOrEmpty(Name))
				Write(Name, Collection);
		}

		public void Load()
		{
			if (!string.IsNullOrEmpty(Name))
				Collection = Read(Name);
		}
		
		public static void Write(string filename, Dictionary<string, Dictionary<string, string>> collection)
		{
			StringBuilder content = new StringBuilder();
			// The header line starts with ';', which Read treats as a comment.
			content.AppendLine(string.Format("; Saved on {0:yyyy-MM-dd HH:mm:ss} UTC", DateTime.UtcNow));

			foreach (KeyValuePair<string, Dictionary<string, string>> section in collection)
			{
				// Sections with no keys are left out of the file entirely.
				if (section.Value.Count < 1) continue;

				content.AppendLine();
				content.AppendLine("[" + section.Key + "]");
				foreach (KeyValuePair<string, string> value in section.Value)
					content.AppendLine(value.Key + " = " + value.Value);
			}
			File.WriteAllText(filename, content.ToString());
		}

		public static Dictionary<string, Dictionary<string, string>> Read(string filename)
		{
			Dictionary<string, Dictionary<string, string>> config = new Dictionary<string, Dictionary<string, string>>();
			string section = string.Empty;
			string key = string.Empty;
			string value = string.Empty;
			string[] lines = File.ReadAllLines(filename);

			foreach (string curline in lines)
			{
				string line = curline.Trim(new char[] { '\r', '\n' }).Trim();
				// Lines starting with '#', ';' or "//" are comments.
				if ((line.Length <= 0) || (line.StartsWith("#")) || (line.StartsWith(";")) || (line.StartsWith("//"))) continue;

				if ((line.StartsWith("[")) && (line.EndsWith("]")))
				{
					// All leading '[' and trailing ']' are stripped, so "[[a]]" becomes "a".
					section = line.TrimStart(new char[] { '[' }).TrimEnd(new char[] { ']' });
					if (!config.ContainsKey(section))
						config.Add(section, new Dictionary<string, string>());
					continue;
				}

				 if (line.IndexOf('=') >= 0)
				{
					// Splitting into at most two parts keeps later '=' in the value: "a = b=c"
					// gives key "a" and value "b=c".
					string[] entry = line.Split(new char[] { '=' }, 2);
					if (entry.Length < 2) continue;
					key = entry[0].Trim();
					value = entry[1].Trim();
					if ((key.Length > 0) && (value.Length > 0)) 
					{
						// Keys that come before any section header go under the section named
						// string.Empty.
						if (!config.ContainsKey(section))
							config.Add(section, new Dictionary<string, string>());
						/* REPLACE VALUE IF IT ALREADY EXISTS */
						if (config[section].ContainsKey(key))
							config[section][key] = value;
						else config[section].Add(key, value);
					}
				}
			}
			return (config);
		}
	}
}
