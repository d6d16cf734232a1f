/*
 * Carries a received text message; the source fleet and ID go to the _AddressedRxPacket base
 * constructor, and Message is stored unchecked.
 */
using System;

using DrabeLio.Radios.Kenwood.Models.Received;
using DrabeLio.Radios.Kenwood.Protocol.Incoming.BasePackets;


namespace DrabeLio.Radios.Kenwood.Protocol.Incoming {
    public class Data_TextMessagePacket : _AddressedRxPacket {
        public Data_TextMessagePacket(int source_fleet, int source_id, string message)
            : base(source_fleet, source_id) {
            Message = message;
        }

        public String Message { get; private set; }
    }
}
