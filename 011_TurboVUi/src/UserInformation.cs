/*
 * UserInformation is one mutable record per client connection, holding the socket, account,
 * licence, the client machine's details and the login state. UserHash keeps one value per User in
 * a dictionary keyed by User's own equality.
 */
using System;
using AsyncSocket;

namespace TurboVUi
{
    /// <summary>
    /// Both delegates receive the connection's UserInformation.
    /// </summary>
    public delegate void OnUserAvailableDel(UserInformation userInfo);
    public delegate void OnUserUnavailableDel(UserInformation userInfo);

    /// <summary>
    /// What the listener knows of one client connection: who logged in, from where, and how.
    /// </summary>
    public class UserInformation
    {
        public SocketConnection Sockconn;
        public UserAccount Account;
        /// <summary>
        /// The string fields start out empty rather than null.
        /// </summary>
        public string MACAddress = "";
        public LICENSE_TYPE License_type;
        public User User;
        public DateTime LoginTime;
        /// <summary>
        /// Set when the record is constructed, while LoginTime keeps its default until a login
        /// assigns it.
        /// </summary>
        public DateTime CreationTime = SettingsManager.GetUniversalDateTime();
        public bool HasLoggedIn;
        public string ComputerName = "";
        public string ComputerUser = "";
        public string[] Ip;
        public AudioFormatCompression RecieveAudioCompression;
        public bool IsDemo;
        public string DispatchLicenseId = "";
        public ClientMode ClientMode = ClientMode.NORMAL;
    }

    /// <summary>
    /// Values kept per user (by the user's id and kind).
    /// </summary>
    public class UserHash<T>
    {
        readonly System.Collections.Generic.Dictionary<User, T> values = new System.Collections.Generic.Dictionary<User, T>();

        public bool ContainsKey(User user)
        {
            return values.ContainsKey(user);
        }

        public T this[User user]
        {
            // Throws KeyNotFoundException for a user with no entry, so check with ContainsKey
            // first.
            get { return values[user]; }
            // Adds a new user or overwrites the existing value for that user.
            set { values[user] = value; }
        }

        public void Clear()
        {
            values.Clear();
        }

        public T[] GetValues()
        {
            // Returns a copy, so later changes to the hash do not alter the array; the order is
            // that of the dictionary and is not guaranteed.
            return new System.Collections.Generic.List<T>(values.Values).ToArray();
        }
    }
}
