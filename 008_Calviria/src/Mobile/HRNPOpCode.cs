namespace Calviria.Mobile
{
    // documented in TRBO RCP.Plugin.Context.Technical Specification.pdf
    // section 2.1.2
    public enum HRNPOpCode : byte
    {
        /// <summary>
        /// Session control codes count down from 0xfe. Data uses 0x0 and its acknowledgement 0x10.
        /// </summary>
        Connect = 0xfe,
        Accept = 0xfd,
        Reject = 0xfc,
        Close = 0xfb,
        CloseAck = 0xfa,
        Data = 0x0,
        DataAck = 0x10
    }
}
