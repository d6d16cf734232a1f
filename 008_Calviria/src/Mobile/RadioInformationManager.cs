/*
 * Fills three text properties from the radio over the mobile socket. Whenever the socket reports
 * itself connected, a thread-pool work item sends three queries one after another and stores each
 * decoded answer. A query that fails, times out or gets an unsuccessful reply leaves the value it
 * replaces as it was.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using Calviria.Services.RadioControl;

namespace Calviria.Mobile
{
    /// <summary>
    /// The radio's model, serial number and firmware, asked each time the session opens with
    /// RadioMessageQueryRequest, with the repeater info manager's message numbers (ASCII).
    /// Empty until the radio answers.
    /// </summary>
    public class RadioInformationManager : IDisposable
    {
        private readonly ICalviriaMobileSocket socket;

        public string RadioModel { get; private set; }
        public string SerialNumber { get; private set; }
        public string Firmware { get; private set; }

        public RadioInformationManager(ICalviriaMobileSocket socket)
        {
            if (socket == null) throw new ArgumentNullException("socket");

            this.socket = socket;
            RadioModel = SerialNumber = Firmware = "";
            socket.ConnectionChange += socket_ConnectionChange;
            // The session may have opened before this manager was made.
            socket_ConnectionChange(socket);
        }

        private void socket_ConnectionChange(ICalviriaMobileSocket connection)
        {
            // A disconnect changes nothing, so the old values stay. Each query can block for up to
            // 3 s, so the three run on the thread pool rather than on the thread raising the
            // event.
            if (connection.IsConnected())
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    // With ?? a null from Query keeps the current value: a timed-out serial number
                    // query leaves the last known serial number.
                    RadioModel = Query(Repeater.CalviriaRepeaterInfoManager.ModelNumberMessage) ?? RadioModel;
                    SerialNumber = Query(Repeater.CalviriaRepeaterInfoManager.SerialNumberMessage) ?? SerialNumber;
                    Firmware = Query(Repeater.CalviriaRepeaterInfoManager.FirmwareVersionMessage) ?? Firmware;
                });
        }

        private string Query(byte message)
        {
            try
            {
                // The predicate takes only a reply whose Target is this message number, so an
                // answer to one of the other two queries is not taken for this one.
                var reply = socket.SendAndWaitForReply<RadioMessageQueryReply>(new RadioMessageQueryRequest(message), TimeSpan.FromSeconds(3), r => r.Target == message);
                // Trailing NUL bytes are cut, so a reply of "ABC\0\0" gives "ABC". Null here means
                // no usable answer.
                return reply != null && reply.Success ? Encoding.ASCII.GetString(reply.Data).TrimEnd('\0') : null;
            }
            catch (IOException)
            {
                // An IOException from the socket counts as no answer, the same as a timeout.
                return null;
            }
        }

        public void Dispose()
        {
            // This only unsubscribes; a work item that is already queued still runs its queries.
            socket.ConnectionChange -= socket_ConnectionChange;
        }
    }
}
