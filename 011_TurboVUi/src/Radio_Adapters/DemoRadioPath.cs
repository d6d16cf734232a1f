/*
 * Gives a demo radio a position that moves with wall-clock time. The circular path derives each
 * report from the seconds elapsed since the object was built, so repeated calls trace the circle
 * without keeping any per-step state.
 */
using System;
using MototrboProtocols;

namespace TurboVUi.Radio_Adapters
{
    /// <summary>
    /// Where a demo radio is now.
    /// </summary>
    public abstract class DemoRadioPath
    {
        public abstract LRRPReportDocumentBody GetLocation();
    }

    /// <summary>
    /// Drives round a circle of RadiusDegrees about a centre, at a speed that varies by up to
    /// speedVariance about speed (mph), starting at startRadians.
    /// </summary>
    public class CircularRadioPath : DemoRadioPath
    {
        public const double RadiusDegrees = 0.01;
        const double MetersPerDegree = 111320;
        const double MetersPerSecondPerMph = 0.44704;

        readonly double centerLat, centerLon, speed, speedVariance, startRadians;
        /// <summary>
        /// The angle is measured from the moment of construction.
        /// </summary>
        readonly DateTime start = DateTime.UtcNow;
        readonly Random random = new Random();

        public CircularRadioPath(double centerLat, double centerLon, double speed, double speedVariance, double startRadians)
        {
            this.centerLat = centerLat;
            this.centerLon = centerLon;
            this.speed = speed;
            this.speedVariance = speedVariance;
            this.startRadians = startRadians;
        }

        public override LRRPReportDocumentBody GetLocation()
        {
            // Arc speed divided by radius: 30 mph is 13.41 m/s, the radius is 1113.2 m, so 0.01205
            // rad/s, which is one lap in about 522 s.
            double radiansPerSecond = speed * MetersPerSecondPerMph / (RadiusDegrees * MetersPerDegree);
            double angle = startRadians + (DateTime.UtcNow - start).TotalSeconds * radiansPerSecond;
            double lat = centerLat + RadiusDegrees * Math.Sin(angle);
            // Dividing by cos(latitude) widens the longitude offset, because a degree of longitude
            // is shorter on the ground away from the equator.
            double lon = centerLon + RadiusDegrees * Math.Cos(angle) / Math.Cos(centerLat * Math.PI / 180);
            double mph;
            // Random is not thread-safe. The reported speed is jittered, but the position always
            // uses the steady speed.
            lock (random)
                mph = speed + (random.NextDouble() * 2 - 1) * speedVariance;
            return new LRRPReportDocumentBody { Lat = lat, Long = lon, SpeedMph = mph };
        }
    }
}
