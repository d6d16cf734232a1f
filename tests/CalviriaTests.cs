/*
 * Tests the service-layer serializer on whole frames. It writes call control, registration, text
 * and location messages, each service in its own byte order, and reads them back. It also decodes
 * bodies built by hand with Frame, and it returns null for a bad checksum or an unknown opcode but
 * throws on a short body or an unknown message type.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Calviria.Services;
using Calviria.Services.LocationProtocol;
using Calviria.Services.RadioControl;
using Calviria.Services.RadioRegistration;
using Calviria.Services.TextMessaging;
using Xunit;

namespace Tests
{
    public class CalviriaTests
    {
        readonly CalviriaServiceLayerSerializer serializer = new CalviriaServiceLayerSerializer();

        /// <summary>
        /// A service frame as a radio sends it: header, opcode, length, body, checksum, end.
        /// </summary>
        static byte[] Frame(byte header, ushort opCode, byte[] body, bool littleEndian)
        {
            // The opcode and length are built big-endian and reversed for little-endian services.
            // The checksum is the complement of the byte sum of length, opcode and body (the
            // header byte is left out), plus 0x33. For the call request below:
            // 05+00+41+08+01+04+03+02+01 = 0x59, ~0x59 = 0xA6, and +0x33 gives 0xD9.
            byte[] op = { (byte)(opCode >> 8), (byte)opCode }, len = { (byte)(body.Length >> 8), (byte)body.Length };
            if (littleEndian) { Array.Reverse(op); Array.Reverse(len); }
            byte sum = 0;
            foreach (byte b in len.Concat(op).Concat(body)) sum += b;
            return new[] { header }.Concat(op).Concat(len).Concat(body).Concat(new[] { (byte)((byte)~sum + 0x33), (byte)0x03 }).ToArray();
        }

        object Read(byte[] frame)
        {
            return serializer.Unserialize(frame, 0, frame.Length);
        }

        [Fact]
        public void EachServiceFramesItsMessagesInItsByteOrderAndReadsThemBack()
        {
            byte[] call = serializer.Serialize(new CallRequest(CallType.Group, 0x01020304));
            // Call control is little-endian: length 5 as 05 00, opcode 0x0841 as 41 08, and target
            // 0x01020304 as 04 03 02 01.
            Assert.Equal(new byte[] { 0x02, 0x41, 0x08, 0x05, 0x00, 0x01, 0x04, 0x03, 0x02, 0x01, 0xD9, 0x03 }, call);
            var readCall = (CallRequest)Read(call);
            Assert.Equal(CallType.Group, readCall.CallType);
            Assert.Equal(0x01020304u, readCall.TargetId);

            byte[] register = serializer.Serialize(new RadioOnlineRegistrationRequest(IPAddress.Parse("127.0.0.5")));
            // Registration is big-endian: length 4 as 00 04, then the four address bytes.
            Assert.Equal(new byte[] { 0x11, 0x00, 0x03, 0x00, 0x04, 127, 0, 0, 5 }, register.Take(9));
            Assert.Equal(IPAddress.Parse("127.0.0.5"), ((RadioOnlineRegistrationRequest)Read(register)).RadioIp);

            byte[] text = serializer.Serialize(new PrivateMessageTransmission(7, IPAddress.Parse("10.0.0.2"), IPAddress.Parse("10.0.0.1"), "Hi"));
            // Length 0x10 covers the 4-byte sequence, two 4-byte addresses and 4 bytes for "Hi".
            Assert.Equal(new byte[] { 0x09, 0x00, 0xA1, 0x00, 0x10, 0, 0, 0, 7 }, text.Take(9));
            var readText = (PrivateMessageTransmission)Read(text);
            Assert.Equal("Hi", readText.TextMessage);
            Assert.Equal(IPAddress.Parse("10.0.0.1"), readText.SourceIp);

            byte[] locate = serializer.Serialize(new StandardLocationImmediateRequest(9, IPAddress.Parse("10.0.0.3")));
            Assert.Equal(new byte[] { 0x08, 0xA0, 0x01, 0x00, 0x08, 0, 0, 0, 9, 10, 0, 0, 3 }, locate.Take(13));
            Assert.Equal(9u, ((StandardLocationImmediateRequest)Read(locate)).RequestId);
            Assert.All(new[] { call, register, text, locate }, f => Assert.Equal(0x03, f.Last()));

            // A text that comes in from a radio carries the inbound opcode 0x80A1.
            byte[] inbound = (byte[])text.Clone();
            // This turns opcode 0x00A1 into 0x80A1. The byte sum rises by 0x80, so the
            // complemented checksum falls by 0x80.
            inbound[1] = 0x80;
            inbound[inbound.Length - 2] -= 0x80;
            Assert.Equal("Hi", ((PrivateMessageTransmission)Read(inbound)).TextMessage);
        }

        [Fact]
        public void BodiesTheCodeLaysOutDecodeFromKnownBytes()
        {
            // A body of 0 means success and 1 means failure.
            Assert.True(((CallReply)Read(Frame(0x02, 0x8841, new byte[] { 0x00 }, true))).Success);
            Assert.False(((CallReply)Read(Frame(0x02, 0x8841, new byte[] { 0x01 }, true))).Success);

            // 0x0A reads as TxDeny, and the radio id follows little-endian.
            var ack = (RadioEnableAck)Read(Frame(0x02, 0x884A, new byte[] { 0x0A, 0x78, 0x56, 0x34, 0x12 }, true));
            Assert.Equal(RCPResultCode.TxDeny, ack.Result);
            Assert.Equal(0x12345678u, ack.RadioId);

            var digitalConfig = new BroadcastStatusConfigRequest(new[] {
                new BroadcastStatusConfigRequest.BroadcastConfiguration(true, BroadcastStatusConfigRequest.BroadcastConfiguration.Target.RepeaterBroadcastTxStatus),
                new BroadcastStatusConfigRequest.BroadcastConfiguration(true, BroadcastStatusConfigRequest.BroadcastConfiguration.Target.BroadcastRxStatus) });
            // Serializing gives exactly Frame's bytes, so the serializer's checksum agrees with
            // Frame's.
            Assert.Equal(Frame(0x02, 0x10C9, new byte[] { 0x02, 0x02, 0x01, 0x01, 0x01 }, true), serializer.Serialize(digitalConfig));

            var tx = (RepeaterBroadcastTxStatus)Read(Frame(0x02, 0xB845, new byte[] { 0, 0, 0x0B, 0, 1, 0, 1, 0, 100, 0, 0, 0, 5, 0, 0, 0 }, true));
            Assert.Equal(RepeaterBroadcastTxStatus.RepeaterStatus.RepeaterLocalPTTTx, tx.Status);
            Assert.Equal(CallType.Group, tx.CallType);
            Assert.Equal(5u, tx.SenderId);

            byte[] report = new byte[] { 0, 0, 0, 1, 10, 0, 0, 7, 0, 0 }
                .Concat(Encoding.ASCII.GetBytes("A123456150326S4530.0000W07315.0000010090")).ToArray();
            // Location frames are big-endian. The text gives degrees and minutes: S4530.0000 is
            // 45°30' south, so -45.5, and W07315.0000 is -73.25. The time and date fields give the
            // asserted Date.
            var position = (StandardLocationImmediateReport)Read(Frame(0x08, 0xA002, report, false));
            Assert.Equal(IPAddress.Parse("10.0.0.7"), position.RadioIp);
            Assert.True(position.GPS.GPSAvailable);
            Assert.Equal(new DateTime(2026, 3, 15, 12, 34, 56), position.GPS.Date);
            Assert.Equal(-45.5, position.GPS.Latitude, 6);
            Assert.Equal(-73.25, position.GPS.Longitude, 6);
            Assert.Equal(11.51, position.GPS.SpeedMph, 6);
            Assert.Equal(90, position.GPS.Azimuth);

            // With 6 as the last body byte in place of 0 and no position text, the result is
            // PositionNotAvailable and there is no GPS data.
            var unavailable = (StandardLocationImmediateReport)Read(Frame(0x08, 0xA002, new byte[] { 0, 0, 0, 1, 10, 0, 0, 7, 0, 6 }, false));
            Assert.Equal(GPSResultCode.PositionNotAvailable, unavailable.Result);
            Assert.Null(unavailable.GPS);
        }

        [Fact]
        public void BadChecksumsAndUnknownOpcodesAreDroppedAndShortBodiesThrow()
        {
            byte[] frame = Frame(0x02, 0x8841, new byte[] { 0x00 }, true);
            // A checksum that is off by one makes the frame be dropped as null rather than throw.
            frame[frame.Length - 2]++;
            Assert.Null(Read(frame));
            Assert.Null(Read(Frame(0x02, 0x7777, new byte[] { 0x00 }, true)));
            byte[] shortBody = Frame(0x02, 0x884A, new byte[] { 0x00, 0x01 }, true);
            // Cut to six bytes, the frame ends inside its body. Whole, its two-byte body is still
            // shorter than the five bytes a RadioEnableAck needs.
            Assert.Throws<EndOfStreamException>(() => Read(shortBody.Take(6).ToArray()));
            Assert.Throws<EndOfStreamException>(() => Read(shortBody));
            Assert.Throws<ArgumentException>(() => serializer.Serialize(new object()));
        }
    }
}
