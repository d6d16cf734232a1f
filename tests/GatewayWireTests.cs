/*
 * Checks the TurboVUi wire protocol in two ways. Reflection builds a filled-in sample of every
 * public wire class, which is framed, decoded and serialized again; a reply holding nulls and a
 * long array are also round-tripped. A local SocketListener then acts as the gateway for a
 * TurboVUi_Gateway_Client, checking the login contents, a patch update, the refusal of an
 * unregistered type, and audio that is sent only after a grant. Each network test takes a free
 * port from Gateway and disposes the listener at its end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using AsyncSocket;
using CustomSerializer;
using ValneTia.IO.Streaming;
using TurboVUi;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A class in the test namespace that is never registered, so sending it must fail with the
    /// "Type not registered" message.
    /// </summary>
    public class NotAWireType { public int x; }

    public class GatewayWireTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this registration runs before every test.
        /// </summary>
        public GatewayWireTests() { MessageTypes.RegisterAll(); }

        /// <summary>
        /// Sets every field to a value (one element in each array or list) so that a round trip
        /// shows whether each nested type is registered and read back in place.
        /// </summary>
        static object Sample(Type type, int depth)
        {
            if (type == typeof(string)) return "s" + depth;
            if (type == typeof(bool)) return true;
            // An enum gets its last defined value, not zero, so a value read from the wrong place
            // is less likely to match by chance; an enum with no values falls back to its default.
            if (type.IsEnum) return Enum.GetValues(type).Length > 0 ? Enum.GetValues(type).GetValue(Enum.GetValues(type).Length - 1) : Activator.CreateInstance(type);
            if (type == typeof(DateTime)) return new DateTime(2026, 1, 2, 3, 4, 5);
            if (type == typeof(TimeSpan)) return TimeSpan.FromSeconds(3);
            // Enums are checked first because IsPrimitive is false for them. A primitive gets 7
            // plus its depth, so an int field of the top object (depth 1) is 8 and a nested one is
            // 9.
            if (type.IsPrimitive) return Convert.ChangeType(7 + depth, type);
            if (type.IsArray)
            {
                Array a = Array.CreateInstance(type.GetElementType(), 1);
                a.SetValue(Sample(type.GetElementType(), depth + 1), 0);
                return a;
            }
            // This needs a parameterless constructor, which the filter in the wire test requires.
            object obj = Activator.CreateInstance(type);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                ((IList)obj).Add(Sample(type.GetGenericArguments()[0], depth + 1));
                return obj;
            }
            // Only public instance fields are filled; properties and private fields keep their
            // defaults.
            foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                f.SetValue(obj, Sample(f.FieldType, depth + 1));
            return obj;
        }

        [Fact]
        public void EveryWireClassSurvivesFramingAndSerialization()
        {
            // Wire classes are public, concrete, non-attribute classes in the TurboVUi namespace
            // that have a parameterless constructor.
            var wireTypes = typeof(LoginRequest).Assembly.GetTypes().Where(t => t.Namespace == "TurboVUi" && t.IsClass && t.IsPublic
                && !t.IsAbstract && !typeof(Attribute).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null).ToList();
            // Requires a large set, so a filter that matches nothing cannot pass the loop with no
            // checks.
            Assert.True(wireTypes.Count > 80);
            foreach (Type type in wireTypes)
            {
                object sent = Sample(type, 0);
                var stream = new LinkedListStream();
                stream.Write(TurboVUiProtocol.ToBytes(sent, 5, false));
                // Assert.Single fails unless the framed bytes decode to exactly one packet.
                object got = Assert.Single(TurboVUiProtocol.DecodePackets(stream)).Object;
                Assert.IsType(type, got);
                // A body of no fields (the id alone) reads back as a new object.
                byte[] body = CompactSerializer.Serialize(sent);
                // Comparing serialized bytes checks every field without needing equality on each
                // wire type.
                Assert.True(body.Length == 2 || body.SequenceEqual(CompactSerializer.Serialize(got)), type.Name);
            }
        }

        [Fact]
        public void NullNestedObjectsAndLongArraysReadBack()
        {
            // A reply with no user or account: the fields after them keep their values.
            var reply = new LoginReply(null, LOGIN_REPLY.DEMO_SUCCESSFUL, null, 3, 4, 5, 6, RadioConnectionType.None, true, MobileMappingMode.LowAccuracy);
            var got = (LoginReply)CompactSerializer.Deserialize(CompactSerializer.Serialize(reply));
            // The expected 3 is boxed as a byte because the array compare uses Equals on boxed
            // values, and a boxed int never equals a boxed byte.
            Assert.Equal(new object[] { LOGIN_REPLY.DEMO_SUCCESSFUL, (byte)3, 4, 5, 6, true }, new object[] { got.response, got.trialTimeout, got.serverMajorVersion, got.serverMinorVersion, got.serverBuildVersion, got.mobileMappingEnabled });
            // -1 and 2^40 both need the full 64 bits, sign included.
            Assert.Equal(new long[] { -1, 1L << 40 }, (long[])CompactSerializer.Deserialize(CompactSerializer.Serialize(new long[] { -1, 1L << 40 })));
        }

        static (SocketListener, int) Gateway()
        {
            int port = Net.FreeTcpPort();
            var listener = new SocketListener(TimeSpan.FromSeconds(10), TimeSpan.FromSeconds(3));
            listener.Start(port);
            return (listener, port);
        }

        [Fact]
        public void ClientLogsInAsPatchAndSendsMessages()
        {
            var (gateway, port) = Gateway();
            LoginRequest login = null;
            PatchUpdateMsg update = null;
            // The handler records the request and answers with a successful LoginReply, which
            // reaches the client's OnConnect.
            gateway.RegisterObject<LoginRequest>((conn, msg, data) =>
            {
                login = msg;
                gateway.SendObjectTo(conn, new LoginReply(new UserAccount(), LOGIN_REPLY.SUCCESSFUL, User.CreateUnknownId(), 0, 8, 0, 0,
                    RadioConnectionType.None, false, MobileMappingMode.LowAccuracy));
            });
            gateway.RegisterObject<PatchUpdateMsg>((conn, msg, data) => update = msg);

            var client = new TurboVUi_Gateway_Client(TurboVUiEndPoint.Parse("127.0.0.1:" + port), 77);
            // A fixed MAC address lets the test compare exactly what arrives in the login request.
            client.MACOverride = "00:11:22:33:44:55";
            LoginReply reply = null;
            client.OnConnect += (c, r) => reply = r;
            client.Connect();

            // The handlers run outside the test thread, so results are polled for up to the given
            // milliseconds.
            Assert.True(Net.WaitFor(() => reply != null, 5000), "no login reply");
            Assert.Equal(LOGIN_REPLY.SUCCESSFUL, reply.response);
            Assert.True(client.IsConnected());
            // The test never sets the license type, so CONTROL_ROOM comes from the client itself.
            Assert.Equal(LICENSE_TYPE.CONTROL_ROOM, login.license_type);
            Assert.Equal(77UL, login.patchId);
            Assert.Equal("00:11:22:33:44:55", login.MACAddress);

            client.SendObject(new PatchUpdateMsg(77, new[] { "127.0.0.1", "127.0.0.2:48223" }));
            Assert.True(Net.WaitFor(() => update != null, 3000), "no patch update");
            Assert.Equal(new[] { "127.0.0.1", "127.0.0.2:48223" }, update.connections);

            // Only the message prefix is checked; the exception type is left open.
            var e = Assert.ThrowsAny<Exception>(() => client.SendObject(new NotAWireType()));
            Assert.StartsWith("Type not registered", e.Message);

            client.Disconnect();
            Assert.False(client.IsConnected());
            gateway.Dispose();
        }

        [Fact]
        public void ClientSendsCallAudioOnlyOnceGranted()
        {
            var (gateway, port) = Gateway();
            bool grant = false;
            var received = new List<object>();
            // No LoginReply is sent here; the test waits only on IsConnected.
            gateway.RegisterObject<LoginRequest>((conn, msg, data) => { });
            gateway.RegisterObject<RequestToSendAudioMsg>((conn, msg, data) =>
                conn.SendObject(new RequestToSendAudioReplyMsg(grant, 8000, msg.audioDir, msg.user, msg.audioId)), false);
            gateway.RegisterObject<AudioStreamBeginMsg>((conn, msg, data) => { lock (received) received.Add(msg); }, false);
            gateway.RegisterObject<AudioStreamDataMsg>((conn, msg, data) => { lock (received) received.Add(msg); }, false);
            gateway.RegisterObject<AudioStreamEndMsg>((conn, msg, data) => { lock (received) received.Add(msg); }, false);

            var client = new TurboVUi_Gateway_Client(TurboVUiEndPoint.Parse("127.0.0.1:" + port), 1);
            client.Connect();
            Assert.True(Net.WaitFor(client.IsConnected, 5000));

            // Refused: nothing is sent. Granted: begin (with the granted rate), data in order, end.
            // As a patch does, the request goes before every chunk.
            var refused = new AudioID { SourceMAC = "m", SourceStreamId = 1 };
            // Five refused rounds; if any of them sent something, received[0] would not be the
            // begin of the granted stream.
            for (int i = 0; i < 5; i++)
            {
                client.TransmitRequest(AUDIO_DIRECTION.D2C, User.CreateUnknownId(), refused, null);
                client.TransmitData(new byte[] { 9 });
                System.Threading.Thread.Sleep(100);
            }
            client.EndTransmit();

            grant = true;
            var aid = new AudioID { SourceMAC = "m", SourceStreamId = 2 };
            // Repeats until begin and two data messages have arrived, or 50 rounds have passed.
            for (int i = 0; i < 50 && received.Count < 3; i++)
            {
                client.TransmitRequest(AUDIO_DIRECTION.D2C, User.CreateUnknownId(), aid, null);
                client.TransmitData(new byte[] { (byte)i, 1 });
                System.Threading.Thread.Sleep(50);
            }
            client.EndTransmit();
            // Four messages is the least the loop allows: begin, two data messages, then end.
            Assert.True(Net.WaitFor(() => received.Count >= 4 && received.Last() is AudioStreamEndMsg, 3000));

            var begin = Assert.IsType<AudioStreamBeginMsg>(received[0]);
            Assert.Equal(aid, begin.aid);
            Assert.Equal(8000, begin.audioFormat.sampleRate);
            var data = received.Skip(1).Take(received.Count - 2).Cast<AudioStreamDataMsg>().ToList();
            // Indexes count from 0 within the granted stream whatever the loop counter was; three
            // data messages must carry 0, 1, 2.
            Assert.Equal(Enumerable.Range(0, data.Count).Select(i => (ushort)i), data.Select(d => d.idx));
            client.Disconnect();
            gateway.Dispose();
        }
    }
}
