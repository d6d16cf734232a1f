/*
 * Sends location requests over one repeater service connection and turns incoming location packets
 * into three events. Each request gets a fresh id from a counter, and the events pass the id from
 * the reply on, so callers can match replies to requests. This class keeps no table of pending
 * requests. Sends go through SendLogged, so a failed request is logged and never answered.
 */
using System;
using System.Net;
using Calviria.Services.LocationProtocol;

namespace Calviria.Repeater
{
    /// <summary>
    /// Location (LP): immediate requests, periodic reporting set up and cancelled with a
    /// condition-triggered request (distance and interval, both zero to cancel), and the reports
    /// that come back. Every report with a position raises LocationUpdate; an immediate report
    /// also answers its request.
    /// </summary>
    public class CalviriaRepeaterGPSService : IDisposable
    {
        /// <summary>
        /// This is a snapshot of one fix; the speed is in miles per hour, as the report gives it.
        /// </summary>
        public class GPSInfo
        {
            public double Lat { get; private set; }
            public double Lon { get; private set; }
            public double SpeedMph { get; private set; }

            public GPSInfo(double lat, double lon, double speedMph)
            {
                Lat = lat;
                Lon = lon;
                SpeedMph = speedMph;
            }
        }

        public event GpsLocationUpdate LocationUpdate;
        public event GpsPushLocationConfigureUpdate PushLocationConfigureUpdate;
        public event GpsImmediateReportReply ImmediateLocationReply;

        private readonly ICalviriaRepeaterServiceConnection connection;
        /// <summary>
        /// This is the last id handed out. It starts at 0, so the first request gets 1, and it is
        /// only touched under the lock in NextRequestId.
        /// </summary>
        private uint requestId;

        public CalviriaRepeaterGPSService(ICalviriaRepeaterServiceConnection connection)
        {
            if (connection == null) throw new ArgumentNullException("connection");

            this.connection = connection;
            connection.PacketReceived += connection_PacketReceived;
        }

        public void SendImmediateLocationRequest(IPAddress radioIp)
        {
            connection.SendLogged(new StandardLocationImmediateRequest(NextRequestId(), radioIp), this);
        }

        /// <summary>
        /// Distance and interval are passed on unchanged; zero for both is the cancel request.
        /// </summary>
        public void RequestPeriodicReporting(IPAddress radioIp, uint distance, TimeSpan interval)
        {
            connection.SendLogged(new ConditionTriggeredReportingRequest(NextRequestId(), radioIp, distance, interval), this);
        }

        public void CancelPeriodicReporting(IPAddress radioIp)
        {
            // Zero distance together with a zero interval is what cancels periodic reporting for
            // this radio.
            connection.SendLogged(new ConditionTriggeredReportingRequest(NextRequestId(), radioIp, 0, TimeSpan.Zero), this);
        }

        private void connection_PacketReceived(ICalviriaRepeaterServiceConnection sender, HSTRPPacket packet)
        {
            var report = packet.Payload as LocationReport;
            var reply = packet.Payload as ConditionTriggeredLocationReportReply;
            // Reports are checked first, and a payload that is a report is never treated as a
            // configure reply.
            if (report != null)
            {
                // A report with no GPS block has no position, so info stays null.
                GPSInfo info = report.GPS == null ? null : new GPSInfo(report.GPS.Latitude, report.GPS.Longitude, report.GPS.SpeedMph);
                if (info != null && LocationUpdate != null)
                    LocationUpdate(report.RadioIp, info);
                // Only an immediate report answers a request. The last argument tells whether a
                // position came with it: an immediate report without GPS gives (id, ip, null,
                // false), and no LocationUpdate is raised for it.
                if (report is StandardLocationImmediateReport && ImmediateLocationReply != null)
                    ImmediateLocationReply(report.RequestId, report.RadioIp, info, info != null);
            }
            else if (reply != null && PushLocationConfigureUpdate != null)
            {
                // Success is true only for GPSResultCode.OK; any other code reports the setup or
                // cancel as failed.
                PushLocationConfigureUpdate(reply.RequestId, reply.RadioIp, reply.Result == GPSResultCode.OK);
            }
        }

        private uint NextRequestId()
        {
            // The lock keeps ids unique when several threads send at once. The pre-increment means
            // ids run 1, 2, 3.
            lock (this)
                return ++requestId;
        }


        public void Dispose()
        {
            connection.PacketReceived -= connection_PacketReceived;
        }
    }
}
