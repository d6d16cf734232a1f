/*
 * Builds configured GIS_Client instances. The caller sets Url, UserId and Password, then calls
 * Create, which copies them into a new client along with a MultiSpeak message header filled from
 * fixed constants. Properties are read only at Create time, so later changes affect only clients
 * created afterwards.
 */
using System;

namespace TurboVUi.MultiSpeak
{
    public class GISClientFactory
    {
        const string MultiSpeakVersion = "3.0";
        const string AppName = "RadioPro";
        const string Company = "RadioPro";
        const string AppVersion = "1";
        const int sendTimeout = 2000;

        #region ServerData

        string _url;
        string _userId;
        string _password;

        public string Url
        {
            get { return _url; }
            set { _url = value; }
        }

        public string UserId
        {
            get { return _userId; }
            set { _userId = value; }
        }

        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        #endregion // ServerData

        public GISClientFactory() { }

        public GIS_Client Create()
        {
            GIS_Client cli = new GIS_Client();
            cli.MultiSpeakMsgHeaderValue = new MultiSpeakMsgHeader();
            cli.MultiSpeakMsgHeaderValue.Version = MultiSpeakVersion;
            cli.MultiSpeakMsgHeaderValue.AppName = AppName;
            cli.MultiSpeakMsgHeaderValue.AppVersion = AppVersion;
            cli.MultiSpeakMsgHeaderValue.Company = Company;
            // Credentials and Url are copied as they stand, with no defaults, so any left unset
            // stay null on the client.
            cli.MultiSpeakMsgHeaderValue.UserID = UserId;
            cli.MultiSpeakMsgHeaderValue.Pwd = Password;
            cli.Url = Url;
            // Every created client gets the same fixed timeout of 2000.
            cli.Timeout = sendTimeout;
            return cli;
        }
    }
}
