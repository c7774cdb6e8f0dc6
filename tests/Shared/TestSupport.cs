using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>MIDI files, private members and modal dialogs for the tests of both programs.</summary>
internal static class TestSupport
{
    public static readonly string Folder = Path.Combine(Path.GetTempPath(), "midiplayer-tests-" + Process.GetCurrentProcess().Id);

    /// <summary>
    /// A conductor track (no notes) and two tracks at 480 ticks a quarter, 60 bpm, two seconds long:
    /// "Piano" on channel 0 (program 0, volume 100, notes 60 then 64) and "Bass" on channel 1 (program 33, volume 80, note 48).
    /// </summary>
    public static string WriteMidi(string name)
    {
        var file = new List<byte>();
        void Chunk(string id, byte[] data)
        {
            file.AddRange(System.Text.Encoding.ASCII.GetBytes(id));
            file.AddRange(new[] { (byte)(data.Length >> 24), (byte)(data.Length >> 16), (byte)(data.Length >> 8), (byte)data.Length });
            file.AddRange(data);
        }
        byte[] Track(params int[] bytes) => bytes.Select(b => (byte)b).Concat(new byte[] { 0, 0xFF, 0x2F, 0 }).ToArray();

        Chunk("MThd", new byte[] { 0, 1, 0, 3, 1, 0xE0 });
        Chunk("MTrk", Track(0, 0xFF, 0x51, 3, 0x0F, 0x42, 0x40));
        Chunk("MTrk", Track(0, 0xFF, 0x03, 5, 'P', 'i', 'a', 'n', 'o', 0, 0xC0, 0, 0, 0xB0, 7, 100,
            0, 0x90, 60, 64, 0x83, 0x60, 0x80, 60, 0, 0, 0x90, 64, 64, 0x83, 0x60, 0x80, 64, 0));
        Chunk("MTrk", Track(0, 0xFF, 0x03, 4, 'B', 'a', 's', 's', 0, 0xC1, 33, 0, 0xB1, 7, 80,
            0, 0x91, 48, 64, 0x87, 0x40, 0x81, 48, 0));

        string path = Path.Combine(Folder, name);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, file.ToArray());
        return path;
    }

    public static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);

    public static object Call(object target, string name, params object[] args) =>
        target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);

    /// <summary>Pumps the message loop until the condition holds; false after the time-out.</summary>
    public static bool WaitFor(Func<bool> condition, int milliseconds = 3000)
    {
        var clock = Stopwatch.StartNew();
        while (!condition())
        {
            if (clock.ElapsedMilliseconds > milliseconds) return false;
            Application.DoEvents();
            Thread.Sleep(10);
        }
        return true;
    }

    /// <summary>
    /// Runs the action and answers each dialog that opens meanwhile: clicks its button with the given text, if any,
    /// else closes it. Returns the text of each dialog: its title and messages.
    /// </summary>
    public static List<string> Answering(Action action, string button = null)
    {
        var texts = new List<string>();
        var before = Application.OpenForms.Cast<Form>().ToList();
        using (var timer = new System.Windows.Forms.Timer { Interval = 50 })
        {
            timer.Tick += (s, e) =>
            {
                foreach (var dialog in Application.OpenForms.Cast<Form>().Except(before).Where(f => f.Visible && f.Modal).ToList())
                {
                    before.Add(dialog);
                    texts.Add(string.Join(" ", new[] { dialog.GetType().Name, dialog.Text }
                        .Concat(dialog.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(string)).Select(f => (string)f.GetValue(dialog)))
                        .Concat(dialog.Controls.Cast<Control>().Select(c => c.Text))));
                    var target = dialog.Controls.OfType<Button>().FirstOrDefault(b => b.Text == button);
                    dialog.BeginInvoke(new Action(() =>
                    {
                        if (target != null) target.PerformClick();
                        else dialog.Close();
                    }));
                }
            };
            timer.Start();
            action();
            WaitFor(() => false, 200);
        }
        return texts;
    }
}
