using System;
using System.IO.Ports;

namespace DrabeLio.Radios.Common.Models.Config
{
    /// <summary>
    /// How a radio is reached (serial port or IP).
    /// </summary>
    public interface IConnectionConfig
    {
    }

    public class SerialConnectionConfig : IConnectionConfig
    {
        /// <summary>
        /// A port name, or "AUTO" to look for the radio on every port.
        /// </summary>
        public string Port { get; private set; }
        public int Baudrate { get; private set; }
        public StopBits Stopbits { get; private set; }

        public SerialConnectionConfig(string port, int baudrate, StopBits stopbits)
        {
            if (string.IsNullOrWhiteSpace(port))
                throw new ArgumentNullException("port");
            Port = port;
            Baudrate = baudrate;
            Stopbits = stopbits;
        }
    }

    /// <summary>
    /// The voice radio's connection and, optionally, a data radio's.
    /// </summary>
    public class GenericRadioConfig
    {
        public IConnectionConfig VoiceConnection { get; private set; }
        public IConnectionConfig DataConnection { get; private set; }

        public GenericRadioConfig(IConnectionConfig voiceConnection, IConnectionConfig dataConnection)
        {
            if (voiceConnection == null)
                throw new ArgumentNullException("voiceConnection");
            VoiceConnection = voiceConnection;
            DataConnection = dataConnection;
        }
    }
}
