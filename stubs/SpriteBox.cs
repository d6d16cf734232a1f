// Stand-in for the Sprite telemetry box's library (SpriteBox, a device's SDK that cannot be had).
// Its service looks for the box on its port and finds none here: it reports no update.
using System;
using System.Drawing;

namespace SpriteBox
{
    public enum SpriteTelemetryEnum
    {
        BitEPTTActiveOnTx,
        BitScanningEnabled,
    }

    /// <summary>
    /// Telemetry flags, a bit each (SpriteTelemetryEnum gives the bit).
    /// </summary>
    public class TelemetryState
    {
        readonly ushort state;

        public TelemetryState(ushort state)
        {
            this.state = state;
        }

        public bool GetTelemetryState(SpriteTelemetryEnum bit)
        {
            return (state >> (int)bit & 1) != 0;
        }
    }

    public interface ILocationReport
    {
        uint RadioID { get; }
        DateTime? EventTime { get; }
        PointF? LatLng { get; }
        double? SpeedKPH { get; }
        TelemetryState CurrentTelemetryState { get; }
        TelemetryState ChangedTelemetryStates { get; }
        uint LogSequenceID { get; }
    }

    public delegate void ReceivedSpriteUpdate(ILocationReport update);

    public class SpriteSendPacket
    {
    }

    public interface ISpriteService
    {
        event ReceivedSpriteUpdate OnReceivedSpriteUpdate;
        void Send(SpriteSendPacket packet);
        void Start();
        void Stop();
    }

    /// <summary>
    /// The box's service on its port. No box answers here: Start says so, and nothing is received.
    /// </summary>
    public class SpriteService : ISpriteService
    {
        public event ReceivedSpriteUpdate OnReceivedSpriteUpdate;

        public int Port { get; private set; }

        public SpriteService(int port)
        {
            Port = port;
        }

        public void Start()
        {
            Console.WriteLine("Sprite box: none found on port " + Port);
        }

        public void Send(SpriteSendPacket packet)
        {
        }

        public void Stop()
        {
        }
    }
}
