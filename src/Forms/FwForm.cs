/*
 * Gives derived forms a shared window icon, DPI scaling and an 800×450 default client area. It
 * also offers a helper that locks the window to its current size.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MidiPlayer.Resources;

namespace MidiPlayer.Forms
{
    [DesignerCategory("")]
    public abstract class FwForm : Form
    {
        private static readonly Icon WindowIcon = ResourceLoader.LoadIcon("Misc.MidiPlayer");

        /// <summary>
        /// Lets forms that don't derive from this class get the same icon.
        /// </summary>
        public static void Init(Form form)
        {
            form.Icon = FwForm.WindowIcon;
        }

        public FwForm()
        {
            this.Icon = FwForm.WindowIcon;
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(800, 450);
        }

        public void PreventResizeEntirely(bool alsoPreventMinimising = false)
        {
            this.MaximizeBox = false;
            // This uses the outer Size, so calling it before ClientSize is final would lock the
            // wrong size.
            this.MaximumSize = this.MinimumSize = this.Size;

            if (alsoPreventMinimising) {
                this.MinimizeBox = false;
            }
        }
    }
}
