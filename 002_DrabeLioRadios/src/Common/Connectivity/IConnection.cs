using System;
using DrabeLio.Radios.Common;
using DrabeLio.Radios.Common.Models.Config;

namespace DrabeLio.Radios.Common.Connectivity
{
    /// <summary>
    /// A Connection provides packet-based sending/receiving communication functionality on top of a connection medium.
    /// </summary>
    /// <typeparam name="TRxPacketType"></typeparam>
    /// <typeparam name="TTxPacketType"></typeparam>
    /// <typeparam name="TTxResponsePacketType"></typeparam>
    public interface IConnection<TRxPacketType, TTxPacketType, TTxResponsePacketType> : IDisposable
        where TRxPacketType : class
        where TTxPacketType : class
        where TTxResponsePacketType : class
    {
        #region Public Events

        /// <summary>
        /// Occurs when a Connected property value has changed.
        /// </summary>
        event Connection<TRxPacketType, TTxPacketType, TTxResponsePacketType>.ConnectedChangedHandler ConnectedChanged;

        /// <summary>
        /// Occurs when outgoing data has been sent through the connection medium.
        /// </summary>
        event Connection<TRxPacketType, TTxPacketType, TTxResponsePacketType>.PacketDataSentHandler DataSent;

        /// <summary>
        /// Occurs when incoming data has arrived from the connection medium.
        /// </summary>
        event Connection<TRxPacketType, TTxPacketType, TTxResponsePacketType>.PacketDataReceivedHandler DataReceived;

        /// <summary>
        /// Occurs when incoming data has arrived from the connection medium.
        /// </summary>
        event Connection<TRxPacketType, TTxPacketType, TTxResponsePacketType>.ByteDataHandler ByteDataReceived;

        /// <summary>
        /// Occurs when outgoing data has been sent through the connection medium.
        /// </summary>
        event Connection<TRxPacketType, TTxPacketType, TTxResponsePacketType>.ByteDataHandler ByteDataSent;

        /// <summary>
        /// Occurs when an erroneous chunk of data was received from the connection medium.
        /// </summary>
        event Connection<TRxPacketType, TTxPacketType, TTxResponsePacketType>.ByteDataHandler DataErrorOccurred;

        /// <summary>
        /// Occurs when an erroneous, parse-able chunk of data was received from the connection medium.
        /// </summary>
        event Connection<TRxPacketType, TTxPacketType, TTxResponsePacketType>.ByteDataHandler DataParseErrorOccurred;

        #endregion

        #region Helper Properties

        /// <summary>
        /// Gets the current number of errors that have occurred while reading packets.
        /// </summary>
        int DataErrors { get; }

        /// <summary>
        /// Gets the current number of parsing errors that have occurred while reading packets.
        /// </summary>
        int ParseErrors { get; }

        /// <summary>
        /// Returns true/false, depending on if the connection is alive.
        /// </summary>
        bool IsOpen { get; }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Opens the connection medium for sending/receiving data.
        /// </summary>
        /// <exception cref="InvalidOperationException">Thrown if this instance has already been disposed.</exception>
        void Open();

        /// <summary>
        /// Closes the connection medium.
        /// </summary>
        void Close();

        #endregion

        #region Public Methods

        /// <summary>
        /// Encodes the packet and sends the encoded data to the underlying connection medium.
        /// </summary>
        /// <param name="packet"></param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException">Thrown if this instance has already been disposed, or the connection is not yet open.</exception>
        /// <exception cref="ArgumentNullException">Thrown if an invalid packet object is provided.</exception>
        TTxResponsePacketType Send(TTxPacketType packet);

        /// <summary>
        /// Releases all resources used by this instance.
        /// </summary>
        void Dispose();

        /// <summary>
        /// Gets a string representation of this instance.
        /// </summary>
        string DisplayString { get; }

        #endregion
    }
}
