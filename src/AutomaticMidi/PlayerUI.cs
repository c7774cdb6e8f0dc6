/*
 * Connects a Windows Forms player window to the shared Player and its playlist and soundfont
 * lists. The constructor builds two file tree panels, one for .mid files and one for .sf2 files,
 * whose buttons load a file, browse to a folder, reveal it in Explorer or refresh the list. Load
 * subscribes to Player's events, and FormClosing stops playback, unsubscribes and disposes the
 * icons. Player callbacks reach the controls only through PerformInvoke, which moves them onto the
 * UI thread. Export shows a settings dialog and a save dialog, then encodes on a background
 * thread, disabling the Export button until that thread finishes.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Threading;
using System.Diagnostics;
using System.Drawing;

using MidiPlayer.Resources;
using MidiPlayer.Forms.Controls;

namespace MidiPlayer.Forms
{
    public partial class PlayerUI : Form
    {
        public PlayerUI()
        {
            InitializeComponent();
            // FwForm.Init runs after InitializeComponent, so the designer's controls already exist
            // when it is called.
            FwForm.Init(this);

            // Setting Title to null shows General.TITLE alone as the window text.
            Title = null;
            AboutButton.Image = IconAbout;
            ExportButton.Image = IconExport;
            PlayPauseToggleButton.Image = IconPlayNormal;
            StopButton.Image = IconStopNormal;
            // Called by hand because the events are only subscribed in PlayerUI_Load; this sizes
            // the progress bar for whatever Player.Current holds at construction, or to 0 when it
            // is null.
            Player_OnCurrentChange(Player.Current);

            // The root provider reads Directories.Midis each time it runs, so a refresh picks up a
            // changed folder setting.
            TreeSelectionPanel midiPanel = new TreeSelectionPanel(() => FileTreeSelectionItem.FromPath(Directories.Midis, "*.mid"));
            midiPanel.Dock = DockStyle.Fill;
            midiPanel.AddButton("OpenFile", "Open Midi", IconOpenMidi, (p) =>
            {
                if (p.SelectedItem != null && File.Exists(p.SelectedItem.Name))
                    SetMidi(p.SelectedItem.Name);
            }, false);
            midiPanel.AddButton("BrowseButton", "Browse to Folder", IconBrowseToFolder, (p) =>
                {
                    using (FolderBrowserDialog dialog = new FolderBrowserDialog() { ShowNewFolderButton = false })
                    {
                        if (dialog.ShowDialog() != DialogResult.OK)
                            return;
                        // Browse swaps the panel's root provider for one bound to the chosen
                        // folder, so this and every later Refresh list that folder, and each run
                        // also writes it back to Directories.Midis.
                        p.GetRootItems = () =>
                        {
                            string path = dialog.SelectedPath;
                            Directories.Midis = path;
                            return FileTreeSelectionItem.FromPath(path, "*.mid");
                        };
                        p.Refresh();
                    }
                }, false);
            midiPanel.AddButton("OpenInExplorer", "Open in Explorer", IconOpenInExplorer, (p) =>
            {
                if (p.SelectedItem != null)
                {
                    // The item is checked as either a file or a folder before being passed to
                    // Explorer's /select switch, which opens the parent folder with that item
                    // highlighted.
                    if (File.Exists(p.SelectedItem.Name) || Directory.Exists(p.SelectedItem.Name))
                        Process.Start("explorer.exe", "/select, \"" + p.SelectedItem.Name + "\"");
                }
            }, false);
            midiPanel.AddButton("Refresh", "Refresh", IconRefresh, (p) => 
            {
                // Shift-clicking Refresh only shows a hint about copying paths and does not
                // refresh the list.
                if (ModifierKeys == Keys.Shift)
                {
                    MessageBox.Show("You can now just CTRL+C, or right click, an item in the list to copy the full path to your clipboard, instead of using this dumb key combo.", General.TITLE);
                    return;
                }
                p.Refresh();
            }, false);
            SelectionPanelContainer.Panel1.Controls.Add(midiPanel);

            // Mirrors the midi panel but reads Directories.SoundFonts, lists *.sf2 files and loads
            // the choice through SetSoundFont.
            TreeSelectionPanel soundFontPanel = new TreeSelectionPanel(() => FileTreeSelectionItem.FromPath(Directories.SoundFonts, "*.sf2"));
            soundFontPanel.Dock = DockStyle.Fill;
            soundFontPanel.AddButton("OpenFile", "Open Soundfont", IconOpenSoundfont, (p) =>
            {
                if (p.SelectedItem != null && File.Exists(p.SelectedItem.Name))
                    SetSoundFont(p.SelectedItem.Name);
            }, false);
            soundFontPanel.AddButton("BrowseButton", "Browse to Folder", IconBrowseToFolder, (p) =>
            {
                using (FolderBrowserDialog dialog = new FolderBrowserDialog() { ShowNewFolderButton = false })
                {
                    if (dialog.ShowDialog() != DialogResult.OK)
                        return;
                    // As with the midi panel, later refreshes list the chosen folder and each run
                    // writes it back to Directories.SoundFonts.
                    p.GetRootItems = () =>
                    {
                        string path = dialog.SelectedPath;
                        Directories.SoundFonts = path;
                        return FileTreeSelectionItem.FromPath(path, "*.sf2");
                    };
                    p.Refresh();
                }
            }, false);
            soundFontPanel.AddButton("OpenInExplorer", "Open in Explorer", IconOpenInExplorer, (p) =>
            {
                if (p.SelectedItem != null)
                {
                    if (File.Exists(p.SelectedItem.Name) || Directory.Exists(p.SelectedItem.Name))
                        Process.Start("explorer.exe", "/select, \"" + p.SelectedItem.Name + "\"");
                }
            }, false);
            soundFontPanel.AddButton("Refresh", "Refresh", IconRefresh, (p) =>
            {
                if (ModifierKeys == Keys.Shift)
                {
                    MessageBox.Show("You can now just CTRL+C, or right click, an item in the list to copy the full path to your clipboard, instead of using this dumb key combo.", General.TITLE);
                    return;
                }
                p.Refresh();
            }, false);
            SelectionPanelContainer.Panel2.Controls.Add(soundFontPanel);
        }

        /// <summary>
        /// These subscriptions are removed one by one in PlayerUI_FormClosing; keep the two lists
        /// matched so Player never calls a handler on a closed form.
        /// </summary>
        private void PlayerUI_Load(object sender, EventArgs e)
        {
            Player.OnCurrentChange += Player_OnCurrentChange;
            Player.OnPlay += Player_OnPlay;
            Player.OnPause += Player_OnPause;
            Player.OnStop += Player_OnStop;
            Player.OnPositionUpdate += Player_OnPositionUpdate;
            // The false argument is passed on to Program.CheckForUpdatesUI unchanged.
            Program.CheckForUpdatesUI(false);
        }

        private void PlayerUI_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Playback stops first, while the handlers are still attached, and only then are they
            // removed.
            Player.Stop();
            Player.OnPositionUpdate -= Player_OnPositionUpdate;
            Player.OnCurrentChange -= Player_OnCurrentChange;
            Player.OnPlay -= Player_OnPlay;
            Player.OnPause -= Player_OnPause;
            Player.OnStop -= Player_OnStop;

            // The icons are readonly fields loaded when the form is constructed, so they are
            // disposed once here, on close.
            IconPlayNormal?.Dispose();
            IconPauseNormal?.Dispose();
            IconStopNormal?.Dispose();

            IconPlayHover?.Dispose();
            IconPauseHover?.Dispose();
            IconStopHover?.Dispose();

            IconOpenMidi?.Dispose();
            IconOpenSoundfont?.Dispose();
            IconBrowseToFolder?.Dispose();
            IconOpenInExplorer?.Dispose();
            IconRefresh?.Dispose();
            IconAbout?.Dispose();

            IconExport?.Dispose();
        }

        /// <summary>
        /// The getter returns the window text as it is, while the setter composes it. Example:
        /// "song.mid" gives "song.mid - " followed by General.TITLE, and null or "" gives
        /// General.TITLE alone.
        /// </summary>
        public string Title
        {
            get { return Text; }
            set
            {
                StringBuilder sb = new StringBuilder();
                if (!string.IsNullOrEmpty(value))
                {
                    sb.Append(value);
                    sb.Append(" - ");
                }
                sb.Append(General.TITLE);
                // Routed through PerformInvoke so the title can be set from a Player callback
                // thread.
                PerformInvoke((p) => Text = sb.ToString());
            }
        }

        /// <summary>
        /// Write-only; true shows the current file name in the title and a Pause button, while
        /// false resets the title and shows Play.
        /// </summary>
        public bool IsPlaying
        {
            set
            {
                PerformInvoke(p =>
                {
                    if (value)
                    {
                        // Uses only the file name of Player.Current.Path, so "C:\Midis\a.mid"
                        // shows as "a.mid".
                        Title = Path.GetFileName(Player.Current.Path);
                        PlayPauseToggleButton.Image = IconPauseNormal;
                        PlayPauseToggleButton.Text = "Pause";
                    }
                    else
                    {
                        Title = null;
                        PlayPauseToggleButton.Image = IconPlayNormal;
                        PlayPauseToggleButton.Text = "Play";
                    }
                });
            }
        }

        /// <summary>
        /// Off the UI thread, Control.Invoke blocks the caller until PlayerUpdate has run the
        /// action on the UI thread; on the UI thread the action runs at once, and a null action
        /// does nothing.
        /// </summary>
        public void PerformInvoke(Action<PlayerUI> action)
        {
            if (InvokeRequired)
                Invoke(PlayerUpdate, this, action);
            else
                action?.Invoke(this);
        }

        private void Player_OnCurrentChange(Midi obj)
        {
            PerformInvoke(f =>
            {
                // The bar is measured in milliseconds, rounded up so the full duration fits.
                // Example: 123400.5 ms gives Maximum 123401, and no current midi gives 0.
                TrackProgressBar.Maximum = (int)Math.Ceiling(obj?.Duration.TotalMilliseconds ?? 0d);
            });
        }

        private void Player_OnPositionUpdate(Midi obj)
        {
            // The catch swallows ObjectDisposedException so that a position update arriving while
            // the form is being torn down is dropped.
            try
            {
                PerformInvoke(p =>
                {
                    string progressText = string.Empty;
                    // Hours are shown only when the duration has any. Example: "1:02:03.004 /
                    // 1:10:00.000" with hours, otherwise "02:03.004 / 04:00.000".
                    if (Player.Duration.Hours > 0)
                        progressText = string.Format("{0}:{1:00}:{2:00}.{3:000} / {4}:{5:00}:{6:00}.{7:000}",
                            Player.Position.Hours,
                            Player.Position.Minutes,
                            Player.Position.Seconds,
                            Player.Position.Milliseconds,
                            Player.Duration.Hours,
                            Player.Duration.Minutes,
                            Player.Duration.Seconds,
                            Player.Duration.Milliseconds);
                    else
                        progressText = string.Format("{0:00}:{1:00}.{2:000} / {3:00}:{4:00}.{5:000}",
                            Player.Position.Minutes,
                            Player.Position.Seconds,
                            Player.Position.Milliseconds,
                            Player.Duration.Minutes,
                            Player.Duration.Seconds,
                            Player.Duration.Milliseconds);
                    TrackProgressLabel.Text = progressText;
                    // The value is clamped to the duration so it stays within Maximum, which was
                    // set from the rounded-up duration; a TrackBar throws
                    // ArgumentOutOfRangeException for a value above Maximum.
                    TrackProgressBar.Value = (int)Math.Min(Player.Position.TotalMilliseconds, Player.Duration.TotalMilliseconds);
                });
            }
            catch (ObjectDisposedException)
            {
                // nothing!
            }
        }

        /// <summary>
        /// Stop and pause both return the button to its Play state.
        /// </summary>
        private void Player_OnStop(Midi obj)
        {
            IsPlaying = false;
        }

        private void Player_OnPause(Midi obj)
        {
            IsPlaying = false;
        }

        private void Player_OnPlay(Midi obj)
        {
            IsPlaying = true;
        }

        public const string CONFIG_PLAYER_UI = "PlayerUI";
        public const string CONFIG_PLAYER_UI_RECURSION_LIMIT = "RecursiveDirectoryLimit";
        public const string CONFIG_PLAYER_UI_UPDATE_PROGRESS_LABEL = "UpdateProgressLabel";

        private delegate void PlayerUpdateDelegate(PlayerUI player, Action<PlayerUI> action);
        private readonly Index.Configuration.IndexConfig Config = Program.Config;
        /// <summary>
        /// Control.Invoke needs a Delegate plus its arguments; this one just calls the given action
        /// with the form.
        /// </summary>
        private readonly PlayerUpdateDelegate PlayerUpdate = (p, a) => a?.Invoke(p);

        /// <summary>
        /// Hover variants are swapped in by the MouseEnter and MouseLeave handlers below.
        /// </summary>
        private readonly Image IconPlayNormal = ResourceLoader.LoadImage(@"Silk.control_play", ImageType.Png);
        private readonly Image IconPauseNormal = ResourceLoader.LoadImage(@"Silk.control_pause", ImageType.Png);
        private readonly Image IconStopNormal = ResourceLoader.LoadImage(@"Silk.control_stop", ImageType.Png);
        private readonly Image IconPlayHover = ResourceLoader.LoadImage(@"Silk.control_play_blue", ImageType.Png);
        private readonly Image IconPauseHover = ResourceLoader.LoadImage(@"Silk.control_pause_blue", ImageType.Png);
        private readonly Image IconStopHover = ResourceLoader.LoadImage(@"Silk.control_stop_blue", ImageType.Png);

        private readonly Image IconOpenMidi = ResourceLoader.LoadImage(@"Silk.resultset_next", ImageType.Png);
        private readonly Image IconOpenSoundfont = ResourceLoader.LoadImage(@"Silk.music", ImageType.Png);
        private readonly Image IconBrowseToFolder = ResourceLoader.LoadImage(@"Silk.folder_link", ImageType.Png);
        private readonly Image IconOpenInExplorer = ResourceLoader.LoadImage(@"Silk.folder_explore", ImageType.Png);
        private readonly Image IconRefresh = ResourceLoader.LoadImage(@"Silk.arrow_refresh", ImageType.Png);

        private readonly Image IconAbout = ResourceLoader.LoadImage(@"Silk.information", ImageType.Png);
        /// <summary>
        /// Loads the same resource name as IconOpenSoundfont, but as a separate instance that is
        /// disposed on its own.
        /// </summary>
        private readonly Image IconExport = ResourceLoader.LoadImage(@"Silk.music", ImageType.Png);

        #region Form Event Handlers

        private void StopButton_Click(object sender, EventArgs e)
        {
            Player.Stop();
        }

        /// <summary>
        /// Playback needs at least one midi in Player.Playlist and at least one soundfont; the
        /// button then toggles on Player.IsPlaying.
        /// </summary>
        private void PlayPauseToggleButton_Click(object sender, EventArgs e)
        {
            if (Player.Playlist.Count < 1 || Player.SoundFonts.Count < 1)
            {
                MessageBox.Show("Please make sure you loaded both a midi and a soundfont before trying to play.", General.TITLE);
                return;
            }
            if (Player.IsPlaying)
                Player.Pause();
            else
                Player.Play(null);
        }

        /// <summary>
        /// The bar value is in milliseconds because its Maximum was set from the duration in
        /// milliseconds.
        /// </summary>
        private void TrackProgressBar_Scroll(object sender, EventArgs e)
        {
            Player.Position = TimeSpan.FromMilliseconds(TrackProgressBar.Value);
        }

        /// <summary>
        /// TickFrequency (10) doubles as the divisor, so slider values 0–20 map to 0.1×–2×
        /// BaseFrequency. Example: value 15 gives 1.5 × BaseFrequency, and 0 is raised to 1, giving
        /// 0.1×.
        /// </summary>
        private void PlaybackSpeedSelector_Scroll(object sender, EventArgs e)
        {
            int value = PlaybackSpeedSelector.Value;
            if (value < 1) value = 1;
            Player.Frequency = Player.BaseFrequency * ((float)value / PlaybackSpeedSelector.TickFrequency);
            PlaybackSpeedLabel.Text = Player.Frequency.ToString();
        }

        /// <summary>
        /// A right click toggles Frequency between 48000 and 44100; any value other than 48000
        /// becomes 48000. The label shows the frequency while the button is held, and MouseUp
        /// restores it.
        /// </summary>
        private void PlaybackSpeedSelector_MouseDown(object sender, MouseEventArgs e)
        {
            if ((MouseButtons.Right & e.Button) > 0)
                Player.Frequency = Player.Frequency == 48000 ? 44100 : 48000;
            PlaybackSpeedLabel.Text = Player.Frequency.ToString();
        }

        private void PlaybackSpeedSelector_MouseUp(object sender, MouseEventArgs e)
        {
            PlaybackSpeedLabel.Text = "Frequency";
        }

        /// <summary>
        /// Maps the 0–100 slider to 0.0–1.0. Example: 75 gives 0.75, shown by the "0%" format as
        /// "75%".
        /// </summary>
        private void VolumeSelector_Scroll(object sender, EventArgs e)
        {
            Player.Volume = (float)VolumeSelector.Value / VolumeSelector.Maximum;
            VolumeLabel.Text = Player.Volume.ToString("0%");
        }

        private void VolumeSelector_MouseDown(object sender, MouseEventArgs e)
        {
            VolumeLabel.Text = Player.Volume.ToString("0%");
        }

        private void VolumeSelector_MouseUp(object sender, MouseEventArgs e)
        {
            VolumeLabel.Text = "Volume";
        }

        private void PlayerUI_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Ctrl with no other modifier matches. KeyPreview, set in the designer, lets the
            // form see this before the focused control does, and SuppressKeyPress stops the key
            // from reaching that control.
            if (e.KeyCode == Keys.T && e.Modifiers == Keys.Control)
            {
                using (FwForm testMenu = new TestForm())
                    testMenu.ShowDialog();
                e.Handled = e.SuppressKeyPress = true;
                return;
            }
        }

        private void AboutButton_Click(object sender, EventArgs e)
        {
            // Shift-clicking About shows a hint instead of the About window.
            if (ModifierKeys == Keys.Shift)
            {
                MessageBox.Show("My sources say CTRL+T.", General.TITLE);
                return;
            }
            using (AboutWindow about = new AboutWindow())
                about.ShowDialog();
        }

        private void PlayPauseToggleButton_MouseEnter(object sender, EventArgs e)
        {
            // The hover icon follows Player.IsPlaying at the moment the mouse enters, and
            // MouseLeave restores the matching normal icon.
            PlayPauseToggleButton.Image = Player.IsPlaying ? IconPauseHover : IconPlayHover;
        }

        private void PlayPauseToggleButton_MouseLeave(object sender, EventArgs e)
        {
            PlayPauseToggleButton.Image = Player.IsPlaying ? IconPauseNormal : IconPlayNormal;
        }

        private void StopButton_MouseEnter(object sender, EventArgs e)
        {
            StopButton.Image = IconStopHover;
        }

        private void StopButton_MouseLeave(object sender, EventArgs e)
        {
            StopButton.Image = IconStopNormal;
        }
        #endregion

        /// <summary>
        /// Replaces the playlist with this single file, then simulates a click, so the usual checks
        /// apply: with no soundfont the warning appears, and if Player.IsPlaying is true the click
        /// pauses instead of playing.
        /// </summary>
        public void SetMidi(string filename)
        {
            Player.ClearMidis();
            Player.AddMidi(new Midi(filename));
            PlayPauseToggleButton.PerformClick();
        }

        /// <summary>
        /// Replaces all soundfonts with this one and does not start playback.
        /// </summary>
        public void SetSoundFont(string filename)
        {
            Player.ClearSoundFonts();
            Player.AddSoundFont(new SoundFont(filename));
        }

        /// <summary>
        /// Acts only on leaf nodes. Example: directory "C:\Midis", FullPath "Rock\song" and ext
        /// "mid" give "C:\Midis\Rock\song.mid".
        /// </summary>
        private void HandleOpenButton(string directory, TreeNode node, string ext, Action<string> set)
        {
            if (string.IsNullOrEmpty(directory) ||
                node == null ||
                node.Nodes.Count > 0) return;

            set?.Invoke(Path.Combine(directory, node.FullPath) + '.' + ext);
        }

        private delegate void ExportHandler(PlayerUI form, EncoderSettings settings);
        /// <summary>
        /// Runs on a background thread so encoding does not block the UI. IsBackground means the
        /// thread does not keep the process alive after the window closes.
        /// </summary>
        private ExportHandler exportHandler = new ExportHandler((f, s) =>
        {
            new Thread(() =>
            {
                try
                {
                    f.PerformInvoke(_ =>
                    {
                        f.ExportButton.Text = "...";
                        f.ExportButton.Enabled = false;
                    });
                    // s.Mode.Value is safe here because ExportButton_Click returns early when Mode
                    // is null.
                    Player.Current.Export(s.Filename, s.Mode.Value);
                }
                catch (EncoderException ex)
                {
                    // A message naming an .exe is checked for "oggenc" before "lame". A match
                    // offers a download page through MissingExe; any other encoder error is shown
                    // as is. These calls run on the export thread.
                    if (ex.Message.Contains(".exe"))
                    {
                        if (ex.Message.Contains("oggenc"))
                        {
                            f.MissingExe(General.OGG_ENCODER);
                            return;
                        }
                        if (ex.Message.Contains("lame"))
                        {
                            f.MissingExe(General.MP3_ENCODER);
                            return;
                        }
                    }
                    MessageBox.Show(ex.Message, General.TITLE);
                    return;
                }
                finally
                {
                    // The finally block also runs after the returns in the catch, so the button is
                    // re-enabled on every path.
                    f.PerformInvoke(_ =>
                    {
                        f.ExportButton.Text = "Export";
                        f.ExportButton.Enabled = true;
                    });
                }
            })
            { IsBackground = true }.Start();
        });

        /// <summary>
        /// Flow: require a midi and a soundfont, pick a mode, confirm the mp3 or ogg encoder file
        /// exists, pick a destination, then start the export.
        /// </summary>
        private void ExportButton_Click(object sender, EventArgs e)
        {
            if(Player.Playlist.Count < 1 || Player.SoundFonts.Count < 1)
            {
                MessageBox.Show("Load a Midi and Soundfont first.", General.TITLE);
                return;
            }

            EncoderSettings settings = new EncoderSettings();
            using (ExportSelection selector = new ExportSelection(settings))
            {
                // The main form is disabled while the selector is open and re-enabled once it
                // closes.
                Enabled = false;
                selector.ShowDialog();
                Enabled = true;
            }

            // A null Mode after the dialog closes means no format was chosen, so nothing is
            // exported.
            if (settings.Mode == null)
                return;

            // Wav needs no external encoder, so only mp3 and ogg are checked here.
            switch (settings.Mode)
            {
                case EncoderMode.Mp3:
                    if (!File.Exists(General.MP3_ENCODER))
                    {
                        MissingExe(General.MP3_ENCODER);
                        return;
                    }
                    break;

                case EncoderMode.Ogg:
                    if (!File.Exists(General.OGG_ENCODER))
                    {
                        MissingExe(General.OGG_ENCODER);
                        return;
                    }
                    break;
            }

            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Title = "Select a destination...";
                // Filter and DefaultExt are matched to the mode so the saved file gets the right
                // extension.
                switch (settings.Mode.Value)
                {
                    case EncoderMode.Wav:
                        dialog.Filter = "wav Audio|*.wav";
                        dialog.DefaultExt = "wav";
                        break;
                    case EncoderMode.Ogg:
                        dialog.Filter = "ogg Audio|*.ogg";
                        dialog.DefaultExt = "ogg";
                        break;
                    case EncoderMode.Mp3:
                        dialog.Filter = "mp3 Audio|*.mp3";
                        dialog.DefaultExt = "mp3";
                        break;
                }

                if (dialog.ShowDialog() != DialogResult.OK)
                    return;

                settings.Filename = dialog.FileName;
            }


            // Called from the UI thread, this runs the handler at once; it only starts the export
            // thread, so it returns quickly.
            Invoke(exportHandler, this, settings);
            
        }

        private void MissingExe(string filename)
        {
            string link = string.Empty;
            // Only the two known encoder names have download pages; any other name returns without
            // a prompt.
            switch(filename)
            {
                case General.OGG_ENCODER:
                    link = Urls.OGG_ENCODER_DL_PAGE;
                    break;
                case General.MP3_ENCODER:
                    link = Urls.MP3_ENCODER_DL_PAGE;
                    break;
                default:
                    return;
            }

            if (!string.IsNullOrEmpty(link) && MessageBox.Show(string.Format("{0} is missing\r\nDo you want to open a browser window to download the missing file?", filename), General.TITLE, MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                // Process.Start with a URL opens it through the shell's default handler.
                Process.Start(link);
            }
        }

        private void ReverbChorusToggle_CheckedChanged(object sender, EventArgs e)
        {
            // The designer sets Checked before attaching this handler, so it runs only on later
            // changes, not at startup.
            Player.Effects = ReverbChorusToggle.Checked;
        }

        private void RepeatTrackToggle_CheckedChanged(object sender, EventArgs e)
        {
            // Checked repeats the current track; unchecked disables repeat.
            Player.RepeatMode = RepeatTrackToggle.Checked ? PlayerRepeat.Track : PlayerRepeat.Disabled;
        }
    }
}
