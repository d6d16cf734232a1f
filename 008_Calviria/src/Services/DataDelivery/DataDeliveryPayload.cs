/*
 * Holds the outcome of a data delivery for one radio: its address, a protocol op code and a result
 * code. Properties are set once in the constructor and read-only from outside.
 */
using System;
using MiscUtil.IO;
using MiscUtil.Conversion;
using System.Net;



namespace Calviria.Services.DataDelivery
{
    public class DataDeliveryPayload
    {
        private IPAddress radioIP;
        private ushort protocolOpCode;
        private DataDeliveryResultCode result;



        public IPAddress RadioIP
        {
            get { return this.radioIP; }
            private set { this.radioIP = value; }
        }

        public ushort ProtocolOpCode
        {
            get { return this.protocolOpCode; }
            private set { this.protocolOpCode = value; }
        }

        public DataDeliveryResultCode Result
        {
            get { return this.result; }
            private set { this.result = value; }
        }



        /// <summary>
        /// Throws ArgumentNullException for a null address before anything is stored; the op code
        /// and result are accepted as given with no range check.
        /// </summary>
        public DataDeliveryPayload(IPAddress radioIP, ushort protocolOpCode, DataDeliveryResultCode result)
        {
            if (radioIP == null) throw new ArgumentNullException("radioIP");
            this.ProtocolOpCode = protocolOpCode;

            this.RadioIP = radioIP;
            this.Result = result;
        }



    }
}
