// Stand-in for the Sanford MIDI toolkit (not served by any registry). There is no MIDI device here:
// the one output device writes each message it is sent to standard output as "command channel data1 data2".
using System;

namespace Sanford.Multimedia.Midi
{
    public class OutputDeviceBase
    {
        public static int DeviceCount => 1;
    }

    public class OutputDevice : OutputDeviceBase, IDisposable
    {
        public OutputDevice(int deviceID)
        {
        }

        public void Send(ChannelMessage message)
        {
            Console.WriteLine($"{message.Command} {message.MidiChannel} {message.Data1} {message.Data2}");
        }

        public void Dispose()
        {
        }
    }
}
