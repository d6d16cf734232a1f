/*
 * Tracks which zone and channel the radio is on and moves it between channels. The current numbers
 * change only through SetCurrent, which is fed by Channel_NumberPacket reports from the connection
 * and by successful GoTo commands. A display update or a button change queues a new channel-number
 * request, and its answer returns as such a report. Lookups by name go through the zone list given
 * at construction, so CurrentZone and CurrentChannel are null until the reported numbers match an
 * entry. Dispose removes the three handlers that the constructor attaches.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using DrabeLio.Radios.Common.DataTypes;
using DrabeLio.Radios.Common.Exceptions;
using DrabeLio.Radios.Common.Models;
using DrabeLio.Radios.Common.RadioFeatures;
using DrabeLio.Radios.Kenwood.Connectivity;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Models.Received;
using DrabeLio.Radios.Kenwood.Protocol;
using DrabeLio.Radios.Kenwood.Protocol.Incoming;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing;

namespace DrabeLio.Radios.Kenwood.RadioFeatures
{
    /// <summary>
    /// The radio's zones and channels and which one it is on. The current channel comes from the
    /// radio's channel-number reports; a display change or a key report asks for it again.
    /// </summary>
    public class ChannelFeature : IGenericChannelEnabledRadio<ResponseCode>, IDisposable
    {
        public event ChannelChangedHandler ChannelChanged;

        readonly KenwoodManagedConnection voiceConnection;
        readonly List<Zone> zones;
        readonly IGenericDisplayEnabledRadio<Display> display;
        readonly IGenericButtonEnabledRadio<KeyCode, KeyAction, ResponseCode> buttons;
        /// <summary>
        /// Both numbers stay at -1 until the first report or successful GoTo, so CurrentZone finds
        /// a zone only if one is numbered -1.
        /// </summary>
        int zoneNumber = -1;
        int channelNumber = -1;

        public ChannelFeature(KenwoodManagedConnection voiceConnection, List<Zone> zones,
            IGenericDisplayEnabledRadio<Display> display, IGenericButtonEnabledRadio<KeyCode, KeyAction, ResponseCode> buttons)
        {
            this.voiceConnection = voiceConnection;
            // A null list becomes an empty one. Lookups then give null or Fail instead of
            // throwing, and the list is also the lock object, so it must not be null.
            this.zones = zones ?? new List<Zone>();
            this.display = display;
            this.buttons = buttons;
            // These three subscriptions are exactly the ones Dispose removes.
            voiceConnection.DataReceived += connection_DataReceived;
            display.DisplayUpdated += RefreshLater;
            buttons.ButtonStateChanged += buttons_ButtonStateChanged;
        }

        public void Dispose()
        {
            voiceConnection.DataReceived -= connection_DataReceived;
            display.DisplayUpdated -= RefreshLater;
            buttons.ButtonStateChanged -= buttons_ButtonStateChanged;
        }

        void connection_DataReceived(object sender, KenwoodRxPacket packet)
        {
            // Packets of any other type are ignored here.
            var number = packet as Channel_NumberPacket;
            if (number != null)
                SetCurrent(number.ZoneNumber, number.ChannelNumber);
        }

        void buttons_ButtonStateChanged(object sender, KeyCode key, ResponseCode state)
        {
            // The key and its state are not used; any button change leads to a fresh
            // channel-number request.
            RefreshLater(sender);
        }

        /// <summary>
        /// Asks for the channel number off the receive thread (a send waits for its reply, which
        /// arrives on that thread).
        /// </summary>
        void RefreshLater(object sender)
        {
            // The returned code is dropped. The actual numbers arrive later as a
            // Channel_NumberPacket and reach SetCurrent through connection_DataReceived.
            ThreadPool.QueueUserWorkItem(state => GetChannelNumber());
        }

        void SetCurrent(int zone, int channel)
        {
            bool changed;
            // Locks the same object that CurrentZone locks, so the zone and channel are written as
            // a pair.
            lock (zones)
            {
                changed = zone != zoneNumber || channel != channelNumber;
                zoneNumber = zone;
                channelNumber = channel;
            }
            // The event is raised outside the lock and only on a real change. For example, two
            // reports of zone 2, channel 5 in a row raise it once.
            if (changed && ChannelChanged != null)
                ChannelChanged(this);
        }

        public Zone CurrentZone
        {
            get { lock (zones) return zones.FirstOrDefault(z => z.Number == zoneNumber); }
        }

        public Channel CurrentChannel
        {
            get
            {
                Zone zone = CurrentZone;
                // Searches only the current zone, by number; the result is null if either the zone
                // or the channel is not found.
                return zone == null ? null : zone.Channels.FirstOrDefault(c => c.Number == channelNumber);
            }
        }

        public ReadOnlyCollection<Zone> Zones
        {
            // A read-only view of the live list, not a copy.
            get { return zones.AsReadOnly(); }
        }

        /// <summary>
        /// No response (the link failed or closed) is None.
        /// </summary>
        internal static ResponseCode ResponseOf(KenwoodTxPacketResponse response)
        {
            return response == null ? ResponseCode.None : response.Response;
        }

        public ResponseCode GetChannelNumber()
        {
            // The code says only whether the radio accepted the request; the numbers themselves
            // come back as a separate report.
            return ResponseOf(voiceConnection.Send(new Channel_GetNumberPacket()));
        }

        public ResponseCode GoToZoneAndChannel(int zone_num, int channel_num)
        {
            ResponseCode response = ResponseOf(voiceConnection.Send(new Channel_GoToPacket(zone_num, channel_num)));
            // The state is updated right away on Success, without waiting for a report; a later
            // report overwrites it.
            if (response == ResponseCode.Success)
                SetCurrent(zone_num, channel_num);
            return response;
        }

        public ResponseCode GoToChannel(int channel_num)
        {
            // Uses the tracked zone number, which is still -1 before any report, and sends that
            // value as the zone.
            return GoToZoneAndChannel(zoneNumber, channel_num);
        }

        public ResponseCode GoToChannel(string channel_name)
        {
            Zone zone = CurrentZone;
            // The name must match exactly and is searched only in the current zone. Fail is
            // returned without sending anything when there is no current zone or no match.
            Channel channel = zone == null ? null : zone.Channels.FirstOrDefault(c => c.Name == channel_name);
            return channel == null ? ResponseCode.Fail : GoToChannel(channel.Number);
        }

        /// <summary>
        /// Goes to the zone's first channel.
        /// </summary>
        public ResponseCode GoToZone(int zone_num)
        {
            Zone zone = zones.FirstOrDefault(z => z.Number == zone_num);
            // An empty zone fails without a send. Otherwise the first channel in list order is
            // used, not the lowest number: a zone 3 listing channels 7 and 4 goes to 3/7.
            return zone == null || zone.Channels.Count == 0 ? ResponseCode.Fail : GoToZoneAndChannel(zone_num, zone.Channels[0].Number);
        }

        public ResponseCode GoToZone(string zone_name)
        {
            // Takes the first zone with that name; GoToZone then looks the zone up again by its
            // number.
            Zone zone = zones.FirstOrDefault(z => z.Name == zone_name);
            return zone == null ? ResponseCode.Fail : GoToZone(zone.Number);
        }

        public ResponseCode GoToZoneAndChannel(string zone_name, string channel_name)
        {
            Zone zone = zones.FirstOrDefault(z => z.Name == zone_name);
            Channel channel = zone == null ? null : zone.Channels.FirstOrDefault(c => c.Name == channel_name);
            // A non-null channel implies the zone was found, so zone.Number is safe to read here.
            return channel == null ? ResponseCode.Fail : GoToZoneAndChannel(zone.Number, channel.Number);
        }

        public bool IsCurrentlyDigital
        {
            get
            {
                Channel channel = CurrentChannel;
                // MixedMode_DigitalTx counts as digital. With no current channel the answer is
                // false, so VerifyAnalog passes and VerifyDigital throws.
                return channel != null && (channel.Type == ChannelMode.Digital || channel.Type == ChannelMode.MixedMode_DigitalTx);
            }
        }

        public void VerifyAnalog()
        {
            if (IsCurrentlyDigital)
                throw new ChannelTypeMismatchException();
        }

        public void VerifyDigital()
        {
            if (!IsCurrentlyDigital)
                throw new ChannelTypeMismatchException();
        }

        public bool IsAniConfigured_BOT
        {
            get
            {
                Channel channel = CurrentChannel;
                // Both counts as BOT here, just as it counts as EOT below.
                return channel != null && (channel.AnalogTransmitAniMode == TxAniType.BOT || channel.AnalogTransmitAniMode == TxAniType.Both);
            }
        }

        public bool IsAniConfigured_EOT
        {
            get
            {
                Channel channel = CurrentChannel;
                return channel != null && (channel.AnalogTransmitAniMode == TxAniType.EOT || channel.AnalogTransmitAniMode == TxAniType.Both);
            }
        }

        public bool RequiresCallAck
        {
            get
            {
                Channel channel = CurrentChannel;
                return channel != null && channel.RequiresCallAcknowlegement;
            }
        }

        public void ReloadChannelSession()
        {
            // Sends a new channel-number request; the answer updates the state when its report
            // arrives.
            GetChannelNumber();
        }

        /// <summary>
        /// These interface versions turn the ResponseCode into a bool. Only Success gives true;
        /// both None (no reply) and Fail give false.
        /// </summary>
        bool IChannelEnabledRadio.GetChannelNumber() { return GetChannelNumber() == ResponseCode.Success; }
        bool IChannelEnabledRadio.GoToChannel(int channel_num) { return GoToChannel(channel_num) == ResponseCode.Success; }
        bool IChannelEnabledRadio.GoToChannel(string channel_name) { return GoToChannel(channel_name) == ResponseCode.Success; }
        bool IChannelEnabledRadio.GoToZone(int zone_num) { return GoToZone(zone_num) == ResponseCode.Success; }
        bool IChannelEnabledRadio.GoToZone(string zone_name) { return GoToZone(zone_name) == ResponseCode.Success; }
        bool IChannelEnabledRadio.GoToZoneAndChannel(int zone_num, int channel_num) { return GoToZoneAndChannel(zone_num, channel_num) == ResponseCode.Success; }
        bool IChannelEnabledRadio.GoToZoneAndChannel(string zone_name, string channel_name) { return GoToZoneAndChannel(zone_name, channel_name) == ResponseCode.Success; }
    }
}
