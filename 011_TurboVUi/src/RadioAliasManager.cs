using System;
using System.Collections.Generic;
using System.Linq;

namespace TurboVUi
{
    /// <summary>
    /// Keeps two lookups over the same alias list, one keyed by MOTOTRBO ID and one by MDC ID; a
    /// later alias with the same key replaces the earlier one in the lookup, while the list keeps
    /// both.
    /// </summary>
    public class RadioAliasManager
    {
        private System.Collections.Hashtable aliasByTrboId = new System.Collections.Hashtable();
        private System.Collections.Hashtable aliasByMDC = new System.Collections.Hashtable();


        /// <summary>
        /// Builds both lookups from the aliases already in the global server settings.
        /// </summary>
        public RadioAliasManager()
        {
            lock (this)
            {
                foreach (RadioAlias a in GlobalServerSettings.ServerSettings.radioAliases)
                {
                    aliasByTrboId[a.mototrboId] = a;
                    aliasByMDC[a.mdc] = a;
                }
            }
        }

        /// <summary>
        /// Replaces the settings list and both lookups together under the lock, so a reader of this
        /// manager never sees one emptied without the others.
        /// </summary>
        public void ClearAliases()
        {
            lock (this)
            {
                GlobalServerSettings.ServerSettings.radioAliases = new List<RadioAlias>();
                aliasByTrboId = new System.Collections.Hashtable();
                aliasByMDC = new System.Collections.Hashtable();
            }
        }

        /// <summary>
        /// Returns a copy, so callers can change the array without touching the settings list.
        /// </summary>
        public RadioAlias[] GetAllRadioAliases()
        {
            return GlobalServerSettings.ServerSettings.radioAliases.ToArray();
        }

        /// <summary>
        /// Adds a radio alias to the manager
        /// </summary>
        /// <param name="alias">alias object to be saved</param>
        /// <returns>True on success, false if failed</returns>
        public bool AddRadioAlias(RadioAlias alias, bool saveSettings)
        {
            lock (this)
            {
                try
                {
                    // The lookups are updated before the list is added to and saved, so if saving
                    // throws, the alias stays findable and listed but false is returned.
                    aliasByTrboId[alias.mototrboId] = alias;
                    aliasByMDC[alias.mdc] = alias;
                    GlobalServerSettings.ServerSettings.radioAliases.Add(alias);
                    if (saveSettings)
                    {
                        GlobalServerSettings.ServerSettings.SaveSettings();
                    }
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Changes and returns the same user object; a user with ID zero, or one that is neither
        /// MOTOTRBO nor MDC, keeps its name.
        /// </summary>
        public User GetRadioName(User user)
        {
            if (user.id != 0)
            {
                RadioAlias alias;

                if (user.isMototrboRadio)
                {
                    alias = FindAliasByTrboId(user.id);

                    if (alias != null)
                        user.name = alias.name;
                }
                else if (user.isMDC)
                {
                    alias = FindAliasByMdc(user.id);

                    if (alias != null)
                        user.name = alias.name;
                }
            }
            return user;
        }

        /// <summary>
        /// Returnes the radio alias of ID provided
        /// </summary>
        /// <param name="trboId">TrboNet radio id</param>
        /// <returns>Radio alias or null if none was found</returns>
        public RadioAlias FindAliasByTrboId(ulong trboId)
        {
            // Hashtable keys are boxed, so the ID must be a ulong to match keys stored as ulong.
            if (aliasByTrboId.Contains(trboId))
                return (RadioAlias)aliasByTrboId[trboId];
            else
                return null;
        }

        /// <summary>
        /// Returnes the radio alias of ID provided
        /// </summary>
        /// <param name="mdc">Id of MDC radio</param>
        /// <returns>Radio alias or null if none was found</returns>
        public RadioAlias FindAliasByMdc(ulong mdc)
        {
            if (aliasByMDC.Contains(mdc))
                return (RadioAlias)aliasByMDC[mdc];
            else
                return null;
        }
    }
}
