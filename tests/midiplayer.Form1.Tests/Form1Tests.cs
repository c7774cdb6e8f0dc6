/*
 * Drives the Form1 window of midiplayer through its private controls and handlers, by reflection
 * via TestSupport, on the Sanford stubs. The stub output device prints each MIDI message to
 * standard output, so every test captures the console in Output and asserts on lines such as
 * NoteOn 0 60 64. A track row is a control in the panel whose Tag is an int, while name labels
 * have no Tag. Each test starts as a first run by deleting the ini file and folder, builds its
 * window with Start and closes it in Dispose.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using midiplayer;
using Sanford.Multimedia.Midi;
using Sanford.Multimedia.Midi.UI;
using Xunit;
using static TestSupport;

public class Form1Tests : IDisposable
{
    private static readonly string MidiPath;
    private readonly StringWriter Output = new StringWriter();
    private Form1 Form;

    static Form1Tests()
    {
        // Form1 keeps its ini under ApplicationData (XDG_CONFIG_HOME under Mono).
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Folder, "config"));
        // Makes code-page encodings available through Encoding.GetEncoding, which on .NET Core
        // knows only a few by default.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        // A non-ASCII file name, which the title is expected to show without its extension.
        MidiPath = WriteMidi("二つのトラック.mid");
    }

    /// <summary>Each test starts as the first start does: no ini folder, no ini file.</summary>
    public Form1Tests()
    {
        // Synchronized serialises writes, so lines written from any thread land whole in Output.
        Console.SetOut(TextWriter.Synchronized(Output));
        // File.Delete is silent when the file does not exist, so this also suits the first test.
        File.Delete(IniPath("Iniファイルのパス"));
        if (Directory.Exists(IniPath("Iniフォルダのパス"))) Directory.Delete(IniPath("Iniフォルダのパス"), true);
    }

    /// <summary>
    /// The ini paths are private static fields of Form1, read here by their names.
    /// </summary>
    private static string IniPath(string name) => (string)typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

    public void Dispose()
    {
        Form?.Close();
        Form?.Dispose();
        // Console output goes back to the real standard output once the test is done.
        Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
    }

    /// <summary>Starts the window as Program.Main does, with the command-line arguments.</summary>
    private Form1 Start(params string[] args)
    {
        Form = new Form1(args);
        Form.Show();
        Application.DoEvents();
        return Form;
    }

    private T Control<T>(string name) => Field<T>(Form, name);
    /// <summary>
    /// Only track-row controls carry an int Tag, which sets them apart from the panel's other
    /// controls.
    /// </summary>
    private Control[] Rows => Control<Panel>("パネル").Controls.Cast<Control>().Where(c => c.Tag is int).ToArray();
    private TrackBar[] VolumeBars => Rows.OfType<TrackBar>().ToArray();
    private ComboBox[] InstrumentLists => Rows.OfType<ComboBox>().ToArray();
    private static void Scroll(TrackBar bar, int value)
    {
        bar.Value = value;
        Call(bar, "OnScroll", EventArgs.Empty);
    }

    [Fact]
    public void CommandLineFileGivesARowForEachTrackWithNotes()
    {
        Start(MidiPath);

        Assert.Equal("二つのトラック", Form.Text);
        // Each track with notes gets a label of its name and, in parentheses, the instrument of
        // its program change, 0 and 33; the conductor track has none.
        Assert.Equal(new[] { "Piano\r\n（アコースティック ピアノ）", "Bass\r\n（フィンガー ベース）" }, Control<Panel>("パネル").Controls.OfType<Label>().Where(l => l.Tag == null).Select(l => l.Text));
        Assert.Equal(new[] { 100, 80 }, VolumeBars.Select(b => b.Value));
        Assert.Equal(new[] { 0, 33 }, InstrumentLists.Select(c => c.SelectedIndex));
        Assert.Equal(2, Rows.OfType<PianoControl>().Count());
        // The average bar starts at the mean of the track volumes: (100 + 80) / 2 = 90.
        Assert.Equal(90, Control<TrackBar>("平均音量bar").Value);
        Assert.True(Control<Button>("再生button").Enabled);
    }

    [Fact]
    public void DroppedMidiFileIsOpenedAndOtherFilesAreRefused()
    {
        Start();
        string text = Path.Combine(Folder, "notes.txt");
        File.WriteAllText(text, "not midi");
        // Builds a drop of one file path as a file drag from the shell would carry it.
        DragEventArgs Drop(string path) => new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { path }), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy);

        // Only the refused file raises a dialog, so only that call runs under Answering.
        var refused = Answering(() => Call(Form, "Form1_DragDrop", Form, Drop(text)));
        Call(Form, "Form1_DragDrop", Form, Drop(MidiPath));

        Assert.Contains(refused, t => t.Contains("MIDIファイル(.midまたは.midi)をドロップしてください。"));
        Assert.Equal(2, VolumeBars.Length);
    }

    [Fact]
    public void FileThatIsNotMidiShowsTheErrorMessage()
    {
        string path = Path.Combine(Folder, "broken.mid");
        File.WriteAllText(path, "not midi");

        var messages = Answering(() => Start(path));

        Assert.Contains(messages, t => t.Contains("MIDIファイルを読み込めませんでした。"));
        // After the error no track rows are built.
        Assert.Empty(Rows);
    }

    [Fact]
    public void PlaySendsTheNotesAndTheTimerMovesTheSeekBarUntilTheEndStopsIt()
    {
        Start(MidiPath);
        var play = Control<Button>("再生button");
        var seekBar = Control<HScrollBar>("シークbar");

        play.PerformClick();
        // Both tracks' first notes reach the device on their own channels at velocity 64.
        Assert.True(WaitFor(() => Output.ToString().Contains("NoteOn 0 60 64") && Output.ToString().Contains("NoteOn 1 48 64")));
        Assert.Equal("停止", play.Text);
        Assert.True(seekBar.Enabled);

        Assert.True(WaitFor(() => seekBar.Value > 0));
        Assert.InRange(seekBar.Value, 300, 700);

        Assert.True(WaitFor(() => play.Text == "再生"));
        // At the end the bar returns to 0 and the last Piano note has been turned off.
        Assert.Equal(0, seekBar.Value);
        Assert.Contains("NoteOff 0 64 0", Output.ToString());
    }

    [Fact]
    public void PauseHoldsThePositionAndResumeGoesOn()
    {
        Start(MidiPath);
        var pause = Control<Button>("一時停止button");
        var sequencer = Control<Sequencer>("シーケンサ");
        Control<Button>("再生button").PerformClick();
        WaitFor(() => sequencer.Position > 0);

        pause.PerformClick();
        // Position is read at the pause and must not move in the 200 ms that follow.
        int paused = sequencer.Position;
        WaitFor(() => false, 200);

        Assert.Equal("再開", pause.Text);
        Assert.Equal(paused, sequencer.Position);
        // Pausing silences the sounding note 60 with a note off.
        Assert.Contains("NoteOff 0 60 0", Output.ToString());

        pause.PerformClick();
        Assert.Equal("一時停止", pause.Text);
        Assert.True(WaitFor(() => sequencer.Position > paused));
    }

    [Fact]
    public void DraggingTheSeekBarMovesTheSequencer()
    {
        Start(MidiPath);
        Control<Button>("再生button").PerformClick();

        // Calls the scroll handler as a drag released at 600 would.
        Call(Form, "シークbar_Scroll", Form, new ScrollEventArgs(ScrollEventType.EndScroll, 600));

        // The song is 960 ticks (two quarters at 480 a quarter), so 600–959 means the sequencer
        // jumped there and has not yet reached the end.
        Assert.InRange(Control<Sequencer>("シーケンサ").Position, 600, 959);
        Assert.True(WaitFor(() => Output.ToString().Contains("NoteOff 0 64 0")));
        // The second Piano note starts before 600, so the seek skips its note on and only its note
        // off is sent.
        Assert.DoesNotContain("NoteOn 0 64 64", Output.ToString());
    }

    [Fact]
    public void TrackVolumeIsSentAndTheResetButtonRestoresIt()
    {
        Start(MidiPath);
        var reset = Control<Button>("音量初期化button");

        Scroll(VolumeBars[0], 50);

        // Controller 7 is MIDI channel volume; the track's channel gets the new value.
        Assert.Contains("Controller 0 7 50", Output.ToString());
        // The average follows: (50 + 80) / 2 = 65.
        Assert.Equal(65, Control<TrackBar>("平均音量bar").Value);
        Assert.True(reset.Enabled);

        reset.PerformClick();
        Assert.Equal(new[] { 100, 80 }, VolumeBars.Select(b => b.Value));
        Assert.Contains("Controller 0 7 100", Output.ToString());
        Assert.Equal(90, Control<TrackBar>("平均音量bar").Value);
        Assert.False(reset.Enabled);
    }

    [Fact]
    public void AverageVolumeBarMovesEveryTrackAndAtTheTopSetsThemAllToIt()
    {
        Start(MidiPath);
        var average = Control<TrackBar>("平均音量bar");

        average.Value = 100;
        // Raising the average from 90 to 100 adds 10 to each track: 110 and 90.
        Assert.Equal(new[] { 110, 90 }, VolumeBars.Select(b => b.Value));
        Assert.Contains("Controller 1 7 90", Output.ToString());

        average.Value = 127;
        // At 127 each track is set to 127 rather than shifted by 37, which would take the first to
        // 137.
        Assert.Equal(new[] { 127, 127 }, VolumeBars.Select(b => b.Value));
        Assert.True(Control<Button>("音量初期化button").Enabled);
    }

    [Fact]
    public void InstrumentChangeSendsProgramChangeAndTheResetButtonRestoresIt()
    {
        Start(MidiPath);
        var reset = Control<Button>("楽器初期化button");

        InstrumentLists[1].SelectedIndex = 5;

        // The program change for channel 1 carries the new list index as its program.
        Assert.Contains("ProgramChange 1 5 0", Output.ToString());
        Assert.True(reset.Enabled);
        reset.PerformClick();
        Assert.Equal(33, InstrumentLists[1].SelectedIndex);
        Assert.False(reset.Enabled);
    }

    [Fact]
    public void ClickingAPianoKeyPlaysThatNoteOnTheTracksChannel()
    {
        Start(MidiPath);
        var piano = Rows.OfType<PianoControl>().Last();
        piano.Width = 520;
        // Width 520 fixes the key layout; x = 5 near the bottom edge hits the leftmost key.
        var firstKey = new MouseEventArgs(MouseButtons.Left, 1, 5, piano.Height - 2, 0);

        Call(piano, "OnMouseDown", firstKey);
        Call(piano, "OnMouseUp", firstKey);

        // Console line endings differ by platform, so carriage returns are dropped before matching
        // the multi-line sequence.
        string output = Output.ToString().Replace("\r", "");
        // Before the note the row's volume and program are sent; the leftmost key is note 21,
        // played at velocity 127 and released with a note off.
        Assert.Contains("Controller 1 7 80\nProgramChange 1 33 0\nNoteOn 1 21 127\nNoteOff 1 21 0", output);
    }

    [Fact]
    public void AlwaysOnTopBoxSetsTopMost()
    {
        Start();
        Control<CheckBox>("最前面表示checkBox").Checked = true;
        Assert.True(Form.TopMost);
    }

    [Fact]
    public void ClosingSavesTheWindowAndTheFilesVolumesWhichOpeningItAgainRestores()
    {
        Start(MidiPath);
        Form.Location = new Point(40, 30);
        Control<CheckBox>("最前面表示checkBox").Checked = true;
        Scroll(VolumeBars[1], 20);
        InstrumentLists[0].SelectedIndex = 7;
        // Closing writes the window position, the top-most box and this file's per-track volumes
        // and instruments to the ini.
        Form.Close();

        Start(MidiPath);

        Assert.Equal(new Point(40, 30), Form.Location);
        Assert.True(Form.TopMost);
        Assert.Equal(new[] { 100, 20 }, VolumeBars.Select(b => b.Value));
        Assert.Equal(new[] { 7, 33 }, InstrumentLists.Select(c => c.SelectedIndex));
        // Restored values that differ from the file's own keep both reset buttons enabled.
        Assert.True(Control<Button>("音量初期化button").Enabled);
        Assert.True(Control<Button>("楽器初期化button").Enabled);
    }

    [Fact]
    public void FirstStartUsesDefaultsAndAMissingIniFileInItsFolderIsNoticed()
    {
        string file = IniPath("Iniファイルのパス"), folder = IniPath("Iniフォルダのパス");

        // A first start shows no dialog and creates the ini folder; the file itself appears only
        // on closing.
        Assert.Empty(Answering(() => Start()));
        Assert.True(Directory.Exists(folder));
        Assert.False(Form.TopMost);
        Form.Close();
        Assert.True(File.Exists(file));

        File.Delete(file);
        // With the folder present but the file gone, the start reports the missing ini.
        Assert.Contains(Answering(() => Start()), t => t.Contains("iniファイルが見つかりません。"));
    }

    [Fact]
    public void PathsAreEncodedAndDecodedWithEveryKey()
    {
        const string path = "/home/ユーザー/曲 🎵.mid";
        // Round-trips a path with non-ASCII characters and an emoji, a surrogate pair, under each
        // key from 0 to 19.
        for (Form1.暗号化キー = 0; Form1.暗号化キー < 20; Form1.暗号化キー++)
            Assert.Equal(path, Form1.復号(Form1.暗号化(path)));
        // Text that is not an encoded path decodes to 9999.
        Assert.Equal("9999", Form1.復号("X"));
    }
}
