/*
 * Watches the socket's connection changes. Each new session queues Configure, which sends one
 * RadioStatusConfigRequest with five report targets enabled and records whether the radio accepted
 * it. A reply, a timeout and a lost session all go through SetConfigured, which raises
 * ReportConfigurationChanged.
 */
using System;
using System.IO;
using System.Threading;
using Calviria.Services.RadioControl;

namespace Calviria.Mobile
{
    /// <summary>
    /// Each time the session opens, asks the radio to report its zone, channel, scan, emergency
    /// and power changes (RadioStatusConfigRequest); AreReportsConfigured follows the radio's
    /// answer and goes false when the session ends.
    /// </summary>
    public class CalviriaMobileReportConfigurator : IDisposable
    {
        public event Action<CalviriaMobileReportConfigurator> ReportConfigurationChanged;

        private readonly ICalviriaMobileSocket socket;

        public bool AreReportsConfigured { get; private set; }

        public CalviriaMobileReportConfigurator(ICalviriaMobileSocket socket)
        {
            if (socket == null) throw new ArgumentNullException("socket");

            this.socket = socket;
            socket.ConnectionChange += socket_ConnectionChange;
            // A session opened before construction would never raise ConnectionChange here, so it
            // is configured now.
            if (socket.IsConnected())
                socket_ConnectionChange(socket);
        }

        private void socket_ConnectionChange(ICalviriaMobileSocket connection)
        {
            // Queued so that the wait of up to 3 seconds does not block the thread raising
            // ConnectionChange, which for an Accept is inside the socket's receive handling.
            if (connection.IsConnected())
                ThreadPool.QueueUserWorkItem(_ => Configure());
            else
                SetConfigured(false);
        }

        private void Configure()
        {
            var request = new RadioStatusConfigRequest();
            foreach (var status in new[] { RadioStatusConfigRequest.Status.ZoneChange, RadioStatusConfigRequest.Status.ChannelChange, RadioStatusConfigRequest.Status.ScanOnOffForChannel,
                RadioStatusConfigRequest.Status.EmergencyOnOffForChannel, RadioStatusConfigRequest.Status.H_LPowerLevelChange })
                request.ConfigurationTargets.Add(status, true);
            try
            {
                var reply = socket.SendAndWaitForReply<RadioStatusConfigReply>(request, TimeSpan.FromSeconds(3));
                // A timeout returns null and counts as not configured.
                SetConfigured(reply != null && reply.Success);
            }
            catch (IOException ex)
            {
                // The flag is left unchanged here; the lost session sets it false through
                // ConnectionChange.
                CalviriaLogger.Error("CalviriaMobileReportConfigurator: " + ex.Message);
            }
        }

        private void SetConfigured(bool configured)
        {
            // The event fires on every call, even when the value does not change.
            AreReportsConfigured = configured;
            if (ReportConfigurationChanged != null)
                ReportConfigurationChanged(this);
        }

        public void Dispose()
        {
            socket.ConnectionChange -= socket_ConnectionChange;
        }
    }
}
