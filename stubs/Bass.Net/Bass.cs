// Stand-in for BASS and BASS.NET (not served by any registry). BASS is a renderer and a sound device and is not
// rebuilt: no sound is made; a playing channel only runs its clock, at the rate its FREQ attribute sets.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Un4seen.Bass.AddOn.Enc;
using Un4seen.Bass.AddOn.Midi;

namespace Un4seen.Bass
{
    public enum BASSInit
    {
        BASS_DEVICE_DEFAULT = 0
    }

    [Flags]
    public enum BASSFlag
    {
        BASS_DEFAULT = 0,
        BASS_SAMPLE_FLOAT = 1,
        BASS_STREAM_DECODE = 2,
        BASS_MIDI_NOFX = 4
    }

    public enum BASSAttribute
    {
        BASS_ATTRIB_FREQ,
        BASS_ATTRIB_VOL
    }

    public enum BASSActive
    {
        BASS_ACTIVE_STOPPED,
        BASS_ACTIVE_PLAYING,
        BASS_ACTIVE_PAUSED
    }

    public static class BassNet
    {
        /// <summary>Takes the registration; checks nothing and unlocks nothing.</summary>
        public static void Registration(string email, string registrationKey)
        {
        }
    }

    /// <summary>A stream (or an opened SoundFont): its length, format and clock.</summary>
    internal sealed class Channel
    {
        public double Length;
        public int Frequency;
        public BASSFlag Flags;
        public float Rate;
        public float Volume = 1f;
        public BASSActive State = BASSActive.BASS_ACTIVE_STOPPED;
        public double Anchor;
        public readonly Stopwatch Clock = new Stopwatch();
        public BASS_MIDI_FONT[] Fonts = new BASS_MIDI_FONT[0];
        public readonly List<BaseEncoder> Encoders = new List<BaseEncoder>();

        public int FrameBytes => 2 * (Flags.HasFlag(BASSFlag.BASS_SAMPLE_FLOAT) ? 4 : 2);

        public double Position => (State == BASSActive.BASS_ACTIVE_PLAYING)
            ? Math.Min(Length, Anchor + Clock.Elapsed.TotalSeconds * Rate / Frequency)
            : Anchor;

        public void SetState(BASSActive state)
        {
            Anchor = Position;
            State = state;
            Clock.Restart();
        }

        public long Bytes(double seconds) => (long)(seconds * Frequency) * FrameBytes;
    }

    public static class Bass
    {
        private static readonly Dictionary<int, Channel> Channels = new Dictionary<int, Channel>();
        private static int LastHandle;

        internal static int Add(Channel channel)
        {
            lock (Channels)
            {
                Channels.Add(++LastHandle, channel);
                return LastHandle;
            }
        }

        /// <summary>Finds a channel; a playing one that has reached its end is STOPPED, as BASS stops it there.</summary>
        internal static Channel Get(int handle)
        {
            Channel channel;
            lock (Channels) Channels.TryGetValue(handle, out channel);
            if (channel != null)
                lock (channel)
                    if (channel.State == BASSActive.BASS_ACTIVE_PLAYING && channel.Position >= channel.Length)
                        channel.SetState(BASSActive.BASS_ACTIVE_STOPPED);
            return channel;
        }

        /// <summary>
        /// Always reports success without opening a device; the real BASS_Init initialises the
        /// output device and returns false when it cannot.
        /// </summary>
        public static bool BASS_Init(int device, int freq, BASSInit flags, IntPtr win) => true;

        /// <summary>
        /// Keeps every channel in the table; the real BASS_Free also frees all the streams and
        /// other resources of the device.
        /// </summary>
        public static bool BASS_Free() => true;

        public static bool BASS_StreamFree(int handle)
        {
            lock (Channels) return Channels.Remove(handle);
        }

        public static long BASS_ChannelGetLength(int handle)
        {
            var channel = Get(handle);
            return (channel == null) ? -1 : channel.Bytes(channel.Length);
        }

        public static long BASS_ChannelGetPosition(int handle)
        {
            var channel = Get(handle);
            if (channel == null) return -1;
            lock (channel) return channel.Bytes(channel.Position);
        }

        public static double BASS_ChannelBytes2Seconds(int handle, long pos)
        {
            var channel = Get(handle);
            return (channel == null || pos < 0) ? -1 : (double)pos / (channel.Frequency * channel.FrameBytes);
        }

        public static bool BASS_ChannelSetPosition(int handle, double seconds)
        {
            var channel = Get(handle);
            if (channel == null) return false;
            lock (channel)
            {
                // Clamps a position outside 0 to the length and still returns true, where the real
                // call fails with BASS_ERROR_POSITION for a position past the end.
                channel.Anchor = Math.Max(0, Math.Min(channel.Length, seconds));
                channel.Clock.Restart();
            }
            return true;
        }

        /// <summary>
        /// Plays decode channels too; the real BASS_ChannelPlay refuses a channel made with
        /// BASS_STREAM_DECODE.
        /// </summary>
        public static bool BASS_ChannelPlay(int handle, bool restart)
        {
            var channel = Get(handle);
            if (channel == null) return false;
            lock (channel)
            {
                if (restart) channel.Anchor = 0;
                if (channel.State != BASSActive.BASS_ACTIVE_PLAYING) channel.SetState(BASSActive.BASS_ACTIVE_PLAYING);
            }
            return true;
        }

        public static bool BASS_ChannelPause(int handle) => SetState(handle, BASSActive.BASS_ACTIVE_PAUSED);

        public static bool BASS_ChannelStop(int handle) => SetState(handle, BASSActive.BASS_ACTIVE_STOPPED);

        private static bool SetState(int handle, BASSActive state)
        {
            var channel = Get(handle);
            if (channel == null) return false;
            lock (channel) channel.SetState(state);
            return true;
        }

        /// <summary>PLAYING while the clock runs and the end is not reached, then STOPPED.</summary>
        public static BASSActive BASS_ChannelIsActive(int handle) => Get(handle)?.State ?? BASSActive.BASS_ACTIVE_STOPPED;

        public static bool BASS_ChannelGetAttribute(int handle, BASSAttribute attrib, ref float value)
        {
            var channel = Get(handle);
            if (channel == null) return false;
            value = (attrib == BASSAttribute.BASS_ATTRIB_FREQ) ? channel.Rate : channel.Volume;
            return true;
        }

        public static bool BASS_ChannelSetAttribute(int handle, BASSAttribute attrib, float value)
        {
            var channel = Get(handle);
            if (channel == null) return false;
            lock (channel)
            {
                if (attrib == BASSAttribute.BASS_ATTRIB_VOL)
                {
                    channel.Volume = value;
                    return true;
                }
                channel.Anchor = channel.Position;
                channel.Clock.Restart();
                channel.Rate = value;
            }
            return true;
        }

        /// <summary>Sets the flags in mask to those of flags; returns the channel's flags.</summary>
        public static BASSFlag BASS_ChannelFlags(int handle, BASSFlag flags, BASSFlag mask)
        {
            var channel = Get(handle);
            if (channel == null) return (BASSFlag)(-1);
            // Any flag in mask can change here, BASS_SAMPLE_FLOAT and BASS_STREAM_DECODE included;
            // the real call changes only the flags it documents as changeable.
            channel.Flags = (channel.Flags & ~mask) | (flags & mask);
            return channel.Flags;
        }
    }
}
