/*
 * Builds a radio whose parts are fixed when it is constructed. Only the audio input depends on the
 * caller, through the given format.
 */
using System;
using PriroDex;

namespace TurboVUi.Radio_Adapters.EmptyAdapter
{
    /// <summary>
    /// The radio of radio type None: every part is the empty one.
    /// </summary>
    public class EmptyRadio : IRadio, IDisposable
    {
        public IRadioConnection Connection { get; private set; }
        public IRadioCall Call { get; private set; }
        public IRadioFunctions Functions { get; private set; }
        public IRadioRemoteControl RemoteRadioControl { get; private set; }
        public IRadioTextMsg TextMsg { get; private set; }
        public IRadioGPS GPS { get; private set; }
        public IAudioOutputStreamFactory IAudioOutputStreamFactory { get; private set; }
        public IAudioInput AudioInput { get; private set; }

        /// <summary>
        /// Each property has a private setter, so these instances stay in place for the object's
        /// lifetime.
        /// </summary>
        public EmptyRadio(PCMAudioFormat audioFormat)
        {
            Connection = new EmptyConnection();
            Call = new EmptyCall();
            Functions = new EmptyFunctions();
            RemoteRadioControl = new EmptyRemoteControl();
            TextMsg = new EmptyTextMsg();
            GPS = new EmptyGps();
            IAudioOutputStreamFactory = new EmptyAudioOutputStreamFactory();
            AudioInput = new EmptyAudioInput(audioFormat);
        }

        /// <summary>
        /// Only the connection is disposed. The other parts are not released here.
        /// </summary>
        public void Dispose()
        {
            Connection.Dispose();
        }
    }
}
