// Stand-in for BASSMIDI and its BASS.NET wrapper (not served by any registry): a MIDI stream's length comes from
// the file's ticks and tempos, read through NAudio.Midi; nothing is synthesised.
using System;
using System.IO;
using System.Linq;
using System.Text;
using NAudio.Midi;

namespace Un4seen.Bass.AddOn.Midi
{
    public struct BASS_MIDI_FONT
    {
        public int font;
        public int preset;
        public int bank;

        public BASS_MIDI_FONT(int font, int preset, int bank)
        {
            this.font = font;
            this.preset = preset;
            this.bank = bank;
        }
    }

    public static class BassMidi
    {
        /// <summary>Opens a SoundFont (a RIFF sfbk file); 0 when it is not one.</summary>
        public static int BASS_MIDI_FontInit(string file)
        {
            var header = new byte[12];
            using (var stream = File.OpenRead(file)) stream.Read(header, 0, header.Length);
            var text = Encoding.ASCII.GetString(header);
            return (text.StartsWith("RIFF") && text.EndsWith("sfbk")) ? Bass.Add(new Channel()) : 0;
        }

        public static bool BASS_MIDI_FontFree(int handle) => Bass.BASS_StreamFree(handle);

        /// <summary>Creates a stream of 2 channels at freq; 0 when the file is not MIDI.</summary>
        public static int BASS_MIDI_StreamCreateFile(string file, long offset, long length, BASSFlag flags, int freq)
        {
            MidiFile midi;
            try { midi = new MidiFile(file, false); }
            catch (Exception) { return 0; }

            var events = Enumerable.Range(0, midi.Tracks).SelectMany(t => midi.Events[t]).ToList();
            long end = events.Select(e => e.AbsoluteTime).DefaultIfEmpty(0).Max();
            double seconds = 0;
            long tick = 0;
            int tempo = 500000;
            foreach (var change in events.OfType<TempoEvent>().Where(e => e.AbsoluteTime < end).OrderBy(e => e.AbsoluteTime))
            {
                seconds += (change.AbsoluteTime - tick) * tempo / 1e6 / midi.DeltaTicksPerQuarterNote;
                tick = change.AbsoluteTime;
                tempo = change.MicrosecondsPerQuarterNote;
            }
            seconds += (end - tick) * tempo / 1e6 / midi.DeltaTicksPerQuarterNote;
            return Bass.Add(new Channel { Length = seconds, Frequency = freq, Rate = freq, Flags = flags });
        }

        public static BASS_MIDI_FONT[] BASS_MIDI_StreamGetFonts(int handle) => Bass.Get(handle)?.Fonts;

        public static bool BASS_MIDI_StreamSetFonts(int handle, BASS_MIDI_FONT[] fonts, int count)
        {
            var channel = Bass.Get(handle);
            if (channel == null) return false;
            channel.Fonts = fonts.Take(count).ToArray();
            return true;
        }
    }
}
