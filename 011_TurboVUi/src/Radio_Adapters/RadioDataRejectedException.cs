/*
 * Wraps another exception with a message and adds nothing beyond the base Exception constructor.
 */
using System;
using System.Net.Sockets;
using ValneTia; 
using ValneTia.Serialization;


namespace TurboVUi.Radio_Adapters
{
    public class RadioDataRejectedException : Exception
    {
        public RadioDataRejectedException(string msg, System.Exception e)
            : base(msg, e)
        {
        }
    }
}
