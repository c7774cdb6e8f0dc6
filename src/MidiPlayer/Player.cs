/*
 * Static playback controller holding the playlist, the SoundFont list and the current Midi.
 * Frequency, volume and effects are remembered here and pushed onto each Midi when it plays. Init
 * must run first: it registers BASS.NET, opens the output device, loads both lists from config and
 * starts a background thread. That thread polls the position, raises update and stop events and
 * handles repeat. Deinit ends the thread, saves both lists and frees BASS.
 */
using System;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using Index.Configuration;
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Midi;

namespace MidiPlayer
{
    public static class Player
    {
        private const string BASS_NET_EMAIL = "registrant@example.com";
        private const string BASS_NET_REG_KEY = "YOUR_BASSNET_REGISTRATION_KEY";
        private const int BASS_DEVICE = -1;
        private const int BASS_FREQUENCY = 44100;
        private const BASSInit BASS_FLAGS = BASSInit.BASS_DEVICE_DEFAULT;

        public const string CONFIG_PLAYER = "Player";
        public const string CONFIG_PLAYER_MIDI_LIST = "Midis";
        public const string CONFIG_PLAYER_SF2_LIST = "SoundFonts";
        /// <summary>
        /// With "{0}" the list keys are plain indices: "0", "1", "2" and so on.
        /// </summary>
        public const string CONFIG_PLAYER_MIDI_INDEX = "{0}";
        public const string CONFIG_PLAYER_SF2_INDEX = "{0}";

        private static IndexConfig Config
        {
            get { return (Program.Config); }
        }

        const int POSITION_CHECK_INTERVAL = 50;

        public static Midi Current { get; private set; } = null;

        public static bool IsPlaying
        {
            get { return ((Current != null) && (Current.IsAlive) && (Current.IsPlaying)); }
        }

        public static PlayerRepeat RepeatMode { get; set; } = PlayerRepeat.Disabled;

        public static float BaseFrequency
        {
            // With no current track this falls back to the 44100 Hz device rate.
            get { return ((Current != null) ? Current.OriginalFrequency : Player.BASS_FREQUENCY); }
        }

        public static float Frequency
        {
            get { return (FrequencyValue); }
            // The value is kept even with no current track, so Play applies it to the next one.
            set
            {
                FrequencyValue = value;
                if (Current != null) Current.Frequency = value;
            }
        }

        public static float Volume
        {
            get { return (VolumeValue); }
            set
            {
                VolumeValue = value;
                if (Current != null) Current.Volume = value;
            }
        }

        public static TimeSpan Duration
        {
            get { return ((Current != null) ? Current.Duration : TimeSpan.Zero); }
        }

        public static TimeSpan Position
        {
            get { return ((Current != null) ? Current.Position : TimeSpan.Zero); }
            set { if (Current != null) Current.Position = value; }
        }

        /// <summary>
        /// -1 means not yet known; the first Play adopts the stream's own value instead of
        /// overwriting it.
        /// </summary>
        private static float FrequencyValue = -1f;
        private static float VolumeValue = -1f;
        private static TimeSpan LastPosition = TimeSpan.Zero;
        private static bool EffectsValue = true;

        public static bool Effects
        {
            get { return (EffectsValue); }
            set
            {
                EffectsValue = value;
                if (Current != null) Current.Effects = value;
            }
        }

        public static event Action<Midi> OnPlay;
        public static event Action<Midi> OnPause;
        public static event Action<Midi> OnStop;
        public static event Action<Midi> OnPositionUpdate;
        public static event Action<Midi> OnMidiAdd;
        public static event Action<Midi> OnMidiRemove;
        public static event Action<Midi> OnCurrentChange;

        public static event Action<SoundFont> OnSoundFontAdd;
        public static event Action<SoundFont> OnSoundFontRemove;
        public static readonly List<Midi> Playlist = new List<Midi>();
        public static readonly List<SoundFont> SoundFonts = new List<SoundFont>();

        private static Thread PositionUpdateThread = null;

        public static void Init()
        {
            /* REGISTER BASSnet */
            BassNet.Registration(BASS_NET_EMAIL, BASS_NET_REG_KEY);

            /* INITIALIZE THE AUDIO DEVICE */
            SetDevice(BASS_DEVICE, BASS_FREQUENCY);

            /* LOAD MIDI PLAYLIST AND SOUNDFONTS FROM CONFIG */
            DataLoad();

            /* UPDATE THE POSITION OF THE TRACK 20 TIMES A SECONDS */
            PositionUpdateThread = new Thread(PositionUpdateLoop) { IsBackground = true };
            PositionUpdateThread.Start();
        }

