/*
 * Registers the handlers for texts, history removal, password changes, gateway settings, accounts
 * and client disconnects, and ties the text queue to the radio. A sent text is queued under a
 * client id equal to its sender's index in textClients, and the queue's status callbacks use that
 * index to find the sender again. The settings handlers write into
 * GlobalServerSettings.ServerSettings and save it only after every field is set. JoinRadioText
 * must have run before any text or history message arrives, since those handlers use
 * textMessageManager directly.
 */
using System.Collections.Generic;
using System.Linq;
using AsyncSocket;
using FileLogLib;

namespace TurboVUi
{
    /// <summary>
    /// Its parameters match OnTmsStatusUpdate's, which the queue's status lambda forwards to.
    /// </summary>
    public delegate void TmsStatusUpdateHandler(QueuedTMS msg, ushort id, int retryCount, GwTMSSStatus status, uint clientID);

    /// <summary>
    /// Texts through the radio's queue, passwords, and the admin messages (the listener lets only an
    /// admin account's through). Settings and accounts are saved as ICU saves them; no message sets
    /// a licence-bound value (radio type, key, licence counts, activation).
    /// </summary>
    public partial class TurboVUi_Gateway_Server
    {
        /// <summary>
        /// Null until JoinRadioText first runs.
        /// </summary>
        TextMessageManager textMessageManager;
        /// <summary>
        /// The clients that queued texts, by the client id their texts carry.
        /// </summary>
        readonly List<SocketConnection> textClients = new List<SocketConnection>();

        void JoinText()
        {
            var l = Listener;
            // Both message versions go through the same QueueText overload.
            l.RegisterObject<SendTextMsg>((c, m, d) => QueueText(c, m));
            l.RegisterObject<SendTextMsgV2>((c, m, d) => QueueText(c, m));
            l.RegisterObject<RemoveHistoryEventMsg>((c, m, d) => textMessageManager.RemoveMessage(m.historyEvent.id));
            l.RegisterObject<ChangePasswordMsg>((c, m, d) =>
            {
                // A connection with no account gets FAILED and no password is checked.
                var account = l.GetUserInformation(c).Account;
                bool changed = account != null && accountManager.ChangePassword(account.user, m.oldpass, m.newpass);
                l.SendObjectTo(c, new ServerReplyMsg(changed ? SERVER_REPLY.SUCCESS : SERVER_REPLY.FAILED));
            });

            l.RegisterObject<GetServerSettingsMsg>((c, m, d) => l.SendObjectTo(c, GatewaySettings()));
            l.RegisterObject<GetGatewaySettingsMsg>((c, m, d) => l.SendObjectTo(c, GatewaySettings()));
            l.RegisterObject<SetGatewaySettingsMsg>((c, m, d) =>
            {
                var s = GlobalServerSettings.ServerSettings;
                // As ICU checks and sets them (the settings hold no radio address for RadioIp).
                if (!NetworkManagement.IsNetworkValid(m.NetworkInfo))
                {
                    l.SendObjectTo(c, new GatewaySettingsReplyMsg(GatewaySettingsReplyEnum.FAILED));
                    return;
                }
                s.NetworkInfo = m.NetworkInfo;
                // This sets only the gateway's clock offset: a later GetUniversalDateTime returns
                // the client's time plus the time elapsed since.
                SettingsManager.SetDateTime(m.DateTime);
                s.RadioId = m.RadioId;
                s.CAINetwork = m.CAINetwork;
                s.CAIGroupNetwork = m.CAIGroupNetwork;
                s.ARSPort = m.ARSPort;
                s.TMSPort = m.TMSPort;
                s.AudioTxLevel = m.AudioTx;
                s.AudioRxLevel = m.AudioRx;
                s.TimeZoneOffset = m.TimeZoneOffset;
                // SetAccounts saves the accounts itself, before the settings are saved.
                SetAccounts(m.accounts);
                // The alias list is replaced as a whole: aliases missing from the message are
                // gone.
                radioAliasManager.ClearAliases();
                foreach (var alias in m.aliases)
                    radioAliasManager.AddRadioAlias(alias, false);
                // Saved once, after every field above, so a save never holds half of the message.
                s.SaveSettings(false);
                l.SendObjectTo(c, new GatewaySettingsReplyMsg(GatewaySettingsReplyEnum.SUCCESS));
            });
            l.RegisterObject<ConfigUserAccountsMsg>((c, m, d) =>
            {
                SetAccounts(m.accounts);
                GlobalServerSettings.ServerSettings.SaveSettings(false);
                l.SendObjectTo(c, new ServerReplyMsg(SERVER_REPLY.SUCCESS));
            });
            l.RegisterObject<ConfigGeneralSettingsMsg>((c, m, d) =>
            {
                var s = GlobalServerSettings.ServerSettings;
                s.GatewayName = m.settings.Name;
                s.CAINetwork = m.settings.CAINetwork;
                s.CAIGroupNetwork = m.settings.CAIGroupNetwork;
                s.ARSPort = m.settings.ARSPort;
                s.TMSPort = m.settings.TMSPort;
                s.SaveSettings(false);
                l.SendObjectTo(c, new ServerReplyMsg(SERVER_REPLY.SUCCESS));
            });
            l.RegisterObject<DisconnectClientMsg>((c, m, d) =>
            {
                // An unknown user id gets no reply and disconnects no one.
                var target = l.GetSocketFromUserId(m.user.id);
                if (target != null)
                    l.DisconnectClient(target, "Disconnected by an admin");
            });
        }

