/*
 * Tracks each connected client of a gateway server, handles its login and decides which messages
 * may pass to and from it. A new connection gets a placeholder entry in the users dictionary and
 * receives connect and version messages. A LoginRequest then replaces that entry with the checked
 * login state, answers with a LoginReply and raises OnUserAvailable. Disconnecting removes the
 * entry and raises OnUserUnavailable. The dictionary, the persisted client id counter and the
 * cached dispatcher list are shared across socket callbacks and a 4-second timer, all under
 * lock(this). Each timer tick drops closed connections, timed-out trial clients and clients that
 * never logged in.
 */
using AsyncSocket;
using ValneTia;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Microsoft.Win32;
using System.Threading;

namespace TurboVUi
{
    /// <summary>
    /// Listener whose per-connection state lives in users, keyed by the SocketConnection the base
    /// class hands to every callback.
    /// </summary>
    public class TurboVUiSocketListener : SocketListener
    {
        /// <summary>
        /// Raised at the end of OnLoginRequest for any request that set HasLoggedIn, after the
        /// dispatcher cache is refreshed.
        /// </summary>
        public event OnUserAvailableDel OnUserAvailable;
        /// <summary>
        /// Raised once per removed entry, and only when that entry got as far as having a User
        /// assigned.
        /// </summary>
        public event OnUserUnavailableDel OnUserUnavailable;
        /// <summary>
        /// The entry is created on connect and replaced on each login request. It is removed only
        /// through socketListener_OnClientDisconnect, so the ContainsKey guard there keeps the
        /// removal and the event to one per connection.
        /// </summary>
        private Dictionary<SocketConnection, UserInformation> users = new Dictionary<SocketConnection, UserInformation>();
        /// <summary>
        /// Forms the top 16 bits of generated client ids. It is persisted after every use, so ids
        /// keep counting across restarts instead of starting again at 1.
        /// </summary>
        private ushort clientConnectionId = 1;

        /// <summary>
        /// CreateSubKey opens the key if it exists and creates it otherwise. The field initializer
        /// runs before the constructor body reads ClientCounterId.
        /// </summary>
        private RegistryKey regKeyAppRoot = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\BraroRio\TurboVUi\");

        public readonly User GatewayId;
        private System.Timers.Timer checkUsersTimer;

        private string _MAC;
        public string MAC { get { return _MAC; } private set { _MAC = value; } }

        /// <summary>
        /// Replaced as a whole by UpdateDispatchConnectionsList and never changed in place, so an
        /// array already handed out stays unchanged for the caller iterating it.
        /// </summary>
        private SocketConnection[] dispatchUserTempList = new SocketConnection[0];

        private object loginLock = new object();

        /// <summary>
        /// Base timings of 10 s and 3 s match the values OnSetClientModeMsg restores for NORMAL
        /// mode.
        /// </summary>
        public TurboVUiSocketListener() : base(TimeSpan.FromSeconds(10), TimeSpan.FromSeconds(3))
        {
            this.OnClientConnect += new OnClientConnectDel(socketListener_OnClientConnect);
            this.OnClientDisconnect += new OnClientDisconnectDel(socketListener_OnClientDisconnect);

            // Routes these two incoming message types to the handlers below. Everything else
            // received is still filtered by AllowReceiveObject.
            this.RegisterObject<LoginRequest>(this.OnLoginRequest);
            this.RegisterObject<SetClientModeMsg>(this.OnSetClientModeMsg);

            // The adapter's MAC is needed both to build GatewayId and to compare against
            // control-room clients. Construction therefore throws when the adapter is not found or
            // reports no MAC.
            NetworkInfo ni = NetworkManagement.GetNetworkSettings(GlobalServerSettings.ServerSettings.NetworkAdapter);

            if (ni == null)
            {
                throw new Exception("Network adapter not found: " + GlobalServerSettings.ServerSettings.NetworkAdapter);
            }

            if (string.IsNullOrEmpty(ni.MACAddress))
            {
                throw new Exception("Network MAC is Null: " + GlobalServerSettings.ServerSettings.NetworkAdapter);
            }

            GatewayId = User.CreateGatewayId(ni, GlobalServerSettings.ServerSettings.GatewayName);

            MAC = ni.MACAddress;

            // Resumes the counter from the registry. On first run it writes 1, so the value exists
            // for later reads.
            object val = regKeyAppRoot.GetValue("ClientCounterId");
            if (val != null)
            {
                clientConnectionId = Convert.ToUInt16(val);
            }
            else
            {
                clientConnectionId = 1;
                regKeyAppRoot.SetValue("ClientCounterId", clientConnectionId);
            }

            // System.Timers.Timer raises Elapsed on a thread-pool thread. That is why the handler
            // takes the same lock(this) as the socket callbacks.
            checkUsersTimer = new System.Timers.Timer(4000);
            checkUsersTimer.Elapsed += new ElapsedEventHandler(checkUsersTimer_Elapsed);
            checkUsersTimer.Start();
        }

