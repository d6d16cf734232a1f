namespace Calviria.Mobile
{
	using System;

	/// <summary>
    ///     Represents a UDP socket ready for use in communicating with
    ///     a peer.
    /// </summary>
    public interface IReceiveOnlyMobileSocket : IDisposable
    {
        /// <summary>
        ///     Returns whether the connection to the peer is connected.
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        ///     Connection state change handler.
        /// </summary>
        event RxOnlyMobileConnectChangedHandler ConnectionChange;

        /// <summary>
        ///     Event is fired when data has been received by the peer.
        /// </summary>
        event RxOnlyMobileDataReceived DataReceived;
    }
}
