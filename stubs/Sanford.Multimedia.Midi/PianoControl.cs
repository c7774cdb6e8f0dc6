// Stand-in for the Sanford MIDI toolkit (not served by any registry): a piano keyboard of keys 21 to 108.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Sanford.Multimedia.Midi.UI
{
    public class PianoKeyEventArgs : EventArgs
    {
        public PianoKeyEventArgs(int noteID) { NoteID = noteID; }

        public int NoteID { get; }
    }

    public class PianoControl : Control
    {
        /// <summary>
        /// The key range is fixed at 21 to 108; the real control lets it be changed through its
        /// LowNoteID and HighNoteID properties.
        /// </summary>
        private const int LowNoteID = 21;
        private const int HighNoteID = 108;
        private const int WhiteKeyCount = 52;
        private readonly bool[] keysOn = new bool[128];
        private int pressedKey = -1;

        public event EventHandler<PianoKeyEventArgs> PianoKeyDown;
        public event EventHandler<PianoKeyEventArgs> PianoKeyUp;

        public PianoControl()
        {
            DoubleBuffered = true;
        }

        public Color NoteOnColor { get; set; } = Color.SkyBlue;

        /// <summary>Lights a key on note on and clears it on note off; may be called from any thread.</summary>
        public void Send(ChannelMessage message)
        {
            if (message.Command != ChannelCommand.NoteOn && message.Command != ChannelCommand.NoteOff) return;
            keysOn[message.Data1] = message.Command == ChannelCommand.NoteOn && message.Data2 > 0;
            if (IsHandleCreated) BeginInvoke(new Action(Invalidate));
        }

        private static bool IsBlack(int note) => (0x54A & (1 << (note % 12))) != 0;

        private RectangleF KeyBounds(int note)
        {
            float width = (float)Width / WhiteKeyCount;
            int whites = Enumerable.Range(LowNoteID, note - LowNoteID).Count(n => !IsBlack(n));
            return IsBlack(note)
                ? new RectangleF(whites * width - width / 3, 0, width * 2 / 3, Height * 0.6f)
                : new RectangleF(whites * width, 0, width, Height - 1);
        }

        private int NoteAt(Point point)
        {
            var notes = Enumerable.Range(LowNoteID, HighNoteID - LowNoteID + 1);
            return notes.Where(IsBlack).Concat(notes.Where(n => !IsBlack(n)))
                .Where(n => KeyBounds(n).Contains(point)).DefaultIfEmpty(-1).First();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var notes = Enumerable.Range(LowNoteID, HighNoteID - LowNoteID + 1);
            using (var lit = new SolidBrush(NoteOnColor))
            {
                foreach (int note in notes.Where(n => !IsBlack(n)).Concat(notes.Where(IsBlack)))
                {
                    var key = KeyBounds(note);
                    e.Graphics.FillRectangle(keysOn[note] ? lit : IsBlack(note) ? Brushes.Black : Brushes.White, key);
                    e.Graphics.DrawRectangle(Pens.Black, key.X, key.Y, key.Width, key.Height);
                }
            }
            base.OnPaint(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            pressedKey = NoteAt(e.Location);
            if (pressedKey >= 0)
            {
                keysOn[pressedKey] = true;
                Invalidate();
                PianoKeyDown?.Invoke(this, new PianoKeyEventArgs(pressedKey));
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (pressedKey >= 0)
            {
                keysOn[pressedKey] = false;
                Invalidate();
                PianoKeyUp?.Invoke(this, new PianoKeyEventArgs(pressedKey));
                pressedKey = -1;
            }
            base.OnMouseUp(e);
        }
    }
}