        /// <summary>
        /// Builds an id by adding the counter, shifted into the upper 16 bits, to GatewayId.id. For
        /// example, a counter of 3 adds 0x0003000000000000. The counter then advances and is saved,
        /// all under the lock, so two concurrent logins never get the same value.
        /// </summary>
        private ulong GetClientUniqueId()
        {
            lock (this)
            {
                // Counter value 0 is never used in an id. After a wrap it is bumped to 1 here.
                if (clientConnectionId == 0)
                    clientConnectionId = 1;

                ulong idPart = ((ulong)clientConnectionId << 48);
                ulong newId = GatewayId.id + idPart;

                // 65535 + 1 becomes 0 through the modulo. The next call then turns that 0 into 1.
                clientConnectionId = (ushort)((clientConnectionId + 1) % 65536);

                regKeyAppRoot.SetValue("ClientCounterId", clientConnectionId);

                return newId;
            }
        }

        /// <summary>
        /// Registers the connection before any login so the timer can time it out and AllowObject
        /// can find it. Then it sends the connect message followed by the server version.
        /// </summary>
        private void socketListener_OnClientConnect(SocketConnection sockconn)
        {
            lock (this)
            {
                users[sockconn] = new UserInformation();
            }

            ServerConnectMsg msg = new ServerConnectMsg();

            this.SendObjectTo(sockconn, msg);

            ServerConnectVersionMsg versionMsg = new ServerConnectVersionMsg();

            versionMsg.serverMajorVersion = TurboVUi_Gateway_Server.MajVersion;
            versionMsg.serverMinorVersion = TurboVUi_Gateway_Server.MinVersion;
            versionMsg.serverBuildVersion = TurboVUi_Gateway_Server.BuildVersion;

            this.SendObjectTo(sockconn, versionMsg);
        }

        /// <summary>
        /// Closes the socket and then runs the disconnect handler directly. If the base class also
        /// raises OnClientDisconnect, the second run finds no entry and does nothing.
        /// </summary>
        public void DisconnectClient(SocketConnection sockconn, string closeReason)
        {
            this.CloseClientSocket(sockconn, closeReason);

            socketListener_OnClientDisconnect(sockconn, closeReason);
        }

        /// <summary>
        /// Takes the entry out under the lock and refreshes the dispatcher cache afterwards. The
        /// event is raised outside the lock, so subscribers cannot block other connections.
        /// </summary>
        private void socketListener_OnClientDisconnect(SocketConnection sockconn, string closeReason)
        {
            UserInformation userInfo = null;
            bool userIsValid = false;

            lock (this)
            {
                if (users.ContainsKey(sockconn))
                {
                    userInfo = users[sockconn];
                    users.Remove(sockconn);
                    userIsValid = true;
                }
            }

            this.UpdateDispatchConnectionsList();

            if (userIsValid)
            {
                if (userInfo != null && userInfo.User != null)
                {
                    // Ip may be null or empty at this point, and Ip[0] would then throw. The try
                    // keeps logging from stopping the event from being raised.
                    try
                    {
                        FileLogLib.FileLog.Debug("User Logged Out: " + userInfo.User.ToString() + ", " + userInfo.Ip[0] + ", " + userInfo.MACAddress + ", " + userInfo.ComputerName + ", " + userInfo.ComputerUser);
                        FileLogLib.FileLog.Debug("CloseReason: " + closeReason);
                    }
                    catch { }

                    if (OnUserUnavailable != null)
                        OnUserUnavailable(userInfo);
                }
            }
        }

        /// <summary>
        /// The filter keeps only logged-in CONSOLE entries. Rebuilding after every login and
        /// disconnect keeps SendObjectToAllDispatchers from scanning users on each send.
        /// </summary>
        private void UpdateDispatchConnectionsList()
        {
            //Just a cache of a list that rarely changes so that it's easy and quick to find connections of
            //client that can be dispatchers.
            lock (this)
            {
                dispatchUserTempList = users.Values.
                    Where(u => u.HasLoggedIn && u.License_type == LICENSE_TYPE.CONSOLE).
                    Select(u => u.Sockconn).
                    ToArray();
            }
        }

