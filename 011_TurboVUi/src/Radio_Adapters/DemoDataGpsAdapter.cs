/*
 * Wraps an IRadioGPS and substitutes generated positions for radios that were given a demo path,
 * forwarding every other request to the wrapped source. Events from the wrapped source are
 * re-raised with this adapter as the sender, so subscribers see one source for real and demo data.
 * Each demo radio gets a repeating System.Timers.Timer, started at construction with a 10 second
 * interval. The timer's Elapsed handler maps the timer back to its radio id and emits a location
 * followed by a triggered update event. A separate test mode, switched on by EnableTest, cycles a
 * threading timer over randomly placed circular paths and emits positions for a consecutive range
 * of ids. Dispose stops the per-radio timers and disposes the test timer.
 */
using System;
using System.Collections.Generic;
using SettingsManager = TurboVUi.SettingsManager;
using System.Timers;

using MototrboProtocols;

namespace TurboVUi.Radio_Adapters
{
    public class DemoDataGpsAdapter : IRadioGPS, IDisposable
    {
        /// <summary>
        /// Chooses whether SendDemoData waits first (ImmediateRequest) and whether it also raises
        /// the triggered update event (Triggered).
        /// </summary>
        private enum DemoGpsLocationType
        {
            Triggered = 0,
            ImmediateRequest
        };

        /// <summary>
        /// The public events only add and remove handlers on these private events, so the adapter
        /// can raise them itself for passed-through and demo data.
        /// </summary>
        private event OnRequestPositionReply innerOnRequestPositionReply;
        public event OnRequestPositionReply OnRequestPositionReply
        {
            add
            {
                innerOnRequestPositionReply += value;
            }
            remove
            {
                innerOnRequestPositionReply -= value;
            }
        }

        private event OnTriggeredPositionReply innerOnTriggeredPositionReply;
        public event OnTriggeredPositionReply OnTriggeredPositionReply
        {
            add
            {
                innerOnTriggeredPositionReply += value;
            }
            remove
            {
                innerOnTriggeredPositionReply -= value;
            }
        }

        private event OnTriggeredPositionStopReply innerOnTriggeredPositionStopReply;
        public event OnTriggeredPositionStopReply OnTriggeredPositionStopReply
        {
            add
            {
                innerOnTriggeredPositionStopReply += value;
            }
            remove
            {
                innerOnTriggeredPositionStopReply -= value;
            }
        }

        private event OnTriggeredPositionUpdate innerOnTriggeredPositionUpdate;
        public event OnTriggeredPositionUpdate OnTriggeredPositionUpdate
        {
            add
            {
                innerOnTriggeredPositionUpdate += value;
            }
            remove
            {
                innerOnTriggeredPositionUpdate -= value;
            }
        }

        private event OnReceiveGPSDel innerOnReceiveGPS;
        public event OnReceiveGPSDel OnReceiveGPS
        {
            add
            {
                innerOnReceiveGPS += value;
            }
            remove
            {
                innerOnReceiveGPS -= value;
            }
        }

        /// <summary>
        /// Lets SendDemoData run through BeginInvoke, so its random delay does not block the caller
        /// of RequestPositionAsync.
        /// </summary>
        private delegate void SendDemoDataDel(uint radioId, DemoRadioPath path, DemoGpsLocationType requestType);

        private readonly IRadioGPS radioGps;
        /// <summary>
        /// Maps a radio id to its running demo timer and also serves as the lock for timer
        /// bookkeeping. It holds at most one timer per id.
        /// </summary>
        private readonly Dictionary<uint, System.Timers.Timer> triggeredDemoTimers;
        /// <summary>
        /// Filled only in the constructor. An id present here is served from its path instead of
        /// the wrapped source.
        /// </summary>
        private readonly Dictionary<uint, DemoRadioPath> demoRadioPaths;
        private readonly Random random;

        /// <summary>
        /// Pairs a radio id with its demo path for the constructor. A null path is rejected.
        /// </summary>
        public class RadioPathAndId
        {
            public uint RadioId { get; private set; }
            public DemoRadioPath RadioPath { get; private set; }