        public static void Deinit()
        {
            PositionUpdateThread.Abort();
            // Clearing the field is also the exit condition of the polling loop.
            PositionUpdateThread = null;

            /* SAVE MIDI PLAYLIST AND SOUNDFONTS TO CONFIG */
            DataSave();

            /* FREE THE AUDIO DEVICE */
            Bass.BASS_Free();
        }

        private static void PositionUpdateLoop()
        {
            while (PositionUpdateThread != null)
            {
                if (Current != null)
                {
                    var pos = Position;
                    // Events fire only when the position changed since the last poll, so a paused
                    // or finished track raises nothing further. This also keeps the end-of-track
                    // handling below from running more than once.
                    if (pos != LastPosition)
                    {
                        LastPosition = pos;
                        OnPositionUpdate?.Invoke(Current);
                        // At the end, OnStop fires; Track repeat rewinds and replays the current
                        // Midi, Playlist repeat moves on, and Disabled does nothing more.
                        if (pos >= Duration)
                        {
                            OnStop?.Invoke(Current);
                            if (RepeatMode == PlayerRepeat.Track)
                            {
                                Position = TimeSpan.Zero;
                                Play();
                            }
                            else if (RepeatMode == PlayerRepeat.Playlist)
                            {
                                // The index wraps around: with 3 tracks and the current one at
                                // index 2, (2 + 1) % 3 picks index 0.
                                var next = Playlist[(Playlist.IndexOf(Current) + 1) % Playlist.Count];
                                next.Position = TimeSpan.Zero;
                                Play(next);
                            }
                        }
                    }
                }
                Thread.Sleep(POSITION_CHECK_INTERVAL);
            }
        }

        public static void DataLoad()
        {
            // Reloading from disk first discards any unsaved in-memory config changes.
            Config.Load();
            ClearMidis();
            
            /* LOAD MIDIS */
            int index = 0;
            // Keys are read from "0" upward until the first missing index, so a gap ends the list;
            // files that no longer exist are skipped, but counting goes on.
            while (true)
            {
                var strindex = string.Format(CONFIG_PLAYER_MIDI_INDEX, index);
                if (!Config.Contains(CONFIG_PLAYER_MIDI_LIST, strindex))
                    break;
                var path = Config.Get<string>(CONFIG_PLAYER_MIDI_LIST, strindex);

                if (System.IO.File.Exists(path))
                    AddMidi(new Midi(path));
                index++;
            }

            ClearSoundFonts();
            
            /* LOAD SOUNDFONTS */
            int fontIndex = 0;
            while (true)
            {
                var strindex = string.Format(CONFIG_PLAYER_SF2_INDEX, fontIndex);
                if (!Config.Contains(CONFIG_PLAYER_SF2_LIST, strindex))
                    break;
                
                // Each entry has the form "path|bank|preset", for example "a.sf2|0|-1". Entries
                // that do not split into exactly three parts, including paths that contain '|',
                // are skipped.
                var split = Config.Get<string>(CONFIG_PLAYER_SF2_LIST, strindex).Split('|');
                if (split.Length == 3)
                {
                    var bank = 0;
                    // An unparsable bank becomes 0; an unparsable or out-of-range preset becomes
                    // -1.
                    if (!int.TryParse(split[1], out bank)) bank = 0;
                    var preset = 0;
                    if (!int.TryParse(split[2], out preset)) preset = -1;
                    if (preset < -1 || preset > 65535) preset = -1;
                    if (System.IO.File.Exists(split[0]))
                        AddSoundFont(new SoundFont(split[0]) { Bank = bank, Preset = preset });
                }
                fontIndex++;
            }
        }

        public static void DataSave()
        {
            // Removing the section first keeps higher indices from an earlier, longer list from
            // surviving.
            Config.Remove(CONFIG_PLAYER_MIDI_LIST);
            for (var i = 0; i < Playlist.Count; i++)
                Config.Set(CONFIG_PLAYER_MIDI_LIST, string.Format(CONFIG_PLAYER_MIDI_INDEX, i), Playlist[i].Path);

            Config.Save();

            Config.Remove(CONFIG_PLAYER_SF2_LIST);
            for (var i = 0; i < SoundFonts.Count; i++)
            {
                var sb = new StringBuilder();
                sb.Append(SoundFonts[i].Path);
                sb.Append('|');
                sb.Append(SoundFonts[i].Bank);
                sb.Append('|');
                sb.Append(SoundFonts[i].Preset);
                Config.Set(CONFIG_PLAYER_SF2_LIST, string.Format(CONFIG_PLAYER_SF2_INDEX, i), sb.ToString());
            }

            // Save writes the whole dictionary, so this call stores both lists.
            Config.Save();
        }

