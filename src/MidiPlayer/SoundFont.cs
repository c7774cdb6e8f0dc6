/*
 * Opens a SoundFont through BASSMIDI under its full path and keeps the handle; ToFont pairs that
 * handle with Bank and Preset as the BASS_MIDI_FONT a stream takes, and Dispose frees a nonzero
 * handle and then zeroes it, so a second call does nothing.
 */
using System;
using Un4seen.Bass.AddOn.Midi;

namespace MidiPlayer
{
    public sealed class SoundFont : IDisposable
    {
        private int Handle;

        public string Path { get; private set; }
        public int Bank { get; set; } = 0;

        /// <summary>
        /// -1 uses all the presets of the font.
        /// </summary>
        public int Preset { get; set; } = -1;

        public SoundFont(string filename)
        {
            Path = System.IO.Path.GetFullPath(filename);
            Handle = BassMidi.BASS_MIDI_FontInit(Path);
        }

        public BASS_MIDI_FONT ToFont()
        {
            return (new BASS_MIDI_FONT(Handle, Preset, Bank));
        }

        public void Dispose()
        {
            if (Handle != 0) BassMidi.BASS_MIDI_FontFree(Handle);
            Handle = 0;
        }
    }
}
