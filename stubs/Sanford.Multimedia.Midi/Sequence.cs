// Stand-in for the Sanford MIDI toolkit (not served by any registry): a standard MIDI file read through NAudio.Midi.
using System.Collections.Generic;
using System.Linq;
using NAudio.Midi;

namespace Sanford.Multimedia.Midi
{
    public class Track
    {
        internal readonly List<MidiEvent> Events = new List<MidiEvent>();

        public IEnumerable<MidiEvent> Iterator() => Events;
    }

    public class Sequence
    {
        private readonly List<Track> tracks = new List<Track>();

        /// <summary>Tempo changes: (tick, microseconds per quarter note), by tick.</summary>
        private readonly List<KeyValuePair<int, int>> tempos = new List<KeyValuePair<int, int>>();
        private readonly int division;

        /// <summary>Reads a standard MIDI file; throws when the file is not one.</summary>
        public Sequence(string fileName)
        {
            var file = new MidiFile(fileName, false);
            division = file.DeltaTicksPerQuarterNote;
            for (int t = 0; t < file.Tracks; t++)
            {
                var track = new Track();
                foreach (var e in file.Events[t])
                {
                    int tick = (int)e.AbsoluteTime;
                    if (e is TempoEvent tempo)
                        tempos.Add(new KeyValuePair<int, int>(tick, tempo.MicrosecondsPerQuarterNote));
                    // Meta events keep their bytes only when NAudio reads them as text events, so
                    // a tempo or other meta message carries none, and system exclusive events are
                    // dropped; the real toolkit keeps the bytes of each meta message and keeps
                    // system exclusive messages.
                    if (e is MetaEvent meta)
                        track.Events.Add(new MidiEvent(tick, new MetaMessage((MetaType)meta.MetaEventType, (meta as TextEvent)?.Data ?? new byte[0])));
                    else if ((int)e.CommandCode < 0xF0)
                    {
                        int raw = e.GetAsShortMessage();
                        track.Events.Add(new MidiEvent(tick, new ChannelMessage((ChannelCommand)(raw & 0xF0), raw & 0x0F, (raw >> 8) & 0x7F, (raw >> 16) & 0x7F)));
                    }
                }
                tracks.Add(track);
            }
            tempos.Sort((a, b) => a.Key.CompareTo(b.Key));
        }

        public int Count => tracks.Count;

        public Track this[int index] => tracks[index];

        /// <summary>The length in ticks: the tick of the last event.</summary>
        public int GetLength() => tracks.Select(t => t.Events.Count > 0 ? t.Events[t.Events.Count - 1].AbsoluteTicks : 0).DefaultIfEmpty(0).Max();

        internal long TicksToMicroseconds(int ticks)
        {
            double us = 0;
            int tick = 0, tempo = 500000;
            foreach (var change in tempos.TakeWhile(c => c.Key < ticks))
            {
                us += (double)(change.Key - tick) * tempo / division;
                tick = change.Key;
                tempo = change.Value;
            }
            return (long)(us + (double)(ticks - tick) * tempo / division);
        }

        internal int MicrosecondsToTicks(long microseconds)
        {
            double us = 0;
            int tick = 0, tempo = 500000;
            foreach (var change in tempos)
            {
                double next = us + (double)(change.Key - tick) * tempo / division;
                if (next > microseconds) break;
                us = next;
                tick = change.Key;
                tempo = change.Value;
            }
            return tick + (int)((microseconds - us) * division / tempo);
        }
    }
}
