/*
 * Converts the DrabeLio generic channel and zone models into RadioChannel and RadioZone, casting
 * their numbers to UInt32 and keeping channel order.
 */
using System;
using System.Collections.Generic;
using DrabeLio.Radios.Common.Models;
namespace TurboVUi.Radio_Adapters.GenericRadio
{
    public class ZoneChannelConverter
    {
        public static RadioChannel ConvertFromGenericChannel(DrabeLio.Radios.Common.Models.Channel channel)
        {
            return new RadioChannel((UInt32)channel.Number, channel.Name);
        }

        public static RadioZone ConvertFromGenericZone(DrabeLio.Radios.Common.Models.Zone zone)
        {
            List<RadioChannel> chans = new List<RadioChannel>();

            // Each channel goes through ConvertFromGenericChannel, so channels inside zones
            // convert the same way as standalone channels.
            foreach (var c in zone.Channels)
                chans.Add(ConvertFromGenericChannel(c));

            return new RadioZone((UInt32)zone.Number, zone.Name, chans.ToArray());
        }
    }
}
