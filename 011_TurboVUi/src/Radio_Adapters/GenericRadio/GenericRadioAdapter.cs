using System;
using DrabeLio.Radios.Common;
using PriroDex;
using TurboVUi.Radio_Adapters.GenericRadio.LimboComponents;
using TurboVUi.Radio_Adapters.GenericRadio.Sound;

namespace TurboVUi.Radio_Adapters.GenericRadio
{
    /// <summary>
    /// The IRadio of a generic transceiver. It exists before the transceiver does: each part is a
    /// limbo component that answers as an empty radio until LoadTransceiver attaches the generic
    /// parts. They are attached while the transceiver is connected and go back to limbo when it
    /// is lost.
    /// </summary>
    public class GenericRadioAdapter : IRadio, IDisposable
    {
        readonly IGenericRadioIdConverter idConverter;
        readonly IGenericRadioDisplayConverter displayConverter;
        readonly IGenericRadioButtonConverter buttonConverter;

        readonly LimboConnection connection = new LimboConnection();
        readonly LimboCall call = new LimboCall();
        readonly LimboFunctions functions = new LimboFunctions();
        readonly LimboRemoteControl remoteControl = new LimboRemoteControl();
        readonly LimboTextMessage textMsg = new LimboTextMessage();
        readonly LimboGps gps = new LimboGps();

        IGenericTransceiver transceiver;
        GenericRadioConnection genericConnection;
        GenericRadioCall genericCall;
        GenericRadioFunctions genericFunctions;
        GenericRadioRemoteControl genericRemoteControl;
        GenericRadioTextMsg genericTextMsg;

        public GenericRadioAdapter(IGenericRadioIdConverter idConverter, IGenericRadioDisplayConverter displayConverter, IGenericRadioButtonConverter buttonConverter)
        {
            this.idConverter = idConverter;
            this.displayConverter = displayConverter;
            this.buttonConverter = buttonConverter;
            var input = new VoiceDetectingInputStream(DirectSoundAudioInput.CreateRecorder());
            input.VoiceNotDetected += () => { if (genericCall != null) genericCall.StopListeningToCall(); };
            AudioInput = input;
        }

        /// <summary>
        /// Builds the generic parts over the transceiver and loads it; loading connects it, which
        /// attaches them.
        /// </summary>
        public void LoadTransceiver(IGenericTransceiver transceiver)
        {
            this.transceiver = transceiver;
            genericConnection = new GenericRadioConnection(this, transceiver, idConverter);
            genericCall = new GenericRadioCall(this, transceiver, idConverter);
            genericFunctions = new GenericRadioFunctions(this, transceiver, displayConverter, buttonConverter);
            genericRemoteControl = new GenericRadioRemoteControl(this, transceiver, idConverter);
            genericTextMsg = new GenericRadioTextMsg(this, transceiver, idConverter);
            // After the parts: on a connect they hook the transceiver first, then are attached.
            transceiver.TransceiverConnected += Attach;
            transceiver.TransceiverDisconnected += Detach;
            transceiver.Load();
        }

        void Attach()
        {
            connection.SetComponent(genericConnection);
            call.SetComponent(genericCall);
            functions.SetComponent(genericFunctions);
            remoteControl.SetComponent(genericRemoteControl);
            textMsg.SetComponent(genericTextMsg);
            // The connection raised Connected before it was attached: raise it again through it.
            genericConnection.OnTransceiverConnectionChanged(true);
        }

        /// <summary>
        /// The connection has raised Disconnected through its limbo component by now.
        /// </summary>
        void Detach()
        {
            connection.IsInLimbo = true;
            call.IsInLimbo = true;
            functions.IsInLimbo = true;
            remoteControl.IsInLimbo = true;
            textMsg.IsInLimbo = true;
        }

        public IRadioConnection Connection { get { return connection; } }
        public IRadioCall Call { get { return call; } }
        public IRadioFunctions Functions { get { return functions; } }
        public IRadioRemoteControl RemoteRadioControl { get { return remoteControl; } }
        public IRadioTextMsg TextMsg { get { return textMsg; } }
        public IRadioGPS GPS { get { return gps; } }

        public IAudioOutputStreamFactory IAudioOutputStreamFactory
        {
            get { return new DirectSoundAudioOutputStreamFactory(Shared.GlobalAudioSettings.AudioSettings.SamplesPerSecond, (ushort)Shared.GlobalAudioSettings.AudioSettings.BitsPerSample); }
        }

        public IAudioInput AudioInput { get; private set; }

        public void Dispose()
        {
            connection.Dispose();
            call.Dispose();
            functions.Dispose();
            remoteControl.Dispose();
            textMsg.Dispose();
            gps.Dispose();
            if (transceiver != null)
                transceiver.Dispose();
        }
    }
}

namespace TurboVUi.Radio_Adapters.GenericRadio.Sound
{
    public delegate void VoiceNotDetectedHandler();
}
