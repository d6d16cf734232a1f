namespace Calviria.Mobile
{
	using System.Net;

	/// <summary>
    /// Handler to signify the sending and receipt of a private text.
    /// </summary>
    /// <param name="from">the IP address from the radio that the text was sent from</param>
    /// <param name="msg">the message in plain ASCII</param> 
    public delegate void ReceivedPrivateText(IPAddress from, string msg);
}
