/*
 * WebClient that gives each request a fixed timeout in milliseconds, 6000 by default.
 */
using System.Net;

namespace MidiPlayer
{
    public class MpWebClient : WebClient
    {
        private readonly int Timeout;

        public MpWebClient(int timeout = 6000)
        {
            Timeout = timeout;
        }

        protected override WebRequest GetWebRequest(System.Uri address)
        {
            var request = base.GetWebRequest(address);
            request.Timeout = Timeout;
            return request;
        }
    }
}
