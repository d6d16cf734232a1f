using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ValneTia.Windows.IO;
using ValneTia.Windows.IO.Ports;

namespace Tests
{
    /// <summary>
    /// One end of an in-memory byte link; what one end writes, the other receives on its own thread.
    /// </summary>
    public class MemoryLink : IConnectionMedium
    {
        public event ByteDataEventHandler DataReceived;
        public event ByteDataEventHandler DataSent;
        readonly DataReceivedCallbackProcessor inbox = new DataReceivedCallbackProcessor();
        MemoryLink peer;

        MemoryLink()
        {
            inbox.DataReceived += (s, d) => { if (DataReceived != null) DataReceived(this, d); };
        }

        public static MemoryLink[] Pair()
        {
            var a = new MemoryLink();
            var b = new MemoryLink();
            a.peer = b;
            b.peer = a;
            return new[] { a, b };
        }

        public void Open() { IsOpen = true; }
        public void Close() { IsOpen = false; }
        public void Dispose() { IsOpen = false; }
        public bool IsOpen { get; private set; }
        public string DisplayString { get { return "memory"; } }

        public void Write(byte[] data)
        {
            peer.inbox.QueueData(data);
            if (DataSent != null)
                DataSent(this, data);
        }
    }

    /// <summary>
    /// A Kenwood radio (PC command protocol V2) at the far end of a memory link, answering from its
    /// own zones, channel, ESN and key state.
    /// </summary>
    public class KenwoodRadioStandIn
    {
        public class Channel { public string Name; public char Mode; }
        public class Zone { public string Name; public List<Channel> Channels = new List<Channel>(); }

        public readonly IConnectionMedium Pc;
        readonly MemoryLink radio;
        readonly List<byte> buffer = new List<byte>();
        public readonly List<Zone> Zones = new List<Zone>();
        public readonly List<string> Commands = new List<string>();
        public int ZoneNumber = 1, ChannelNumber = 1;
        public bool Keyed, Silent, V1, WrongSequenceFirst;
        public string Model = "TK-5720", Market = "K2", Serial = "B1234567";
        int radioSeq;

        public KenwoodRadioStandIn()
        {
            MemoryLink[] link = MemoryLink.Pair();
            Pc = link[0];
            radio = link[1];
            radio.Open();
            radio.DataReceived += (s, data) => { lock (buffer) { buffer.AddRange(data); Frames(); } };
        }

        void Frames()
        {
            int start, end;
            while ((start = buffer.IndexOf(0x02)) >= 0 && (end = buffer.IndexOf(0x03, start)) > start)
            {
                string payload = Encoding.ASCII.GetString(buffer.Skip(start + 1).Take(end - start - 1).ToArray());
                buffer.RemoveRange(0, end + 1);
                Handle(payload);
            }
        }

        static byte[] Ascii(string s) { return Encoding.ASCII.GetBytes(s); }

        void Frame(byte[] payload)
        {
            radio.Write(new byte[] { 0x02 }.Concat(payload).Concat(new byte[] { 0x03 }).ToArray());
        }

        /// <summary>
        /// A packet the radio sends on its own (its sequence number is added).
        /// </summary>
        public void Unsolicited(byte[] payload)
        {
            radioSeq = (radioSeq + 1) % 100;
            Frame(payload.Concat(Ascii(radioSeq.ToString("00"))).ToArray());
        }

        public void Unsolicited(string payload) { Unsolicited(Ascii(payload)); }

        void Handle(string payload)
        {
            if (Silent)
                return;
            if (payload == "]0")
            {
                // Version probe: a version 1 radio answers "4".
                Frame(Ascii(V1 ? "4" : "1"));
                return;
            }
            string seq = payload.Substring(payload.Length - 2);
            string command = payload.Substring(0, payload.Length - 2);
            lock (Commands)
                Commands.Add(command);
            var after = new List<byte[]>();
            char code = Answer(command, after) ? '0' : '1';
            radioSeq = (radioSeq + 1) % 100;
            if (WrongSequenceFirst)
            {
                WrongSequenceFirst = false;
                Frame(Ascii(code + ((int.Parse(seq) + 50) % 100).ToString("00") + radioSeq.ToString("00")));
            }
            Frame(Ascii(code + seq + radioSeq.ToString("00")));
            foreach (byte[] packet in after)
                Unsolicited(packet);
        }

        Channel Current
        {
            get
            {
                Zone zone = ZoneNumber <= Zones.Count ? Zones[ZoneNumber - 1] : null;
                return zone != null && ChannelNumber <= zone.Channels.Count ? zone.Channels[ChannelNumber - 1] : null;
            }
        }

        /// <summary>
        /// Carries out a command; false answers Fail. Reports to send after the reply go to after.
        /// </summary>
        bool Answer(string command, List<byte[]> after)
        {
            switch (command)
            {
                case "TF0":
                    after.Add(Ascii("TF0" + Model.PadRight(12) + Market.PadRight(4) + Serial.PadRight(12)));
                    return true;
                case "TC0":
                    after.Add(Ascii("TC" + ZoneNumber.ToString("000") + ChannelNumber.ToString("000")));
                    return true;
                case "TD0":
                    after.Add(Ascii("TD" + Zones[ZoneNumber - 1].Name.PadRight(14) + Current.Name.PadRight(14)));
                    return true;
                case "dK":
                    after.Add(Ascii("dK" + Current.Mode + "0"));
                    return true;
                case "TIA":
                    // Icons, then the function bytes: green LED and the scan icon.
                    after.Add(Ascii("TI010000A").Concat(new byte[] { 0x80, 0x84, 0x80, 0x81 }).ToArray());
                    return true;
                case "TE0":
                    after.Add(Ascii("TE0" + Current.Name + "\0\0" + Zones[ZoneNumber - 1].Name));
                    return true;
                case "A":
                    Keyed = true;
                    return true;
                case "C":
                    Keyed = false;
                    return true;
                case "OE":
                case "T1[":
                case "T1E":
                case "T1A":
                    return true;
            }
            if (command.StartsWith("Z"))
            {
                int zone = int.Parse(command.Substring(1, 3)), channel = int.Parse(command.Substring(4, 3));
                if (zone > Zones.Count || channel > Zones[zone - 1].Channels.Count)
                    return false;
                ZoneNumber = zone;
                ChannelNumber = channel;
                return true;
            }
            // Texts: analog "S" fleet unit text, digital "dS" type id text.
            return command.StartsWith("S") || command.StartsWith("dS");
        }
    }
}
