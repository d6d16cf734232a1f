/*
 * Keeps one Display object in step with the packets on the voice connection. Each text, function,
 * status or icon packet overwrites its own fields, and then OnDisplayUpdated is raised.
 * RefreshDisplay and ReloadDisplaySession only send requests; the radio's reports come back
 * through the same handler and update the display there.
 */
using System;
using DrabeLio.Radios.Common.RadioFeatures;
using DrabeLio.Radios.Kenwood.Connectivity;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Models.Received;
using DrabeLio.Radios.Kenwood.Protocol;
using DrabeLio.Radios.Kenwood.Protocol.Incoming;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing;

namespace DrabeLio.Radios.Kenwood.RadioFeatures
{
    /// <summary>
    /// Mirrors the radio's display from its display, function and icon reports.
    /// </summary>
    public class DisplayFeature : DisplayEnabledRadioBase<Display>, IDisposable
    {
        readonly KenwoodManagedConnection voiceConnection;

        public DisplayFeature(KenwoodManagedConnection voiceConnection)
        {
            this.voiceConnection = voiceConnection;
            DisplayObject = new Display();
            voiceConnection.DataReceived += connection_DataReceived;
        }

        public void Dispose()
        {
            voiceConnection.DataReceived -= connection_DataReceived;
        }

        void connection_DataReceived(object sender, KenwoodRxPacket packet)
        {
            // Takes DisplayObject once, so every field from this packet goes to the same object.
            Display display = DisplayObject;
            var text = packet as Display_DisplayTextPacket;
            if (text != null)
            {
                display.Title = text.Title;
                display.Text = text.Text;
                display.SubText = text.SubText;
            }
            // A Display_StatusInfoPacket also matches here, because it derives from
            // Display_FuncDataPacket. It sets the LED and function data here and its icons just
            // below.
            var func = packet as Display_FuncDataPacket;
            if (func != null)
            {
                display.Led = func.Led;
                display.FuncData = func.FuncData;
            }
            var status = packet as Display_StatusInfoPacket;
            if (status != null)
                display.IconData = status.IconData;
            var icons = packet as Display_IconDataPacket;
            if (icons != null)
                display.IconData = icons.IconData;
            // Status packets are covered by func != null. Packets of any other type change nothing
            // and raise no update.
            if (text != null || func != null || icons != null)
                OnDisplayUpdated();
        }

        /// <summary>
        /// Asks the radio for its icons and display text; the reports update the display.
        /// </summary>
        public override bool RefreshDisplay()
        {
            // && stops early: if the icon request does not return Success, the display-text
            // request is never sent. A missing reply counts as None.
            return ChannelFeature.ResponseOf(voiceConnection.Send(new Status_GetIconDataPacket())) == ResponseCode.Success
                && ChannelFeature.ResponseOf(voiceConnection.Send(new Status_GetDisplayDataPacket())) == ResponseCode.Success;
        }

        public override string[] GetDisplayLines()
        {
            Display display = DisplayObject;
            // Returns the three lines in order: Title, Text, SubText.
            return new[] { display.Title, display.Text, display.SubText };
        }

        /// <summary>
        /// Turns the radio's display and function reports on again.
        /// </summary>
        public override void ReloadDisplaySession()
        {
            // The two responses are ignored; the display request is sent before the function
            // request.
            voiceConnection.Send(new StatusReport_EnableDisplayPacket());
            voiceConnection.Send(new StatusReport_EnableFunctionPacket());
        }
    }
}
