/*
 * Holds shared constants: the changelog file name, the application title and encoder executable
 * names.
 */
using System.Windows.Forms;

namespace MidiPlayer {
    public static class General {
        public const string CHANGELOG_FILE = "changelog.txt";
        public const string TITLE = "Midi Player";

        public const string OGG_ENCODER = "oggenc2.exe";
        public const string MP3_ENCODER = "lame.exe";
    }
}
