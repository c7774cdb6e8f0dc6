/*
 * Wraps one BASS MIDI stream created from a file at 44100 Hz, with playback control, position,
 * frequency, volume, effects, SoundFont assignment and export to WAV, MP3 or OGG. StreamPointer is
 * null when creation failed or after disposal; most members then do nothing or report -1 for
 * frequency and volume and zero for times. Export builds a second, decode-only stream from the
 * same file with the current flags, rate and fonts, then runs it through an encoder. Dispose or
 * the finalizer frees the stream once.
 */
using System;
using System.IO;
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Midi;
using Un4seen.Bass.AddOn.Enc;
using Un4seen.Bass.Misc;

namespace MidiPlayer
{
    public sealed class Midi : IDisposable
    {
        /// <summary>
        /// Null means no usable stream: BASS returned 0 on creation, or the object was disposed.
        /// </summary>
        private int? StreamPointer = null;
        private readonly FileInfo FileInfo = null;
        private bool IsDisposed = false;

        public bool IsAlive
        {
            get { return (StreamPointer != null); }
        }

        public float OriginalFrequency { get; private set; }

        public string Path { get; private set; }
        public TimeSpan Duration
        {
            get
            {
                var result = -1.0;
                // The length in bytes is converted to seconds; a non-positive result is reported
                // as TimeSpan.Zero.
                if (StreamPointer != null) result = Bass.BASS_ChannelBytes2Seconds((int)StreamPointer, Bass.BASS_ChannelGetLength((int)StreamPointer));
                return ((result > 0) ? TimeSpan.FromSeconds(result) : TimeSpan.Zero);
            }
        }

        public TimeSpan Position
        {
            get
            {
                var result = -1.0;
                if (StreamPointer != null) result = Bass.BASS_ChannelBytes2Seconds((int)StreamPointer, Bass.BASS_ChannelGetPosition((int)StreamPointer));
                return ((result > 0) ? TimeSpan.FromSeconds(result) : TimeSpan.Zero);
            }
            set
            {
                if (StreamPointer != null) 
                    Bass.BASS_ChannelSetPosition((int)StreamPointer, value.TotalSeconds);
            }
        }

        public float Frequency
        {
            get
            { 
                // -1 stays if there is no stream; otherwise BASS fills the value through the ref
                // argument.
                var result = -1f;
                if (StreamPointer != null)
                    Bass.BASS_ChannelGetAttribute((int)StreamPointer, BASSAttribute.BASS_ATTRIB_FREQ, ref result);
                return (result);
            }
            set
            {
                if (StreamPointer != null) Bass.BASS_ChannelSetAttribute((int)StreamPointer, BASSAttribute.BASS_ATTRIB_FREQ, value);
            }
        }

        public float Volume
        {
            get
            { 
                var result = -1f;
                if (StreamPointer != null)
                    Bass.BASS_ChannelGetAttribute((int)StreamPointer, BASSAttribute.BASS_ATTRIB_VOL, ref result);
                return (result);
            }
            set
            {
                if (StreamPointer != null) Bass.BASS_ChannelSetAttribute((int)StreamPointer, BASSAttribute.BASS_ATTRIB_VOL, value);
            }
        }

        public bool Effects
        {
            // Passing BASS_DEFAULT as both flags and mask changes nothing and just returns the
            // current flags; effects count as on when BASS_MIDI_NOFX is absent.
            get { return ((Bass.BASS_ChannelFlags((int)StreamPointer, BASSFlag.BASS_DEFAULT, BASSFlag.BASS_DEFAULT) & BASSFlag.BASS_MIDI_NOFX) == 0); }
            // The mask limits the change to the NOFX bit: true clears it and false sets it.
            set { if (StreamPointer != null) Bass.BASS_ChannelFlags((int)StreamPointer, (value ? BASSFlag.BASS_DEFAULT : BASSFlag.BASS_MIDI_NOFX), BASSFlag.BASS_MIDI_NOFX); }
        }

        public bool IsPlaying
        {
            get
            {
                return ((StreamPointer != null) && (Bass.BASS_ChannelIsActive((int)StreamPointer) == BASSActive.BASS_ACTIVE_PLAYING));
            }
        }

