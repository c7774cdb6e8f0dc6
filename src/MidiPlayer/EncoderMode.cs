/*
 * Output formats the player can export a MIDI to.
 */
namespace MidiPlayer {
    public enum EncoderMode {
        Wav,
        Mp3,
        Ogg
    }
}
