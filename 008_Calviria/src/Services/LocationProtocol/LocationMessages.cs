/*
 * Location protocol messages and their big-endian body serializers. Each request or reply class
 * holds its fields, and a nested Serializer writes them after the service framing done by
 * CalviriaPayloadSerializer, then reads them back in the same order. The four report kinds share
 * one generic serializer, LocationReportSerializer. It varies per kind only in the opcode and in a
 * factory delegate that builds the concrete report, so all report bodies share one layout. Every
 * body begins with the request id and four address bytes, and every Unserialize expects the stream
 * to sit at the start of the body.
 */
using System;
using System.IO;
using System.Net;
using MiscUtil.Conversion;
using MiscUtil.IO;

namespace Calviria.Services.LocationProtocol
{
    /// <summary>
    /// Location messages open with the request id (4 bytes big-endian) and the radio's IPv4
    /// address.
    /// </summary>
    public abstract class LocationPayload
    {
        /// <summary>
        /// Both fields are set once here and have private setters, so callers cannot change a
        /// message after construction.
        /// </summary>
        protected LocationPayload(uint requestId, IPAddress radioIp)
        {
            RequestId = requestId;
            RadioIp = radioIp;
        }

        public uint RequestId { get; private set; }
        public IPAddress RadioIp { get; private set; }
    }

    /// <summary>
    /// A position from a radio: request id, radio IP, result (2 bytes big-endian), then, when the
    /// result is OK, the GPSData block. The gateway only receives reports.
    /// </summary>
    public abstract class LocationReport : LocationPayload
    {
        protected LocationReport(uint requestId, IPAddress radioIp, GPSResultCode result, GPSData gps)
            : base(requestId, radioIp)
        {
            Result = result;
            GPS = gps;
        }

        public GPSResultCode Result { get; private set; }

        /// <summary>
        /// Null unless Result is OK.
        /// </summary>
        public GPSData GPS { get; private set; }
    }

    /// <summary>
    /// Gives every report kind one body layout. A subclass's nested Serializer only picks the
    /// opcode and the delegate, so adding a report kind needs no new read or write code.
    /// </summary>
    public class LocationReportSerializer<T> : CalviriaPayloadSerializer<T> where T : LocationReport
    {
        /// <summary>
        /// Builds the concrete report from the four decoded fields, which lets Unserialize return T
        /// without knowing T's constructor.
        /// </summary>
        private readonly Func<uint, IPAddress, GPSResultCode, GPSData, T> create;

        public LocationReportSerializer(ServiceOpCode opCode, Func<uint, IPAddress, GPSResultCode, GPSData, T> create)
            : base((byte)ServiceCode.LocationProtocol, (ushort)opCode)
        {
            this.create = create;
        }

        public override void Serialize(T obj, Stream stream)
        {
            var writer = new EndianBinaryWriter(EndianBitConverter.Big, stream);
            writer.Write(obj.RequestId);
            // GetAddressBytes gives four bytes for IPv4 and sixteen for IPv6, while Unserialize
            // reads exactly four, so only an IPv4 address reads back as written.
            writer.Write(obj.RadioIp.GetAddressBytes());
            writer.Write((ushort)obj.Result);
            // The GPS block is written only for OK; any other result ends the body after the two
            // result bytes, which is why Unserialize branches on the same test.
            if (obj.Result == GPSResultCode.OK)
                new GPSData.Serializer().Serialize(writer, obj.GPS);
        }

        /// <summary>
        /// Reads the fields in the order Serialize wrote them; a different order would shift every
        /// later field.
        /// </summary>
        public override T Unserialize(Stream stream)
        {
            var reader = new EndianBinaryReader(EndianBitConverter.Big, stream);
            // Big-endian, so bytes 00 00 01 02 give request id 258.
            var requestId = reader.ReadUInt32();
            var radioIp = new IPAddress(reader.ReadBytes(4));
            var result = (GPSResultCode)reader.ReadUInt16();
            // For any result other than OK the reader stops here, and the report gets a null GPS
            // whatever bytes follow.
            var gps = result == GPSResultCode.OK ? new GPSData.Serializer().Unserialize(reader) : null;
            return create(requestId, radioIp, result, gps);
        }
    }

    public class StandardLocationImmediateReport : LocationReport
    {
        public StandardLocationImmediateReport(uint requestId, IPAddress radioIp, GPSResultCode result, GPSData gps) : base(requestId, radioIp, result, gps) { }

        public class Serializer : LocationReportSerializer<StandardLocationImmediateReport>
        {
            /// <summary>
            /// The lambda passes the decoded fields to this class's constructor; the other three
            /// report kinds repeat the pattern with their own opcode and type.
            /// </summary>
            public Serializer() : base(ServiceOpCode.StandardLocationImmediateReport, (id, ip, r, gps) => new StandardLocationImmediateReport(id, ip, r, gps)) { }
        }
    }

    public class TriggeredLocationReport : LocationReport
    {
        public TriggeredLocationReport(uint requestId, IPAddress radioIp, GPSResultCode result, GPSData gps) : base(requestId, radioIp, result, gps) { }

        public class Serializer : LocationReportSerializer<TriggeredLocationReport>
        {
            public Serializer() : base(ServiceOpCode.TriggeredLocationReport, (id, ip, r, gps) => new TriggeredLocationReport(id, ip, r, gps)) { }
        }
    }

    public class EmergencyLocationReport : LocationReport
    {
        public EmergencyLocationReport(uint requestId, IPAddress radioIp, GPSResultCode result, GPSData gps) : base(requestId, radioIp, result, gps) { }

        public class Serializer : LocationReportSerializer<EmergencyLocationReport>
        {
            public Serializer() : base(ServiceOpCode.EmergencyLocationReport, (id, ip, r, gps) => new EmergencyLocationReport(id, ip, r, gps)) { }
        }
    }

