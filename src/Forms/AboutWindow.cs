/*
 * Builds a fixed-size About dialog that shows the program title and version and one clickable link
 * per credit. Each credit string is split on '|' into the link text and the target that
 * Process.Start opens on click.
 */
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace MidiPlayer.Forms
{
    public sealed class AboutWindow : FwForm
    {
        private const int DIALOG_WIDTH = 300;
        private const int LINK_HEIGHT = 20;
        private const int LINK_OFFSET = 52;

        private readonly string[] Credits = new string[] {
            Urls.CREDIT_URL_MIRORIA,
            Urls.CREDIT_URL_UN4SEEN,
            Urls.CREDIT_URL_RADIO42,
            Urls.CREDIT_URL_FAMFAMFAM,
        };

        public AboutWindow()
        {
            // The height fits the links: with the four credits, 52 + 20 × 4 + 10 = 142 pixels.
            ClientSize = new Size(DIALOG_WIDTH, LINK_OFFSET + LINK_HEIGHT * this.Credits.Length + 10);
            PreventResizeEntirely(alsoPreventMinimising: true);
            FormBorderStyle = FormBorderStyle.FixedSingle;

            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "About";
            this.Controls.Add(new Label {
                AutoSize = true,
                Location = new Point(8, 8),
                Text = General.TITLE + " " + Program.Version,
            });
            this.Controls.Add(new Label {
                AutoSize = true,
                Location = new Point(8, 30),
                Text = "Credits:",
            });

            for (int i = 0; i < this.Credits.Length; i++) {
                string[] credit = this.Credits[i].Split('|');
                var link = new LinkLabel {
                    AutoSize = true,
                    Location = new Point(16, LINK_OFFSET + LINK_HEIGHT * i),
                    Text = credit[0],
                };
                // credit is declared inside the loop, so each handler keeps its own text and
                // target pair.
                link.LinkClicked += (s, e) => Process.Start(credit[1]);
                this.Controls.Add(link);
            }
        }
    }
}
