/*
 * Wraps a real sprite service and can mix simulated radio reports into its update stream. Real
 * updates are forwarded unchanged through OnReceivedSpriteUpdate. While ShouldSimulate is true, a
 * one-second timer polls six fake radios and raises their reports through the same event. Start
 * and Stop drive both the inner service and the timer, and Send goes straight to the inner
 * service.
 */
using System;
using SpriteBox;
using System.Threading;

namespace TurboVUi
{
    public class SpriteServiceWithSimulation : ISpriteService
    {
        FakeSpriteRadio[] allSimulatedRadios;

        public event ReceivedSpriteUpdate OnReceivedSpriteUpdate;
        private readonly ISpriteService service;
        private readonly Timer timer;
        private readonly TimeSpan timerFreq = TimeSpan.FromSeconds(1);
        private bool _shouldSimulate = false;

        /// <summary>
        /// Radio 9081 toggles two bits with a 15 s report interval. The others each toggle one bit,
        /// with longer intervals from 20 s to 60 s.
        /// </summary>
        private FakeSpriteRadio sprite9081 = new FakeSpriteRadio(9081, TimeSpan.FromSeconds(15), new TelemetryState(0), (SpriteTelemetryEnum.BitEPTTActiveOnTx), (SpriteTelemetryEnum.BitScanningEnabled));
        private FakeSpriteRadio sprite9082 = new FakeSpriteRadio(9082, TimeSpan.FromSeconds(20), new TelemetryState(0), (SpriteTelemetryEnum.BitEPTTActiveOnTx));
        private FakeSpriteRadio sprite9083 = new FakeSpriteRadio(9083, TimeSpan.FromSeconds(25), new TelemetryState(0), (SpriteTelemetryEnum.BitEPTTActiveOnTx));
        private FakeSpriteRadio sprite9084 = new FakeSpriteRadio(9084, TimeSpan.FromSeconds(30), new TelemetryState(0), (SpriteTelemetryEnum.BitEPTTActiveOnTx));
        private FakeSpriteRadio sprite9085 = new FakeSpriteRadio(9085, TimeSpan.FromSeconds(50), new TelemetryState(0), (SpriteTelemetryEnum.BitEPTTActiveOnTx));
        private FakeSpriteRadio sprite9086 = new FakeSpriteRadio(9086, TimeSpan.FromSeconds(60), new TelemetryState(0), (SpriteTelemetryEnum.BitEPTTActiveOnTx));

        public SpriteServiceWithSimulation(ISpriteService service)
        {
            this.service = service;

            allSimulatedRadios = new FakeSpriteRadio[]{
                sprite9081,
                sprite9082,
                sprite9083,
                sprite9084,
                sprite9085,
                sprite9086
            };

            this.service.OnReceivedSpriteUpdate += new ReceivedSpriteUpdate(service_OnReceivedSpriteUpdate);
            // A due time and period of -1 (Timeout.Infinite) create the timer stopped; Start arms
            // it.
            timer = new Timer(simulationTimerCallback, null, -1, -1);
        }

        /// <summary>
        /// Checked on each tick, so a change takes effect within about a second and needs no
        /// restart.
        /// </summary>
        public bool ShouldSimulate { get { return _shouldSimulate; } set { _shouldSimulate = value; } }

        private void simulationTimerCallback(object obj)
        {
            if (ShouldSimulate)
            {
                // Waits at most 10 ms for the lock. If a previous tick or another holder still has
                // it, this tick is skipped, so the fake radios are not polled by two ticks at
                // once.
                if (Monitor.TryEnter(this, 10))
                {
                    try
                    {
                        foreach (FakeSpriteRadio r in allSimulatedRadios)
                        {
                            FakeLocationReport report = r.GenerateFakeReport();
                            if (report != null)
                            {
                                if (OnReceivedSpriteUpdate != null)
                                    OnReceivedSpriteUpdate(report);
                            }
                        }
                    }
                    finally { Monitor.Exit(this); }
                }
            }
        }

        /// <summary>
        /// Real updates are forwarded without taking the lock, so they can be raised at the same
        /// time as simulated ones on another thread.
        /// </summary>
        void service_OnReceivedSpriteUpdate(ILocationReport update)
        {
            if (OnReceivedSpriteUpdate != null)
                OnReceivedSpriteUpdate(update);
        }

        public void Send(SpriteSendPacket obj)
        {
            service.Send(obj);
        }

        public void Start()
        {
            service.Start();
            // The first tick comes after one second, then one follows every second.
            timer.Change(timerFreq, timerFreq);
        }

        public void Stop()
        {
            service.Stop();
            // Disables the timer; a tick that is already running still finishes.
            timer.Change(-1, -1);
        }

        private void FireFakeEvent()
        {
            ushort state = createState(SpriteTelemetryEnum.BitEPTTActiveOnTx);
            TelemetryState ts = new TelemetryState(state);

            FakeLocationReport rpt = new FakeLocationReport()
            {
                CurrentTelemetryState = ts
            };
        }

        /// <summary>
        /// Sets bit (int)t for each listed value, giving the same mask that FakeSpriteRadio builds
        /// in GetBitsThatFlipped.
        /// </summary>
        private ushort createState(params SpriteTelemetryEnum[] telemetry)
        {
            ushort state = 0;

            foreach (SpriteTelemetryEnum t in telemetry)
            {
                int idx = (int)t;
                int part = 1 << idx;
                state |= (ushort)(part);
            }

            return state;
        }
    }
}