        public Midi(string filename)
        {
            FileInfo = new FileInfo(filename);
            Path = System.IO.Path.GetFullPath(filename);

            // 44100 is the sample rate requested from BASS; OriginalFrequency records it as the
            // baseline Player.BaseFrequency reports.
            var stream = BassMidi.BASS_MIDI_StreamCreateFile(FileInfo.FullName, 0L, FileInfo.Length, BASSFlag.BASS_DEFAULT, 44100);
            if (stream != 0) StreamPointer = stream;
            OriginalFrequency = 44100f;
        }

        public void Stop()
        {
            if (StreamPointer == null) return;
            Bass.BASS_ChannelStop((int)StreamPointer);
            // Rewinding makes the next Play start from the beginning, since Play resumes rather
            // than restarts.
            Position = TimeSpan.Zero;
        }

        public void Pause()
        {
            if (StreamPointer == null) return;
            Bass.BASS_ChannelPause((int)StreamPointer);
        }

        public void Play()
        {
            if (StreamPointer == null) return;
            Bass.BASS_ChannelPlay((int)StreamPointer, false);
        }

        public void Export(string filename, EncoderMode mode = EncoderMode.Wav)
        {
            if (StreamPointer == null) throw new EncoderException("The midi could not be loaded.");
            // The export stream copies the playing stream's flags, including NOFX, and adds
            // decode-only and float-sample flags. It also uses the current rate truncated to int,
            // so a changed Frequency changes the exported rate.
            var flags = Bass.BASS_ChannelFlags((int)StreamPointer, BASSFlag.BASS_DEFAULT, BASSFlag.BASS_DEFAULT);
            var newStream = BassMidi.BASS_MIDI_StreamCreateFile(FileInfo.FullName, 0L, FileInfo.Length, flags | BASSFlag.BASS_STREAM_DECODE | BASSFlag.BASS_SAMPLE_FLOAT, (int)Frequency);
            // The playing stream's fonts are copied so the export sounds the same as playback.
            var sfonts = BassMidi.BASS_MIDI_StreamGetFonts((int)StreamPointer);
            BassMidi.BASS_MIDI_StreamSetFonts(newStream, sfonts, sfonts.Length);

            BaseEncoder encoder = null;
            switch (mode)
            {
                case EncoderMode.Wav:
                    encoder = new EncoderWAV(newStream);
                    break;
                case EncoderMode.Mp3:
                    // The decode stream is freed before each throw so it is not left allocated.
                    if (!File.Exists(General.MP3_ENCODER)) { Bass.BASS_StreamFree(newStream); throw new EncoderException("lame.exe is required for exporting as MP3."); }
                    encoder = new EncoderLAME(newStream)
                    {
                        LAME_UseVBR = true,
                        LAME_VBRQuality = EncoderLAME.LAMEVBRQuality.VBR_Q0
                    };
                    break;
                case EncoderMode.Ogg:
                    if (!File.Exists(General.OGG_ENCODER)) { Bass.BASS_StreamFree(newStream); throw new EncoderException("oggenc2.exe is required for exporting as OGG."); }
                    encoder = new EncoderOGG(newStream)
                    {
                        OGG_UseQualityMode = true,
                        OGG_Quality = 10
                    };
                    break;
            }

            // Reached when mode matches none of the three cases.
            if (encoder == null) { Bass.BASS_StreamFree(newStream); throw new EncoderException("No valid encoder was found."); }

            encoder.InputFile = null;
            encoder.OutputFile = filename;
            encoder.Start(null, IntPtr.Zero, false);
            // Pulls the decode stream through to its end so the encoder receives every sample;
            // true asks for the stream to be freed afterwards.
            Utils.DecodeAllData(newStream, true);
            encoder.Stop();
            encoder.Dispose();
        }

        /// <summary>
        /// The given fonts replace the stream's current set, converted one by one in their array
        /// order.
        /// </summary>
        public void SetSoundFonts(SoundFont[] sf)
        {
            if (StreamPointer == null) return;
            BASS_MIDI_FONT[] fonts = new BASS_MIDI_FONT[sf.Length];
            for (var i = 0; i < fonts.Length; i++) fonts[i] = sf[i].ToFont();
            
            BassMidi.BASS_MIDI_StreamSetFonts((int)StreamPointer, fonts, fonts.Length);
        }

        ~Midi() { Dispose(false); }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool isDisposing)
        {
            // The flag keeps the stream from being freed twice by Dispose and the finalizer.
            if (IsDisposed) return;
            IsDisposed = true;

            if (StreamPointer != null) Bass.BASS_StreamFree((int)StreamPointer);
            StreamPointer = null;
        }
    }
}
