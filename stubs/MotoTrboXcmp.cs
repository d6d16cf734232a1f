// Stand-in for the MotoTrbo radio SDK's XCMP types (mototrbo_lib, not to be had): the enums that
// the client/server wire classes carry. Values are this stand-in's own, numbered in order.
namespace mototrbo_lib.XCMP
{
    public enum PUI_ID
    {
        P2,
        P3,
        P5,
        MENUOK,
        MENU_PREVIOUS,
        MENU_NEXT,
        MENU_LEFT,
        MENU_RIGHT,
    }

    public enum PUI_STATE
    {
        SINGLE_CLICK_RELEASE,
    }

    public enum INDICATOR_ID
    {
        Activity1,
        Activity2,
        Activity3,
        ActivityLoBat,
        Aux1,
        Aux2,
        Aux3,
        Aux4,
        Aux5,
        Aux6,
        Aux7,
        CbForced,
        CbGps,
        CbHome,
        CbOk,
        CbPrivate,
        CbText,
        DownGauge,
        Emergency,
        MenuFrwBwd,
        MenuOk,
        MenuUpDown,
        Monitor,
        Scan,
    }

    /// <summary>
    /// A line's region is its number (the MotoTrbo display handler casts a line count to it).
    /// </summary>
    public enum DISPLAY_REGION
    {
        LINE_1 = 1,
        LINE_2,
        LINE_3,
        LINE_4,
        OVERLAY,
    }

    public enum XCMP_PWR_LEVEL
    {
        LOW,
        HIGH,
    }

    public enum XCMP_CALLCTRL_REMOTE_ADDR_TYPE
    {
        RADIO,
        PHONE,
        RADIO_ID_ALIAS,
        ZONE_CHANNEL_PATCH,
    }
}