        /// <summary>
        /// Returns whichever array is current. Callers get a snapshot that later logins or
        /// disconnects do not alter.
        /// </summary>
        public SocketConnection[] GetDispatchConnections()
        {
            lock (this)
            {
                return dispatchUserTempList;
            }
        }

        /// <summary>
        /// Answers a login in order: first old-session cleanup, then the version check, then MAC
        /// and patch checks for control-room clients. After that come the credential checks for the
        /// license type, the demo decision, the single LoginReply, and finally the availability
        /// event. Early failure replies leave the placeholder entry, so the timer still drops the
        /// connection after 10 seconds unless another login request succeeds.
        /// </summary>
        public void OnLoginRequest(SocketConnection sockconn, LoginRequest msg, ReceiveMessageData<LoginRequest> args)
        {
            if (GatewayId == null)
                return;

            // Runs first, so an id reused through lastUserLogin is held only by this connection by
            // the time GetUserId returns it.
            RemoveOldConnections(sockconn, msg.lastUserLogin);

            RadioConnectionType connectionType = TurboVUi_Gateway_Server.settingsManager.GetRadioConnectionType();
            bool enableMobileMapping = TurboVUi_Gateway_Server.settingsManager.MobileMappingEnabled();
            MobileMappingMode mobileMappingMode = GlobalServerSettings.ServerSettings.MobileMappingMode;

            if (!DoesAllowClientVersion(msg))
            {
                this.SendObjectTo(sockconn, new LoginReply(new UserAccount(), LOGIN_REPLY.FAILED_BAD_VERSION, User.CreateUnknownId(), 0,
                    TurboVUi_Gateway_Server.MajVersion, TurboVUi_Gateway_Server.MinVersion, TurboVUi_Gateway_Server.BuildVersion, connectionType, enableMobileMapping, mobileMappingMode));
                return;
            }

            if (msg.license_type == LICENSE_TYPE.CONTROL_ROOM)
            {
                Console.WriteLine("LOGIN COMPARE MAC:  " + this.MAC + "  ==  " + msg.MACAddress);

                // Rejects a control-room client reporting the gateway's own MAC, compared without
                // regard to case.
                if (msg.MACAddress.ToLower() == this.MAC.ToLower())
                {
                    this.SendObjectTo(sockconn, new LoginReply(new UserAccount(), LOGIN_REPLY.FAILED_INVALID_MAC, User.CreateUnknownId(), 0,
                        TurboVUi_Gateway_Server.MajVersion, TurboVUi_Gateway_Server.MinVersion, TurboVUi_Gateway_Server.BuildVersion, connectionType, enableMobileMapping, mobileMappingMode));
                    return;
                }

                // The patch check applies only when the gateway has a positive patch id. It then
                // requires an exact match.
                if (TurboVUi_Gateway_Server.patchManager.CurrentPatchId > 0 &&
                    TurboVUi_Gateway_Server.patchManager.CurrentPatchId != msg.patchId)
                {
                    this.SendObjectTo(sockconn, new LoginReply(new UserAccount(), LOGIN_REPLY.FAILED_INVALID_PATCH, User.CreateUnknownId(), 0,
                        TurboVUi_Gateway_Server.MajVersion, TurboVUi_Gateway_Server.MinVersion, TurboVUi_Gateway_Server.BuildVersion, connectionType, enableMobileMapping, mobileMappingMode));
                    return;
                }
            }

            // A fresh entry replaces the placeholder or any earlier login on this connection. A
            // second login request therefore starts from a clean state. Sockconn is set here
            // because the dispatcher cache reads it.
            UserInformation userInfo = new UserInformation();
            userInfo.Sockconn = sockconn;

            lock (this)
            {
                users[sockconn] = userInfo;
            }

            // An exception part-way leaves only the fields assigned so far and is logged. In the
            // SOLO and CONSOLE branches HasLoggedIn is assigned after Account, User and isAdmin,
            // so a failure there ends in a failure reply.
            try
            {
                if (msg.license_type == LICENSE_TYPE.SOLO)
                {
                    if (IsSoloLoginValid(msg))
                    {
                        userInfo.Account = TurboVUi_Gateway_Server.accountManager.FindAccountByName(msg.user);
                        userInfo.MACAddress = msg.MACAddress;
                        userInfo.License_type = msg.license_type;
                        userInfo.User = GetUserId(msg, userInfo.Account);
                        userInfo.User.isAdmin = userInfo.Account.isAdmin;
                        userInfo.LoginTime = SettingsManager.GetUniversalDateTime();
                        userInfo.HasLoggedIn = true;
                        userInfo.ComputerName = msg.computerName;
                        userInfo.ComputerUser = msg.computerUser;
                        userInfo.Ip = msg.ip;
                        userInfo.RecieveAudioCompression = msg.receiveAudioCompression;

                        // The count already includes this user, who is in users as logged in and
                        // not yet marked demo. With 5 SOLO licenses, a sixth distinct MAC gives 6
                        // > 5 and becomes a trial. A second connection from an already-counted MAC
                        // does not raise the count.
                        if (GetNonTrialLoggedInUserCount(LICENSE_TYPE.SOLO) > TurboVUi_Gateway_Server.settingsManager.GetSoloClientLicenses())
                        {
                            //If they have too many licenses in use, we set IsDemo to true so the client is treated as a trial connection.
                            userInfo.IsDemo = true;
                        }
                    }
                }
                else if (msg.license_type == LICENSE_TYPE.CONSOLE)
                {
                    // Either the admin password or the configured dispatch password is accepted.
                    // Admin rights follow only from the admin password.
                    if (IsAdminPassword(msg) || IsDispatchUserPassword(msg))
                    {
                        userInfo.Account = new UserAccount(msg.user, msg.pass, IsAdminPassword(msg));
                        userInfo.MACAddress = msg.MACAddress;
                        userInfo.License_type = msg.license_type;
                        userInfo.User = GetUserId(msg, userInfo.Account);
                        userInfo.User.isAdmin = userInfo.Account.isAdmin; //We need this for the servers AdminBaseMessage messages.;
                        userInfo.LoginTime = SettingsManager.GetUniversalDateTime();
                        userInfo.HasLoggedIn = true;
                        userInfo.IsDemo = false;
                        userInfo.ComputerName = msg.computerName;
                        userInfo.ComputerUser = msg.computerUser;
                        userInfo.Ip = msg.ip;
                        userInfo.RecieveAudioCompression = msg.receiveAudioCompression;
                        userInfo.DispatchLicenseId = msg.dispatchLicenseId;
                    }
                }
                else if (msg.license_type == LICENSE_TYPE.CONTROL_ROOM)
                {
                    // Control-room logins are accepted here without a credential check and always
                    // get an admin account. Only the version, MAC and patch checks above can
                    // refuse them.
                    userInfo.Account = new UserAccount(msg.user, msg.pass, true);
                    userInfo.MACAddress = msg.MACAddress;
                    userInfo.License_type = msg.license_type;
                    userInfo.User = GetUserId(msg, userInfo.Account);
                    userInfo.User.isAdmin = userInfo.Account.isAdmin; //We need this for the servers AdminBaseMessage messages.;
                    userInfo.LoginTime = SettingsManager.GetUniversalDateTime();
                    userInfo.HasLoggedIn = true;
                    userInfo.IsDemo = false;
                    userInfo.ComputerName = msg.computerName;
                    userInfo.ComputerUser = msg.computerUser;
                    userInfo.Ip = msg.ip;
                    userInfo.RecieveAudioCompression = msg.receiveAudioCompression;
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e);
                FileLogLib.FileLog.Error(e.ToString());
            }

            // An expired activation turns every connection into a trial and sends the notice,
            // whether or not the credentials passed.
            if (TurboVUi_Gateway_Server.settingsManager.IsActivationExpired())
            {
                userInfo.IsDemo = true;
                this.SendObjectTo(sockconn, new ClientNotifyMsg("Gateway activation period has expired. Please contact CTI Products. \nThis is a trial connection and will timeout in " +
                        TurboVUi_Gateway_Server.settingsManager.GetDemoTimeout() + " minutes."));
            }
            else if (userInfo.IsDemo)
            {
                this.SendObjectTo(sockconn, new ClientNotifyMsg("You have exceeded the maximum client licenses. \nThis is a trial connection and will timeout in " +
                        TurboVUi_Gateway_Server.settingsManager.GetDemoTimeout() + " minutes."));
            }

            // Gives Ip a first element so the log lines and PCUserEx have a value to use.
            if (userInfo.Ip == null || userInfo.Ip.Length == 0)
            {
                userInfo.Ip = new string[] { "NA" };
            }

            // A blank account stands in after a failed login, so priority and the reply have an
            // object to read.
            if (userInfo.Account == null)
                userInfo.Account = new UserAccount();

            PCUserEx user = new PCUserEx(userInfo.User, userInfo.LoginTime, userInfo.ComputerName, userInfo.ComputerUser, userInfo.Ip, userInfo.Account.priority);

            // The first matching branch decides the reply. Credential failure is checked first,
            // then a console without a license id (allowed only on a demo gateway), then a license
            // id already in use, then trial success, then full success.
            if (!userInfo.HasLoggedIn)
            {
                this.SendObjectTo(sockconn, new LoginReply(userInfo.Account, LOGIN_REPLY.FAILED_USERNAME, user, 0,
                    TurboVUi_Gateway_Server.MajVersion, TurboVUi_Gateway_Server.MinVersion, TurboVUi_Gateway_Server.BuildVersion, connectionType, enableMobileMapping, mobileMappingMode));
            }
            else if (msg.license_type == LICENSE_TYPE.CONSOLE && String.IsNullOrEmpty(msg.dispatchLicenseId) && !GlobalServerSettings.ServerSettings.IsDemoGateway)
            {
                this.SendObjectTo(sockconn, new LoginReply(userInfo.Account, LOGIN_REPLY.NO_LICENSE_KEY, user, 0,
                    TurboVUi_Gateway_Server.MajVersion, TurboVUi_Gateway_Server.MinVersion, TurboVUi_Gateway_Server.BuildVersion, connectionType, enableMobileMapping, mobileMappingMode));
            }
            else if (msg.license_type == LICENSE_TYPE.CONSOLE && IsDispatchLicenseIdInUse(sockconn, msg.dispatchLicenseId))
            {
                FileLogLib.FileLog.Debug("A Dispatch client with same license ID is already connected:  Dispatch License ID = " + msg.dispatchLicenseId);
                this.SendObjectTo(sockconn, new ClientNotifyMsg("A Dispatch client with same license ID is already connected"));
                this.SendObjectTo(sockconn, new LoginReply(userInfo.Account, LOGIN_REPLY.FAILED_DISPATCH_CLIENT_LIMIT_REACHED, user, 0,
                    TurboVUi_Gateway_Server.MajVersion, TurboVUi_Gateway_Server.MinVersion, TurboVUi_Gateway_Server.BuildVersion, connectionType, enableMobileMapping, mobileMappingMode));
            }
            else if (userInfo.HasLoggedIn && userInfo.IsDemo)
            {
                // The trial timeout in minutes is cast to a byte for the reply.
                this.SendObjectTo(sockconn, new LoginReply(userInfo.Account, LOGIN_REPLY.DEMO_SUCCESSFUL, user, (byte)TurboVUi_Gateway_Server.settingsManager.GetDemoTimeout(),
                    TurboVUi_Gateway_Server.MajVersion, TurboVUi_Gateway_Server.MinVersion, TurboVUi_Gateway_Server.BuildVersion, connectionType, enableMobileMapping, mobileMappingMode));
            }
            else if (userInfo.HasLoggedIn)
            {
                this.SendObjectTo(sockconn, new LoginReply(userInfo.Account, LOGIN_REPLY.SUCCESSFUL, user, 0,
                    TurboVUi_Gateway_Server.MajVersion, TurboVUi_Gateway_Server.MinVersion, TurboVUi_Gateway_Server.BuildVersion, connectionType, enableMobileMapping, mobileMappingMode));
            }
            else
            {
                this.SendObjectTo(sockconn, new LoginReply(userInfo.Account, LOGIN_REPLY.FAILED_PASSWORD, user, 0,
                    TurboVUi_Gateway_Server.MajVersion, TurboVUi_Gateway_Server.MinVersion, TurboVUi_Gateway_Server.BuildVersion, connectionType, enableMobileMapping, mobileMappingMode));
            }

            // Refreshes the cache before raising the event, so subscribers that look up
            // dispatchers already see this connection.
            if (userInfo.HasLoggedIn)
            {
                try
                {
                    FileLogLib.FileLog.Debug("User Logged In: " + userInfo.User.ToString() + ", " +
                        userInfo.Ip[0] + ", " + userInfo.MACAddress + ", " + userInfo.ComputerName + ", " + userInfo.ComputerUser);
                }
                catch { }

                UpdateDispatchConnectionsList();

                if (OnUserAvailable != null)
                    OnUserAvailable(userInfo);
            }
        }

