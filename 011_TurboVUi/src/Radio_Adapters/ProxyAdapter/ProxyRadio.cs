using System;
using PriroDex;

namespace TurboVUi.Radio_Adapters.ProxyAdapter
{
    /// <summary>
    /// The radio the gateway talks to: each part of the wrapped radio behind its Proxy* part, so
    /// that its events come with this radio as sender and its exceptions are logged, not thrown.
    /// GPS goes through the demo-data adapter over the radio's GPS. Both end with it.
    /// </summary>
    public class ProxyRadio : IRadio, IDisposable
    {
        readonly DemoDataGpsAdapter demoGps;

        public IRadio IRadio { get; private set; }

        public IRadioConnection Connection { get; private set; }
        public IRadioCall Call { get; private set; }
        public IRadioFunctions Functions { get; private set; }
        public IRadioRemoteControl RemoteRadioControl { get; private set; }
        public IRadioTextMsg TextMsg { get; private set; }
        public IRadioGPS GPS { get; private set; }

        public IAudioOutputStreamFactory IAudioOutputStreamFactory
        {
            get { return IRadio.IAudioOutputStreamFactory; }
        }

        public IAudioInput AudioInput
        {
            get { return IRadio.AudioInput; }
        }

        public ProxyRadio(IRadio radio, DemoDataGpsAdapter gps)
        {
            IRadio = radio;
            Connection = new ProxyConnection(this, radio.Connection);
            Call = new ProxyCall(this, radio.Call);
            Functions = new ProxyFunctions(this, radio.Functions);
            RemoteRadioControl = new ProxyRemoteControl(this, radio.RemoteRadioControl);
            TextMsg = new ProxyTextMessage(radio.TextMsg);
            GPS = new ProxyGps(gps);
            demoGps = gps;
        }

        public void Dispose()
        {
            demoGps.Dispose();
            var radio = IRadio as IDisposable;
            if (radio != null)
                radio.Dispose();
        }
    }
}
