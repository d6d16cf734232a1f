using System;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using DrabeLio.Radios.Kenwood.Exceptions;
using DrabeLio.Radios.Kenwood.Protocol;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing;

namespace DrabeLio.Radios.Kenwood.Connectivity
{
    /// <summary>
    /// A KenwoodAutoConnector helper class that will automatically detect a valid com port for a connected device.
    /// </summary>
    public class KenwoodAutoConnector : IDisposable
    {
        #region Delegates

        /// <summary>
        /// Defines the ConnectionStatusMessageReceived event's callback parameters.
        /// </summary>
        /// <param name="message"></param>
        public delegate void ConnectionStatusMessageReceivedHandler(string message);

        #endregion

        #region Events

        /// <summary>
        /// Occurs when a connection status message was received from a port.
        /// </summary>
        public event ConnectionStatusMessageReceivedHandler ConnectionStatusMessageReceived;

        #endregion

        #region Members

        /// <summary>
        /// Guards response_received, which the receive handler sets on another thread while
        /// FindConnection reads it.
        /// </summary>
        private object response_lock = new object();
        private bool response_received;
        private ManualResetEvent response_blocker;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        public KenwoodAutoConnector()
        {
            this.response_blocker = new ManualResetEvent(false);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Attempts to automatically detect a valid port that a radio is connected to.  Returns null, if no port can be found.
        /// </summary>
        /// <returns></returns>
        public KenwoodComObject FindConnection()
        {
            #region Variables
            //the connection info to return
            KenwoodComObject connection = null;
            //get the list of installed com ports
            string[] portnames = SerialPort.GetPortNames();
            // No ports at all is an error, while ports with no radio make FindConnection return
            // null.
            if (portnames.Length <= 0) throw new KenwoodConnectionException("No COM ports present.");
            #endregion

            //loop each port, store the value returned and the port name and wait for a signal interrupt
            foreach (string name in portnames)
            {
                // Probes each port in the order GetPortNames returns them and stops at the first
                // that answers any packet.
                if (ConnectionStatusMessageReceived != null)
                    this.ConnectionStatusMessageReceived.Invoke("Trying to detect radio on " + name);
                KenwoodComObject com_info = new KenwoodComObject();
                com_info.PortName = name;

                try
                {
                    using (KenwoodConnection conn = new KenwoodConnection(com_info))
                    {
                        // The blocker and flag are reset per port so a reply from an earlier port
                        // cannot count for this one.
                        response_blocker.Reset();
                        response_received = false;

                        //open the connection, then send the verify command
                        conn.Open();
                        conn.DataReceived += new KenwoodConnection.PacketDataReceivedHandler(connection_DataReceived);
                        // Any decoded packet counts as success; the ESN request only provokes a
                        // reply and its content is not checked.
                        conn.Send(new Status_GetEsnDataPacket());

                        //wait for up to 250ms
                        response_blocker.WaitOne(250);

                        // WaitOne's result is ignored; only response_received decides, which is
                        // read under the lock.
                        bool success = false;
                        lock (response_lock)
                        {
                            success = response_received;
                        }
                        if (success)
                        {
                            // On success com_info is returned without being disposed, so the
                            // caller takes ownership of it.
                            connection = com_info;
                            break;
                        }
                        // Detaches the handler before the connection is disposed so a late packet
                        // cannot set the flag for the next port.
                        conn.DataReceived -= new KenwoodConnection.PacketDataReceivedHandler(connection_DataReceived);
                    }
                    // Failed ports release their com object before the next attempt.
                    com_info.Dispose();
                }
                catch (Exception ex)
                {
                    //an error occurred, so try the next port
                    com_info.Close();
                    // Errors are reported through the status event and the loop continues with the
                    // next port instead of throwing.
                    if (ConnectionStatusMessageReceived != null)
                        this.ConnectionStatusMessageReceived.Invoke("\t" + ex.Message);
                }
            }
            return connection;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Occurs an incoming packet is received.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="packet"></param>
        private void connection_DataReceived(object sender, Protocol.KenwoodRxPacket packet)
        {
            lock (response_lock)
            {
                response_received = true;
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases all resources used by this instance.
        /// </summary>
        public void Dispose()
        {
            response_blocker = null;
        }

        #endregion
    }
}
