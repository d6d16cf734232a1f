/*
 * Specialises the managed connection for Kenwood packets by using an ESN status request as the
 * heartbeat. A response counts as valid when it is present and its code is anything other than
 * None, and marking an error sets a present response to Fail, so it then fails that check and does
 * not reset the inactivity timer.
 */
using System;

using DrabeLio.Radios.Common.Connectivity;
using DrabeLio.Radios.Kenwood.Protocol;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing;

using ValneTia.Logging;

namespace DrabeLio.Radios.Kenwood.Connectivity
{
    /// <summary>
    /// Manages a Kenwood radio connection to ensure that there is always
    /// communication between the target radio and the host.
    /// </summary>
    public class KenwoodManagedConnection : ManagedConnection<KenwoodRxPacket, KenwoodTxPacket, KenwoodTxPacketResponse>
    {
        public KenwoodManagedConnection(KenwoodConnection connection)
            : base(connection)
        {
            // Set in the constructor, so this connection always has a heartbeat and its inactivity
            // checks do not stop at the null check.
            HeartbeatPacket = new Status_GetEsnDataPacket(DataTypes.EsnTypeCode.Kenwood);
        }

        public override void PrintResponse(KenwoodTxPacketResponse response)
        {
            Logger.Debug(response == null ? "\tThe hearbeat returned null" : "\tHeartbeat response was " + response.Response);
        }

        public override bool VerifyIsValidResponse(KenwoodTxPacketResponse response)
        {
            // Null-safe because the base class also passes null responses from failed heartbeats.
            return response != null && response.Response != DataTypes.ResponseCode.None;
        }

        public override void MarkErrorWithResponse(ref KenwoodTxPacketResponse response, Exception error)
        {
            // Only a non-null response is changed; a null one stays null.
            if (response != null)
            {
                response.Response = DataTypes.ResponseCode.Fail;
            }
        }
    }
}
