using System.Collections.Generic;
using DrabeLio.Radios.Common.Models;
using DrabeLio.Radios.Common.RadioFeatures;

namespace TurboVUi.Radio_Adapters.GenericRadio
{
    // What a radio family (Kenwood) gives the generic adapter: its own id, display and button forms.

    public interface IGenericRadioIdConverter
    {
        IGenericRadioId ConvertToGenericRadioId(uint id, RadioIdType type, bool isDigital);
        RadioId ConvertToRadioId(IGenericRadioId id, bool isDigital);
        uint ConvertIdToUInt32(IGenericRadioId id, bool isDigital);
    }

    public interface IGenericRadioDisplayConverter
    {
        Dictionary<IndicatorIdType, bool> ConvertToIndicatorList(IDisplayEnabledRadio display);
        RadioLCDDisplay ConvertDisplay(object displayObject);
    }

    public interface IGenericRadioButtonConverter
    {
        /// <summary>
        /// The radio's name of the button, or null when it has none.
        /// </summary>
        string ConvertRadioButtonId(GenericButtonId buttonId);
    }

    public enum GenericButtonId
    {
        ChannelUp,
        ChannelDown,
        ZoneUp,
        ZoneDown,
        MonitorOn,
        MonitorOff,
        ScanOn,
        ScanOff,
        EmergencyOn,
        EmergencyOff,
        PowerLevelHigh,
        PowerLevelLow,
        Previous,
        Next,
    }
}
