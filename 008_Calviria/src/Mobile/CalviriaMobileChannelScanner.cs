using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Calviria.Services.RadioControl;

namespace Calviria.Mobile
{
    /// <summary>
    /// Learns the radio's zones and channels by asking channel aliases: in zone 1, 2, ... the
    /// channels 1, 2, ... until the radio refuses one; a zone whose first channel is refused ends
    /// the scan. A scan runs each time the session opens, or on request; one left unanswered
    /// keeps the zones known before. The zones are forgotten when the session ends. Zones have
    /// no alias of their own on the radio, so each is named by its number.
    /// </summary>
    public class CalviriaMobileChannelScanner : IDisposable
    {
        public static readonly TimeSpan ReplyWait = TimeSpan.FromSeconds(3);

        public event Action<CalviriaMobileChannelScanner> ChannelsChanged;

        private readonly ICalviriaMobileSocket socket;
        private readonly object scanLock = new object();
        private List<CalviriaZone> zones = new List<CalviriaZone>();

        public CalviriaMobileChannelScanner(ICalviriaMobileSocket socket)
        {
            if (socket == null) throw new ArgumentNullException("socket");

            this.socket = socket;
            socket.ConnectionChange += socket_ConnectionChange;
            if (socket.IsConnected())
                ScanChannels();
        }

        public IEnumerable<CalviriaZone> GetChannels()
        {
            return zones;
        }

        /// <summary>
        /// Starts a scan on the thread pool; ChannelsChanged tells when it found the zones.
        /// </summary>
        public void ScanChannels()
        {
            ThreadPool.QueueUserWorkItem(_ => Scan());
        }

        private void socket_ConnectionChange(ICalviriaMobileSocket connection)
        {
            if (connection.IsConnected())
            {
                ScanChannels();
            }
            else
            {
                zones = new List<CalviriaZone>();
                OnChannelsChanged();
            }
        }

        private void Scan()
        {
            lock (scanLock)
            {
                var found = new List<CalviriaZone>();
                for (ushort zone = 1; zone != 0; zone++)
                {
                    var channels = new List<CalviriaChannel>();
                    for (ushort channel = 1; channel != 0; channel++)
                    {
                        var alias = Query(zone, channel);
                        if (alias == null)
                        {
                            CalviriaLogger.Error("CalviriaMobileChannelScanner: no answer for zone " + zone + " channel " + channel + ", scan abandoned");
                            return;
                        }
                        if (!alias.Success)
                            break;
                        channels.Add(new CalviriaChannel(channel, alias.ChannelName));
                    }
                    if (channels.Count == 0)
                        break;
                    found.Add(new CalviriaZone("Zone " + zone, zone, channels));
                }
                zones = found;
            }
            OnChannelsChanged();
        }

        private ChannelAliasReply Query(ushort zone, ushort channel)
        {
            try
            {
                return socket.SendAndWaitForReply<ChannelAliasReply>(new ChannelAliasRequest(zone, channel), ReplyWait,
                    reply => reply.ZoneNumber == zone && reply.ChannelNumber == channel);
            }
            catch (IOException)
            {
                return null;
            }
        }

        private void OnChannelsChanged()
        {
            if (ChannelsChanged != null)
                ChannelsChanged(this);
        }

        public void Dispose()
        {
            socket.ConnectionChange -= socket_ConnectionChange;
        }
    }
}
