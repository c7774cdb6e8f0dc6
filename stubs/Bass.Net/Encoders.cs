// Stand-in for BASSenc and its BASS.NET encoders (not served by any registry): the samples that a decode channel
// gives are written as a WAV file, or piped as WAV data into lame.exe / oggenc2.exe from the working folder.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Un4seen.Bass.AddOn.Enc
{
    public delegate void ENCODENOTIFYPROC(int handle, int status, IntPtr user);

    public abstract class BaseEncoder : IDisposable
    {
        private Stream Output;
        private Process Encoder;

        protected BaseEncoder(int channel)
        {
            ChannelHandle = channel;
        }

        public int ChannelHandle { get; }

        /// <summary>null: the samples come from the channel.</summary>
        public string InputFile { get; set; }
        public string OutputFile { get; set; }

        /// <summary>The encoder program and its arguments; null writes the WAV data to OutputFile.</summary>
        protected virtual string Program => null;
        protected virtual string Arguments => null;

        /// <summary>
        /// proc, user and paused are ignored: no notification is ever sent, and encoding never
        /// starts paused.
        /// </summary>
        public bool Start(ENCODENOTIFYPROC proc, IntPtr user, bool paused)
        {
            var channel = Bass.Get(ChannelHandle);
            if (channel == null) return false;

            if (Program == null)
                Output = File.Create(OutputFile);
            else
            {
                Encoder = Process.Start(new ProcessStartInfo(Path.GetFullPath(Program), Arguments) { UseShellExecute = false, RedirectStandardInput = true });
                Output = Encoder.StandardInput.BaseStream;
            }

            // The format always comes from the channel; InputFile is never read.
            bool isFloat = channel.Flags.HasFlag(BASSFlag.BASS_SAMPLE_FLOAT);
            int dataLength = (int)channel.Bytes(channel.Length);
            using (var header = new BinaryWriter(new MemoryStream()))
            {
                header.Write(Encoding.ASCII.GetBytes("RIFF"));
                header.Write(36 + dataLength);
                header.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                header.Write(16);
                header.Write((short)(isFloat ? 3 : 1));
                header.Write((short)2);
                header.Write(channel.Frequency);
                header.Write(channel.Frequency * channel.FrameBytes);
                header.Write((short)channel.FrameBytes);
                header.Write((short)(channel.FrameBytes * 4));
                header.Write(Encoding.ASCII.GetBytes("data"));
                header.Write(dataLength);
                Write(((MemoryStream)header.BaseStream).ToArray(), 44);
            }
            channel.Encoders.Add(this);
            return true;
        }

        internal void Write(byte[] buffer, int count) => Output.Write(buffer, 0, count);

        public bool Stop()
        {
            Bass.Get(ChannelHandle)?.Encoders.Remove(this);
            if (Output == null) return false;
            Output.Dispose();
            Output = null;
            Encoder?.WaitForExit();
            return true;
        }

        public void Dispose()
        {
            Stop();
            Encoder?.Dispose();
        }
    }

    public sealed class EncoderWAV : BaseEncoder
    {
        public EncoderWAV(int channel) : base(channel)
        {
        }
    }

    public sealed class EncoderLAME : BaseEncoder
    {
        public enum LAMEVBRQuality
        {
            /// <summary>
            /// Only VBR_Q0 is defined here; the real enumeration runs from VBR_Q0 to VBR_Q9.
            /// </summary>
            VBR_Q0 = 0
        }

        public EncoderLAME(int channel) : base(channel)
        {
        }

        public bool LAME_UseVBR { get; set; }
        public LAMEVBRQuality LAME_VBRQuality { get; set; }

        protected override string Program => "lame.exe";
        protected override string Arguments => (LAME_UseVBR ? "-V " + (int)LAME_VBRQuality + " " : string.Empty) + "- \"" + OutputFile + "\"";
    }

    public sealed class EncoderOGG : BaseEncoder
    {
        public EncoderOGG(int channel) : base(channel)
        {
        }

        public bool OGG_UseQualityMode { get; set; }
        public int OGG_Quality { get; set; }

        protected override string Program => "oggenc2.exe";
        protected override string Arguments => (OGG_UseQualityMode ? "-q " + OGG_Quality + " " : string.Empty) + "-o \"" + OutputFile + "\" -";
    }
}
