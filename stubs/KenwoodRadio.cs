// Stand-in for a Kenwood radio on a serial port (a device): it speaks the PC command protocol V2
// and answers from its own zones, channel, ESN and key state. As a program it serves one end of a
// pty pair (README): Stubs.exe kenwood PORT [ZONE=CHANNEL,CHANNEL...]..., a channel ending in /d
// being digital; each line on its standard input is sent as a packet of its own.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace Stubs
{
    /// <summary>
    /// A Kenwood radio (PC command protocol V2), answering from its own zones, channel, ESN and key
    /// state. What it sends goes to the send action; what the PC sends comes in through Receive.
    /// </summary>
    public class KenwoodRadioStandIn
    {
        public class Channel { public string Name; public char Mode; }
        public class Zone { public string Name; public List<Channel> Channels = new List<Channel>(); }

        readonly Action<byte[]> send;
        readonly List<byte> buffer = new List<byte>();
        public readonly List<Zone> Zones = new List<Zone>();
        public readonly List<string> Commands = new List<string>();
        public int ZoneNumber = 1, ChannelNumber = 1;
        public bool Keyed, Silent, V1, WrongSequenceFirst, Scanning = true;
        bool displayReports, functionReports;
        public string Model = "TK-5720", Market = "K2", Serial = "B1234567";
        int radioSeq;

        public KenwoodRadioStandIn(Action<byte[]> send)
        {
            this.send = send;
        }

        /// <summary>
        /// A radio on a port (one end of a pty pair), served on a thread of its own until the port
        /// closes.
        /// </summary>
        public static KenwoodRadioStandIn Serve(string path)
        {
            var input = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
            var output = new FileStream(path, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
            var radio = new KenwoodRadioStandIn(data => { output.Write(data, 0, data.Length); output.Flush(); });
            new Thread(() =>
            {
                var buffer = new byte[256];
                int n;
                try
                {
                    while ((n = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        try
                        {
                            radio.Receive(buffer.Take(n).ToArray());
                        }
                        catch (Exception e)
                        {
                            Console.Error.WriteLine("Kenwood radio: " + e.Message);
                        }
                    }
                }
                catch (IOException)
                {
                }
            }) { IsBackground = true, Name = "Kenwood radio " + path }.Start();
            return radio;
        }

        public void Receive(byte[] data)
        {
            lock (buffer)
            {
                buffer.AddRange(data);
                Frames();
            }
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
            lock (send)
                send(new byte[] { 0x02 }.Concat(payload).Concat(new byte[] { 0x03 }).ToArray());
        }

        /// <summary>
        /// A packet the radio sends on its own (its sequence number is added).
        /// </summary>
        public void Unsolicited(byte[] payload)
        {
            lock (send)
                Frame(payload.Concat(Ascii(NextSeq())).ToArray());
        }

        string NextSeq()
        {
            radioSeq = (radioSeq + 1) % 100;
            return radioSeq.ToString("00");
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
            lock (send)
            {
                string own = NextSeq();
                if (WrongSequenceFirst)
                {
                    WrongSequenceFirst = false;
                    Frame(Ascii(code + ((int.Parse(seq) + 50) % 100).ToString("00") + own));
                }
                Frame(Ascii(code + seq + own));
            }
            foreach (byte[] packet in after)
                Unsolicited(packet);
        }

        byte[] DisplayText()
        {
            return Ascii("TE0" + Current.Name + "\0\0" + Zones[ZoneNumber - 1].Name);
        }

        /// <summary>
        /// The four function bytes: nothing in the first and third, the scan icon in the second,
        /// a green LED in the fourth.
        /// </summary>
        byte[] FunctionBytes()
        {
            return new byte[] { 0x80, (byte)(0x80 | (Scanning ? 0x04 : 0)), 0x80, 0x81 };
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
                    // Icons, then the function bytes.
                    after.Add(Ascii("TI010000A").Concat(FunctionBytes()).ToArray());
                    return true;
                case "TE0":
                    after.Add(DisplayText());
                    return true;
                case "M0f":
                    // The scan key.
                    Scanning = !Scanning;
                    if (functionReports)
                        after.Add(Ascii("TA").Concat(FunctionBytes()).ToArray());
                    return true;
                case "A":
                    Keyed = true;
                    return true;
                case "C":
                    Keyed = false;
                    return true;
                case "T1E":
                    displayReports = true;
                    return true;
                case "T1A":
                    functionReports = true;
                    return true;
                case "OE":
                case "T1[":
                    return true;
            }
            if (command.StartsWith("Z"))
            {
                int zone = int.Parse(command.Substring(1, 3)), channel = int.Parse(command.Substring(4, 3));
                if (zone > Zones.Count || channel > Zones[zone - 1].Channels.Count)
                    return false;
                ZoneNumber = zone;
                ChannelNumber = channel;
                if (displayReports)
                    after.Add(DisplayText());
                return true;
            }
            // Texts: analog "S" fleet unit text, digital "dS" type id text.
            return command.StartsWith("S") || command.StartsWith("dS");
        }
    }

    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 2 || args[0] != "kenwood")
            {
                Console.Error.WriteLine("usage: Stubs.exe kenwood PORT [ZONE=CHANNEL,CHANNEL/d...]...");
                return 2;
            }
            var radio = KenwoodRadioStandIn.Serve(args[1]);
            foreach (string zone in args.Length > 2 ? args.Skip(2) : new[] { "ZONE A=CH A1,CH A2/d", "ZONE B=CH B1" })
            {
                var parts = zone.Split('=');
                var z = new KenwoodRadioStandIn.Zone { Name = parts[0] };
                foreach (string channel in parts[1].Split(','))
                    z.Channels.Add(new KenwoodRadioStandIn.Channel { Name = channel.Replace("/d", ""), Mode = channel.EndsWith("/d") ? '1' : '0' });
                radio.Zones.Add(z);
            }
            Console.WriteLine("Kenwood radio " + radio.Model + " on " + args[1]);
            string line;
            while ((line = Console.ReadLine()) != null)
                radio.Unsolicited(line);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
