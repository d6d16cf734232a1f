/*
 * Holds the manufacturer code, model code and serial number of a Nexedge ESN record, each settable
 * only inside the class. The parameterless constructor fills in placeholder values, while the
 * three-argument one throws ArgumentException, naming the parameter, for any argument that is
 * null, empty or only spaces.
 */
using System;

using RalsaLor;
using DrabeLio.Radios.Kenwood.Parsers;


namespace DrabeLio.Radios.Kenwood.Models.Received
{
    public class ESNData_Nexedge
    {
        public ESNData_Nexedge()
        {
            ManufacturerCode = "Unknown";
            ModelCode = "";
            SerialNumber = "";
        }

        public ESNData_Nexedge(string manufacturer_code, string model_code, string serial_number)
        {
            // Trim(' ') strips only space characters, so a value such as "\t" counts as non-blank
            // and is accepted.
            if (string.IsNullOrEmpty(manufacturer_code) || string.IsNullOrEmpty(manufacturer_code.Trim(' ')))
                throw new ArgumentException("manufacturer_code");

            if (string.IsNullOrEmpty(model_code) || string.IsNullOrEmpty(model_code.Trim(' ')))
                throw new ArgumentException("model_code");

            if (string.IsNullOrEmpty(serial_number) || string.IsNullOrEmpty(serial_number.Trim(' ')))
                throw new ArgumentException("serial_number");

            ManufacturerCode = manufacturer_code;
            ModelCode = model_code;
            SerialNumber = serial_number;
        }

        public string ManufacturerCode { get; private set; }
        public string ModelCode { get; private set; }
        public string SerialNumber { get; private set; }
    }
}
