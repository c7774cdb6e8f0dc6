/*
 * Presents a file-system path as a tree item whose children are read from disk on every Children
 * access, with subfolders and matching files becoming new items. The file pattern is fixed at the
 * root and inherited by each descendant. Listing errors are swallowed and yield an empty or
 * partial list.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace MidiPlayer
{
    public class FileTreeSelectionItem : ITreeSelectionItem
    {
        private readonly string FilePattern;

        public static IEnumerable<ITreeSelectionItem> FromPath(string path, string pattern = null)
        {
            return (FromPath(path, null, pattern));
        }

        private static IEnumerable<ITreeSelectionItem> FromPath(string path, ITreeSelectionItem parent = null, string pattern = null)
        {
            var items = new List<ITreeSelectionItem>();
            if (!Directory.Exists(path)) return (items);

            var paths = new List<string>();
            try
            {
                paths.AddRange(Directory.GetDirectories(path));
                // The pattern filters files only; every subdirectory is listed, and directories
                // come before files.
                paths.AddRange(Directory.GetFiles(path, pattern ?? "*"));
            }
            catch { }

            paths.ForEach(p => items.Add(new FileTreeSelectionItem(p, parent, pattern)));
            return items;
        }

        public FileTreeSelectionItem(string path, ITreeSelectionItem parent = null, string pattern = null)
        {
            Name = path;
            Parent = parent;

            // A child of another FileTreeSelectionItem ignores its own pattern argument; an empty
            // root pattern becomes "*".
            FilePattern = ((parent != null) && (parent is FileTreeSelectionItem)) ? (parent as FileTreeSelectionItem).FilePattern : (string.IsNullOrEmpty(pattern) ? "*" : pattern);
        }

        public ITreeSelectionItem Parent { get; private set; }
        public string Name { get; }
        public string Text
        {
            get
            {
                // Folders keep their full last segment, while files drop the extension: "song.mid"
                // shows as "song".
                if (HasChildren) return Path.GetFileName(Name);
                else return Path.GetFileNameWithoutExtension(Name);
            }
        }

        public bool HasChildren
        {
            get { return Directory.Exists(Name); }
        }

        public IEnumerable<ITreeSelectionItem> Children
        {
            // Nothing is cached, so each read lists the directory again.
            get { return FromPath(Name, this, FilePattern); }
        }

        public string ClipboardString
        {
            get { return Name; }
        }

        public TreeNode CreateNode()
        {
            return (new TreeNode());
        }
    }
}
