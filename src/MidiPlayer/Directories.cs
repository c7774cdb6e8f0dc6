/*
 * Exposes the MIDI and SoundFont folder paths stored in the "Directories" section of the shared
 * program config. A getter returns an empty string when the stored path is absent or no longer
 * exists on disk.
 */
using System.IO;
using Index.Configuration;

namespace MidiPlayer
{
    public static class Directories
    {
        /// <summary>
        /// Captured once when the type initializes, so Program.Config must already be set by first
        /// use.
        /// </summary>
        private static readonly IndexConfig Config = Program.Config;

        public const string CONFIG_DIRS = "Directories";
        public const string CONFIG_DIRS_MIDI = "Midis";
        public const string CONFIG_DIRS_SF2 = "SoundFonts";

        public static string Midis
        {
            get
            {
                var dir = Config.Get<string>(CONFIG_DIRS, CONFIG_DIRS_MIDI, null);
                return (Directory.Exists(dir) ? dir : string.Empty);
            }
            set { Config.Set(CONFIG_DIRS, CONFIG_DIRS_MIDI, value); }
        }

        public static string SoundFonts
        {
            get
            {
                var dir = Config.Get<string>(CONFIG_DIRS, CONFIG_DIRS_SF2, null);
                return (Directory.Exists(dir) ? dir : string.Empty);
            }
            set { Config.Set(CONFIG_DIRS, CONFIG_DIRS_SF2, value); }
        }
    }
}
