using System;

namespace RTPProtocol
{
    /// <summary>
    /// Convert the input to the output
    /// </summary>
    public class GSMRTPCodec : IRTPCodec
    {
        /// <summary>
        /// Static RTP payload type number assigned to GSM.
        /// </summary>
        private const byte GSM_PAYLOAD_TYPE = 3;
        private readonly PCMFormat outputFormat;
        private readonly PCMFormat inputFormat;
        private PCMConverter pcmConverter;
        private GSMCodec.GSMEncoder encoder;

        /// <summary>
        ///  Initializes a new instance of the <see cref="GSMRTPCodec"/> class.
        /// </summary>
        /// <param name="inputFormat">The format of the incoming pcm data.</param>
        public GSMRTPCodec(PCMFormat inputFormat)
        {
            // Checked before building the converter, which depends on it.
            if (inputFormat == null) throw new ArgumentNullException("inputFormat");
            encoder = new GSMCodec.GSMEncoder();
            this.inputFormat = inputFormat;
            // GSM works only on 8 kHz, 16-bit mono, so all input is converted to this fixed format
            // first.
            this.outputFormat = new PCMFormat(8000, 16, 1);
            this.pcmConverter = new PCMConverter(inputFormat, outputFormat);
        }

        /// <summary>
        /// Gets the payload type number.
        /// </summary>
        /// <value>
        /// The type of the payload.
        /// </value>
        public byte PayloadType
        {
            get
            {
                return GSM_PAYLOAD_TYPE;
            }
        }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        public void Reset()
        {
            // Both converter and encoder are rebuilt together so no carried-over state from a
            // previous stream leaks into the next one.
            this.pcmConverter = new PCMConverter(inputFormat, outputFormat);
            encoder = new GSMCodec.GSMEncoder();
        }

        /// <summary>
        /// Encodes to gsm.
        /// </summary>
        /// <param name="buffer8000hz">The buffer8000hz.</param>
        /// <returns></returns>
        private byte[] encodeToGSM(byte[] buffer8000hz)
        {
            short[] samples = new short[buffer8000hz.Length / 2];
            // Byte count is copied as-is, so an odd trailing byte is dropped by the halved array
            // length; samples are read in machine byte order.
            Buffer.BlockCopy( buffer8000hz, 0, samples, 0, buffer8000hz.Length);
            var encoded = encoder.encode(samples);
            return encoded;
        }

        /// <summary>
        /// Encodes the specified bytes to an RTPPacket.
        /// </summary>
        /// <param name="bytes">The bytes.</param>
        /// <returns></returns>
        public RTPCodecResult Encode(byte[] bytes)
        {
            byte[] pcm8000 = pcmConverter.Downsample(bytes);
            byte[] encoded = encodeToGSM(pcm8000);
            // BlockAlign is bytes per frame, 2 for 16-bit mono, so a 320-byte buffer gives 160
            // samples for the packet timestamp.
            UInt32 samples = (uint)(pcm8000.Length / outputFormat.BlockAlign);
            return new RTPCodecResult(encoded, samples);
        }

        /// <summary>
        /// Calculates the Sample number from the specified timespan.
        /// </summary>
        /// <param name="span">The span.</param>
        /// <returns></returns>
        public uint CalculateSamplesFrom(TimeSpan span)
        {
            // Counts at the 8000 Hz output rate, not the input rate; 20 ms gives 160. Fractions
            // truncate toward zero.
            return (uint)(outputFormat.SampleRate * span.TotalSeconds);
        }
    }
}
