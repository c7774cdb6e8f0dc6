// Stand-in for the Sanford MIDI toolkit (not served by any registry): the message types that midiplayer uses.
using System;
using System.Collections.Generic;

namespace Sanford.Multimedia.Midi
{
    public enum ChannelCommand
    {
        NoteOff = 0x80,
        NoteOn = 0x90,
        PolyPressure = 0xA0,
        Controller = 0xB0,
        ProgramChange = 0xC0,
        ChannelPressure = 0xD0,
        PitchWheel = 0xE0
    }

    /// <summary>
    /// The Sanford toolkit's enum also has SysEx, SysCommon and SysRealtime kinds; this stub has
    /// two.
    /// </summary>
    public enum MessageType
    {
        Channel,
        Meta
    }

    public enum MetaType
    {
        TrackName = 0x03
    }

    public interface IMidiMessage
    {
        MessageType MessageType { get; }
    }

    public class ChannelMessage : IMidiMessage
    {
        /// <summary>
        /// Unlike the toolkit, which throws ArgumentOutOfRangeException for a channel outside 0–15
        /// or data outside 0–127, this stub stores any value.
        /// </summary>
        public ChannelMessage(ChannelCommand command, int midiChannel, int data1, int data2 = 0)
        {
            Command = command;
            MidiChannel = midiChannel;
            Data1 = data1;
            Data2 = data2;
        }

        public ChannelCommand Command { get; }
        public int MidiChannel { get; }
        public int Data1 { get; }
        public int Data2 { get; }
        public MessageType MessageType => MessageType.Channel;
    }

    public class MetaMessage : IMidiMessage
    {
        private readonly byte[] data;

        public MetaMessage(MetaType metaType, byte[] data)
        {
            MetaType = metaType;
            this.data = data;
        }

        public MetaType MetaType { get; }
        public MessageType MessageType => MessageType.Meta;

        public byte[] GetBytes() => (byte[])data.Clone();
    }

    public class MidiEvent
    {
        public MidiEvent(int absoluteTicks, IMidiMessage midiMessage)
        {
            AbsoluteTicks = absoluteTicks;
            MidiMessage = midiMessage;
        }

        public int AbsoluteTicks { get; }
        public IMidiMessage MidiMessage { get; }
    }

    public class ChannelMessageEventArgs : EventArgs
    {
        public ChannelMessageEventArgs(ChannelMessage message) { Message = message; }

        public ChannelMessage Message { get; }
    }

    public class StoppedEventArgs : EventArgs
    {
        public StoppedEventArgs(IEnumerable<ChannelMessage> messages) { Messages = messages; }

        /// <summary>A note off for each note that was still sounding.</summary>
        public IEnumerable<ChannelMessage> Messages { get; }
    }
}
