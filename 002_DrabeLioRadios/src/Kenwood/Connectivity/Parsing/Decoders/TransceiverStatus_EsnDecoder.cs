/*
 * Decodes electronic serial number replies into per-system ESN records by slicing fixed byte
 * ranges out of the payload. Each range is decoded as a string with trailing spaces removed.
 * GetRegisteredCommands places the '0' sub-command under two root commands, the status update and
 * 'F', and links it to the Kenwood ESN packet. Decode also has layouts for Nexedge, MPT and P25
 * packet types, and returns null for any other type.
 */
using System;
using DrabeLio.Radios.Kenwood.Protocol;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Exceptions;
using DrabeLio.Radios.Kenwood.Models.Received;
using DrabeLio.Radios.Kenwood.Protocol.Incoming;
using ValneTia.Common.ExtensionMethods;

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Decoders
{
    public class TransceiverStatus_EsnDecoder : KenwoodPacketDecoder
    {
        protected override KenwoodPacketDecoder_CommandToPacketList GetRegisteredCommands()
        {
            var cmds = new KenwoodPacketDecoder_CommandToPacketList();

            cmds.AddRootCommand(CommandCode.TranceiverStatusUpdate);
            cmds.AddRootCommand('F');
            cmds.Add('0', typeof(Status_ESN_KenwoodDataPacket));

            return cmds;
        }

        public override KenwoodRxPacket Decode(ref string command, Type packet_type, byte[] data)
        {
            KenwoodRxPacket pkt = null;

            // Kenwood layout: bytes 0–11 are the assigned ID, 12–15 the version and 16–27 the
            // codeplug, so at least 28 bytes are needed. Only trailing spaces are trimmed; leading
            // spaces stay.
            if (packet_type == typeof(Status_ESN_KenwoodDataPacket))
            {
                string assignedId = KenwoodObjectDecoder.DecodeObject(data.Crop(0, 12), typeof(string)).ToString().TrimEnd(' ');
                string version = KenwoodObjectDecoder.DecodeObject(data.Crop(12, 4), typeof(string)).ToString().TrimEnd(' ');
                string codeplugStr = KenwoodObjectDecoder.DecodeObject(data.Crop(16, 12), typeof(string)).ToString().TrimEnd(' ');

                ESNData_Kenwood esnData = new ESNData_Kenwood(assignedId, version, codeplugStr);

                pkt = new Status_ESN_KenwoodDataPacket(esnData);
            }
            else if (packet_type == typeof(Status_ESN_NexedgeDataPacket))
            {
                // Nexedge layout: bytes 0–1 are the system serial, 2–3 the unit serial and 6–11
                // the codeplug. Bytes 4–5 are not read.
                string systemSerial = KenwoodObjectDecoder.DecodeObject(data.Crop(0, 2), typeof(string)).ToString().TrimEnd(' ');
                string unitSerial = KenwoodObjectDecoder.DecodeObject(data.Crop(2, 2), typeof(string)).ToString().TrimEnd(' ');
                string codeplugStr = KenwoodObjectDecoder.DecodeObject(data.Crop(6, 6), typeof(string)).ToString().TrimEnd(' ');

                ESNData_Nexedge esnData = new ESNData_Nexedge(systemSerial, unitSerial, codeplugStr);

                pkt = new Status_ESN_NexedgeDataPacket(esnData);
            }
            else if (packet_type == typeof(Status_ESN_MptDataPacket))
            {
                // MPT layout: bytes 0–2 are the system serial, 3–4 the model number and 5–10 the
                // software version.
                string systemSerial = KenwoodObjectDecoder.DecodeObject(data.Crop(0, 3), typeof(string)).ToString().TrimEnd(' ');
                string modelNum = KenwoodObjectDecoder.DecodeObject(data.Crop(3, 2), typeof(string)).ToString().TrimEnd(' ');
                string softwareVersion = KenwoodObjectDecoder.DecodeObject(data.Crop(5, 6), typeof(string)).ToString().TrimEnd(' ');

                ESNData_MPT esnData = new ESNData_MPT(systemSerial, modelNum, softwareVersion);

                pkt = new Status_ESN_MptDataPacket(esnData);
            }
            else if (packet_type == typeof(Status_ESN_P25DataPacket))
            {
                // P25 layout: bytes 0–1 channel serial, 2–3 unit serial, 4 display, 5 boot, 6–7
                // and 8 further version fields, and 9 a single field. The codeplug is taken from
                // bytes 11–15, and byte 10 is not read.
                string channelSerial = KenwoodObjectDecoder.DecodeObject(data.Crop(0, 2), typeof(string)).ToString().TrimEnd(' ');
                string unitSerial = KenwoodObjectDecoder.DecodeObject(data.Crop(2, 2), typeof(string)).ToString().TrimEnd(' ');
                string displayVer = KenwoodObjectDecoder.DecodeObject(data.Crop(4, 1), typeof(string)).ToString().TrimEnd(' ');
                string bootVer = KenwoodObjectDecoder.DecodeObject(data.Crop(5, 1), typeof(string)).ToString().TrimEnd(' ');
                string conFlaVer = KenwoodObjectDecoder.DecodeObject(data.Crop(6, 2), typeof(string)).ToString().TrimEnd(' ');
                string digCon0Ver = KenwoodObjectDecoder.DecodeObject(data.Crop(8, 1), typeof(string)).ToString().TrimEnd(' ');
                string mainCon2Hb1 = KenwoodObjectDecoder.DecodeObject(data.Crop(9, 1), typeof(string)).ToString().TrimEnd(' ');
                string codeplug = KenwoodObjectDecoder.DecodeObject(data.Crop(11, 5), typeof(string)).ToString().TrimEnd(' ');

                ESNData_P25 esnData = new ESNData_P25(channelSerial, unitSerial, displayVer, bootVer, 
                    conFlaVer, digCon0Ver, mainCon2Hb1, codeplug);

                pkt = new Status_ESN_P25DataPacket(esnData);
            }

            return pkt;
        }
    }
}
