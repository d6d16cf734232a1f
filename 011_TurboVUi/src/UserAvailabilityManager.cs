using mototrbo_lib.XCMP;

namespace TurboVUi
{
    public delegate void OnUserStatusChangeDel(UserAvailabilityStructV2 user);

    /// <summary>
    /// Tracks availability and location per user. All state is guarded by a lock on the type
    /// object, which is shared by every instance.
    /// </summary>
    public class UserAvailabilityManager
    {
        public event OnUserStatusChangeDel OnUserStatusChange;

        UserHash<UserAvailabilityStructV2> userHash = new UserHash<UserAvailabilityStructV2>();

        RadioAliasManager radioAliasManager;

        public UserAvailabilityManager(RadioAliasManager radioAliasManager)
        {
            this.radioAliasManager = radioAliasManager;

            Reset();
        }

        //Call this when the controller is re-initializaed and we need to clear out old statuses
        public void Reset()
        {
            // The lock is held only for the clear. Each status change during the reload takes the
            // lock itself.
            lock (typeof(UserAvailabilityManager))
            {
                userHash.Clear();
            }


            //Load the radio alias list, and mark all rocket (group) calls/users as offline
            //The radio status lister unit is online all the time, so mark them all as online
            LoadRadioAliases();
        }


        //The way we have USER_AVAILABILITY_LISTER_SETUP configured, all unit status is sent proactivley,
        //so the unit is considered always online
        //but the group call radio alias is always offline as there is no status sent for group call users
        private void LoadRadioAliases()
        {
            RadioAlias[] aliases = radioAliasManager.GetAllRadioAliases();
            foreach (RadioAlias ra in aliases)
            {
                //Mark all groups as offline
                if (ra.isGroup)
                {
                    // Groups get only a RADIO entry, marked offline. Radios get both RADIO and
                    // PHONE entries, marked online.
                    ChangeUserStatus(ra.CreateUser(XCMP_CALLCTRL_REMOTE_ADDR_TYPE.RADIO),
                        USER_AVAILABILITY_STATUS.UA_STATUS_OFFLINE);
                }
                //Mark all radios as online
                else
                {
                    ChangeUserStatus(ra.CreateUser(XCMP_CALLCTRL_REMOTE_ADDR_TYPE.RADIO),
                        USER_AVAILABILITY_STATUS.UA_STATUS_ONLINE);

                    ChangeUserStatus(ra.CreateUser(XCMP_CALLCTRL_REMOTE_ADDR_TYPE.PHONE),
                        USER_AVAILABILITY_STATUS.UA_STATUS_ONLINE);
                }
            }
        }


        public void ChangeUserStatus(User user, USER_AVAILABILITY_STATUS status)
        {
            // Here only non-group users with id 0 are skipped, while the located overload skips id
            // 0 even for groups.
            if (user.id == 0 && user.isGroup == false) return; //Ignore all-calls

            SetUserAvailabity(user, status);

            // Raised outside the lock, even when the status did not change. Handlers get the
            // stored object, which later updates change in place.
            if (OnUserStatusChange != null) OnUserStatusChange(GetOrCreateUserStatus(user));
        }

        //All call will have a user ID of 0, which is +eq to NONE so don't do anything
        public void ChangeUserStatus(User user, USER_AVAILABILITY_STATUS status, float lat, float lon, float speed)
        {
            if (user.id == 0) return; //Ignore all-calls

            SetUserAvailabity(user, status);
            SetUserLocation(user, lat, lon, speed);

            if (OnUserStatusChange != null) OnUserStatusChange(GetOrCreateUserStatus(user));
        }


        private void SetUserAvailabity(User user, USER_AVAILABILITY_STATUS status)
        {
            UserAvailabilityStructV2 userstatus = GetOrCreateUserStatus(user);
            if (userstatus != null)
            {
                lock (typeof(UserAvailabilityManager))
                {
                    userstatus.status = status;
                    userstatus.lastUpdated = SettingsManager.GetUniversalDateTime();

                    // An empty incoming name keeps the stored name.
                    if (!string.IsNullOrEmpty(user.name))
                    {
                        userstatus.user.name = user.name;
                    }
                }
            }
        }

        private void SetUserLocation(User user, float lat, float lon, float speed)
        {
            UserAvailabilityStructV2 userstatus = GetOrCreateUserStatus(user);
            if (userstatus != null)
            {
                lock (typeof(UserAvailabilityManager))
                {
                    // A position of (0, 0) counts as no fix and leaves position, speed and
                    // timestamp untouched. For example, lat 0 with lon 5 still updates.
                    if (lat != 0 || lon != 0)
                    { 
                        userstatus.latitude = lat;
                        userstatus.longitude = lon;
                        userstatus.speed = speed; 
                        userstatus.lastUpdated = SettingsManager.GetUniversalDateTime();
                    }
                }
            }

        }

        private UserAvailabilityStructV2 GetOrCreateUserStatus(User user)
        {
            lock (typeof(UserAvailabilityManager))
            {
                // The lookup and insert share one lock, so concurrent callers cannot create two
                // entries for one user.
                if (userHash.ContainsKey(user) == false)
                {
                    userHash[user] = new UserAvailabilityStructV2(user);
                }

                return userHash[user];
            }
        }

        public UserAvailabilityStruct GetUserStatus(User user)
        {
            return GetUserStatusV2(user);
        }

        public UserAvailabilityStructV2 GetUserStatusV2(User user)
        {
            lock (typeof(UserAvailabilityManager))
            {
                // Unlike GetOrCreateUserStatus, this never adds an entry, so unknown users give
                // null.
                if (userHash.ContainsKey(user))
                {
                    return userHash[user];
                }

                return null; //else
            }
        }

        public UserAvailabilityStructV2[] GetAllUserStatusV2()
        {
            lock (typeof(UserAvailabilityManager))
            {
                return userHash.GetValues();
            }
        }

        public UserAvailabilityStruct[] GetAllUserStatus()
        {
            lock (typeof(UserAvailabilityManager))
            {
                // The V2 array is returned typed as the base element type, so storing a plain
                // UserAvailabilityStruct into it throws ArrayTypeMismatchException.
                return userHash.GetValues();
            }
        }
    }
}
