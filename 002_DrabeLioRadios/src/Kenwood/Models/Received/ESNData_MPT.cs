using System;
using DrabeLio.Core;

namespace DrabeLio.Radios.Kenwood.Models.Received
{
    public class ESNData_MPT
    {
        /// <summary>
        /// Creates a ESNData_MPT instance with default parameters
        /// </summary>
        public ESNData_MPT()
        {
            // The default instance is the only way to get empty model and ESN codes, since the
            // other constructor rejects blank values. Callers can test for "Unknown" to detect it.
            this.ManufacturerCode = "Unknown";
            this.ModelCode = "";
            this.ESNCode = "";
        }

        /// <summary>
        /// Creates a ESNData_MPT instance with the specified parameters
        /// </summary>
        /// <param name="manufacturer_code"></param>
        /// <param name="model_code"></param>
        /// <param name="esn_code"></param>
        public ESNData_MPT(string manufacturer_code, string model_code, string esn_code)
        {
            // Only space characters are trimmed, so a value made only of tabs or other whitespace
            // still passes. Null and empty are rejected before Trim is called.
            if (string.IsNullOrEmpty(manufacturer_code) || string.IsNullOrEmpty(manufacturer_code.Trim(' ')))
                throw new ArgumentException("manufacturer_code");
            if (string.IsNullOrEmpty(model_code) || string.IsNullOrEmpty(model_code.Trim(' ')))
                throw new ArgumentException("market_code");
            if (string.IsNullOrEmpty(esn_code) || string.IsNullOrEmpty(esn_code.Trim(' ')))
                throw new ArgumentException("esn_code");

            // Values are stored as given, untrimmed. The setters are private, so the instance
            // cannot change after construction.
            this.ManufacturerCode = manufacturer_code;
            this.ModelCode = model_code;
            this.ESNCode = esn_code;
        }

        /// <summary>
        /// Gets the manufacturer code for the Radio.  Gets the "Unknown" string if it could not be determined.
        /// </summary>
        public string ManufacturerCode { get; private set; }

        /// <summary>
        /// Gets the model code for the Radio
        /// </summary>
        public string ModelCode { get; private set; }

        /// <summary>
        /// Gents the ESN code for the Radio
        /// </summary>
        public string ESNCode { get; private set; }
    }
}
