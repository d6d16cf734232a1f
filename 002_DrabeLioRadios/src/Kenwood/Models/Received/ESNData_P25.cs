/*
 * ESNData_P25 holds eight string fields that describe one received P25 identity record. The
 * parameterless constructor gives placeholder values. The other constructor validates every
 * argument before storing it. The properties have private setters, so a record's values stay fixed
 * after it is built.
 */
using System;

namespace DrabeLio.Radios.Kenwood.Models.Received
{
    public class ESNData_P25
    {
        /// <summary>
        /// Placeholder record: MFID becomes "Unknown" and the other seven properties become empty
        /// strings, so none of them is null.
        /// </summary>
        public ESNData_P25()
        {
            this.MFID = "Unknown";
            this.ModelCode = "";
            this.DestinationCode1 = "";
            this.DestinationCode2 = "";
            this.ProductionYear = "";
            this.ProductionMonth = "";
            this.Service = "";
            this.SerialNumber = "";
        }

        /// <summary>
        /// Each of the eight arguments must be non-null and contain at least one character other
        /// than a space. The checks run in parameter order, and the first argument that fails
        /// throws.
        /// </summary>
        public ESNData_P25(string MFID, string model_code, string destination_code1, string destination_code2,
            string production_year, string production_month, string service, string serial_number)
        {
            // Trim(' ') strips only spaces, so "   " is rejected but "\t" is accepted. The
            // parameter name is passed as the exception's message, not as its ParamName.
            if (string.IsNullOrEmpty(MFID) || string.IsNullOrEmpty(MFID.Trim(' '))) throw new ArgumentException(nameof(MFID));
            if (string.IsNullOrEmpty(model_code) || string.IsNullOrEmpty(model_code.Trim(' '))) throw new ArgumentException(nameof(model_code));
            if (string.IsNullOrEmpty(destination_code1) || string.IsNullOrEmpty(destination_code1.Trim(' '))) throw new ArgumentException(nameof(destination_code1));
            if (string.IsNullOrEmpty(destination_code2) || string.IsNullOrEmpty(destination_code2.Trim(' '))) throw new ArgumentException(nameof(destination_code2));
            if (string.IsNullOrEmpty(production_year) || string.IsNullOrEmpty(production_year.Trim(' '))) throw new ArgumentException(nameof(production_year));
            if (string.IsNullOrEmpty(production_month) || string.IsNullOrEmpty(production_month.Trim(' '))) throw new ArgumentException(nameof(production_month));
            if (string.IsNullOrEmpty(service) || string.IsNullOrEmpty(service.Trim(' '))) throw new ArgumentException(nameof(service));
            if (string.IsNullOrEmpty(serial_number) || string.IsNullOrEmpty(serial_number.Trim(' '))) throw new ArgumentException(nameof(serial_number));
            
            // Arguments are stored untrimmed, so a serial number of " 123 " keeps its spaces.
            this.MFID = MFID;
            this.ModelCode = model_code;
            this.DestinationCode1 = destination_code1;
            this.DestinationCode2 = destination_code2;
            this.ProductionYear = production_year;
            this.ProductionMonth = production_month;
            this.Service = service;
            this.SerialNumber = serial_number;
        }

        /// <summary>
        /// Only the constructors can set these properties.
        /// </summary>
        public string MFID { get; private set; }
        public string ModelCode { get; private set; }
        public string DestinationCode1 { get; private set; }
        public string DestinationCode2 { get; private set; }
        public string ProductionYear { get; private set; }
        public string ProductionMonth { get; private set; }
        public string Service { get; private set; }
        public string SerialNumber { get; private set; }
    }
}
