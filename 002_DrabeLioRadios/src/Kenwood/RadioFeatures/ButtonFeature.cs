/*
 * Drives the radio's keys over the voice connection and turns incoming key condition packets into
 * ButtonStateChanged notifications. Plain press, hold and release requests go to the base class's
 * SetButtonState, while the WithResponse variants build Keys_DoActionWithConditionPacket directly,
 * and the radio's response code is returned in both cases. String key names are parsed into
 * KeyCode first, so they must match an enum member name. DoSetButtonState and
 * SetButtonStateWithResponse return Fail without sending when the connection is null or closed.
 */
using System;
using System.Linq;

using DrabeLio.Radios.Common.RadioFeatures;
using DrabeLio.Radios.Kenwood.Connectivity;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol;
using DrabeLio.Radios.Kenwood.Protocol.Incoming;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing.BasePackets;

using ValneTia.Logging;

namespace DrabeLio.Radios.Kenwood.RadioFeatures
{
    public class ButtonFeature
        : ButtonEnabledRadioBase<KeyCode, KeyAction, ResponseCode>, IDisposable
    {
        KenwoodManagedConnection voiceConnection;

        /// <summary>
        /// The connection may be null; the handler is attached only when it is not, and Dispose
        /// detaches it under the same check.
        /// </summary>
        public ButtonFeature(
               KenwoodManagedConnection voiceConnection)
        {
            this.voiceConnection = voiceConnection;
            if (this.voiceConnection != null)
            {
                this.voiceConnection.DataReceived += connection_DataReceived;
            }
        }

        public void Dispose()
        {
            if (voiceConnection != null)
                voiceConnection.DataReceived -= connection_DataReceived;
        }

        /// <summary>
        /// Only exact Keys_ConditionPacket instances are forwarded; every other packet on the
        /// connection is ignored here.
        /// </summary>
        void connection_DataReceived(object sender, Protocol.KenwoodRxPacket packet)
        {
            if (packet.GetType() == typeof(Keys_ConditionPacket))
            {
                Keys_ConditionPacket key_status_change_packet = (Keys_ConditionPacket)packet;
                OnButtonStateChanged(
                    key_status_change_packet.Key,
                    key_status_change_packet.Condition);
            }
        }

        /// <summary>
        /// Lists the KeyCode member names, which are the strings TryGetKey accepts.
        /// </summary>
        public override string[] GetKeys()
        {
            return Enum.GetNames(typeof(KeyCode)).ToArray();
        }

        /// <summary>
        /// Without an open connection this returns Fail and sends nothing. Otherwise the radio's
        /// response to Keys_DoActionPacket is logged and returned unchanged. The packet takes the
        /// action before the key.
        /// </summary>
        protected override ResponseCode DoSetButtonState(DataTypes.KeyCode key, DataTypes.KeyAction action)
        {
            if (voiceConnection == null || !voiceConnection.IsOpen)
                return ResponseCode.Fail;

            Keys_DoActionPacket packet =
                new Keys_DoActionPacket(action, key);

            KenwoodTxPacketResponse response = voiceConnection.Send(packet);
            Logger.Debug("Performing key " + action.ToString() + " of the " + key.ToString() + " key... " + response.Response.ToString() + ".");
                
            return response.Response;
        }
        /// <summary>
        /// Same flow as DoSetButtonState, but it uses Keys_DoActionWithConditionPacket and
        /// KeyActionForCondition values and is called directly instead of through the base class.
        /// </summary>
        protected ResponseCode SetButtonStateWithResponse(DataTypes.KeyCode key, DataTypes.KeyActionForCondition action)
        {
            if (voiceConnection == null || !voiceConnection.IsOpen)
                return ResponseCode.Fail;

            Keys_DoActionWithConditionPacket packet =
                new Keys_DoActionWithConditionPacket(action, key);

            KenwoodTxPacketResponse response = voiceConnection.Send(packet);
            Logger.Debug("Performing key " + action.ToString() + " of the " + key.ToString() + " key... " + response.Response.ToString() + ".");

            return response.Response;
        }

        /// <summary>
        /// Null or empty names throw ArgumentNullException, and names not in KeyCode throw
        /// ArgumentOutOfRangeException. IsDefined checks names case-sensitively, so numeric strings
        /// and names differing only in case are rejected.
        /// </summary>
        KeyCode TryGetKey(string key)
        {
            if (string.IsNullOrEmpty(key))
                throw new ArgumentNullException("key");

            if (!Enum.IsDefined(typeof(KeyCode), key))
                throw new ArgumentOutOfRangeException("key");

            return
                (KeyCode)Enum.Parse(typeof(KeyCode), key);
        }

        /// <summary>
        /// The string overloads below parse with TryGetKey and delegate to these KeyCode overloads,
        /// so a bad name throws before anything is sent.
        /// </summary>
        public ResponseCode DoKeyPress(DataTypes.KeyCode key)
        {
            return this.SetButtonState(key, KeyAction.Press);
        }
        public ResponseCode DoKeyPress(string key)
        {
            KeyCode key_code = TryGetKey(key);
            return DoKeyPress(key_code);
        }
        public ResponseCode DoKeyHold(DataTypes.KeyCode key)
        {
            return this.SetButtonState(key, KeyAction.Hold);
        }
        public ResponseCode DoKeyHold(string key)
        {
            KeyCode key_code = TryGetKey(key);
            return DoKeyHold(key_code);
        }
        public ResponseCode DoKeyHold2(DataTypes.KeyCode key)
        {
            return this.SetButtonState(key, KeyAction.Hold2);
        }
        public ResponseCode DoKeyHold2(string key)
        {
            KeyCode key_code = TryGetKey(key);
            return DoKeyHold2(key_code);
        }
        public ResponseCode DoKeyHold3(DataTypes.KeyCode key)
        {
            return this.SetButtonState(key, KeyAction.Hold3);
        }
        public ResponseCode DoKeyHold3(string key)
        {
            KeyCode key_code = TryGetKey(key);
            return DoKeyHold3(key_code);
        }
        public ResponseCode DoKeyRelease(DataTypes.KeyCode key)
        {
            return this.SetButtonState(key, KeyAction.Release);
        }
        public ResponseCode DoKeyRelease(string key)
        {
            KeyCode key_code = TryGetKey(key);
            return DoKeyRelease(key_code);
        }

        /// <summary>
        /// The WithResponse overloads send through SetButtonStateWithResponse, not SetButtonState.
        /// </summary>
        public ResponseCode DoKeyPressWithResponse(DataTypes.KeyCode key)
        {
            return this.SetButtonStateWithResponse(key, KeyActionForCondition.Press);
        }
        public ResponseCode DoKeyPressWithResponse(string key)
        {
            KeyCode key_code = TryGetKey(key);
            return DoKeyPressWithResponse(key_code);
        }
        public ResponseCode DoKeyHoldWithResponse(DataTypes.KeyCode key)
        {
            return this.SetButtonStateWithResponse(key, KeyActionForCondition.Hold);
        }
        public ResponseCode DoKeyHoldWithResponse(string key)
        {
            KeyCode key_code = TryGetKey(key);
            return DoKeyHoldWithResponse(key_code);
        }
        public ResponseCode DoKeyReleaseWithResponse(DataTypes.KeyCode key)
        {
            return this.SetButtonStateWithResponse(key, KeyActionForCondition.Release);
        }
        public ResponseCode DoKeyReleaseWithResponse(string key)
        {
            KeyCode key_code = TryGetKey(key);
            return DoKeyReleaseWithResponse(key_code);
        }

        /// <summary>
        /// Returns true only for ResponseCode.Success and false for any other code; an unknown
        /// button ID throws from TryGetKey.
        /// </summary>
        public override bool PressButton(string buttonId)
        {
            ResponseCode response = this.DoKeyPress(buttonId);
            return response == ResponseCode.Success ? true : false;
        }

        /// <summary>
        /// Sends StatusReport_EnableKeysPacket and ignores the response.
        /// </summary>
        public override void ReloadButtonSession()
        {
            voiceConnection.Send(new StatusReport_EnableKeysPacket());
        }
    }
}