        public static void SetDevice(int device = BASS_DEVICE, int freq = BASS_FREQUENCY)
        {
            Bass.BASS_Init(device, freq, BASS_FLAGS, IntPtr.Zero);
        }

        private static void ApplySoundFonts()
        {
            Current?.SetSoundFonts(SoundFonts.ToArray());
        }

        /// <summary>
        /// Needs at least one MIDI and one SoundFont. A playlist member passed in becomes current;
        /// otherwise the current track stays, or the first entry is chosen. Returns false if the
        /// stream failed to load or is already playing.
        /// </summary>
        public static bool Play(Midi midi = null)
        {
            if ((Playlist.Count < 1) || (SoundFonts.Count < 1)) return (false);

            if ((midi != null) && (Playlist.Contains(midi))) SetCurrent(midi);
            else if (Current == null) SetCurrent(Playlist.Count < 1 ? null : Playlist[0]);
            // Current cannot be null here: the playlist is non-empty, and a null Current was just
            // set to its first entry.
            if ((!Current.IsAlive) || (Current.IsPlaying)) return (false);

            if (FrequencyValue == -1f) FrequencyValue = Current.Frequency;
            else Current.Frequency = FrequencyValue;

            if (VolumeValue == -1f) VolumeValue = Current.Volume;
            else Current.Volume = VolumeValue;

            Current.Effects = EffectsValue;
            // Fonts are applied on every play because each Midi owns a separate stream.
            ApplySoundFonts();
            Current.Play();
            OnPlay?.Invoke(Current);
            return (true);
        }

        public static bool Pause()
        {
            if ((Current == null) || (!Current.IsPlaying)) return (false);
            Current.Pause();
            OnPause?.Invoke(Current);
            return (true);
        }

        public static bool Stop()
        {
            // Only a playing track is stopped, so Stop on a paused track returns false and leaves
            // its position alone.
            if ((Current == null) || (!Current.IsPlaying)) return (false);
            Current.Stop();
            OnStop?.Invoke(Current);
            return (true);
        }

        public static void SetCurrent(Midi midi)
        {
            // Non-members are ignored, and the previous track is not stopped.
            if ((midi == null) || (!Playlist.Contains(midi))) return;
            Current = midi;
            OnCurrentChange?.Invoke(Current);
        }

        public static void AddMidi(Midi midi)
        {
            // Duplicates are detected by reference; the first Midi added becomes current.
            if ((midi == null) || (Playlist.Contains(midi))) return;
            Playlist.Add(midi);
            OnMidiAdd?.Invoke(midi);

            // A current track that is no longer in the playlist is disposed before being replaced.
            if ((Current == null) || (!Playlist.Contains(Current)))
            {
                Current?.Dispose();
                SetCurrent(midi);
            }
        }

        public static void RemoveMidi(Midi midi)
        {
            if ((midi == null) || (!Playlist.Contains(midi))) return;
            // The event fires before removal, so handlers still find the Midi in Playlist.
            OnMidiRemove?.Invoke(midi);
            Playlist.Remove(midi);

            // Removing the current track stops it and moves to the first remaining entry; an
            // emptied list resets Current to null.
            if (Current == midi)
            {
                Stop();
                if (Playlist.Count > 0) SetCurrent(Playlist[0]);
                else ClearMidis();
            }

            midi.Dispose();
        }

        public static void ClearMidis()
        {
            Stop();
            Current = null;
            Playlist.Clear();
        }

        public static void AddSoundFont(SoundFont sf)
        {
            // Every change reapplies the whole list to the current stream at once.
            if ((sf == null) || (SoundFonts.Contains(sf))) return;
            SoundFonts.Add(sf);
            OnSoundFontAdd?.Invoke(sf);
            ApplySoundFonts();
        }

        public static void RemoveSoundFont(SoundFont sf)
        {
            if ((sf == null) || (!SoundFonts.Contains(sf))) return;
            OnSoundFontRemove?.Invoke(sf);
            // The font is removed and the list reapplied before disposal, so the stream no longer
            // holds it when it is freed.
            SoundFonts.Remove(sf);
            ApplySoundFonts();
            sf.Dispose();
        }

        public static void ClearSoundFonts()
        {
            // Unlike RemoveSoundFont, this raises no events and does not reapply fonts to the
            // current stream.
            SoundFonts.Clear();
        }
    }
}