        /// <summary>
        /// Accepts the account password either as plain text or as the client's SHA-256 form.
        /// </summary>
        private bool IsSoloLoginValid(LoginRequest msg)
        {
            //If not encrypted, check the password directly.  Else, check the encrypted password.
            return TurboVUi_Gateway_Server.accountManager.IsLoginValid(msg.user, msg.pass) ||
                TurboVUi_Gateway_Server.accountManager.IsEncryptedLoginValid(msg.user, msg.SHA256Password);
        }

        private bool IsAdminPassword(LoginRequest msg)
        {
            //If not encrypted, check the password directly.  Else, check the encrypted password.
            return (TurboVUi_Gateway_Server.accountManager.IsAdminPassword(msg.pass) ||
                TurboVUi_Gateway_Server.accountManager.IsEncryptedAdminPassword(msg.SHA256Password));
        }

        /// <summary>
        /// The dispatch password comes from the server settings. It is compared both as plain text
        /// and as its hash from Shared.SHA256.GetAsciiHash against the client's hashed field. An
        /// empty setting turns this path off.
        /// </summary>
        private bool IsDispatchUserPassword(LoginRequest msg)
        {
            string dispatchAccessPassword = GlobalServerSettings.ServerSettings.UserPassword;

            if (!String.IsNullOrEmpty(dispatchAccessPassword))
            {
                string encrypted = Shared.SHA256.GetAsciiHash(dispatchAccessPassword);

                return msg.pass == dispatchAccessPassword || msg.SHA256Password == encrypted;
            }

            return false;
        }

