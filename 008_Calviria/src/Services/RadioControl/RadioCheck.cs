/*
 * Carries a radio id for the radio control module. The nested Serializer is built under the
 * RadioControl module and RadioCheck payload type, and it converts the id to and from a fixed
 * four-byte body.
 */
using System.IO;
using MiscUtil.Conversion;
using MiscUtil.IO;



namespace Calviria.Services.RadioControl
{
    public class RadioCheck
    {
        private uint radioId;


        public uint RadioId
        {
            get { return this.radioId; }
            private set { this.radioId = value; }
        }



        public RadioCheck(uint radioid)
        {
            this.RadioId = radioid;
        }



        public class Serializer : CalviriaPayloadSerializer<RadioCheck>
        {
            public Serializer()
                : base(CalviriaModule.RadioControl, RadioControlPayloadType.RadioCheck)
            {
                
            }



            /// <summary>
            /// Writes exactly four bytes, least significant first, so radio id 258 becomes 02 01 00
            /// 00.
            /// </summary>
            public override void Serialize(RadioCheck obj, Stream stream)
            {
                EndianBinaryWriter bwr = new EndianBinaryWriter(EndianBitConverter.Little, stream);
                bwr.Write(obj.RadioId);
            }



            /// <summary>
            /// Reads back the same four-byte little-endian layout that Serialize writes.
            /// </summary>
            public override RadioCheck Unserialize(Stream stream)
            {
                EndianBinaryReader bwr = new EndianBinaryReader(EndianBitConverter.Little, stream);

                uint radioId = bwr.ReadUInt32();

                RadioCheck packet = new RadioCheck(radioId);
                return packet;
            }
        }


    }
}