            public RadioPathAndId(uint radioId, DemoRadioPath path)
            {
                if (path == null) throw new ArgumentNullException("path");

                this.RadioId = radioId;
                this.RadioPath = path;
            }
        }

        // demo mode test description
        private System.Threading.Timer testTimer = null;
        private uint testTotalRadios = 0;
        private TimeSpan testUpdatePeriod = TimeSpan.Zero;
        private uint testCurrentRadio = 0;
        private uint testStartId = 0;
        /// <summary>
        /// Replaced as a whole array rather than edited, so RunTest can take a stable reference to
        /// it.
        /// </summary>
        private CircularRadioPath[] radioPaths = new CircularRadioPath[0];

        public DemoDataGpsAdapter(IRadioGPS radioGps, IEnumerable<RadioPathAndId> radioPaths)
        {
            if (radioGps == null) throw new ArgumentNullException("radioGps");

            random = new Random();
            triggeredDemoTimers = new Dictionary<uint, System.Timers.Timer>();
            demoRadioPaths = new Dictionary<uint, DemoRadioPath>();

            foreach (RadioPathAndId p in radioPaths)
            {
                // Dictionary.Add throws ArgumentException on a duplicate radio id, so each id may
                // appear only once.
                demoRadioPaths.Add(p.RadioId, p.RadioPath);
            }

            this.radioGps = radioGps; 
            radioGps.OnReceiveGPS += new OnReceiveGPSDel(radioGps_OnReceiveGPS);
            radioGps.OnRequestPositionReply += new OnRequestPositionReply(radioGps_OnRequestPositionReply);
            radioGps.OnTriggeredPositionReply += new OnTriggeredPositionReply(radioGps_OnTriggeredPositionReply);
            radioGps.OnTriggeredPositionStopReply += new OnTriggeredPositionStopReply(radioGps_OnTriggeredPositionStopReply);
            radioGps.OnTriggeredPositionUpdate += new OnTriggeredPositionUpdate(radioGps_OnTriggeredPositionUpdate);

            // Demo radios begin emitting every 10 seconds without any request for triggered
            // updates.
            foreach (uint radioId in demoRadioPaths.Keys)
            {
                StartTriggeredDemo(radioId, TimeSpan.FromSeconds(10));
            }
        }

        public bool IsUsingDemoData
        {
            get
            {
                lock (demoRadioPaths)
                    return demoRadioPaths.Count > 0;
            }
        }

        /// <summary>
        /// Each pass-through handler replaces the wrapped source with this adapter as the sender.
        /// </summary>
        void radioGps_OnTriggeredPositionUpdate(IRadioGPS gps, uint radioId)
        {
            // pass through
            if (innerOnTriggeredPositionUpdate != null)
            {
                innerOnTriggeredPositionUpdate(this, radioId);
            }
        }

        void radioGps_OnTriggeredPositionStopReply(IRadioGPS gps, uint radioId, bool wasStopped)
        {
            // pass through
            if (innerOnTriggeredPositionStopReply != null)
            {
                innerOnTriggeredPositionStopReply(this, radioId, wasStopped);
            }
        }

        void radioGps_OnTriggeredPositionReply(IRadioGPS gps, uint radioId, bool wasConfigured)
        {
            // pass through
            if (innerOnTriggeredPositionReply != null)
            {
                innerOnTriggeredPositionReply(this, radioId, wasConfigured);
            }
        }

        void radioGps_OnRequestPositionReply(IRadioGPS gps, uint radioId)
        {
            // pass through
            if (innerOnRequestPositionReply != null)
            {
                innerOnRequestPositionReply(this, radioId);
            }
        }

