/*
 * Holds a radio's answer to an ID-or-IP query, where Target says which of RadioId or RadioIp the
 * reply carries. The nested serializer writes a result byte (0 for success) and a target byte,
 * then either a 32-bit little-endian ID or the address bytes. Unserialize reads the same fields in
 * the same order and uses the target byte to decide which value follows.
 */
using System;
using System.IO;
using System.Net;
using MiscUtil.Conversion;
using MiscUtil.IO;

namespace Calviria.Services.RadioControl
{
    public class RadioIdAndIpReply
    {
        /// <summary>
        /// True if the radio reported success for the query
        /// </summary>
        public bool Success { get; private set; }
        /// <summary>
        /// Indicates whether the RadioId or RadioIP member is being sent with the reply
        /// </summary>
        public RadioIdAndIpQuery.Target Target { get; private set; }
        /// <summary>
        /// Only the member that matches Target has a value. After Unserialize the other one stays 0
        /// or null.
        /// </summary>
        public uint RadioId { get; private set; }
        public IPAddress RadioIp { get; private set; }

        public RadioIdAndIpReply(bool success, RadioIdAndIpQuery.Target target, uint radioID, IPAddress radioIP){
            Success = success;
            Target = target;
            RadioId = radioID;
            RadioIp = radioIP;
        }

        public class Serializer : CalviriaPayloadSerializer<RadioIdAndIpReply>
        {
            public Serializer()
                : base( 0x2, 33874) { }

            public override void Serialize(RadioIdAndIpReply obj, Stream stream)
            {
                var writer = new EndianBinaryWriter(new LittleEndianBitConverter(), stream);
                writer.Write((byte)(obj.Success ? 0 : 1));
                writer.Write((byte)obj.Target);
                switch (obj.Target)
                {
                    case RadioIdAndIpQuery.Target.RadioIP:
                        // Unserialize reads back exactly four bytes here, so this layout matches
                        // an IPv4 address.
                        writer.Write(obj.RadioIp.GetAddressBytes());
                        break;
                    case RadioIdAndIpQuery.Target.RadioID:
                        writer.Write(obj.RadioId);
                        break;
                    default:
                        // Any target other than RadioID or RadioIP throws, both when writing and
                        // when reading.
                        throw new ArgumentException("unhandled target type " + obj.Target);
                }
            }

            public override RadioIdAndIpReply Unserialize(Stream stream)
            {
                var reader = new EndianBinaryReader(new LittleEndianBitConverter(), stream);
                var resultVal = reader.ReadByte();
                // Any nonzero result byte is treated as failure.
                var success = resultVal == 0;

                var target = reader.ReadByte();
                var targetVal = (RadioIdAndIpQuery.Target)target;
                uint radioId = 0;
                IPAddress radioIp = null;
                switch (targetVal)
                {
                    case RadioIdAndIpQuery.Target.RadioID:
                        radioId = reader.ReadUInt32();
                        break;
                    case RadioIdAndIpQuery.Target.RadioIP:
                        // The four bytes are passed in wire order, so the IPAddress uses them in
                        // that order.
                        var data = reader.ReadBytes(4);
                        radioIp = new IPAddress(data);
                        break;
                    default:
                        throw new ArgumentException("Unhandled target type " + targetVal);
                }
                
                return new RadioIdAndIpReply(success, targetVal, radioId, radioIp);
            }
        }
    }
}
