// Stand-in for the MotoTrbo radio SDK's XCMP types (mototrbo_lib, not to be had): the enums that
// the client/server wire classes and the MotoTrbo adapter use. Values are this stand-in's own,
// numbered in order.
using System;
using System.Collections.Generic;
using System.Net;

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

    public enum XCMP_DEVICE_DISPLAY
    {
        XPR4000,
        XPR5000,
        XCMP_DISPLAY_PORTABLE_MONO,
        XCMP_DISPLAY_CP200,
        XCMP_DISPLAY_MOTPRO2100_COLOR,
        XCMP_DISPLAY_APEX4000_COLOR,
    }

    public enum XCMPOpcodeId
    {
        XCMP_OPCODE_BRDCST_DISPLAY,
        XCMP_OPCODE_BRDCST_DISPLAY_TEMPLATE,
        XCMP_OPCODE_CALL_CONTROL,
        XCMP_OPCODE_PUI,
        XCMP_OPCODE_CHANNEL_ZONE,
        XCMP_OPCODE_RADIO_STATE,
        XCMP_OPCODE_POWER_LEVEL,
        XCMP_OPCODE_DISPLAY_REFRESH,
        XCMP_OPCODE_RESET,
    }

    public enum RSTATUS_SIGNALING_MODE
    {
        DIGITAL,
        ANALOG,
    }

    public enum XCMP_CALLCTRL_CALLTYPE
    {
        XCMP_CALLCTRL_GROUP_CALL,
        XCMP_CALLCTRL_USER_TO_USER_CALL,
    }

    public enum DisplayTemplateType
    {
        Squelch,
    }

    public enum DisplayTemplateFunction
    {
        Normal,
        Idle,
    }

    public enum DisplayTemplateDisplayNum
    {
        Display1,
    }

    /// <summary>
    /// An XCMP message as the XNL layer carries it: its opcode and its bytes.
    /// </summary>
    public class XNLPacket_XCMP
    {
        public ushort XCMP_OpcodeId { get; private set; }
        public byte[] bytes { get; private set; }

        public XNLPacket_XCMP(XCMPOpcodeId opcode, byte[] payload)
        {
            XCMP_OpcodeId = (ushort)opcode;
            bytes = payload;
        }

        public byte[] GetBytes()
        {
            return bytes;
        }
    }

    /// <summary>
    /// A display line the radio broadcasts. The radio's encoding is the SDK's: no radio talks to
    /// this stand-in, so nothing is ever decoded.
    /// </summary>
    public class XCMP_DisplayBrdcst
    {
        public DISPLAY_REGION DisplayRegion { get; private set; }
        public byte FontSize { get; private set; }
        public byte FontAlign { get; private set; }
        public bool FontBold { get; private set; }
        public bool FontInverted { get; private set; }
        public string PlainText { get; private set; }

        public XCMP_DisplayBrdcst(byte[] bytes)
        {
            throw new NotSupportedException("XCMP display broadcasts come from a radio; this stand-in has none");
        }
    }

    public class DisplayTemplateTextLine
    {
        public bool IsHighlighted { get; set; }
        public string Text { get; set; }
    }

    public class DisplayTemplateDataField
    {
        public DisplayTemplateType DispTemplateId { get; set; }
        public List<DisplayTemplateTextLine> Lines { get; set; }
    }

    public class XCMP_DisplayTemplateBrdcst
    {
        public DisplayTemplateDataField DataField { get; private set; }

        public XCMP_DisplayTemplateBrdcst(byte[] bytes)
        {
            throw new NotSupportedException("XCMP display templates come from a radio; this stand-in has none");
        }
    }

    /// <summary>
    /// The answer to a display template request: no data field when no radio answered.
    /// </summary>
    public class XCMP_DisplayTemplateReply
    {
        public DisplayTemplateDataField DataField { get; set; }
    }
}


namespace mototrbo_lib
{
    public delegate void OnBroadcastDel(object sender, XCMP.XNLPacket_XCMP packet);

    public class FirmwareVersion
    {
        public int major, minor, build;
    }

    public class DeviceDescriptor
    {
        public XCMP.XCMP_DEVICE_DISPLAY DeviceDisplay { get; set; }
    }

    /// <summary>
    /// The XNL link to an XPR radio on its USB network. Here no radio is ever found: each connect
    /// attempt is counted and reported and fails, requests answer nothing, and no broadcast comes.
    /// </summary>
    public class XNL_Layer
    {
        public event Action<int> OnConnectAttempt;
        public event OnBroadcastDel OnBroadcast;
        public event Action OnConnect;
        public event Action OnDisconnect;

        int connectAttempts;

        public string RadioIP { get; private set; }
        public bool IsConnected { get; private set; }
        public DeviceDescriptor DeviceDescriptor { get; private set; }

        public XNL_Layer()
        {
            DeviceDescriptor = new DeviceDescriptor();
        }

        /// <summary>
        /// Tries the radio at the address; false when none answers (here: always).
        /// </summary>
        public bool Connect(IPAddress radioIp)
        {
            RadioIP = radioIp.ToString();
            connectAttempts++;
            if (OnConnectAttempt != null)
                OnConnectAttempt(connectAttempts);
            return IsConnected;
        }

        public void Close()
        {
            bool was = IsConnected;
            IsConnected = false;
            if (was && OnDisconnect != null)
                OnDisconnect();
        }

        /// <summary>
        /// Sends an XCMP request; true when the radio acknowledged it.
        /// </summary>
        public bool Send(XCMP.XNLPacket_XCMP request)
        {
            return IsConnected;
        }

        public XCMP.XCMP_DisplayTemplateReply DisplayTemplateRequest(XCMP.DisplayTemplateFunction function, XCMP.DisplayTemplateDisplayNum display)
        {
            return new XCMP.XCMP_DisplayTemplateReply();
        }
    }
}
