/*
 * Builds a form with four tree selection panels laid out left to right: MIDI files, SoundFont
 * files, no source at all, and a fixed directory path. Each button callback receives its panel and
 * reads SelectedItem when clicked, so it does not need the panel variable. The first button added
 * to a panel becomes its main button, which double-clicking or pressing Enter on a leaf node also
 * fires.
 */
using System.Drawing;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using MidiPlayer.Resources;
using MidiPlayer.Forms.Controls;

namespace MidiPlayer.Forms {
    public class TestForm : FwForm {
        /// <summary>
        /// The buttons use these images, so they must stay alive until the form itself is disposed.
        /// </summary>
        readonly Image IconPlayButtonNormal = ResourceLoader.LoadImage("Silk.control_play", ImageType.Png);
        readonly Image IconPauseButtonNormal = ResourceLoader.LoadImage("Silk.control_pause", ImageType.Png);
        readonly Image IconStopButtonNormal = ResourceLoader.LoadImage("Silk.control_stop", ImageType.Png);
        readonly Image IconPlayButtonHover = ResourceLoader.LoadImage("Silk.control_play_blue", ImageType.Png);
        readonly Image IconPauseButtonHover = ResourceLoader.LoadImage("Silk.control_pause_blue", ImageType.Png);
        readonly Image IconStopButtonHover = ResourceLoader.LoadImage("Silk.control_stop_blue", ImageType.Png);
        readonly Image IconRefresh = ResourceLoader.LoadImage("Silk.arrow_refresh", ImageType.Png);
        readonly Image IconMusic = ResourceLoader.LoadImage("Silk.music", ImageType.Png);
        readonly Image IconInfo = ResourceLoader.LoadImage("Silk.information", ImageType.Png);

        /// <summary>
        /// Releases each icon before base disposal; the null-conditional calls skip any field left
        /// null.
        /// </summary>
        protected override void Dispose(bool disposing) {
            IconPlayButtonNormal?.Dispose();
            IconPauseButtonNormal?.Dispose();
            IconStopButtonNormal?.Dispose();
            IconPlayButtonHover?.Dispose();
            IconPauseButtonHover?.Dispose();
            IconStopButtonHover?.Dispose();
            IconRefresh?.Dispose();
            IconMusic?.Dispose();
            IconInfo?.Dispose();

            base.Dispose(disposing);
        }

        public TestForm() {


            // The source is a lambda, so the directory is read again on each Refresh, not just
            // here.
            var midiTreeSelection = new TreeSelectionPanel(() => FileTreeSelectionItem.FromPath(Directories.Midis, "*.mid"));

            // This becomes the main button despite passing false, because it is the first added.
            // HasChildren == false holds only for a selected leaf, since a null SelectedItem
            // yields null.
            midiTreeSelection.AddButton("OpenButton", "Open", IconPlayButtonNormal, p => {
                if (p.SelectedItem?.HasChildren == false)
                    MessageBox.Show(p.SelectedItem?.Name ?? "Nothing selected.");
            }, false);

            midiTreeSelection.AddButton("BrowseButton", "Browse to Folder", IconPlayButtonHover, p => {
                using (var folderDialog = new FolderBrowserDialog() {
                    ShowNewFolderButton = false
                }) {
                    if (folderDialog.ShowDialog() != DialogResult.OK)
                        return;
                    MessageBox.Show(folderDialog.SelectedPath);
                }
            }, false);

            midiTreeSelection.AddButton("OpenInExplorer", "Open in Explorer", IconPauseButtonNormal, p => {
                // SelectedItem.Name is used as the filesystem path, and the existence check stops
                // Explorer from starting for a name that is not on disk.
                if (p.SelectedItem != null && (File.Exists(p.SelectedItem.Name) || Directory.Exists(p.SelectedItem.Name)))
                    Process.Start("explorer.exe", "/select, \"" + p.SelectedItem.Name + "\"");
            }, false);

            // Each AddButton call moves the next slot down by the 30-pixel button height, so these
            // ten identical buttons stack below the earlier ones.
            for (int i = 0; i < 10; ++i)
                midiTreeSelection.AddButton("RefreshButton", "Refresh", IconPauseButtonHover, p => {
                    p.Refresh();
                }, false);

            Controls.Add(midiTreeSelection);


            // With the default 246-pixel width and the first panel at X 0, this panel starts at X
            // 246, the next at 492 and the last at 738.
            var sf2TreeSelection = new TreeSelectionPanel(() => FileTreeSelectionItem.FromPath(Directories.SoundFonts, "*.sf2")) {
                Location = new Point(midiTreeSelection.Width + midiTreeSelection.Location.X, 0)
            };

            sf2TreeSelection.AddButton("OpenButton", "Open", IconStopButtonNormal, p => {
                if (p.SelectedItem?.HasChildren == false)
                    MessageBox.Show(p.SelectedItem?.Name ?? "Nothing selected.");
            }, false);

            sf2TreeSelection.AddButton("OpenInExplorer", "Open in Explorer", IconStopButtonHover, p => {
                if (p.SelectedItem != null && (File.Exists(p.SelectedItem.Name) || Directory.Exists(p.SelectedItem.Name)))
                    Process.Start("explorer.exe", "/select, \"" + p.SelectedItem.Name + "\"");
            }, false);

            for (int i = 0; i < 10; ++i)
                sf2TreeSelection.AddButton("RefreshButton", "Refresh", IconRefresh, p => {
                    p.Refresh();
                }, false);

            Controls.Add(sf2TreeSelection);


            // A null source makes Refresh skip loading, so this tree stays empty and disabled.
            var emptyTreeSelection = new TreeSelectionPanel(null) {
                Location = new Point(sf2TreeSelection.Width + sf2TreeSelection.Location.X, 0)
            };

            for (int i = 0; i < 10; ++i)
                emptyTreeSelection.AddButton("OpenButton", "Open", IconMusic, p => {
                    if (p.SelectedItem?.HasChildren == false)
                        MessageBox.Show(p.SelectedItem?.Name ?? "Nothing selected.");
                }, false);


            Controls.Add(emptyTreeSelection);


            var buggyTreeSelection = new TreeSelectionPanel(() => FileTreeSelectionItem.FromPath("T:\\Does\\Not\\Exist", "*")) {
                Location = new Point(emptyTreeSelection.Width + emptyTreeSelection.Location.X, 0)
            };

            for (int i = 0; i < 10; ++i)
                buggyTreeSelection.AddButton("OpenButton", "Open", IconInfo, p => {
                    if (p.SelectedItem?.HasChildren == false)
                        MessageBox.Show(p.SelectedItem?.Name ?? "Nothing selected.");
                }, false);

            Controls.Add(buggyTreeSelection);
        }
    }
}
