/*
 * Steps through the radio's zones and channels and returns them as Zone models.
 * GetZonesAndChannels first records the selected channel, then moves through positions with
 * Channel_GoToPacket from zone 1, channel 1, sending the number, name and type queries at each
 * one. The replies arrive through the connection's DataReceived event, whose handlers store them
 * in the current_* fields and count them, and they release loaded_signal once all three are in.
 * Each query round therefore waits on that signal before it reads the fields. The scan stops at
 * the first position the radio rejects or that times out, and then the radio is sent back to the
 * recorded channel.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DrabeLio.Radios.Common.RadioFeatures;
using DrabeLio.Radios.Kenwood.Connectivity;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Exceptions;
using DrabeLio.Radios.Kenwood.Protocol;
using DrabeLio.Radios.Kenwood.Protocol.Incoming;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing;

using System.Threading;

using ValneTia.Logging;

namespace DrabeLio.Radios.Kenwood
{
    public class KenwoodTransceiver_ChannelLoader
        : IDisposable
    {
        KenwoodManagedConnection connection;
        KenwoodTransceiver parent;
        IGenericButtonEnabledRadio<KeyCode, KeyAction, ResponseCode> buttons;

        /// <summary>
        /// These are the queries sent for each channel; their count is the number of replies
        /// RegisterResponse waits for before it signals.
        /// </summary>
        List<KenwoodTxPacket> channel_info_commands;


        /// <summary>
        /// Attaches handlers to the connection's DataReceived and to the parent's
        /// ButtonStateChanged; they stay attached until Dispose removes them.
        /// </summary>
        public KenwoodTransceiver_ChannelLoader(KenwoodManagedConnection connection, KenwoodTransceiver parent)
        {
            this.parent = parent;
            this.connection = connection;
            // The parent transceiver itself supplies the button events.
            this.buttons = parent;

            connection.DataReceived += connection_DataReceived;
            buttons.ButtonStateChanged += buttons_ButtonStateChanged;

            this.loaded_signal = new AutoResetEvent(false);
        }

        /// <summary>
        /// Any button event while subscribed throws here, inside the event raise, so the exception
        /// goes to whatever code raised ButtonStateChanged.
        /// </summary>
        void buttons_ButtonStateChanged(object sender, KeyCode key, ResponseCode action)
        {
            throw new GenericKenwoodException("A button was pressed on the radio while scanning channels.");
        }

        List<Common.Models.Zone> zones;
        /// <summary>
        /// These are 1-based positions sent in Channel_GoToPacket; unlike current_zone_number and
        /// current_channel_number, they are counted locally and not reported by the radio.
        /// </summary>
        int current_zone_index = 1;
        int current_channel_index = 1;
        public List<Common.Models.Zone> GetZonesAndChannels()
        {
            zones = new List<Common.Models.Zone>();

            // Rebuilt on each call. Replies are counted without regard to which query they answer,
            // so only their total matters.
            channel_info_commands = new List<KenwoodTxPacket>();
            channel_info_commands.Add(new Channel_GetNumberPacket());
            channel_info_commands.Add(new Channel_GetNamePacket());
            channel_info_commands.Add(new Channel_GetTypePacket());


            // Must run before the GoTo below, because it reads whatever channel is selected now so
            // that it can be restored at the end.
            GetInitialChannel();
            current_zone_index = 1;
            current_channel_index = 1;
            // A failure to reach the first position ends the load before any zone is read.
            KenwoodTxPacketResponse response = connection.Send(new Channel_GoToPacket(current_zone_index, current_channel_index));

            ResponseCode code = response.Response;
            if (code != ResponseCode.Success)
                throw new GenericKenwoodException("Unable to pull channel information. Radio returned " + code.ToString());


            // Worked example: a zone with two channels reads (1,1) and (1,2), and the GoTo to
            // (1,3) fails. ProcessZone then stores the zone and tries (2,1). A rejected zone move
            // or a zone where no channel was read ends this loop.
            do
            {
                code = ProcessZone();
            }
            while (code == ResponseCode.Success);

            // Returns the radio to the channel recorded by GetInitialChannel; the response is not
            // checked.
            connection.Send(new Channel_GoToPacket(initial_zone_number, initial_channel_number));

            return zones;
        }

        /// <summary>
        /// Values as reported by the radio; -1 means no reply has set them yet in the current
        /// round.
        /// </summary>
        int current_zone_number;
        int current_channel_number;
        int initial_channel_number;
        int initial_zone_number;
        void GetInitialChannel()
        {
            // The zone number is reset too, because ProcessGetChannelNumber fills it only while it
            // is -1.
            this.current_zone_number = -1;
            this.current_channel_number = -1;
            // Reset before any query goes out, so the replies of this round start the count at
            // zero.
            this.returned_commands = 0;

            foreach (var packet_template in channel_info_commands)
            {

                KenwoodTxPacketResponse response = connection.Send(packet_template);

                // Any rejected send ends the whole load with an exception, after the same text is
                // logged.
                if (response.Response != ResponseCode.Success)
                {
                    Logger.Error("Error on Zone #" +
                        current_zone_index.ToString() +
                        " Channel #" +
                        current_channel_index.ToString() +
                        " with " +
                        packet_template.GetType().Name +
                        ". Radio returned " +
                        response.Response.ToString());

                    throw new GenericKenwoodException("Unable to pull channel information.",
                            new Exception("Error on Zone #" +
                                current_zone_index.ToString() +
                                " Channel #" +
                                current_channel_index.ToString() +
                                " with " +
                                packet_template.GetType().Name +
                                ". Radio returned " +
                                response.Response.ToString()));
                }
            }

            // Waits at most two seconds for RegisterResponse to see all three replies. On a
            // timeout or a short count the starting channel is unknown, so the scan is not
            // attempted.
            bool loaded = loaded_signal.WaitOne(2000);
            if (!loaded || returned_commands != channel_info_commands.Count)
                throw new GenericKenwoodException("Unable to pull channel information. Problem getting initial channel.");

            this.initial_zone_number = this.current_zone_number;
            this.initial_channel_number = this.current_channel_number;
        }

        /// <summary>
        /// Reads channels from the current position until one round fails. The zone is stored only
        /// if at least one channel was read, and only then is the next zone tried; an empty zone
        /// returns None and ends the outer loop.
        /// </summary>
        ResponseCode ProcessZone()
        {
            ResponseCode code = ResponseCode.None;

            // Reset so that the first number and name replies of this zone supply its number and
            // name; the later channels of the zone leave them unchanged.
            current_zone_number = -1;
            current_zone_name = null;
            channels = new List<Common.Models.Channel>();

            ResponseCode channel_code = ResponseCode.None;
            do
            {
                channel_code = ProcessChannel();
            }
            while (channel_code == ResponseCode.Success);

            if (channels.Count > 0)
            {
                zones.Add(new Common.Models.Zone(current_zone_number, current_zone_name, channels));
                code = this.AdvanceZone();
            }
            return code;
        }


        string current_zone_name;
        List<Common.Models.Channel> channels;
        string current_channel_name;
        Common.DataTypes.ChannelMode current_channel_type;
        Common.DataTypes.SystemMode current_channel_system_mode;

        readonly object returned_commands_lock = new object();
        int returned_commands;
        AutoResetEvent loaded_signal;

        /// <summary>
        /// When all three replies of this round arrive within two seconds, the channel is added and
        /// the response to the move to the next channel is returned. On a timeout it returns None
        /// and the channel is not added.
        /// </summary>
        ResponseCode ProcessChannel()
        {
            ResponseCode code = ResponseCode.None;

            // Defaults are restored so values from the previous channel are not carried over; type
            // and mode start as Analog and Conventional.
            returned_commands = 0;
            current_channel_number = -1;
            current_channel_name = null;
            current_channel_type = Common.DataTypes.ChannelMode.Analog;
            current_channel_system_mode = Common.DataTypes.SystemMode.Conventional;

            foreach (var packet_template in channel_info_commands)
            {
                KenwoodTxPacketResponse response = connection.Send(packet_template);

                if (response.Response != ResponseCode.Success)
                {
                    Logger.Error("Error on Zone #" +
                        current_zone_index.ToString() +
                        " Channel #" +
                        current_channel_index.ToString() +
                        " with " +
                        packet_template.GetType().Name +
                        ". Radio returned " +
                        response.Response.ToString());

                    throw new GenericKenwoodException("Unable to pull channel information.",
                            new Exception("Error on Zone #" +
                                current_zone_index.ToString() +
                                " Channel #" +
                                current_channel_index.ToString() +
                                " with " +
                                packet_template.GetType().Name +
                                ". Radio returned " +
                                response.Response.ToString()));
                }
            }

            bool loaded = loaded_signal.WaitOne(2000);
            if (loaded && returned_commands == channel_info_commands.Count)
            {
                channels.Add(new Common.Models.Channel(current_channel_number, current_channel_name, current_channel_type, current_channel_system_mode, false, Common.DataTypes.TxAniType.None));

                code = this.AdvanceChannel();
            }
            return code;
        }

        /// <summary>
        /// Moves to channel 1 of the next zone and returns the radio's answer, which decides
        /// whether GetZonesAndChannels keeps looping.
        /// </summary>
        ResponseCode AdvanceZone()
        {
            ResponseCode code = ResponseCode.Fail;

            current_zone_index++;
            current_channel_index = 1;
            KenwoodTxPacketResponse response =
                connection.Send(new Channel_GoToPacket(current_zone_index, current_channel_index));

            code = response.Response;

            return code;
        }
        /// <summary>
        /// Moves one channel forward in the same zone; a non-Success answer ends the loop in
        /// ProcessZone.
        /// </summary>
        ResponseCode AdvanceChannel()
        {
            this.current_channel_index++;

            KenwoodTxPacketResponse response =
                connection.Send(new Channel_GoToPacket(current_zone_index, current_channel_index));

            return response.Response;
        }

        /// <summary>
        /// Runs on whatever thread the connection raises DataReceived on. The types are compared
        /// exactly, so subclasses of these packets are ignored.
        /// </summary>
        void connection_DataReceived(object sender, KenwoodRxPacket data)
        {
            if (data.GetType() == typeof(Channel_NumberPacket))
            {
                this.ProcessGetChannelNumber((Channel_NumberPacket)data);
            }
            else if (data.GetType() == typeof(Channel_NamePacket))
            {
                this.ProcessGetChannelName((Channel_NamePacket)data);
            }
            else if (data.GetType() == typeof(Channel_TypePacket))
            {
                this.ProcessGetChannelType((Channel_TypePacket)data);
            }
        }

        void ProcessGetChannelNumber(Channel_NumberPacket data)
        {
            this.current_channel_number = ((Channel_NumberPacket)data).ChannelNumber;
            if (this.current_zone_number == -1)
                this.current_zone_number = ((Channel_NumberPacket)data).ZoneNumber;

            RegisterResponse();
        }
        void ProcessGetChannelName(Channel_NamePacket data)
        {
            this.current_channel_name = ((Channel_NamePacket)data).ChannelName;
            if (this.current_zone_name == null)
                this.current_zone_name = ((Channel_NamePacket)data).ZoneName;

            RegisterResponse();
        }
        void ProcessGetChannelType(Channel_TypePacket data)
        {
            this.current_channel_type = ((Channel_TypePacket)data).ChannelType;
            this.current_channel_system_mode = ((Channel_TypePacket)data).SystemMode;

            RegisterResponse();
        }

        /// <summary>
        /// The lock keeps the increment and the comparison together, so the signal is set when the
        /// count reaches the number of queries. Extra replies push the count past it and do not
        /// signal again.
        /// </summary>
        void RegisterResponse()
        {
            lock (this.returned_commands_lock)
            {
                this.returned_commands++;
                if (this.returned_commands == channel_info_commands.Count)
                    this.loaded_signal.Set();
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Detaches both event handlers so the loader stops receiving packets and button events.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                connection.DataReceived -= connection_DataReceived;
                this.buttons.ButtonStateChanged -= this.buttons_ButtonStateChanged;
            }
        }

        #endregion

    }
}
