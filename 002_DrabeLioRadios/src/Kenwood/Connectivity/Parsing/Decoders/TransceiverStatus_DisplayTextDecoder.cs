/*
 * Decodes display-text frames into three display lines. The first payload byte is a frame ID, and
 * the rest is text split on NUL characters into consecutive main/sub pairs. The frame ID decides
 * which lines the first and second pairs fill. Any decoding failure, including an unknown ID or
 * too few pairs, yields a packet with three empty lines rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrabeLio.Radios.Kenwood.Protocol;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Exceptions;
using DrabeLio.Radios.Kenwood.Protocol.Incoming;
using ValneTia.Common.ExtensionMethods;

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Decoders
{
    public class TransceiverStatus_DisplayTextDecoder : KenwoodPacketDecoder
    {
        protected override KenwoodPacketDecoder_CommandToPacketList GetRegisteredCommands()
        {
            var cmds = new KenwoodPacketDecoder_CommandToPacketList();

            cmds.AddRootCommand(CommandCode.TranceiverStatusUpdate);
            cmds.Add('E', typeof(Display_DisplayTextPacket));

            return cmds;
        }

        /// <summary>
        /// Pairs parts as (0,1), (2,3) and so on; an odd final part gets an empty Sub. Example:
        /// "AB\0CD\0EF" gives {AB, CD} and {EF}. String.Split returns at least one element, so one
        /// pair is always produced.
        /// </summary>
        private IEnumerable<DisplayCmd> GetCmds(string data)
        {
            var sparts = data.Split('\0');
            for (int i = 0; i < sparts.Length; i += 2)
            {
                string main = sparts[i].Trim();
                string sub = "";

                if ((i + 1) < sparts.Length)
                {
                    sub = sparts[i + 1].Trim();
                }

                yield return new DisplayCmd { Main = main, Sub = sub };
            }
        }            

        public override KenwoodRxPacket Decode(ref string command, Type packet_type, byte[] data)
        {
            try
            {
                string assignedData = (string)KenwoodObjectDecoder.DecodeObject(data.Crop(1), typeof(string));
                string frameId = (string)KenwoodObjectDecoder.DecodeObject(data.Crop(0, 1), typeof(string));
                // ToArray forces the lazy iterator so that the cmds[n] indexing below works. With
                // only one pair, cmds[1] throws, and the catch block turns that into an empty
                // packet.
                var cmds = GetCmds(assignedData).ToArray();

                string topLine = "";
                string middleLine = "";
                string bottomLine = "";

                // IDs 0 and 5 fill the top and middle lines, IDs 1, 2 and 4 fill the top and
                // bottom lines, and ID 3 fills only the bottom line. With the example above and ID
                // "0", top is "AB CD" and middle is "EF".
                if (frameId == "0")
                {
                    topLine = cmds[0].ToString();
                    middleLine = cmds[1].ToString();
                }
                else if (frameId == "1")
                {
                    topLine = cmds[0].ToString();
                    bottomLine = cmds[1].ToString();
                }
                else if (frameId == "2")
                {
                    topLine = cmds[0].ToString();
                    bottomLine = cmds[1].ToString();
                }
                else if (frameId == "3")
                {
                    bottomLine = cmds[0].ToString();
                }
                else if (frameId == "4")
                {
                    topLine = cmds[0].ToString();
                    bottomLine = cmds[1].ToString();
                }
                else if (frameId == "5")
                {
                    topLine = cmds[0].ToString();
                    middleLine = cmds[1].ToString();
                }
                else
                {
                    throw new KenwoodDecodeErrorException("The frame ID for the display was invalid.");
                }

                // The constructor takes the bottom line first, then top, then middle.
                return new Display_DisplayTextPacket(bottomLine, topLine, middleLine);
            }
            catch (Exception)
            {
                // This also swallows the invalid-frame exception thrown above, so callers never
                // see KenwoodDecodeErrorException from this method.
                return new Display_DisplayTextPacket("", "", "");
            }
        }
    }

    class DisplayCmd
    {
        public override string ToString()
        {
            // A pair with an empty Sub prints as Main alone, with no trailing space.
            if (this.Sub == "") return this.Main;
            else return this.Main + " " + this.Sub;
        }

        public string Main = "";
        public string Sub = "";
    }
}
