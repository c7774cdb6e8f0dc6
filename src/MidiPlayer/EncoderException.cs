/*
 * Exception that Midi.Export throws when it cannot produce an export.
 */
using System;

namespace MidiPlayer
{
    public class EncoderException : Exception
    {
        public EncoderException(string message) : base(message)
        {
        }
    }
}
