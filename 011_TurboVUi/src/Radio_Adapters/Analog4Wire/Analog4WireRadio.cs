/*
 * Assembles the IRadio for an analog four-wire radio. It pairs the connection, the watchdog-driven
 * call and the functions built on that call with placeholder remote control, text messaging and
 * GPS from EmptyAdapter. Audio capture comes from a DirectSound recorder, and output streams use
 * the global audio settings.
 */
using System;
using ValneTia.DSPUtility;
using ValneTia.DSPUtility.WaveLibMixer;
using ValneTia.AudioUtility;
using Shared;
using NAudio.Wave;
using System.Windows.Forms;

namespace TurboVUi.Radio_Adapters.Analog4Wire
{
    public class Analog4WireRadio : IRadio, IDisposable
    {
        Analog4WireConnection connection;
        Analog4WireCall call;
        Analog4WireFunctions functions;
        EmptyAdapter.EmptyRemoteControl removeControl;
        EmptyAdapter.EmptyTextMsg tms;

        public Analog4WireRadio(Watchdog watchdog, Analog4WireSettings settings)
        {
            this.connection = new Analog4WireConnection();
            // The call is created before the functions object because Analog4WireFunctions takes
            // it as an argument.
            this.call = new Analog4WireCall(this, watchdog, settings);
            this.functions = new Analog4WireFunctions(this, call);
            this.removeControl = new EmptyAdapter.EmptyRemoteControl();
            this.tms = new EmptyAdapter.EmptyTextMsg();
            this.GPS = new EmptyAdapter.EmptyGps();
            this.AudioInput = DirectSoundAudioInput.CreateRecorder();
        }

        public IRadioConnection Connection
        {
            get { return this.connection; }
        }

        public IRadioCall Call
        {
            get { return this.call; }
        }

        public IRadioFunctions Functions
        {
            get { return this.functions; }
        }

        public IRadioRemoteControl RemoteRadioControl
        {
            get { return this.removeControl; }
        }

        public IRadioTextMsg TextMsg
        {
            get { return this.tms; }
        }

        public IRadioGPS GPS { get; private set; }

        public void Dispose()
        {
            // Disposing the call unhooks it from the watchdog and stops its timer and detector.
            call.Dispose();
            ((IDisposable)AudioInput).Dispose();
        }

        public PriroDex.IAudioOutputStreamFactory IAudioOutputStreamFactory
        {
            // Each read creates a new factory from the global sample rate and bits per sample,
            // with the bit depth cast to ushort.
            get { return new PriroDex.DirectSoundAudioOutputStreamFactory(Shared.GlobalAudioSettings.AudioSettings.SamplesPerSecond,(ushort)Shared.GlobalAudioSettings.AudioSettings.BitsPerSample); }
        }

        public PriroDex.IAudioInput AudioInput { get; private set; }
    }
}