        /// <summary>
        /// As ICU sets them: the admin account kept, then the accounts given.
        /// </summary>
        void SetAccounts(UserAccount[] accounts)
        {
            // The admin account is taken before ClearAccounts, which would otherwise remove it;
            // with accounts A and B given, the result is admin, A, B.
            var admin = accountManager.FindAccountByName("admin");
            accountManager.ClearAccounts();
            if (admin != null)
                accountManager.AddUserAccount(admin, false);
            foreach (var account in accounts)
                accountManager.AddUserAccount(account, false);
            accountManager.SaveAccounts();
        }

        GetGatewaySettingsMsg GatewaySettings()
        {
            var s = GlobalServerSettings.ServerSettings;
            return new GetGatewaySettingsMsg
            {
                RadioId = s.RadioId,
                NetworkInfo = NetworkManagement.GetNetworkSettings(s.NetworkAdapter) ?? s.NetworkInfo,
                CAINetwork = (byte)s.CAINetwork,
                CAIGroupNetwork = (byte)s.CAIGroupNetwork,
                ARSPort = (ushort)s.ARSPort,
                TMSPort = (ushort)s.TMSPort,
                AudioTx = s.AudioTxLevel,
                AudioRx = s.AudioRxLevel,
                DateTime = SettingsManager.GetUniversalDateTime(),
                TimeZoneOffset = (byte)s.TimeZoneOffset,
                GatewayLicenses = settingsManager.GetSoloClientLicenses(),
                GatewayVersion = MajVersion + "." + MinVersion + "." + BuildVersion,
                accounts = accountManager.GetAllUserAccounts(),
                ActivationExpiration = settingsManager.IsActivationExpired() ? "Expired" : "",
                aliases = radioAliasManager.GetAllRadioAliases(),
            };
        }

        /// <summary>
        /// The text manager over the radio (created once; a new radio is set as its ProxyRadio).
        /// </summary>
        void JoinRadioText(Radio_Adapters.ProxyAdapter.ProxyRadio radio)
        {
            // Created once, so the queue's events are subscribed once; a later radio only replaces
            // ProxyRadio.
            if (textMessageManager == null)
            {
                textMessageManager = new TextMessageManager(radio);
                // Raised on the queue's thread, where an exception would end the program.
                textMessageManager.TmsStatusUpdate += (msg, id, retry, status, client) => RunLogged(() => OnTmsStatusUpdate(msg, id, retry, status, client));
                // A received text goes to the dispatchers twice: as the text itself and as a
                // successful history event addressed to the gateway.
                textMessageManager.ReceiveTextMessage += (id, text) =>
                {
                    var from = ToUser(id);
                    SendToDispatchers(new ReceiveTextMsg(from, text, SettingsManager.GetUniversalDateTime()));
                    SendToDispatchers(new GWTextHistoryEvent { fromUser = from, toUser = Listener.GatewayId, text = text, status = GwTMSSStatus.tmsstSuccess, dateTime = SettingsManager.GetUniversalDateTime() });
                };
            }
            textMessageManager.ProxyRadio = radio;
        }

        void QueueText(SocketConnection c, SendTextMsg m)
        {
            uint clientId;
            lock (textClients)
            {
                // The list only grows, so a connection keeps its index: the first sender gets 0,
                // the second 1, and the first sending again still gets 0.
                if (!textClients.Contains(c))
                    textClients.Add(c);
                clientId = (uint)textClients.IndexOf(c);
            }
            var now = SettingsManager.GetUniversalDateTime();
            // Sending is due at the gateway's time plus the message's delay; a refused text is
            // only logged, and the sender gets no reply.
            if (!textMessageManager.AddMessage(new QueuedTMS(m.toUser, Listener.GetUserInformation(c).User, m.text, now + m.delayBeforeSending, clientId)))
                FileLog.Error("Text queue full: a text to " + m.toUser + " dropped");
        }

        /// <summary>
        /// The sender hears that its text is queued (OnSendTextMsg) and how it ended (AckTextMsg);
        /// the dispatchers get each state as a history event.
        /// </summary>
        void OnTmsStatusUpdate(QueuedTMS msg, ushort id, int retryCount, GwTMSSStatus status, uint clientID)
        {
            var now = SettingsManager.GetUniversalDateTime();
            SocketConnection sender;
            lock (textClients)
                sender = textClients[(int)clientID];
            // Queued or scheduled tells the sender it is on its way; success, fail or ack timeout
            // ends it with a success flag; any other status reaches only the dispatchers.
            if (status == GwTMSSStatus.tmsstQueued || status == GwTMSSStatus.tmsstScheduled)
                Listener.SendObjectTo(sender, new OnSendTextMsg(msg.FromUser, msg.ToUser, msg.Message, id, now));
            else if (status == GwTMSSStatus.tmsstSuccess || status == GwTMSSStatus.tmsstFail || status == GwTMSSStatus.tmsstFailAckTimeout)
                Listener.SendObjectTo(sender, new AckTextMsg(msg.ToUser, id, status == GwTMSSStatus.tmsstSuccess));
            // Every status, whatever the branch above, becomes a history event carrying the
            // queue's message id.
            SendToDispatchers(new GWTextHistoryEvent { id = id, fromUser = msg.FromUser, toUser = msg.ToUser, text = msg.Message, status = status, dateTime = now });
        }
    }
}
