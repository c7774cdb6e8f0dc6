/*
 * Shows a fixed-size export dialog with one button per encoder name. Clicking a button writes the
 * matching EncoderMode into the caller's EncoderSettings object and closes the dialog. The caller
 * reads the chosen mode from that same object afterwards. If the dialog is closed any other way,
 * Mode keeps whatever value it already had.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MidiPlayer.Resources;

namespace MidiPlayer.Forms
{
    public sealed class ExportSelection : FwForm
    {
        private readonly EncoderSettings Settings;
        private const int DIALOG_WIDTH = 300;
        private const int BUTTON_HEIGHT = 40;
        private const int BUTTON_SPACING = 5;
        private const int BUTTON_OFFSET = 20;

        /// <summary>
        /// One image is shared by every button, and it is disposed only with the form.
        /// </summary>
        private readonly Image IconArrowRight = ResourceLoader.LoadImage("Silk.arrow_right", ImageType.Png);
        private readonly string[] EncoderNames = new string[] {
            "Encode as OGG",
            "Encode as MP3 (using LAME)",
            "Encode as WAV",
        };

        protected override void Dispose(bool disposing)
        {
            IconArrowRight?.Dispose();
            base.Dispose(disposing);
        }

        public ExportSelection(EncoderSettings settings)
        {
            this.Settings = settings ?? throw new ArgumentNullException(nameof(settings));

            // The height allows 45 pixels per entry plus 10. With three names this gives 145, and
            // the last button ends at 20 + 40 * 2 + 40 = 140.
            ClientSize = new Size(DIALOG_WIDTH, 45 * this.EncoderNames.Length + 10);
            // This must come after ClientSize is set, because it locks the window to its current
            // size.
            PreventResizeEntirely(alsoPreventMinimising: true);
            FormBorderStyle = FormBorderStyle.FixedSingle;

            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Export";
            this.Controls.Add(new Label {
                AutoSize = true,
                Location = new Point(8, 8),
                Text = "Select a file format to export the file as...",
            });

            int width = this.ClientSize.Width - 10;
            for (int i = 0; i < this.EncoderNames.Length; i++) {
                string text = this.EncoderNames[i];
                // Each handler needs its own copy of the index. Capturing i directly would leave
                // every handler seeing 3, which matches no case.
                int id = i;
                var btn = new Button { 
                    Anchor = AnchorStyles.Bottom | AnchorStyles.Right, 
                    Size = new Size(width, BUTTON_HEIGHT),
                    Location = new Point(4, BUTTON_OFFSET + BUTTON_HEIGHT * i),
                    Text = text,
                    TabIndex = i,
                    Image = this.IconArrowRight,
                    ImageAlign = ContentAlignment.MiddleLeft,
                    TextAlign = ContentAlignment.MiddleLeft,
                    TextImageRelation = TextImageRelation.ImageBeforeText,
                };

                btn.Click += (s, e) => {
                    // The case numbers must follow the order of EncoderNames.
                    switch (id) {
                        case 0: this.Settings.Mode = EncoderMode.Ogg; break;
                        case 1: this.Settings.Mode = EncoderMode.Mp3; break;
                        case 2: this.Settings.Mode = EncoderMode.Wav; break;
                    }

                    this.Close();
                };

                btn.MouseEnter += (s, e) => {
                    this.Cursor = Cursors.Hand;
                };

                btn.MouseLeave += (s, e) => {
                    this.Cursor = Cursors.Default;
                };

                this.Controls.Add(btn);
            }
        }
    }
}
