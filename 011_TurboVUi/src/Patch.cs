/*
 * Wraps one gateway client session that streams PCM audio into a patch and sends patch updates.
 * The constructor configures the client to receive neither audio nor text, overrides its MAC, and
 * connects at once. A NOT_AUTHORIZED login reply clears IsConnectionValid, after which Connect and
 * the call methods do nothing. A call runs PatchCallBegin, then PatchAudioData chunks, then
 * PatchCallEnd, with shouldBeTransferring carrying state between them.
 */
namespace TurboVUi
{
    using System;

    internal class Patch : IDisposable
    {
        private TurboVUi_Gateway_Client client;
        private TurboVUiEndPoint ipEndPoint;
        private bool isConnectionValid;

        public TurboVUiEndPoint Ip
        {
            get
            {
                return this.ipEndPoint;
            }
            private set
            {
                this.ipEndPoint = value;
            }
        }

        public bool IsConnectionValid
        {
            get
            {
                return this.isConnectionValid;
            }
            private set
            {
                this.isConnectionValid = value;
            }
        }

        public Patch(TurboVUiEndPoint ip, ulong patchId, string gatewayMAC)
        {
            this.Ip = ip;
            // This property is static, so it sets the compression for every
            // TurboVUi_Gateway_Client, not just this one.
            TurboVUi_Gateway_Client.AudioFormatCompression = AudioFormatCompression.NONE;
            this.client = new TurboVUi_Gateway_Client(ip, patchId);
            this.client.MACOverride = gatewayMAC;
            this.client.AllowAudio = false;
            this.client.AllowTexts = false;
            this.client.OnConnect += new OnConnectDel(client_OnConnect);
            // Set before Connect so its guard passes; client_OnConnect may clear it once the login
            // reply arrives.
            this.IsConnectionValid = true;
            this.Connect();
        }

        ~Patch()
        {
            this.Dispose();
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            this.Disconnect();
            this.client = null;
        }

        public void Connect()
        {
            if (this.IsConnectionValid)
            {
                if (!this.client.IsConnected())
                    this.client.Connect();
            }
        }

        private void client_OnConnect(TurboVUi_Gateway_Client client, LoginReply reply)
        {
            // Any other reply leaves the flag unchanged, so a connection stays usable unless it is
            // explicitly refused.
            if (reply.response == LOGIN_REPLY.NOT_AUTHORIZED)
            {
                IsConnectionValid = false;
            }
        }
        
        public void Disconnect()
        {
            this.client.Disconnect();
        }

        private ushort streamId = 1;
        /// <summary>
        /// Set by PatchCallBegin and consumed by the first PatchAudioData chunk after it.
        /// </summary>
        private bool shouldBeTransferring = false;

        public void PatchCallBegin(AudioID aid)
        {
            if (this.IsConnectionValid && this.client.IsConnected())
            {
                shouldBeTransferring = true;
                client.TransmitRequest(AUDIO_DIRECTION.D2C, User.CreateUnknownId(), aid, null);
            }
        }

        public void PatchAudioData(AudioID aid, byte[] pcmData)
        {
            if (this.IsConnectionValid && this.client.IsConnected())
            {
                // While a call is open, the first audio chunk repeats the transmit request before its
                // data.
                if (shouldBeTransferring)
                {
                    client.TransmitRequest(AUDIO_DIRECTION.D2C, User.CreateUnknownId(), aid, null);
                    shouldBeTransferring = false;
                }
                this.client.TransmitData(pcmData);
            }
        }

        public void PatchCallEnd()
        {
            if (this.IsConnectionValid && this.client.IsConnected())
            {
                client.EndTransmit();
            }
            // Cleared even when disconnected, so the next call's audio doesn't send a stale
            // transmit request.
            shouldBeTransferring = false;
        }

		public void UpdatePatch(ulong patchId, string[] connections)
		{
            // Unlike the call methods, this checks only the live connection, not
            // IsConnectionValid.
            if (this.client.IsConnected())
            {
                this.client.SendObject(new PatchUpdateMsg(patchId, connections));
            }
		}
    }
}
