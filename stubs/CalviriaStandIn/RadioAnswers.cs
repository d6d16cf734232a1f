// What both Calviria stand-ins answer alike: remote control and alerts of the radios registered
// through them, and the device's identity.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Calviria.Services.RadioControl;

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
        /// A radio confirms a text over the air, so its ack goes out a moment after the text came,
        /// never at once.
        /// </summary>
        public static void AfterAirTime(Action send)
        {
            Task.Delay(300).ContinueWith(t => send());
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
