/*
 * Keeps user accounts in a dictionary keyed by name that mirrors the userAccounts list in
 * GlobalServerSettings.ServerSettings. The dictionary is loaded once at construction and written
 * back through SaveAccounts after changes that ask for a save. Lookups and changes lock on the
 * instance, and the lock is re-entrant, so methods that already hold it can still call
 * FindAccountByName, CountAdminAccounts and SaveAccounts. Construction makes sure an account named
 * "admin" with the admin flag exists, and RemoveUserAccount will not remove the last admin
 * account. Login checks compare the stored password either directly or after SHA256.GetAsciiHash.
 */
using System.Collections.Generic;
using System.Linq;
using Shared;

namespace TurboVUi
{
    public class AccountManager
    {
        /// <summary>
        /// Holds the same UserAccount instances that FindAccountByName and GetAllUserAccounts hand
        /// out, so ChangePassword can edit an entry in place before saving.
        /// </summary>
        Dictionary<string, UserAccount> accountsByName = new Dictionary<string, UserAccount>();

        public AccountManager()
        {
            LoadAccounts();

            //Add accounts if none exist
            UserAccount admin = FindAccountByName("admin");
            // The default account is added and saved when "admin" is missing or lacks the admin
            // flag; a non-admin "admin" entry is replaced, and its old password is not kept.
            if (admin == null || admin.isAdmin == false)
            {
                UserAccount acc = new UserAccount();

                acc.user = "admin";
                acc.password  = "admin";
                acc.isAdmin = true;

                AddUserAccount(acc, true);
            }
        }

        private void LoadAccounts()
        {
            lock (this)
            {
                // Clearing first makes this a full reload; if the settings list holds the same
                // name twice, the later entry wins.
                accountsByName.Clear();

                foreach (UserAccount ua in GlobalServerSettings.ServerSettings.userAccounts)
                {
                    accountsByName[ua.user] = ua;
                }
            }
        }

        public void SaveAccounts()
        {
            lock (this)
            {
                //This is how we "bind" the lists together
                GlobalServerSettings.ServerSettings.userAccounts = new List<UserAccount>();

                foreach (UserAccount ua in accountsByName.Values)
                {
                    GlobalServerSettings.ServerSettings.userAccounts.Add(new UserAccount(ua.user, ua.password, ua.isAdmin));
                }

                GlobalServerSettings.ServerSettings.SaveSettings(false);
            }
        }

        public void ClearAccounts()
        {
            lock (this)
            {
                // Every entry except the one named "admin" is dropped and the result is saved;
                // this relies on an "admin" entry being present, which the constructor sets up.
                UserAccount adminAccount = FindAccountByName("admin");

                accountsByName.Clear();
                accountsByName[adminAccount.user] = adminAccount;

                SaveAccounts();
            }
        }

        public bool IsLoginValid(string username, string password)
        {
            UserAccount ua = FindAccountByName(username);
            // A null or empty supplied password is rejected even when the stored password is
            // empty.
            if (ua != null && !string.IsNullOrEmpty(password))
            {
                if (ua.password == password)
                {
                    return true;
                }
            }

            return false;
        }

        public bool IsEncryptedLoginValid(string username, string encPassword)
        {
            UserAccount ua = FindAccountByName(username);
            if (ua != null && !string.IsNullOrEmpty(encPassword))
            {
                // The caller sends a hash rather than the password, so the stored password is
                // hashed here and compared as a string; both sides must come from the same
                // SHA256.GetAsciiHash formatting.
                if (SHA256.GetAsciiHash(ua.password) == encPassword)
                {
                    return true;
                }
            }

            return false;
        }

        public bool ChangePassword(string user, string newpass)
        {
            UserAccount ua = FindAccountByName(user);
            if (ua != null)
            {
                // Because the account's current password is passed as the old one, this overload
                // succeeds for any existing user without the caller knowing the old password.
                return ChangePassword(user, ua.password, newpass);
            }

            return false;
        }

        public bool ChangePassword(string user, string oldpass, string newpass)
        {
            UserAccount ua = FindAccountByName(user);
            if (ua != null)
            {
                // The password changes only when the old one matches; the dictionary entry is
                // edited in place and then persisted.
                if (ua.password == oldpass)
                {
                    ua.password = newpass;
                    SaveAccounts();
                    return true;
                }
            }

            return false;
        }

        public UserAccount[] GetAllUserAccounts()
        {
            return accountsByName.Values.ToArray();
        }

        public bool AddUserAccount(UserAccount account, bool saveSettings)
        {
            try
            {
                lock (this)
                {
                    UserAccount existing = FindAccountByName(account.user);

                    //First we remove the existing account if it exists
                    if (existing != null)
                    {
                        // Removing the entry and then assigning through the indexer replaces any
                        // account with the same name, so adding also works as an update.
                        accountsByName.Remove(account.user);
                    }

                    // The admin flag comes only from the name: "admin" is made an admin, and any
                    // other name is stored as non-admin whatever the caller set.
                    account.isAdmin = (account.user == "admin") ? true : false;

                    accountsByName[account.user] = account;

                    if (saveSettings)
                    {
                        SaveAccounts();
                    }

                    return true;
                }
            }
            catch
            {
                // Any exception, such as one from a null account or a null user name, makes the
                // method return false instead of propagating.
                return false;
            }

        }

        public bool RemoveUserAccount(string name)
        {
            lock (this)
            {
                UserAccount existing = FindAccountByName(name);
                if (existing != null)
                {
                    // A non-admin account is removed freely, and an admin only when
                    // CountAdminAccounts reports at least two; removing the only admin returns
                    // false and saves nothing.
                    if (existing.isAdmin == false || CountAdminAccounts() >= 2) //Don't remove last admin account
                    {
                        accountsByName.Remove(existing.user);
                        SaveAccounts();

                        return true;
                    }
                }

                return false;
            }

        }

        public UserAccount FindAccountByName(string name)
        {
            lock (this)
            {
                // Dictionary.ContainsKey throws on a null key, so callers must pass a non-null
                // name.
                if (accountsByName.ContainsKey(name)) return accountsByName[name];
                return null;
            }
        }

        public int CountAdminAccounts()
        {
            int count = 0;

            lock (this)
            {
                foreach (UserAccount ua in accountsByName.Values)
                {
                    if (ua.isAdmin) count++;
                }
            }

            return count;
        }


        public bool IsAdminPassword(string pass)
        {
            // Only the account named "admin" is checked here, not any other account with the admin
            // flag.
            UserAccount ua = FindAccountByName("admin");
            if (ua != null && !string.IsNullOrEmpty(pass))
            {
                return (ua.password == pass);
            }

            return false;
        }

        public bool IsEncryptedAdminPassword(string encryptedPass)
        {
            UserAccount ua = FindAccountByName("admin");
            if (ua != null && !string.IsNullOrEmpty(encryptedPass))
            {
                return (SHA256.GetAsciiHash(ua.password) == encryptedPass);
            }

            return false;
        }
    }
}
