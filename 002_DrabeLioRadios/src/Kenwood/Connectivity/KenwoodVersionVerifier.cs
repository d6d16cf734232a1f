using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DrabeLio.Radios.Kenwood.Exceptions;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing;
using ValneTia.Windows.IO;

namespace DrabeLio.Radios.Kenwood.Connectivity
{
    /// <summary>
    /// Verifies whether an incoming connection uses the new firmware version or not.
    /// </summary>
    public class KenwoodVersionVerifier : IDisposable
    {
        #region Constants

        /// <summary>
        /// Sent once as the probe; the reply's second byte decides the firmware generation.
        /// </summary>
        private static readonly byte[] VERSION_ONE_TEST = new byte[] { 0x02, 0x5D, 0x30, 0x03 };

        #endregion

        #region Members

        private IConnectionMedium connection_obj;
        private object response_lock = new object();
        private bool wasSuccessWithV1;
        private ManualResetEvent response_blocker;
        private bool isDisposing;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        /// <param name="connection_obj"></param>
        /// <exception cref="ArgumentNullException">Thrown if an invalid connection object is provided.</exception>
        public KenwoodVersionVerifier(IConnectionMedium connection_obj)
        {
            // A null medium is rejected here so VerifyIsNewVersion never has to check for it.
            if (connection_obj == null) throw new ArgumentNullException("connection_obj");

            this.connection_obj = connection_obj;
            this.response_blocker = new ManualResetEvent(false);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns true/false, based on if the radio is a Version 1 or Version 2 radio.
        /// </summary>
        /// <returns></returns>
        public bool VerifyIsNewVersion()
        {
            // Sends the probe and waits for a reply. Returns true unless a matching reply arrives
            // within the timeout, so a silent radio is treated as the new version.
            bool success = false;

            if (!connection_obj.IsOpen) connection_obj.Open();
            connection_obj.DataReceived += new ByteDataEventHandler(connection_obj_DataReceived);
            connection_obj.Write(VERSION_ONE_TEST);

            // The return value of WaitOne is ignored; on timeout wasSuccessWithV1 stays false,
            // which yields true below.
            response_blocker.WaitOne(3000);     //wait as most 3 seconds

            lock (response_lock)
            {
                // Read under the same lock the receive handler writes under, so a late reply
                // cannot be half-applied.
                success = wasSuccessWithV1 != true;
            }

            return success;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Occurs when there is incoming raw data.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="data"></param>
        private void connection_obj_DataReceived(object sender, byte[] data)
        {
            // Splits incoming bytes into packets ending in 0x03. A partial packet at the end of a
            // chunk is dropped, because raw_data is rebuilt on every call.
            lock (response_lock)
            {
                List<byte> raw_data = new List<byte>();
                foreach (byte b in data)
                {
                    //cancel parsing?
                    if (isDisposing) break;

                    raw_data.Add(b);
                    if (b == (byte)'\x03')
                    {
                        this.AnalyzePacket(raw_data.ToArray());
                        raw_data.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Only three-byte replies are considered; for example 02 34 03 marks the radio as version
        /// one. Any other length leaves the blocker unsignalled.
        /// </summary>
        private void AnalyzePacket(byte[] packet)
        {
            if (packet.Length == 3)
            {
                //did it succeed?
                wasSuccessWithV1 = packet[1] == 0x34 ? true : false;
                response_blocker.Set();
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases all resources used by this instance.
        /// </summary>
        public void Dispose()
        {
            // The flag stops the receive loop first; then Set releases a caller still waiting in
            // VerifyIsNewVersion before the event is dropped.
            isDisposing = true;         //we are busy, stop!
            response_blocker.Set();     //unblock the verify function
            response_blocker = null;
        }

        #endregion
    }
}
