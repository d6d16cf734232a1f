/*
 * Maps generic radio button identifiers to the button name strings used for Kenwood radios. Each
 * on/off pair shares a single name, so the same press serves for both states. Any identifier not
 * listed in the switch yields null.
 */
using TurboVUi.Radio_Adapters.GenericRadio;

namespace TurboVUi.Radio_Adapters.Kenwood
{
    public class KenwoodRadioButtonConverter : IGenericRadioButtonConverter
    {
        public string ConvertRadioButtonId(GenericButtonId buttonId)
        {
            string kenwoodButtonId = null;

            switch (buttonId)
            {
                case GenericButtonId.ChannelUp:
                    kenwoodButtonId = "ChGidUp";
                    break;
                case GenericButtonId.ChannelDown:
                    kenwoodButtonId = "ChGidDown";
                    break;
                case GenericButtonId.ZoneUp:
                    kenwoodButtonId = "ZoneUp";
                    break;
                case GenericButtonId.ZoneDown:
                    kenwoodButtonId = "ZoneDown";
                    break;
                case GenericButtonId.MonitorOn:
                case GenericButtonId.MonitorOff:
                    kenwoodButtonId = "SquelchOff";
                    break;
                case GenericButtonId.ScanOn:
                case GenericButtonId.ScanOff:
                    kenwoodButtonId = "Scan1";
                    break;
                case GenericButtonId.EmergencyOn:
                case GenericButtonId.EmergencyOff:
                    kenwoodButtonId = "Emergency";
                    break;
                case GenericButtonId.PowerLevelHigh:
                case GenericButtonId.PowerLevelLow:
                    // PowerLevelHigh and PowerLevelLow both give "RFPowerLow", so one toggle press
                    // stands for either direction.
                    kenwoodButtonId = "RFPowerLow"; //Kenwood radios only support low power toggle
                    break;
                // Previous and Next map to the right-hand programmable keys, up for -1 and down
                // for +1.
                case GenericButtonId.Previous: //Kenwood mic style, the PF_RightUp is -1 or previous
                    kenwoodButtonId = "PF_RightUp";
                    break;
                case GenericButtonId.Next: //Kenwood mic style, the PF_RightDown is +1 or next
                    kenwoodButtonId = "PF_RightDown";
                    break;
            }

            // Null is returned for identifiers that are not listed, so callers have to handle it.
            return kenwoodButtonId;
        }
    }
}
