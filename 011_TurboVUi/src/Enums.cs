namespace TurboVUi
{
    // Settings-file enums (their names are what the file holds).
    public enum EMERGENCY_PUI
    {
        RADIO_PROG_4,
    }

    public enum FileRepeaterSlot
    {
        Slot1,
        Slot2,
    }

    public enum RepeaterSignalType
    {
        Digital,
        Analog,
    }

    public enum GenericConnectionTypeId
    {
        Serial,
        IP,
    }
}
