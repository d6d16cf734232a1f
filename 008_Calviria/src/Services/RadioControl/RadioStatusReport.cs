/*
 * Decodes a radio status report from a little-endian stream. One status byte selects which field
 * of a Values object the following 16-bit word fills, and the pair is wrapped in a
 * RadioStatusReport. The nested Serializer only reads; its Serialize throws NotSupportedException.
 * Values has more fields than the decoder sets, so any field not matched by the status keeps its
 * default of false or zero.
 */
using System;
using System.IO;
using MiscUtil.Conversion;
using MiscUtil.IO;

namespace Calviria.Services.RadioControl
{
    /// <summary>
    /// Pairs the status code that produced a report with its decoded Values. StatusCode is fixed at
    /// construction, while ReportValue stays publicly writable.
    /// </summary>
    public class RadioStatusReport
    {
        public RadioStatusConfigRequest.Status StatusCode
        {
            get;
            private set;
        }

        public Values ReportValue
        {
            get;
            set;
        }

        public RadioStatusReport(RadioStatusConfigRequest.Status status, Values value)
        {
            this.StatusCode = status;
            this.ReportValue = value;
        }

        public override string ToString()
        {
            // Prints only the status code; the decoded Values are left out.
            return GetType().Name + "[statusCode=" + StatusCode + "]";
        }

        public class Serializer : CalviriaPayloadSerializer<RadioStatusReport>
        {
            /// <summary>
            /// Both constants are passed unchanged to the CalviriaPayloadSerializer base.
            /// </summary>
            public Serializer()
                : base(0x02, 0xB0C8)
            {
            }

            public override void Serialize(RadioStatusReport obj, Stream stream)
            {
                // Encoding is not supported, so this serializer can only turn bytes into reports.
                throw new NotSupportedException();
            }

            public override RadioStatusReport Unserialize(Stream stream)
            {
                // The reader is little-endian, so the data bytes 0x10 0x00 read as 16.
                var reader = new EndianBinaryReader(new LittleEndianBitConverter(), stream);

                RadioStatusConfigRequest.Status status = (RadioStatusConfigRequest.Status)reader.ReadByte();
                var value = new Values();

                // The data word is read whatever the status, so each call consumes three bytes,
                // even for a status with no case below.
                ushort data = reader.ReadUInt16();

                // Each report sets at most one field. A status with no matching case leaves every
                // field at its default and raises no error.
                switch (status)
                {
                    // On/Off
                    case RadioStatusConfigRequest.Status.BatterySaveStatusChange:
                        value.BatterySave = data == 1;
                        break;

                    case RadioStatusConfigRequest.Status.RSSIChange:
                        // Divided by 4.0, so data 200 gives 50.0.
                        value.RSSILevel = (data/4.0);
                        break;

                    case RadioStatusConfigRequest.Status.H_LPowerLevelChange:
                        // This is inverted relative to the on/off cases: 0 means high power, and
                        // any other value means low.
                        value.HighPower = data == 0;
                        break;

                    case RadioStatusConfigRequest.Status.ZoneChange:
                        // The cast keeps only the low byte, so 0x0103 gives 3.
                        value.ZoneIndex = (byte)data;
                        break;

                    case RadioStatusConfigRequest.Status.ChannelChange:
                        value.ChangeIndex = (byte)data;
                        break;

                    case RadioStatusConfigRequest.Status.EmergencyOnOffForChannel:
                        value.EmergencyOn = data == 1;
                        break;

                    case RadioStatusConfigRequest.Status.ScanOnOffForChannel:
                        value.ScanOn = data == 1;
                        break;

                    case RadioStatusConfigRequest.Status.TalkAroundOnOff:
                        value.TalkAroundOn = data == 1;
                        break;

                    case RadioStatusConfigRequest.Status.VolumeChange:
                        // Scaled by 32 with no clamping, so 16 gives 0.5 and 64 gives 2.0.
                        value.VolumeLevel = (double)data/32;
                        break;

                    case RadioStatusConfigRequest.Status.SPKOnOffChange:
                        value.SpkOn = data == 1;
                        break;
                }


                return new RadioStatusReport(status, value);
            }
        }

        /// <summary>
        /// All properties are plain settable values. ManDown, SquelchMatch, CTC_CDCMatch,
        /// CarrierMatch, OptionBoardEnabled and MicOn are never assigned by Unserialize.
        /// </summary>
        public class Values
        {
            public bool ManDown
            {
                get;
                set;
            }

            public bool SpkOn
            {
                get;
                set;
            }

            public bool SquelchMatch
            {
                get;
                set;
            }

            public bool CTC_CDCMatch
            {
                get;
                set;
            }

            public double VolumeLevel
            {
                get;
                set;
            }

            public byte ZoneIndex
            {
                get;
                set;
            }

            public byte ChangeIndex
            {
                get;
                set;
            }

            public bool TalkAroundOn
            {
                get;
                set;
            }

            public bool HighPower
            {
                get;
                set;
            }

            public bool EmergencyOn
            {
                get;
                set;
            }

            public bool ScanOn
            {
                get;
                set;
            }

            public double RSSILevel
            {
                get;
                set;
            }

            public bool CarrierMatch
            {
                get;
                set;
            }

            public bool BatterySave
            {
                get;
                set;
            }

            public bool OptionBoardEnabled
            {
                get;
                set;
            }

            public bool MicOn
            {
                get;
                set;
            }
        }
    }
}
