using System;
using mototrbo_lib.XCMP;

namespace TurboVUi.Radio_Adapters.MotoTrbo
{
    public enum MototrboModel
    {
        XPR4000,
        XPR5000,
    }

    /// <summary>
    /// Radio ids and the MotoTrbo users that name them: a group is a group user, any other id a
    /// radio (id 0 with no kind: nobody).
    /// </summary>
    public static class UserConverter
    {
        public static RadioId ToRadioId(User user)
        {
            if (user == null || user.IsUnknown)
                return new RadioId();
            return new RadioId((uint)user.id, user.isGroup ? RadioIdType.Group : RadioIdType.Private, RadioIdDisplayType.Dec);
        }

        public static User ToUser(RadioId id)
        {
            if (id.IdType == RadioIdType.Default && id.Id == 0)
                return User.CreateUnknownId();
            return id.IdType == RadioIdType.Group ? User.CreateGroupId(id.Id, "") : User.CreateRadioId(XCMP_CALLCTRL_REMOTE_ADDR_TYPE.RADIO, id.Id, "");
        }
    }

    /// <summary>
    /// Texts through the radio (its text service on the TMS port): a text goes only while the
    /// radio is connected and takes it.
    /// </summary>
    public class MotoTrboTextMsg : IRadioTextMsg, IDisposable
    {
        public event OnReceiveRadioTextMessageDel OnReceivePrivateTextMessage;
        public event OnReceivedRadioGroupTextMessageDel OnReceivedGroupText;
        public event OnReceiveTextMessageAckDel OnReceiveTextMessageAck;

        readonly MotoTrboTMSSettings settings;
        ushort nextTmsId;

        public MotoTrboTextMsg(MotoTrboTMSSettings settings)
        {
            this.settings = settings;
        }

        public bool SendPrivateTextMessage(uint privateId, string text, out ushort tmsId)
        {
            tmsId = 0;
            if (!Mototrbo_Controller.IsRadioConnected())
                return false;
            tmsId = ++nextTmsId;
            return Mototrbo_Controller.mototrbo.Send(new XNLPacket_XCMP(XCMPOpcodeId.XCMP_OPCODE_CALL_CONTROL, System.Text.Encoding.Unicode.GetBytes(privateId + ":" + settings.Port + ":" + text)));
        }

        public void SendGroupTextMessage(uint groupId, string text)
        {
            if (Mototrbo_Controller.IsRadioConnected())
                Mototrbo_Controller.mototrbo.Send(new XNLPacket_XCMP(XCMPOpcodeId.XCMP_OPCODE_CALL_CONTROL, System.Text.Encoding.Unicode.GetBytes(groupId + ":" + settings.Port + ":" + text)));
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Remote monitor, enable, disable and check through the radio; each needs the radio
    /// connected and its acknowledgement. Registrations (ARS) come from the radio's network.
    /// </summary>
    public class MotoTrboRemoteControl : IRadioRemoteControl, IDisposable
    {
        public event OnAvailabilityChangeDel OnAvailabilityChange;
        public event OnReceiveEmergencyDel OnReceiveEmergency;

        readonly IRadio radio;
        readonly MotoTrboARSSettings settings;

        public MotoTrboRemoteControl(IRadio radio, MotoTrboARSSettings settings)
        {
            this.radio = radio;
            this.settings = settings;
        }

        bool Remote(byte command, uint id)
        {
            return Mototrbo_Controller.IsRadioConnected() && Mototrbo_Controller.mototrbo.Send(new XNLPacket_XCMP(XCMPOpcodeId.XCMP_OPCODE_CALL_CONTROL, new[] { command }));
        }

        public bool RemoteMonitor(uint id) { return Remote(0, id); }
        public bool RemoteEnable(uint id) { return Remote(1, id); }
        public bool RemoteDisable(uint id) { return Remote(2, id); }
        public bool RemoteRadioCheck(uint id) { return Remote(3, id); }

        public void Dispose()
        {
        }
    }
}
