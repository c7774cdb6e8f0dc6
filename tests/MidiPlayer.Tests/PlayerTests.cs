/*
 * Drives the MidiPlayer window and its static Player end to end, reaching private controls, fields
 * and handlers by reflection through TestSupport. The static constructor writes one MIDI folder (a
 * song, a MIDI in a subfolder and a text file) and a SoundFont folder, then starts the player once
 * for all tests; each instance constructor resets the shared Player settings and opens a fresh
 * PlayerUI that Dispose closes. Because Player is static and the folders are shared, tests run one
 * at a time and undo what they add. Dialogs are caught and answered with Answering, and waits pump
 * messages with WaitFor.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using MidiPlayer;
using MidiPlayer.Forms;
using MidiPlayer.Forms.Controls;
using Xunit;
using static TestSupport;

public class PlayerTests : IDisposable
{
    private static readonly string MidiFolder = Path.Combine(Folder, "midis");
    private static readonly string SoundFontFolder = Path.Combine(Folder, "soundfonts");
    /// <summary>
    /// Field initialisers run before the static constructor body, so this call has already created
    /// the midis folder that notes.txt is written into below.
    /// </summary>
    private static readonly string MidiPath = WriteMidi("midis/song.mid");
    private static readonly string SoundFontPath = Path.Combine(SoundFontFolder, "piano.sf2");
    private readonly PlayerUI Window;

    /// <summary>Starts the player as Program.Main does, with a MIDI folder and a SoundFont folder set.</summary>
    static PlayerTests()
    {
        WriteMidi("midis/more/inner.mid");
        File.WriteAllText(Path.Combine(MidiFolder, "notes.txt"), "not listed");
        Directory.CreateDirectory(SoundFontFolder);
        // Just the 12 bytes the BassMidi stub's FontInit reads: it accepts a header that starts
        // with RIFF and ends with sfbk.
        File.WriteAllBytes(SoundFontPath, Encoding.ASCII.GetBytes("RIFF\0\0\0\0sfbk"));
        // Runs once for all the tests, before any window, as Program.Main does.
        Player.Init();
        Directories.Midis = MidiFolder;
        Directories.SoundFonts = SoundFontFolder;
    }

    public PlayerTests()
    {
        // Player is static and outlives each test, so the playlist, SoundFonts and every setting a
        // test may change are put back to known values before a window is built on them.
        Player.ClearMidis();
        Player.ClearSoundFonts();
        Player.RepeatMode = PlayerRepeat.Disabled;
        Player.Frequency = 44100f;
        Player.Volume = 1f;
        Player.Effects = true;
        Window = new PlayerUI();
        Window.Show();
        // Lets the window handle the messages queued by Show before the test touches its controls.
        Application.DoEvents();
    }

    public void Dispose()
    {
        Window.Close();
        Window.Dispose();
    }

    private T Control<T>(string name) => Field<T>(Window, name);
    /// <summary>
    /// The MIDI tree is the first control of the split container's first panel, and the SoundFont
    /// tree that of its second.
    /// </summary>
    private TreeSelectionPanel MidiPanel => (TreeSelectionPanel)Control<SplitContainer>("SelectionPanelContainer").Panel1.Controls[0];
    private TreeSelectionPanel SoundFontPanel => (TreeSelectionPanel)Control<SplitContainer>("SelectionPanelContainer").Panel2.Controls[0];
    private static TreeView Tree(TreeSelectionPanel panel) => Field<TreeView>(panel, "TreeSelection");
    private static string[] Texts(TreeNodeCollection nodes) => nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();

    private static void Select(TreeSelectionPanel panel, string text) =>
        Tree(panel).SelectedNode = Tree(panel).Nodes.Cast<TreeNode>().First(n => n.Text == text);

    /// <summary>
    /// Calls the tree's private KeyDown handler directly, as no real key press reaches a window
    /// under test.
    /// </summary>
    private static void PressKey(TreeSelectionPanel panel, Keys keys) =>
        Call(panel, "TreeSelection_KeyDown", Tree(panel), new KeyEventArgs(keys));

    /// <summary>Opens the SoundFont with its button and the MIDI with Enter in the trees.</summary>
    private void OpenSoundFontAndMidi()
    {
        Select(SoundFontPanel, "piano");
        // OpenFile loads the selected SoundFont; the MIDI is then opened with Enter, which also
        // starts playback, as the test on opening shows.
        SoundFontPanel.ButtonCollection.First(b => b.Name == "OpenFile").PerformClick();
        Select(MidiPanel, "song");
        PressKey(MidiPanel, Keys.Return);
    }

    private static void Scroll(TrackBar bar, int value)
    {
        bar.Value = value;
        // Setting Value raises ValueChanged but not Scroll, so OnScroll is invoked to run the
        // handlers a user's drag would.
        Call(bar, "OnScroll", EventArgs.Empty);
    }

    [Fact]
    public void StartShowsTheIconsAndTheUpdateCheckOffersANewerVersion()
    {
        Assert.NotNull(Window.Icon);
        Assert.NotNull(Control<Button>("AboutButton").Image);
        Assert.Equal("Midi Player", Window.Text);

        using (var server = new HttpListener())
        {
            // A port picked at random in 20000–59999 for the local server that stands in for the
            // update site.
            int port = new Random().Next(20000, 60000);
            server.Prefixes.Add("http://127.0.0.1:" + port + "/");
            server.Start();
            server.BeginGetContext(r =>
            {
                var context = server.EndGetContext(r);
                var changelog = Encoding.UTF8.GetBytes(context.Request.Url.AbsolutePath == "/changelog.txt" ? "9.9.9\n- news\n" : "");
                context.Response.OutputStream.Write(changelog, 0, changelog.Length);
                context.Response.Close();
            }, null);
            // With a non-empty update location, the window built below is expected to start
            // CheckForUpdatesUI, which downloads the changelog relative to it on a background
            // thread.
            Program.Config.Set(Program.CONFIG_PROGRAM, Program.CONFIG_PROGRAM_UPDATE_URL, "http://127.0.0.1:" + port + "/");

            var dialogs = Answering(() =>
            {
                using (var window = new PlayerUI())
                {
                    window.Show();
                    // Pumps messages for 1.5 s so the download can finish and its dialog is seen
                    // and answered by Answering's timer.
                    WaitFor(() => false, 1500);
                }
            });
            // Cleared again, since an empty location makes CheckForUpdatesUI return at once for
            // every later window.
            Program.Config.Set(Program.CONFIG_PROGRAM, Program.CONFIG_PROGRAM_UPDATE_URL, string.Empty);

            Assert.Contains(dialogs, t => t.Contains("Version 9.9.9 is available"));
        }
    }

    [Fact]
    public void MidiTreeListsFoldersAndMidisLoadsAFoldersChildrenOnExpandAndCopiesPaths()
    {
        var tree = Tree(MidiPanel);
        // Only the folder and the MIDI are listed, by name without extension; notes.txt is left
        // out.
        Assert.Equal(new[] { "more", "song" }, Texts(tree.Nodes));
        // Enter before the test has picked a node must not throw.
        PressKey(MidiPanel, Keys.Return);

        tree.Nodes[0].Expand();
        Assert.Equal(new[] { "inner" }, Texts(tree.Nodes[0].Nodes));

        WriteMidi("midis/later.mid");
        MidiPanel.ButtonCollection.First(b => b.Name == "Refresh").PerformClick();
        // Refresh rereads the folder; the order of the new list is not asserted, hence the sort.
        Assert.Equal(new[] { "later", "more", "song" }, Texts(tree.Nodes).OrderBy(t => t));
        // Removed again so the shared folder looks the same to later tests.
        File.Delete(Path.Combine(MidiFolder, "later.mid"));

        Select(MidiPanel, "song");
        PressKey(MidiPanel, Keys.Control | Keys.C);
        // Ctrl+C puts the full file path of the selected MIDI on the clipboard.
        Assert.Equal(MidiPath, Clipboard.GetText());
    }

    [Fact]
    public void OpeningAMidiWithASoundFontLoadedStartsPlayingAndShowsItInTheTitle()
    {
        OpenSoundFontAndMidi();

        Assert.Equal(SoundFontPath, Player.SoundFonts.Single().Path);
        Assert.Equal(MidiPath, Player.Current.Path);
        Assert.True(Player.IsPlaying);
        Assert.Equal("song.mid - Midi Player", Window.Text);
        // The test MIDI lasts two seconds and the progress bar is expected to span it as 2000, one
        // unit a millisecond.
        Assert.Equal(2000, Control<TrackBar>("TrackProgressBar").Maximum);

        string broken = Path.Combine(Folder, "broken.mid");
        File.WriteAllText(broken, "not midi");
        // The BassMidi stub gives a 0 handle for a file NAudio cannot read, so the window is
        // expected to drop back to its idle title and Play label.
        Window.SetMidi(broken);
        Assert.Equal("Play", Control<Button>("PlayPauseToggleButton").Text);
        Assert.Equal("Midi Player", Window.Text);
        // Exporting a MIDI that has no stream throws EncoderException rather than writing a file.
        Assert.Throws<EncoderException>(() => Player.Current.Export(Path.Combine(Folder, "broken.wav")));
    }

    [Fact]
    public void PlayAndExportWithoutMidiOrSoundFontAskForBoth()
    {
        // Only the SoundFont is loaded, so both Play and Export find the MIDI missing.
        Select(SoundFontPanel, "piano");
        SoundFontPanel.ButtonCollection.First(b => b.Name == "OpenFile").PerformClick();

        var dialogs = Answering(() =>
        {
            Control<Button>("PlayPauseToggleButton").PerformClick();
            Control<Button>("ExportButton").PerformClick();
        });

        Assert.Contains(dialogs, t => t.Contains("Please make sure you loaded both a midi and a soundfont before trying to play."));
        Assert.Contains(dialogs, t => t.Contains("Load a Midi and Soundfont first."));
        Assert.False(Player.IsPlaying);
    }

    [Fact]
    public void PlayPauseStopAndTheProgressFollowThePlayer()
    {
        OpenSoundFontAndMidi();
        var toggle = Control<Button>("PlayPauseToggleButton");
        var label = Control<Label>("TrackProgressLabel");

        // Waits for a position past zero but under one second against a total of two, which shows
        // the timer is moving the label.
        Assert.True(WaitFor(() => label.Text.StartsWith("00:00.") && label.Text.EndsWith(" / 00:02.000") && label.Text != "00:00.000 / 00:02.000"));
        Assert.Equal("Pause", toggle.Text);

        toggle.PerformClick();
        Assert.False(Player.IsPlaying);
        Assert.Equal("Play", toggle.Text);
        toggle.PerformClick();
        Assert.True(Player.IsPlaying);

        Scroll(Control<TrackBar>("TrackProgressBar"), 1500);
        // Playback goes on while the assertion runs, so the range allows up to 400 ms beyond the
        // scrolled point.
        Assert.InRange(Player.Position.TotalMilliseconds, 1500, 1900);

        Control<Button>("StopButton").PerformClick();
        Assert.False(Player.IsPlaying);
        // Stop also rewinds to zero; the button label follows later, hence the wait.
        Assert.Equal(TimeSpan.Zero, Player.Position);
        Assert.True(WaitFor(() => toggle.Text == "Play"));
    }

    [Fact]
    public void SpeedVolumeAndEffectsReachThePlayingMidi()
    {
        OpenSoundFontAndMidi();
        var speed = Control<TrackBar>("PlaybackSpeedSelector");

        Scroll(speed, 20);
        // With Frequency set to 44100 by the constructor, speed 20 is expected to double the rate
        // to 88200.
        Assert.Equal(88200f, Player.Current.Frequency);
        // A right click on the speed bar resets the rate to 48000 and shows it in the label.
        Call(Window, "PlaybackSpeedSelector_MouseDown", speed, new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0));
        Assert.Equal(48000f, Player.Current.Frequency);
        Assert.Equal("48000", Control<Label>("PlaybackSpeedLabel").Text);

        Scroll(Control<TrackBar>("VolumeSelector"), 50);
        // The volume bar works in percent: 50 gives 0.5.
        Assert.Equal(0.5f, Player.Current.Volume);

        Control<CheckBox>("ReverbChorusToggle").Checked = false;
        Assert.False(Player.Current.Effects);
    }

    [Fact]
    public void AtTheEndRepeatTrackReplaysAndOtherwiseThePlayerStops()
    {
        OpenSoundFontAndMidi();
        // 1800 ms leaves 200 ms of the two-second song; with repeat disabled the player stops at
        // the end.
        Player.Position = TimeSpan.FromMilliseconds(1800);
        Assert.True(WaitFor(() => !Player.IsPlaying));
        Assert.True(WaitFor(() => Control<Button>("PlayPauseToggleButton").Text == "Play"));

        Control<CheckBox>("RepeatTrackToggle").Checked = true;
        Player.Position = TimeSpan.FromMilliseconds(1800);
        Player.Play();
        // Repeat track restarts the same MIDI, seen as a position back under one second while
        // still playing.
        Assert.True(WaitFor(() => Player.Position < TimeSpan.FromMilliseconds(1000) && Player.IsPlaying));
        Assert.True(WaitFor(() => Control<Button>("PlayPauseToggleButton").Text == "Pause" && Window.Text == "song.mid - Midi Player"));

        // WriteMidi rewrites the file and returns its path, giving a second playlist entry to
        // advance to.
        var next = new Midi(WriteMidi("midis/more/inner.mid"));
        Player.AddMidi(next);
        Player.RepeatMode = PlayerRepeat.Playlist;
        Player.Position = TimeSpan.FromMilliseconds(1800);
        // In playlist mode the end of the current MIDI moves on to the next entry and keeps
        // playing.
        Assert.True(WaitFor(() => Player.Current == next && Player.IsPlaying));
    }

    [Fact]
    public void ExportAsWavWritesTheWholeMidiInTheBackground()
    {
        OpenSoundFontAndMidi();
        string path = Path.Combine(Folder, "song.wav");
        var export = Control<Button>("ExportButton");

        // Invokes the handler kept in the private exportHandler field with ready settings,
        // skipping the dialog that would ask for them.
        Field<Delegate>(Window, "exportHandler").DynamicInvoke(Window, new EncoderSettings { Filename = path, Mode = EncoderMode.Wav });

        // Export runs in the background: the button comes back enabled and labelled Export once
        // the file is written.
        Assert.True(WaitFor(() => export.Enabled && export.Text == "Export" && File.Exists(path)));
        var wav = File.ReadAllBytes(path);
        Assert.Equal("RIFF", Encoding.ASCII.GetString(wav, 0, 4));
        // Offset 40 of a 44-byte WAV header holds the data size: two seconds at 44100 Hz, two
        // channels, four bytes a sample, all silence from the DecodeAllData stub.
        Assert.Equal(2 * 44100 * 2 * 4, BitConverter.ToInt32(wav, 40));
        Assert.Equal(44 + 2 * 44100 * 2 * 4, wav.Length);
    }

    [Fact]
    public void ExportAsMp3WithoutLameOffersTheDownloadPage()
    {
        OpenSoundFontAndMidi();

        // The button text makes Answering click the MP3 choice in the export dialog instead of
        // closing it.
        var dialogs = Answering(() => Control<Button>("ExportButton").PerformClick(), "Encode as MP3 (using LAME)");

        Assert.Contains(dialogs, t => t.StartsWith("ExportSelection Export"));
        Assert.Contains(dialogs, t => t.Contains("lame.exe is missing"));
        // Without lame.exe the MP3 encoder cannot start, so Export throws.
        Assert.Throws<EncoderException>(() => Player.Current.Export(Path.Combine(Folder, "song.mp3"), EncoderMode.Mp3));
    }

    [Fact]
    public void AboutShowsTheCreditsAndCtrlTOpensTheTestForm()
    {
        var about = Answering(() => Control<Button>("AboutButton").PerformClick());
        // Ctrl+T goes to the window's private KeyDown handler; the test form it opens is modal, so
        // Answering catches it.
        var test = Answering(() => Call(Window, "PlayerUI_KeyDown", Window, new KeyEventArgs(Keys.Control | Keys.T)));

        Assert.Contains("Un4seen", Assert.Single(about));
        // Answering puts the dialog's type name first, then its texts.
        Assert.StartsWith("AboutWindow About Midi Player 1.0.0.0", about[0]);
        Assert.StartsWith("TestForm", Assert.Single(test));
    }

    [Fact]
    public void PlaylistSoundFontsAndFoldersAreSavedOnExitAndComeBackAtTheNextStart()
    {
        OpenSoundFontAndMidi();
        // Closing the window saves the playlist, SoundFonts and folders; the player is then
        // restarted from the ini alone.
        Window.Close();

        Player.Deinit();
        Player.ClearMidis();
        Player.ClearSoundFonts();
        Player.Init();

        Assert.Equal(MidiPath, Player.Playlist.Single().Path);
        var soundFont = Player.SoundFonts.Single();
        // The SoundFont comes back with bank 0 and preset -1.
        Assert.Equal(new object[] { SoundFontPath, 0, -1 }, new object[] { soundFont.Path, soundFont.Bank, soundFont.Preset });
        // Config.Name is the ini file's path; the MIDI folder is written there as a key = value
        // line.
        Assert.Contains("Midis = " + MidiFolder, File.ReadAllText(Program.Config.Name));

        string edited = Path.Combine(Folder, "edited.ini");
        File.WriteAllText(edited, "[Player]\nVolume = loud\n");
        // A value that is not an integer reads as 0 instead of throwing.
        Assert.Equal(0, new Index.Configuration.IndexConfig(edited).Get<int>("Player", "Volume"));
    }
}
