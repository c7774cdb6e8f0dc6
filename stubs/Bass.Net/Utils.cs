// Stand-in for BASS.NET's utilities (not served by any registry).
using System;

namespace Un4seen.Bass.Misc
{
    public static class Utils
    {
        /// <summary>
        /// Feeds every sample of a decode channel to the encoders started on it. Nothing is synthesised: the samples are
        /// silence, their count and format those of the channel.
        /// </summary>
        public static void DecodeAllData(int handle, bool autoFree)
        {
            var channel = Bass.Get(handle);
            if (channel == null) return;

            var buffer = new byte[65536];
            long total = channel.Bytes(channel.Length);
            for (long done = 0; done < total; done += buffer.Length)
            {
                int count = (int)Math.Min(buffer.Length, total - done);
                foreach (var encoder in channel.Encoders.ToArray()) encoder.Write(buffer, count);
            }
            if (autoFree) Bass.BASS_StreamFree(handle);
        }
    }
}