        public void EnableTest(bool enabled, uint startId, uint totalRadios, TimeSpan updatePeriod)
        {
            // Test mode starts only when it is enabled with at least one radio and a positive
            // period. Otherwise the else branch clears the paths, and RunTest then emits nothing.
            if ((enabled) && (totalRadios > 0) && (updatePeriod.TotalSeconds > 0))
            {
                this.testTotalRadios = totalRadios;
                this.testUpdatePeriod = updatePeriod;
                this.testStartId = startId;

                this.radioPaths = new CircularRadioPath[totalRadios];

                // create radio paths
                for (int i = 0; i < radioPaths.Length; i++)
                {
                    double speed = 60.0;
                    double speedVariance = 10.0;

                    // continental US
                    double centerLat = 39.098290;
                    double centerLon = -84.508896;
                    double randLatLon = 0.06; // variance of lat/lon position

                    // NextDouble is in [0,1), so the offset falls in [-0.06, 0.06) degrees. For
                    // example, 0.75 gives (1.5 - 1) * 0.06 = +0.03.
                    double lat = centerLat + (random.NextDouble() * 2.0 - 1.0) * randLatLon;
                    double lon = centerLon + (random.NextDouble() * 2.0 - 1.0) * randLatLon;
                    double startRadians = random.NextDouble();

                    radioPaths[i] = new CircularRadioPath(lat, lon, speed, speedVariance, startRadians);
                }

                // setup test timer
                testTimer = new System.Threading.Timer(RunTest, null, TimeSpan.Zero, new TimeSpan(updatePeriod.Ticks / totalRadios));

            }
            else
            {
                testTimer = null;
                radioPaths = new CircularRadioPath[0];
            }
        }
        
        private void RunTest(object obj)
        {
            // The index advances before it is used and wraps at the radio count. With 3 radios the
            // order is 1, 2, 0, 1.
            testCurrentRadio = (testCurrentRadio + 1) % testTotalRadios;
            // The local copy plus the length check keep a tick from indexing past the empty array
            // that EnableTest(false) installs.
            CircularRadioPath[] paths = radioPaths;
            if (testCurrentRadio < paths.Length)
            {
                LRRPReportDocumentBody location = paths[testCurrentRadio].GetLocation();
                
                // send out gps event
                if (innerOnReceiveGPS != null)
                {
                    // The emitted ids run from testStartId to testStartId + testTotalRadios - 1.
                    uint radioId = testCurrentRadio + testStartId;
                    GPSLocation gps = new GPSLocation(SettingsManager.GetUniversalDateTime(), location.Lat, location.Long, location.SpeedMph, 0);
                    innerOnReceiveGPS(this, radioId, gps);
                }
            }
        }

        void radioGps_OnReceiveGPS(IRadioGPS gps, uint radioId, GPSLocation location)
        {
            // just pass this through
            if (radioGps != null && innerOnReceiveGPS != null)
            {
                innerOnReceiveGPS(this, radioId, location);
            }
        }

        /// <summary>
        /// Not locked, because demoRadioPaths is changed only in the constructor.
        /// </summary>
        private bool UseDemoDataFor(uint radioid)
        {
            return demoRadioPaths.ContainsKey(radioid);
        }

        private void SendDemoData(uint radioId, DemoRadioPath path, DemoGpsLocationType requestType)
        {

            // ADD delay for initial location query
            if (requestType == DemoGpsLocationType.ImmediateRequest)
            {
                // Waits between 4000 and 14999 ms, since Random.Next excludes the upper bound.
                // This runs on the BeginInvoke thread.
                System.Threading.Thread.Sleep(random.Next(4000, 15000));
            }

            LRRPReportDocumentBody locationReport = path.GetLocation();
            // A null report from the path raises no event.
            if (locationReport != null)
            {
                GPSLocation loc = new GPSLocation(SettingsManager.GetUniversalDateTime(), locationReport.Lat, locationReport.Long, locationReport.SpeedMph, 0);

                if (innerOnReceiveGPS != null)
                {
                    innerOnReceiveGPS(this, radioId, loc);
                }

                // if triggered, also send out update event
                if (requestType == DemoGpsLocationType.Triggered)
                {
                    if (innerOnTriggeredPositionUpdate != null)
                    {
                        innerOnTriggeredPositionUpdate(this, radioId);
                    }
                }
            }
        }

