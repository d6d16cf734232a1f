/*
 * Exercises the RTP library: the GSM and mu-law codecs, the plain and Turbo sessions that wrap
 * audio into packets, the serializer that writes and reads packets, and the protobuf type map used
 * for the recorder header extension. GSM output is checked by decoding it with the system libgsm
 * through P/Invoke. RecorderFeedTests also calls these two entry points. Audio is compared with a
 * reference by correlation rather than equality, because the codecs are lossy.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using NAudio.Codecs;
using RTPProtocol;
using RTPProtocol.Codec;
using RTPProtocol.Protobuf;
using RTPProtocol.RTPHeader;
using Xunit;

namespace Tests
{
    public class RTPTests
    {
        /// <summary>
        /// libgsm.so.1 must be installed both for these tests and for RecorderFeedTests, which
        /// calls these two functions.
        /// </summary>
        [DllImport("libgsm.so.1")] internal static extern IntPtr gsm_create();
        [DllImport("libgsm.so.1")] internal static extern int gsm_decode(IntPtr gsm, byte[] frame, short[] samples);

        static byte[] Sine(int rate, int count, int start = 0)
        {
            // Produces a 440 Hz tone at amplitude 8000. start offsets the sample index so
            // consecutive chunks keep the same phase; for example, the third 320-sample chunk
            // begins at index 640.
            return AudioTests.Bytes(Enumerable.Range(start, count).Select(i => (short)(8000 * Math.Sin(2 * Math.PI * 440 * i / rate))).ToArray());
        }

        [Fact]
        public void GsmCodecTurnsTwentyMillisecondsAt16kHzIntoOneFrameThatDecodesToTheInput()
        {
            var codec = new GSMRTPCodec(new PCMFormat(16000, 16, 1));
            var reference = new PCMConverter(new PCMFormat(16000, 16, 1), new PCMFormat(8000, 16, 1));
            Assert.Equal(3, codec.PayloadType);
            // The count is at 8 kHz even though the input is 16 kHz: 20 ms × 8000 = 160 samples,
            // which is one GSM frame.
            Assert.Equal(160u, codec.CalculateSamplesFrom(TimeSpan.FromMilliseconds(20)));

            IntPtr gsm = gsm_create();
            var expected = new short[0];
            var decoded = new short[0];
            for (int chunk = 0; chunk < 5; chunk++)
            {
                // 320 samples at 16 kHz make 20 ms. They must encode to exactly one 33-byte frame
                // whose first nibble is 0xD, the signature libgsm frames start with.
                byte[] pcm = Sine(16000, 320, chunk * 320);
                RTPCodecResult result = codec.Encode(pcm);
                Assert.Equal(33, result.Encoded.Length);
                Assert.Equal(0xD, result.Encoded[0] >> 4);
                Assert.Equal(160u, result.Samples);
                var frame = new short[160];
                // One decoder handle is kept across all five frames, so each frame decodes with
                // the state left by the frame before.
                gsm_decode(gsm, result.Encoded, frame);
                decoded = decoded.Concat(frame).ToArray();
                // The expected signal is the same chunk downsampled to 8 kHz, so both arrays grow
                // by 160 samples per chunk.
                expected = expected.Concat(AudioTests.Samples(reference.Downsample(pcm))).ToArray();
            }
            // Only frames two to five, from sample 160 onward, are compared, and the correlation
            // must exceed 0.9.
            Assert.True(AudioTests.Correlation(expected.Skip(160).ToArray(), decoded.Skip(160).ToArray()) > 0.9);
        }

        [Fact]
        public void SessionWritesPacketsThatTheSerializerReadsBack()
        {
            var serializer = new RTPSerializer();
            var session = new RTPSession(serializer, new PcmuRtpCodec(new PCMFormat(8000, 16, 1)));
            byte[] extension = Enumerable.Range(1, 12).Select(i => (byte)i).ToArray();
            var first = new MemoryStream();
            var second = new MemoryStream();
            session.Serialize(new RTPExtensionHeader(0x15, 3, extension), Sine(8000, 160), 0x01020304, true, first);
            session.Serialize(null, Sine(8000, 80, 160), 0x01020304, false, second);

            byte[] bytes = first.ToArray();
            // The length is a 12-byte fixed header, a 4-byte extension header, 12 bytes of
            // extension data and 160 mu-law bytes, one per input sample.
            Assert.Equal(12 + 4 + 12 + 160, bytes.Length);
            // In the RTP layout, 0x90 is version 2 with the extension bit set, and 0x80 is the
            // marker bit with payload type 0.
            Assert.Equal(0x90, bytes[0]);
            Assert.Equal(0x80, bytes[1]);
            // Bytes 8 to 11 are the SSRC, big-endian. Bytes 12 to 15 hold profile 0x15 and a
            // length of 3 words, which matches the 12 extension bytes.
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, bytes.Skip(8).Take(4));
            Assert.Equal(new byte[] { 0, 0x15, 0, 3 }, bytes.Skip(12).Take(4));

            RTPPacket a = serializer.Unserialize(bytes);
            RTPPacket b = serializer.Unserialize(second.ToArray());
            Assert.True(a.Header.Extension && a.Header.Marker);
            Assert.Equal(extension, a.Extension.Data);
            Assert.Equal(160, a.Audio.Length);
            Assert.Equal(0, a.Header.PayloadType);
            Assert.Equal(0x01020304u, b.Header.SSRC);
            Assert.False(b.Header.Extension || b.Header.Marker);
            Assert.Null(b.Extension);
            Assert.Equal(80, b.Audio.Length);
            // The second packet follows the first by one sequence number and by 160 timestamp
            // units, the first packet's sample count.
            Assert.Equal((ushort)(a.Header.SequenceNumber + 1), b.Header.SequenceNumber);
            Assert.Equal(a.Header.Timestamp + 160, b.Header.Timestamp);
        }

        [Fact]
        public void SerializerHonoursPaddingAndContributingSourcesAndRejectsOtherVersions()
        {
            var serializer = new RTPSerializer();
            byte[] packet = { 0xA1, 0x08, 0, 1, 0, 0, 0, 2, 0, 0, 0, 3, 0, 0, 0, 9, 0x55, 0x66, 0, 0, 3 };
            // The asserts require the serializer to read the contributing-source list and strip
            // the trailing padding, leaving two payload bytes.
            RTPPacket read = serializer.Unserialize(packet);
            Assert.Equal(new uint[] { 9 }, read.Header.CSRC);
            Assert.Equal(8, read.Header.PayloadType);
            Assert.Equal(new byte[] { 0x55, 0x66 }, read.Audio);

            // Changing the first byte changes the version bits, which must raise
            // InvalidDataException. A four-byte input is shorter than the 12-byte fixed header and
            // must raise EndOfStreamException.
            packet[0] = 0x40;
            Assert.Throws<InvalidDataException>(() => serializer.Unserialize(packet));
            Assert.Throws<EndOfStreamException>(() => serializer.Unserialize(new byte[] { 0x80, 0, 0, 1 }));
        }

        [Fact]
        public void RecorderHeaderTravelsAsFramedProtobufInAWordPaddedExtension()
        {
            var header = new TrboRTPHeaderExtension(
                new HeaderExtUser("Dispatcher", HeaderExtUser.UserType.PC, new GPSData(1.5f, -2.25f, 3f)),
                new HeaderExtUser("Group 7", HeaderExtUser.UserType.GroupOfDevices, new GPSData()),
                new GatewayInfo("Gateway A", new ChannelInfo("Ch 2", "Zone 1")));
            var stream = new MemoryStream();
            // 441 samples at 11025 Hz make 40 ms of audio, written with SSRC 77 and the header as
            // extension.
            new TurboRTPSession(new GSMRTPCodec(new PCMFormat(11025, 16, 1))).Serialize(header, Sine(11025, 441), 77, stream);

            RTPPacket packet = new RTPSerializer().Unserialize(stream.ToArray());
            Assert.Equal(3, packet.Header.PayloadType);
            Assert.Equal(1, packet.Extension.ProfileDefined);
            byte[] data = packet.Extension.Data;
            // The data is a 0, 1 prefix, a big-endian two-byte length, the protobuf bytes, then 0
            // to 3 zero bytes that round it up to whole 32-bit words. For example, a 50-byte
            // message gives 4 + 50 + 2 = 56 bytes, or 14 words.
            Assert.Equal(packet.Extension.LengthIn32BitWords * 4, data.Length);
            Assert.Equal(new byte[] { 0, 1 }, data.Take(2));
            int length = data[2] << 8 | data[3];
            Assert.InRange(data.Length - 4 - length, 0, 3);
            Assert.All(data.Skip(4 + length), b => Assert.Equal(0, b));

            var map = new TypeMap();
            map.AddType(typeof(TrboRTPHeaderExtension), 1);
            // The map binds the header type to id 1, and deserializing the whole extension data
            // must yield exactly one object.
            var read = (TrboRTPHeaderExtension)new ProtobufSerializer(map).Deserialize(new MemoryStream(data)).Single();
            Assert.Equal("Dispatcher", read.TransmittingUser.Name);
            Assert.Equal(-2.25f, read.TransmittingUser.GPSLocation.Longitude);
            Assert.Equal(HeaderExtUser.UserType.GroupOfDevices, read.ReceivingUser.TypeOfUser);
            Assert.Equal("Gateway A", read.GatewayInfo.GatewayName);
            Assert.Equal("Zone 1", read.GatewayInfo.ChannelInfo.Zone);

            // AddType rejects both a second type for id 1 and a second id for a type that is
            // already mapped.
            Assert.Throws<ArgumentException>(() => map.AddType(typeof(GPSData), 1));
            Assert.Throws<ArgumentException>(() => map.AddType(typeof(TrboRTPHeaderExtension), 2));
        }

        [Fact]
        public void MuLawCodecRoundTripsWithinItsQuantisation()
        {
            short[] input = AudioTests.Samples(Sine(8000, 400));
            RTPCodecResult result = new PcmuRtpCodec(new PCMFormat(8000, 16, 1)).Encode(AudioTests.Bytes(input));
            Assert.Equal(400u, result.Samples);
            for (int i = 0; i < input.Length; i++)
                Assert.InRange(MuLawDecoder.MuLawToLinearSample(result.Encoded[i]) - input[i], -Math.Abs(input[i]) / 16 - 8, Math.Abs(input[i]) / 16 + 8);
        }
    }
}
