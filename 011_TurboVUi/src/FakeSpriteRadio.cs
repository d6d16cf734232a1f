/*
 * Simulates a radio that sends telemetry reports for a fixed set of bits, turning those bits on
 * and off in turn. A caller polls GenerateFakeReport, which returns null until the current wait
 * has passed, then returns a report and toggles the bits. Waits alternate between ToggleTime while
 * the bits are on and ReportFrequency while they are off. FakeLocationReport is a plain property
 * bag that carries these reports as ILocationReport.
 */
using System;
using SpriteBox;
using System.Drawing;

namespace TurboVUi
{
    public class FakeSpriteRadio
    {
        private uint logsequenceID=0;

        private SpriteTelemetryEnum[] spriteTelemetry;
        private bool isToggled = false;

        public FakeSpriteRadio(uint radioID, TimeSpan reportFrequency, TelemetryState startState, params SpriteTelemetryEnum[] statesToToggle)
        {
            this.RadioID = radioID;
            this.ReportFrequency = reportFrequency;
            this.logsequenceID = 0;
            this.spriteTelemetry = statesToToggle;
            this.CurrentTelemetry = new TelemetryState(0);
            this.ToggleTime = TimeSpan.FromSeconds(10);
        }

        private TelemetryState CurrentTelemetry { get; set; }
        public uint RadioID { get; set; }
        private DateTime LastReportTime { get; set; }
        public TimeSpan ToggleTime { get; set; }
        public TimeSpan ReportFrequency { get; set; }

        /// <summary>
        /// Builds a mask with one bit at position (int)value for each listed enum value. It is sent
        /// as the changed states because every report toggles all listed bits together.
        /// </summary>
        private TelemetryState GetBitsThatFlipped(params SpriteTelemetryEnum[] telemetry)
        {
            int flipped = 0;
            foreach (SpriteTelemetryEnum t in telemetry)
            {
                flipped |= (1 << (int)t);
            }

            return new TelemetryState((ushort)flipped);
        }

        /// <summary>
        /// Flips states, true to false, false to true.
        /// </summary>
        private TelemetryState FlipCurrentState(params SpriteTelemetryEnum[] telemetry)
        {
            // Only bits that are listed and currently clear are set in the result, so listed bits
            // that are on, and any unlisted bits, come out clear. Starting from 0, the listed bits
            // go all on, then all off, and so on.
            int flipped = 0;
            foreach (SpriteTelemetryEnum t in telemetry)
            {
                if (!CurrentTelemetry.GetTelemetryState(t))
                {
                    flipped |= (1 << (int)t);
                }
            }

            return new TelemetryState((ushort)flipped);
        }

        public FakeLocationReport GenerateFakeReport()
        {
            // LastReportTime starts at DateTime.MinValue, so the span on the first call is very
            // large and a report goes out at once.
            TimeSpan span = DateTime.UtcNow - LastReportTime;
            TimeSpan freq;
            if (isToggled)
                freq = ToggleTime;
            else freq = ReportFrequency;

            // A negative span means the system clock moved back. The timestamp is reset so the
            // wait restarts from now instead of stalling until the clock catches up.
            if (span < TimeSpan.Zero)
            {
                LastReportTime = DateTime.UtcNow;
                return null;
            }

            if (span >= freq)
            {
                TelemetryState now = FlipCurrentState(spriteTelemetry);

                // The report carries the state from before this toggle, because the new state is
                // stored only afterwards. With ReportFrequency 20 s, the bits go on at the first
                // poll, off 10 s later, and on again 20 s after that.
                FakeLocationReport report = new FakeLocationReport()
                {
                    RadioID = this.RadioID,
                    EventTime = SettingsManager.GetUniversalDateTime(),
                    LogSequenceID = logsequenceID,
                    CurrentTelemetryState = CurrentTelemetry,
                    ChangedTelemetryStates = GetBitsThatFlipped(spriteTelemetry)
                };

                CurrentTelemetry = now;
                logsequenceID += 1;
                LastReportTime = DateTime.UtcNow;
                isToggled = !isToggled;
                return report;
            }
            return null;
        }

    }

    /// <summary>
    /// Holds one report for consumers of ILocationReport. GenerateFakeReport fills only RadioID,
    /// EventTime, LogSequenceID and both telemetry states, so LatLng and SpeedKPH stay null.
    /// </summary>
    public class FakeLocationReport:ILocationReport
    {
        public uint RadioID
        {
            get;
            set;
        }

        public DateTime? EventTime
        {
            get;
            set;
        }

        public PointF? LatLng
        {
            get;
            set;
        }

        public double? SpeedKPH
        {
            get;
            set;
        }

        public TelemetryState CurrentTelemetryState
        {
            get;
            set;
        }

        public TelemetryState ChangedTelemetryStates
        {
            get;
            set;
        }

        public uint LogSequenceID
        {
            get;
            set;
        }
    }
}