        private void StartTriggeredDemo(uint radioId, TimeSpan time)
        {
            lock (triggeredDemoTimers)
            {
                // An existing timer keeps its interval, so a new push frequency for a demo radio
                // that is already running is ignored until its timer is stopped.
                if (!triggeredDemoTimers.ContainsKey(radioId))
                {
                    // The interval is in milliseconds (10 seconds gives 10000). The timer repeats
                    // because AutoReset defaults to true.
                    Timer t = new Timer(time.TotalMilliseconds);
                    t.Elapsed += new ElapsedEventHandler(timer_Elapsed);
                    t.Start();

                    triggeredDemoTimers[radioId] = t;
                }
            }
        }

        /// <summary>
        /// Finds the id by timer reference. It returns 0 when the timer is no longer in the map,
        /// and timer_Elapsed treats 0 as no radio.
        /// </summary>
        private uint GetRadioIdFromTimer(Timer timer)
        {
            lock (triggeredDemoTimers)
            {
                foreach (uint radioid in triggeredDemoTimers.Keys)
                {
                    if (triggeredDemoTimers[radioid] == timer)
                    {
                        return radioid;
                    }
                }
            }

            return 0;
        }

        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed runs on a thread-pool thread, so several radios can emit at the same time.
            uint radioId = GetRadioIdFromTimer((Timer)sender);
            if (radioId != 0)
            {
                DemoRadioPath path = demoRadioPaths[radioId];
                if (path != null)
                {
                    SendDemoData(radioId, path, DemoGpsLocationType.Triggered);
                }
            }
        }

        #region IRadioGPS Members

        /// <summary>
        /// Demo radios are answered asynchronously after a delay, and all others are forwarded to
        /// the wrapped source.
        /// </summary>
        public void RequestPositionAsync(uint radioId)
        {
            if (UseDemoDataFor(radioId))
            {
                SendDemoDataDel del = SendDemoData;
                del.BeginInvoke(radioId, demoRadioPaths[radioId], DemoGpsLocationType.ImmediateRequest, null, null);
            }
            else
            {
                radioGps.RequestPositionAsync(radioId);
            }
        }

        public void RequestTriggeredPositionUpdates(uint radioId, TimeSpan pushFrequency)
        {
            bool shouldUseDemo = false;
            lock (demoRadioPaths)
            {
                shouldUseDemo = demoRadioPaths.ContainsKey(radioId);
            }

            if (shouldUseDemo)
            {
                // Demo radios are already started at construction, so this call usually finds an
                // existing timer and does nothing.
                StartTriggeredDemo(radioId, pushFrequency);
            }
            else
            {
                radioGps.RequestTriggeredPositionUpdates(radioId, pushFrequency);
            }
        }

        /// <summary>
        /// Removing the entry lets a later StartTriggeredDemo for the same id create a fresh timer
        /// with a new interval.
        /// </summary>
        private void StopTriggeredDemoTimer(uint radioId)
        {
            lock (triggeredDemoTimers)
            {
                if (triggeredDemoTimers.ContainsKey(radioId))
                {
                    Timer t = triggeredDemoTimers[radioId];
                    t.Elapsed -= timer_Elapsed;
                    t.Stop();

                    triggeredDemoTimers.Remove(radioId);
                }
            }
        }

        /// <summary>
        /// Demo timers are stopped here. For radios without a demo path the stop request is passed
        /// on to the wrapped IRadioGPS.
        /// </summary>
        public void StopTriggeredPositionUpdates(uint radioId)
        {
            // Runs for every id. For a radio without a demo timer it finds nothing and changes
            // nothing.
            StopTriggeredDemoTimer(radioId);
            if (!UseDemoDataFor(radioId))
            {
                radioGps.StopTriggeredPositionUpdates(radioId);
            }
        }

        #endregion

        /// <summary>
        /// Stops the demo timers.
        /// </summary>
        public void Dispose()
        {
            // The keys are copied first because StopTriggeredDemoTimer removes entries during the
            // loop. Its own lock on the same object is reentrant for this thread.
            lock (triggeredDemoTimers)
                foreach (uint radioId in new List<uint>(triggeredDemoTimers.Keys))
                    StopTriggeredDemoTimer(radioId);
            if (testTimer != null)
                testTimer.Dispose();
        }
    }
}