        /// <summary>
        /// Demo gateways and the "DemoLicense" id skip the check, so any number of such clients may
        /// share an id. Otherwise any other active connection holding the same id counts as a
        /// clash.
        /// </summary>
        private bool IsDispatchLicenseIdInUse(SocketConnection currentSocket, string dispatchLicenseId)
        {
            if (GlobalServerSettings.ServerSettings.IsDemoGateway)
            {
                return false;
            }

            if (dispatchLicenseId == "DemoLicense")
            {
                return false;
            }

            lock (this)
            {
                foreach (SocketConnection tempSocket in this.GetActiveConnections())
                {
                    if (tempSocket != currentSocket)
                    {
                        UserInformation userInfo = GetUserInformation(tempSocket);

                        if (userInfo.DispatchLicenseId == dispatchLicenseId)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// A lastUserLogin id of 0 means a first login, which gets a new counter-based id. Any
        /// other value is reused so a reconnecting client keeps its identity.
        /// </summary>
        private User GetUserId(LoginRequest msg, UserAccount account)
        {
            if (msg.lastUserLogin.id == 0)
            {
                return User.CreateClientId(this.GetClientUniqueId(), account.user);
            }
            else
            {
                return User.CreateClientId(msg.lastUserLogin.id, account.user);
            }
        }

        /// <summary>
        /// Example: a CONSOLE client at major version 7 passes only with "DemoLicense" or on a demo
        /// gateway. A SOLO client at major version 4 passes only on a demo gateway, which accepts
        /// any type below major version 8.
        /// </summary>
        private bool DoesAllowClientVersion(LoginRequest req)
        {
            if (GlobalServerSettings.ServerSettings.IsDemoGateway)
            {
                if (req.clientMajorVersion < 8)
                {
                    return true;
                }
            }

            if (req.license_type == LICENSE_TYPE.SOLO || req.license_type == LICENSE_TYPE.CONTROL_ROOM)
            {
                if (req.clientMajorVersion >= 5)
                {
                    return true;
                }
            }
            else if (req.license_type == LICENSE_TYPE.CONSOLE)
            {
                if (req.dispatchLicenseId == "DemoLicense")
                {
                    return true;
                }
                else if (req.clientMajorVersion >= 8)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Matching connections are collected under the lock but disconnected after it.
        /// DisconnectClient closes the socket and runs the disconnect handler, which takes the lock
        /// again.
        /// </summary>
        private void RemoveOldConnections(SocketConnection sockconn, User oldUserId)
        {
            List<SocketConnection> rem = new List<SocketConnection>();

            // An id of 0 marks a client with no earlier session, so there is nothing to remove.
            if (oldUserId.id != 0)
            {
                lock (this)
                {
                    foreach (SocketConnection tempsock in this.GetActiveConnections())
                    {
                        SocketConnection tsock = tempsock;

                        if (sockconn != tsock)
                        {
                            UserInformation uinfo = GetUserInformation(tsock);

                            if (uinfo != null && uinfo.User != null)
                            {
                                if (uinfo.User.id == oldUserId.id)
                                {
                                    rem.Add(tsock);
                                }
                            }
                        }
                    }
                }

                foreach (SocketConnection tempsock in rem)
                {
                    SocketConnection tsock = tempsock;

                    this.DisconnectClient(tsock, "TurboVUiSocketListener.RemoveOldConnections()");
                }
            }
        }

        /// <summary>
        /// Counts every logged-in entry, trial users included.
        /// </summary>
        public int GetLoggedInUserCount()
        {
            lock (this)
            {
                return users.Values.Count(u => u.HasLoggedIn);
            }
        }

        /// <summary>
        /// Each distinct MAC counts once, and each entry without a MAC counts separately. For
        /// example, three SOLO users, two sharing MAC A and one without a MAC, give 2.
        /// </summary>
        public int GetNonTrialLoggedInUserCount(LICENSE_TYPE lictype)
        {
            Dictionary<string, bool> tempCounts = new Dictionary<string, bool>();

            int count = 0;
            lock (this)
            {
                foreach (UserInformation user in users.Values)
                {
                    if (!user.IsDemo && user.HasLoggedIn && user.License_type == lictype)
                    {
                        if (String.IsNullOrEmpty(user.MACAddress))
                        {
                            //No mac address with hardware id user (solo client).
                            count++;
                        }
                        else if (!tempCounts.ContainsKey(user.MACAddress))
                        {
                            count++;
                            tempCounts.Add(user.MACAddress, true);
                        }
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Builds the PCUserEx list under the lock and returns an array the caller may keep.
        /// Control-room users are left out.
        /// </summary>
        public PCUserEx[] GetAllClientUsers()
        {
            List<PCUserEx> copy;

            lock (this)
            {
                copy = new List<PCUserEx>();
                foreach (UserInformation info in users.Values)
                {
                    if ((info.License_type == LICENSE_TYPE.CONSOLE || info.License_type == LICENSE_TYPE.SOLO) && info.HasLoggedIn)
                    {
                        PCUserEx puser = new PCUserEx(info.User, info.LoginTime, info.ComputerName, info.ComputerUser, info.Ip, info.Account.priority);

                        copy.Add(puser);
                    }
                }
            }

            return copy.ToArray();
        }

        /// <summary>
        /// Returns null for a connection that has no entry, such as one already removed on
        /// disconnect.
        /// </summary>
        public UserInformation GetUserInformation(SocketConnection sockconn)
        {
            lock (this)
            {
                if (users.ContainsKey(sockconn))
                {
                    return users[sockconn];
                }

                return null;
            }
        }

        /// <summary>
        /// Linear scan that returns the first connection whose user has this id.
        /// </summary>
        public SocketConnection GetSocketFromUserId(ulong id)
        {
            lock (this)
            {
                foreach (UserInformation ui in users.Values)
                {
                    if (ui != null && ui.User != null && ui.User.id == id)
                        return ui.Sockconn;
                }
            }

            return null;
        }

        /// <summary>
        /// Iterates the cached array outside the lock. AllowSendObject is checked before
        /// SendObject, so client mode, login and admin rules are applied before the object is
        /// serialized.
        /// </summary>
        public void SendObjectToAllDispatchers(object obj)
        {
            SocketConnection[] sendList = GetDispatchConnections();

            foreach (SocketConnection conn in sendList)
            {
                SocketConnection sockconn = conn;

                if (AllowSendObject(sockconn, obj))  //This is just a slight performance bump because we don't need to serialize the object to find out it's a bad send.
                {
                    sockconn.SendObject(obj);
                }
            }
        }


        /// <summary>
        /// BACKGROUND mode stretches the no-receive timeout to 15 minutes and pings to every 10
        /// minutes. NORMAL restores 10 s and 3 s. Any other mode is only stored.
        /// </summary>
        public void OnSetClientModeMsg(SocketConnection sockconn, SetClientModeMsg msg, ReceiveMessageData<SetClientModeMsg> args)
        {
            UserInformation info = GetUserInformation(sockconn);

            if (info != null)
            {
                System.Console.WriteLine("SET CLIENT MODE: " + sockconn.AsyncSocket.Socket.RemoteEndPoint.ToString() + " is now " + msg.Mode);
                info.ClientMode = msg.Mode;

                if (msg.Mode == ClientMode.NORMAL)
                {
                    sockconn.DisconnectIfNoRecv = TimeSpan.FromSeconds(10);
                    sockconn.TransmitPingRate = TimeSpan.FromSeconds(3);
                }
                else if (msg.Mode == ClientMode.BACKGROUND)
                {
                    sockconn.DisconnectIfNoRecv = TimeSpan.FromMinutes(15);
                    sockconn.TransmitPingRate = TimeSpan.FromMinutes(10);
                }
            }
        }

        /// <summary>
        /// Incoming objects go through login and admin rules only. Client mode limits apply to
        /// outgoing objects.
        /// </summary>
        public override bool AllowReceiveObject(SocketConnection sockconn, object msg)
        {
            if (msg != null && sockconn != null)
            {
                if (AllowObject(sockconn, msg))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Outgoing objects must pass both the client-mode filter and the login and admin rules.
        /// </summary>
        public override bool AllowSendObject(SocketConnection sockconn, object msg)
        {
            if (msg != null && sockconn != null)
            {
                if (msg is bool)
                {
                    //When you send a bool the socketconnection will serialize the object to test that it
                    //is serializable and come up with the proper type.  We are letting the client do that here.
                    return true;
                }

                if (AllowForClientMode(sockconn, msg) && AllowObject(sockconn, msg))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// A BACKGROUND client receives only the audio-only mode message and the text message types
        /// listed. An unknown connection, or any other mode, lets everything through.
        /// </summary>
        private bool AllowForClientMode(SocketConnection sockconn, object msg)
        {
            UserInformation info = GetUserInformation(sockconn);

            if (info != null)
            {
                if (info.ClientMode == ClientMode.NORMAL)
                {
                    return true;
                }
                else if (info.ClientMode == ClientMode.BACKGROUND)
                {
                    if (msg is AudioOnlyClientModeMessage || msg is AckTextMsg ||
                        msg is GWTextHistoryEventV2 || msg is GWTextHistoryEvent || msg is OnSendTextMsg || msg is ReceiveTextMsg || msg is SendTextMsg || msg is SendTextMsgV2 ||
                        msg is TextHistoryEvent || msg is TextHistoryEventV2)
                    {
                        return true;
                    }
                    else
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// IgnoreLoginBaseMessage passes even before login. Everything else needs a logged-in
        /// entry, and AdminBaseMessage also needs an admin account.
        /// </summary>
        private bool AllowObject(SocketConnection sockconn, object msg)
        {
            if (msg is IgnoreLoginBaseMessage)
            {
                //Messages that don't require a user to be logged in.
                return true;
            }

            UserInformation info = GetUserInformation(sockconn);

            if (info != null)
            {
                if (info.HasLoggedIn)
                {
                    if (msg is AdminBaseMessage)
                    {
                        return info.Account != null && info.Account.isAdmin;
                    }
                    else
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Each tick collects three cases under the lock. The first is closed sockets. The second
        /// is trials whose minutes since LoginTime reach the demo timeout or run negative. The
        /// third is entries that have not logged in within 10 seconds of CreationTime. For example,
        /// with a 30-minute timeout, a trial that logged in at 10:00 is dropped on the first tick
        /// at or after 10:30.
        /// </summary>
        private void checkUsersTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            List<Tuple<SocketConnection, string>> deleteList = new List<Tuple<SocketConnection, string>>();

            int demoTimeout = TurboVUi_Gateway_Server.settingsManager.GetDemoTimeout();

            try
            {
                lock (this)
                {
                    foreach (SocketConnection sockconn in users.Keys)
                    {
                        if (sockconn.Closed)
                        {
                            deleteList.Add(new Tuple<SocketConnection, string>(sockconn, "TurboVUiSocketListener: socket it closed"));
                        }
                        else
                        {
                            UserInformation uinfo = users[sockconn];

                            if (uinfo != null)
                            {
                                double diffInMinutes = (SettingsManager.GetUniversalDateTime() - uinfo.LoginTime).TotalMinutes;
                                double diffInCreationSeconds = (SettingsManager.GetUniversalDateTime() - uinfo.CreationTime).TotalSeconds;

                                if (uinfo.IsDemo && (diffInMinutes >= demoTimeout || diffInMinutes < 0))
                                {
                                    deleteList.Add(new Tuple<SocketConnection, string>(sockconn, "TurboVUiSocketListener: Demo client timed out"));
                                }
                                else if ((!uinfo.HasLoggedIn && (diffInCreationSeconds >= 10 || diffInCreationSeconds < 0)))
                                {
                                    deleteList.Add(new Tuple<SocketConnection, string>(sockconn, "TurboVUiSocketListener: Client has not logged in"));
                                }
                            }
                        }
                    }
                }

                // Every listed client is sent ExitClientApplicationMsg first. The 500 ms pause
                // gives those sends time before the sockets are closed.
                if (deleteList.Count > 0)
                {
                    foreach (var item in deleteList)
                    {
                        this.SendObjectTo(item.Item1, new ExitClientApplicationMsg());
                    }
                    Thread.Sleep(500);
                    foreach (var item in deleteList)
                    {
                        this.DisconnectClient(item.Item1, item.Item2);
                    }
                }
            }
            catch (Exception ex)
            {
                FileLogLib.FileLog.Error("CheckDemoClientsThread(): " + ex.ToString());
            }
        }
    }
}
