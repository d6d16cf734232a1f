// The Calviria stand-in devices as a program (README): CalviriaStandIn.exe repeater
// [GATEWAY_IP [REPEATER_ID [CAI_NETWORK [SLOT]]]] connects to the gateway's repeater ports of the
// slot (40001-40012 as in its settings) and reads commands on standard input:
// register ID | call SOURCE GROUP | text SOURCE TEXT | gps ID LAT LON.
// CalviriaStandIn.exe mobile RADIO_ID CAI_NETWORK [RCP_PORT RRS_PORT TMS_PORT] answers HRNP on the
// radio's address (its id in the CAI network) and reads: register ID | text SOURCE TEXT.
using System;
using System.Net;
using Calviria;
using Calviria.Repeater;

namespace CalviriaStandIn
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length >= 3 && args[0] == "mobile")
                return Mobile(args);
            if (args.Length < 1 || args[0] != "repeater")
            {
                Console.Error.WriteLine("usage: CalviriaStandIn.exe repeater [GATEWAY_IP [REPEATER_ID [CAI_NETWORK [SLOT]]]]");
                Console.Error.WriteLine("       CalviriaStandIn.exe mobile RADIO_ID CAI_NETWORK [RCP_PORT RRS_PORT TMS_PORT]");
                return 2;
            }
            var gateway = IPAddress.Parse(args.Length > 1 ? args[1] : "127.0.0.1");
            uint repeaterId = args.Length > 2 ? uint.Parse(args[2]) : 1;
            byte caiNetwork = args.Length > 3 ? byte.Parse(args[3]) : (byte)10;
            byte slot = args.Length > 4 ? byte.Parse(args[4]) : (byte)1;
            var offset = (ushort)(slot - 1);
            var ports = new RepeaterNetworkInfo.SlotConfig { RRS = (ushort)(40001 + offset), GPS = (ushort)(40003 + offset), Telemetry = (ushort)(40005 + offset),
                TMS = (ushort)(40007 + offset), CallControl = (ushort)(40009 + offset), Voice = 40012 };
            using (var repeater = new CalviriaRepeaterStandIn(gateway, ports, repeaterId, slot, caiNetwork))
            {
                Console.WriteLine("Calviria repeater " + repeaterId + " slot " + slot + " for the gateway at " + gateway);
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    var words = line.Split(new[] { ' ' }, 3);
                    try
                    {
                        switch (words[0])
                        {
                            case "register": repeater.Register(uint.Parse(words[1])); break;
                            case "call": repeater.Call(uint.Parse(words[1]), uint.Parse(words[2]), Tone()); break;
                            case "text": repeater.Text(uint.Parse(words[1]), words[2]); break;
                            case "gps": var at = words[2].Split(' '); repeater.Gps(uint.Parse(words[1]), double.Parse(at[0]), double.Parse(at[1])); break;
                            default: Console.Error.WriteLine("unknown command " + words[0]); break;
                        }
                    }
                    catch (Exception ex) when (ex is FormatException || ex is IndexOutOfRangeException)
                    {
                        Console.Error.WriteLine("bad command: " + line);
                    }
                }
            }
            return 0;
        }

        static int Mobile(string[] args)
        {
            int[] ports = args.Length >= 6 ? new[] { int.Parse(args[3]), int.Parse(args[4]), int.Parse(args[5]) } : new[] { 3005, 3002, 5016 };
            using (var radio = new CalviriaMobileStandIn(uint.Parse(args[1]), byte.Parse(args[2]), ports[0], ports[1], ports[2]))
            {
                Console.WriteLine("Calviria mobile radio " + args[1] + " at " + CalviriaUtil.RadioIdToIp(uint.Parse(args[1]), byte.Parse(args[2])));
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    var words = line.Split(new[] { ' ' }, 3);
                    if (words[0] == "register" && words.Length == 2)
                        radio.Register(uint.Parse(words[1]));
                    else if (words[0] == "text" && words.Length == 3)
                        radio.Text(uint.Parse(words[1]), words[2]);
                    else
                        Console.Error.WriteLine("bad command: " + line);
                }
            }
            return 0;
        }

        /// <summary>One second of a 440 Hz tone, 8 kHz 16-bit.</summary>
        static byte[] Tone()
        {
            var pcm = new byte[16000];
            for (int i = 0; i < 8000; i++)
            {
                var sample = (short)(8000 * Math.Sin(2 * Math.PI * 440 * i / 8000));
                pcm[2 * i] = (byte)sample;
                pcm[2 * i + 1] = (byte)(sample >> 8);
            }
            return pcm;
        }
    }
}