    public class ConditionTriggeredLocationReport : LocationReport
    {
        public ConditionTriggeredLocationReport(uint requestId, IPAddress radioIp, GPSResultCode result, GPSData gps) : base(requestId, radioIp, result, gps) { }

        public class Serializer : LocationReportSerializer<ConditionTriggeredLocationReport>
        {
            public Serializer() : base(ServiceOpCode.ConditionTriggeredLocationReport, (id, ip, r, gps) => new ConditionTriggeredLocationReport(id, ip, r, gps)) { }
        }
    }

    /// <summary>
    /// Asks a radio for its position now: request id and radio IP.
    /// </summary>
    public class StandardLocationImmediateRequest : LocationPayload
    {
        public StandardLocationImmediateRequest(uint requestId, IPAddress radioIp) : base(requestId, radioIp) { }

        public class Serializer : CalviriaPayloadSerializer<StandardLocationImmediateRequest>
        {
            public Serializer() : base((byte)ServiceCode.LocationProtocol, (ushort)ServiceOpCode.StandardLocationImmediateRequest) { }

            /// <summary>
            /// Writes an 8-byte body: four bytes of request id, then four of address.
            /// </summary>
            public override void Serialize(StandardLocationImmediateRequest obj, Stream stream)
            {
                var writer = new EndianBinaryWriter(EndianBitConverter.Big, stream);
                writer.Write(obj.RequestId);
                writer.Write(obj.RadioIp.GetAddressBytes());
            }

            public override StandardLocationImmediateRequest Unserialize(Stream stream)
            {
                var reader = new EndianBinaryReader(EndianBitConverter.Big, stream);
                var requestId = reader.ReadUInt32();
                return new StandardLocationImmediateRequest(requestId, new IPAddress(reader.ReadBytes(4)));
            }
        }
    }

    /// <summary>
    /// Starts or stops periodic reports: request id, radio IP, then the distance in metres and the
    /// interval in seconds (4 bytes big-endian each). Both zero stops the reports.
    /// </summary>
    public class ConditionTriggeredReportingRequest : LocationPayload
    {
        public uint Distance { get; private set; }
        public TimeSpan Interval { get; private set; }

        public ConditionTriggeredReportingRequest(uint requestId, IPAddress radioIp, uint distance, TimeSpan interval)
            : base(requestId, radioIp)
        {
            Distance = distance;
            Interval = interval;
        }

        public class Serializer : CalviriaPayloadSerializer<ConditionTriggeredReportingRequest>
        {
            public Serializer() : base((byte)ServiceCode.LocationProtocol, (ushort)ServiceOpCode.ConditionTriggeredReportingRequest) { }

            public override void Serialize(ConditionTriggeredReportingRequest obj, Stream stream)
            {
                var writer = new EndianBinaryWriter(EndianBitConverter.Big, stream);
                writer.Write(obj.RequestId);
                writer.Write(obj.RadioIp.GetAddressBytes());
                // Distance goes out as the raw uint, with no scaling.
                writer.Write(obj.Distance);
                // Only whole seconds are sent: casting TotalSeconds to uint drops the fraction, so
                // 90.7 seconds goes out as 90 and reads back as TimeSpan.FromSeconds(90), while
                // five minutes goes out as 300.
                writer.Write((uint)obj.Interval.TotalSeconds);
            }

            public override ConditionTriggeredReportingRequest Unserialize(Stream stream)
            {
                var reader = new EndianBinaryReader(EndianBitConverter.Big, stream);
                var requestId = reader.ReadUInt32();
                var radioIp = new IPAddress(reader.ReadBytes(4));
                var distance = reader.ReadUInt32();
                // Reading follows the write order (request id, address, distance, then seconds),
                // 16 bytes in all.
                return new ConditionTriggeredReportingRequest(requestId, radioIp, distance, TimeSpan.FromSeconds(reader.ReadUInt32()));
            }
        }
    }

    /// <summary>
    /// Answers ConditionTriggeredReportingRequest: request id, radio IP and the result (2 bytes
    /// big-endian).
    /// </summary>
    public class ConditionTriggeredLocationReportReply : LocationPayload
    {
        public GPSResultCode Result { get; private set; }

        public ConditionTriggeredLocationReportReply(uint requestId, IPAddress radioIp, GPSResultCode result)
            : base(requestId, radioIp)
        {
            Result = result;
        }

        /// <summary>
        /// The body is 10 bytes: request id, address, then the result code as a 16-bit value, with
        /// no GPS block even when the result is OK.
        /// </summary>
        public class Serializer : CalviriaPayloadSerializer<ConditionTriggeredLocationReportReply>
        {
            public Serializer() : base((byte)ServiceCode.LocationProtocol, (ushort)ServiceOpCode.ConditionTriggeredLocationReportReply) { }

            public override void Serialize(ConditionTriggeredLocationReportReply obj, Stream stream)
            {
                var writer = new EndianBinaryWriter(EndianBitConverter.Big, stream);
                writer.Write(obj.RequestId);
                writer.Write(obj.RadioIp.GetAddressBytes());
                writer.Write((ushort)obj.Result);
            }

            public override ConditionTriggeredLocationReportReply Unserialize(Stream stream)
            {
                var reader = new EndianBinaryReader(EndianBitConverter.Big, stream);
                var requestId = reader.ReadUInt32();
                var radioIp = new IPAddress(reader.ReadBytes(4));
                // The raw 16-bit value is cast without a check, so a code not declared in
                // GPSResultCode still gives a reply holding that number.
                return new ConditionTriggeredLocationReportReply(requestId, radioIp, (GPSResultCode)reader.ReadUInt16());
            }
        }
    }
}
