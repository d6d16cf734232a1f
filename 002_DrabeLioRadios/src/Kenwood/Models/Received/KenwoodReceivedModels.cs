/*
 * Plain data objects filled from decoded radio replies: a radio's ESN data and the state of its
 * display. Their setters are private or internal, so values come from the constructors or from
 * code in the same assembly.
 */
using System;

namespace DrabeLio.Radios.Kenwood.Models.Received
{
    /// <summary>
    /// A Kenwood radio's ESN data: model name, market code, serial number. "Unknown" as model
    /// name means none was read.
    /// </summary>
    public class ESNData_Kenwood
    {
        /// <summary>
        /// Gives the value used before any ESN reply has been read. The market code and serial
        /// number are empty strings, not null.
        /// </summary>
        public ESNData_Kenwood()
        {
            ModelName = "Unknown";
            MarketCode = "";
            SerialNumber = "";
        }

        public ESNData_Kenwood(string model_name, string market_code, string serial_number)
        {
            ModelName = model_name;
            MarketCode = market_code;
            SerialNumber = serial_number;
        }

        public string ModelName { get; private set; }
        public string MarketCode { get; private set; }
        public string SerialNumber { get; private set; }
    }

    public class Display_IconData
    {
        /// <summary>
        /// Leaves every icon flag false.
        /// </summary>
        public Display_IconData() { }

        public Display_IconData(bool rx, bool tx, bool ignition, bool tone, bool busy, bool selcall)
        {
            Rx = rx;
            Tx = tx;
            Ignition = ignition;
            Tone = tone;
            Busy = busy;
            Selcall = selcall;
        }

        public bool Rx { get; private set; }
        public bool Tx { get; private set; }
        public bool Ignition { get; private set; }
        public bool Tone { get; private set; }
        public bool Busy { get; private set; }
        public bool Selcall { get; private set; }
    }

    /// <summary>
    /// What the radio's display shows: three text lines, the LED, and the icons.
    /// </summary>
    public class Display
    {
        /// <summary>
        /// Every part starts non-null, as empty text and new default objects. Code reading a new
        /// Display can therefore use it before any update has been applied.
        /// </summary>
        public Display()
        {
            Title = "";
            Text = "";
            SubText = "";
            Led = new Display_Led();
            FuncData = new Display_FuncData();
            IconData = new Display_IconData();
        }

        /// <summary>
        /// The internal setters let code in this assembly replace single parts of a Display object,
        /// one part at a time.
        /// </summary>
        public string Title { get; internal set; }
        public string Text { get; internal set; }
        public string SubText { get; internal set; }
        public Display_Led Led { get; internal set; }
        public Display_FuncData FuncData { get; internal set; }
        public Display_IconData IconData { get; internal set; }
    }
}
