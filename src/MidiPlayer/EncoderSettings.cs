/*
 * Pairs an output filename with an optional EncoderMode.
 */
namespace MidiPlayer
{
    public class EncoderSettings
    {
        public string Filename { get; set; }
        public EncoderMode? Mode { get; set; }
    }
}
