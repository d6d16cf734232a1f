// What both Calviria stand-ins answer alike: remote control and alerts of the radios registered
// through them, private texts to them, and the device's identity.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Calviria;
using Calviria.Services.RadioControl;
using Calviria.Services.TextMessaging;

namespace CalviriaStandIn
{
    static class RadioAnswers
    {
        public static RCPResultCode Result(uint radioId, HashSet<uint> registered)
        {
            lock (registered) return registered.Contains(radioId) ? RCPResultCode.OK : RCPResultCode.NoContact;
        }

        /// <summary>
        /// The ack to a remote control or alert (OK for a registered radio), or null for any other
        /// message.
        /// </summary>
        public static object RemoteControl(object message, HashSet<uint> registered)
        {
            if (message is AlertCall alert) return new AlertCallAck(Result(alert.RadioId, registered), alert.RadioId);
            if (message is RemoteMonitor monitor) return new RemoteMonitorAck(Result(monitor.RadioId, registered), monitor.RadioId);
            if (message is RadioEnable enable) return new RadioEnableAck(Result(enable.RadioId, registered), enable.RadioId);
            if (message is RadioDisable disable) return new RadioDisableAck(Result(disable.RadioId, registered), disable.RadioId);
            if (message is RadioCheck check) return new RadioCheckAck(Result(check.RadioId, registered), check.RadioId);
            return null;
        }

        /// <summary>
        /// A private text to a radio, noted in texts ("id: text"). Its ack (OK for a registered
        /// radio) is handed to send a moment later, never at once: a radio confirms a text over
        /// the air.
        /// </summary>
        public static void DeliverText(PrivateMessageTransmission text, List<string> texts, HashSet<uint> registered, Action<object> send)
        {
            uint to = CalviriaUtil.RadioIdFromIp(text.DestinationIp);
            lock (texts) texts.Add(to + ": " + text.TextMessage);
            var ack = new PrivateMessageAck(text.SequenceId, text.SourceIp, text.DestinationIp, Result(to, registered) == RCPResultCode.OK ? TmsResultCode.OK : TmsResultCode.NoContact);
            Task.Delay(300).ContinueWith(t => send(ack));
        }

        /// <summary>
        /// Messages 0, 1 and 2 of the device: its model, serial number and firmware.
        /// </summary>
        public static RadioMessageQueryReply Identity(RadioMessageQueryRequest query, params string[] identity)
        {
            return new RadioMessageQueryReply(true, query.Target, Encoding.ASCII.GetBytes(identity[query.Target % 3]));
        }
    }
}
