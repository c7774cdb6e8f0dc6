// Stand-in for the Sanford MIDI toolkit (not served by any registry): plays a Sequence's channel messages at their times.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace Sanford.Multimedia.Midi
{
    public class Sequencer : IDisposable
    {
        private readonly object gate = new object();
        private readonly Stopwatch clock = new Stopwatch();
        private readonly ManualResetEvent stopSignal = new ManualResetEvent(false);
        private readonly HashSet<KeyValuePair<int, int>> soundingNotes = new HashSet<KeyValuePair<int, int>>();
        private Sequence sequence;
        private List<MidiEvent> events = new List<MidiEvent>();
        private Thread thread;
        private int position;
        private long startMicroseconds;

        /// <summary>
        /// Only these two events exist here; the real sequencer also has others, PlayingCompleted
        /// among them. Nothing marks the end: once the last message is sent the play thread ends,
        /// but the thread field stays set, so Position keeps following the clock up to the length.
        /// </summary>
        public event EventHandler<ChannelMessageEventArgs> ChannelMessagePlayed;
        public event EventHandler<StoppedEventArgs> Stopped;

        public Sequence Sequence
        {
            get => sequence;
            set
            {
                Stop();
                sequence = value;
                position = 0;
                // Only channel messages are played; meta and system exclusive messages, which the
                // real sequencer also reports through its events, are skipped.
                events = Enumerable.Range(0, value?.Count ?? 0).SelectMany(i => value[i].Iterator())
                    .Where(e => e.MidiMessage is ChannelMessage).OrderBy(e => e.AbsoluteTicks).ToList();
            }
        }

        /// <summary>The position in ticks.</summary>
        public int Position
        {
            get
            {
                lock (gate)
                {
                    if (thread == null) return position;
                    return Math.Min(sequence.GetLength(), sequence.MicrosecondsToTicks(startMicroseconds + clock.ElapsedTicks * 1000000 / Stopwatch.Frequency));
                }
            }
            set
            {
                bool playing = thread != null;
                Stop();
                position = value;
                if (playing) Continue();
            }
        }

        /// <summary>Plays from the beginning.</summary>
        public void Start()
        {
            Stop();
            position = 0;
            Continue();
        }

        /// <summary>Plays from the current position.</summary>
        public void Continue()
        {
            lock (gate)
            {
                if (sequence == null || thread != null) return;
                startMicroseconds = sequence.TicksToMicroseconds(position);
                stopSignal.Reset();
                clock.Restart();
                int from = position;
                thread = new Thread(() => Play(from)) { IsBackground = true };
                thread.Start();
            }
        }

        public void Stop()
        {
            Thread playing;
            lock (gate)
            {
                if (thread == null) return;
                position = Position;
                playing = thread;
                thread = null;
                stopSignal.Set();
            }
            if (playing != Thread.CurrentThread) playing.Join();

            List<ChannelMessage> noteOffs;
            lock (soundingNotes)
            {
                noteOffs = soundingNotes.Select(n => new ChannelMessage(ChannelCommand.NoteOff, n.Key, n.Value, 0)).ToList();
                soundingNotes.Clear();
            }
            Stopped?.Invoke(this, new StoppedEventArgs(noteOffs));
        }

        private void Play(int fromTick)
        {
            foreach (var e in events.Where(e => e.AbsoluteTicks >= fromTick))
            {
                long wait = (sequence.TicksToMicroseconds(e.AbsoluteTicks) - startMicroseconds) / 1000 - clock.ElapsedMilliseconds;
                if (stopSignal.WaitOne((int)Math.Max(0, wait))) return;

                var message = (ChannelMessage)e.MidiMessage;
                var note = new KeyValuePair<int, int>(message.MidiChannel, message.Data1);
                lock (soundingNotes)
                {
                    if (message.Command == ChannelCommand.NoteOn && message.Data2 > 0) soundingNotes.Add(note);
                    else if (message.Command == ChannelCommand.NoteOn || message.Command == ChannelCommand.NoteOff) soundingNotes.Remove(note);
                }
                ChannelMessagePlayed?.Invoke(this, new ChannelMessageEventArgs(message));
            }
        }

        public void Dispose() => Stop();
    }
}
