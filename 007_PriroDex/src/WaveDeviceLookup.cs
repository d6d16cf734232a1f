/*
 * Keeps cached lists of audio input and output devices and answers name-based lookups against
 * them. Each refresh clears a list, refills it from a device enumeration (DirectSound for output),
 * then walks the WinMM devices and stamps each matching entry with its WinMM index. Refreshes run
 * once in the static constructor and then on a timer, so lookups reflect the latest refresh. A
 * name matches when a stored device name contains it, ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NAudio.Wave;
using SlimDX.DirectSound;

namespace PriroDex
{
    public static class WaveDeviceLookup
    {
        /// <summary>
        /// Each list is locked on itself while it is rebuilt or searched, and every refresh
        /// replaces its entries with new objects.
        /// </summary>
        static List<DeviceInfo> OutputList = new List<DeviceInfo>();
        static List<DeviceInfo> InputList = new List<DeviceInfo>();
        /// <summary>
        /// Held in a static field so the timer stays referenced and keeps firing.
        /// </summary>
        static Timer timer;
        static int lastCount = 0;
        /// <summary>
        /// Product names that WinMM reports for index -1, one for output and one for input; they
        /// keep their initial value until a WinMM query succeeds.
        /// </summary>
        static string MicrosoftSoundMapperStr = "";
        static string MicrosoftSoundMapperInStr = "";

        static WaveDeviceLookup()
        {
            UpdateDevices(null);
            // A due time of 0 runs the first tick at once on a pool thread, right after the
            // synchronous refresh above, with later ticks every 4000 ms. A slow refresh can
            // overlap the next tick, and the per-list locks serialize the two.
            timer = new Timer(UpdateDevices, null, 0, 4000);
        }

        public static string MicrosoftSoundMapper { get { return MicrosoftSoundMapperStr; } }

        private static void UpdateDevices(Object obj)
        {
            UpdateInputDevices();
            UpdateOutputDevices();
        }

        private static void UpdateInputDevices()
        {
            // Lookups through GetDeviceInfoFromName lock the same list, so they wait instead of
            // seeing it half rebuilt.
            lock (InputList)
            {
                InputList.Clear();
                foreach (var dev in TurboVUiRecorder.GetDevices())
                {
                    DeviceInfo devInfo = new DeviceInfo();
                    devInfo.Name = dev.Description;
                    devInfo.DirectSoundId = dev;
                    InputList.Add(devInfo);
                }
                // Index -1 is the WinMM mapper device, so the loop covers it as well as the
                // numbered devices. Where WinMM is absent (not Windows) there is nothing to number.
                try {
                for (int n = -1; n < WaveIn.DeviceCount; n++)
                {
                    try
                    {
                        // An index that fails to query throws into the empty catch, so that device
                        // only misses its WinMM id and the loop goes on.
                        var caps = WaveIn.GetCapabilities(n);
                        // Gives n to the first entry whose name contains this product name; a
                        // WinMM device that matches no entry leaves every listed entry unchanged.
                        var devInfo = GetDeviceInfoFromName(InputList, caps.ProductName);
                        if (devInfo != null)
                        {
                            devInfo.WinMMId = n;
                        }

                        // The input mapper name is kept in its own field, apart from the output
                        // mapper name.
                        if (n == -1)
                        {
                            MicrosoftSoundMapperInStr = caps.ProductName;
                        }
                    }
                    catch 
                    {
                    }
                }
                } catch (DllNotFoundException) { }
            }
        }

        private static void UpdateOutputDevices()
        {
            lock (OutputList)
            {
                OutputList.Clear();

                foreach (var dev in DirectSound.GetDevices())
                {
                    DeviceInfo devInfo = new DeviceInfo();
                    devInfo.Name = dev.Description;
                    devInfo.DirectSoundId = dev;
                    OutputList.Add(devInfo);
                }

                try {
                // Same pass as for inputs, but index -1 records the output mapper name used by
                // HasOutputDevice and MicrosoftSoundMapper.
                for (int n = -1; n < WaveOut.DeviceCount; n++)
                {
                    try
                    {
                        var caps = WaveOut.GetCapabilities(n);
                        var devInfo = GetDeviceInfoFromName(OutputList, caps.ProductName);
                        if (devInfo != null)
                        {
                            devInfo.WinMMId = n;
                        }

                        if (n == -1)
                        {
                            MicrosoftSoundMapperStr = caps.ProductName;
                        }
                    }
                    catch 
                    {                           
                    }
                }
                } catch (DllNotFoundException) { }
            }
        }

        /// <summary>
        /// Linear scan in list order, so the first entry containing the name wins: a query of
        /// "Speakers" matches a stored "Speakers (USB Audio)", and an empty query matches the first
        /// entry. A miss returns a new DeviceInfo rather than null, and callers detect the miss by
        /// checking its Name with IsNullOrEmpty.
        /// </summary>
        static DeviceInfo GetDeviceInfoFromName(List<DeviceInfo> devList, string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("Device name cannot be null");
            }

            // Monitor locks are reentrant, so the update methods can call this while they already
            // hold the same list lock.
            lock(devList)
            {
                foreach(var devInfo in devList)
                {
                    if(devInfo.Name.ToLower().Contains(name.ToLower()))
                    {
                        return devInfo;
                    }
                }
            }

            return new DeviceInfo();
        }

        public static bool HasOutputDevice(string name)
        {
            if(name == null)
            {
                throw new ArgumentNullException("Name cannot be null.");
            }

            // The mapper name is not searched in the list; it counts as present only when the
            // output list holds at least two devices.
            if (name.ToLower() == MicrosoftSoundMapperStr.ToLower())
            {
                return OutputList.Count > 1;
            }

            return !string.IsNullOrEmpty(GetDeviceInfoFromName(OutputList, name).Name);
        }

        public static bool HasInputDevice(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("Name cannot be null.");
            }

            if (name.ToLower() == MicrosoftSoundMapperInStr.ToLower())
            {
                // Same mapper rule as for outputs, checked against the input mapper name and the
                // input list.
                return InputList.Count > 1;
            }

            return !string.IsNullOrEmpty(GetDeviceInfoFromName(InputList, name).Name);
        }

        public static DeviceInfo GetOutputDeviceInfo(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("Name cannot be null.");
            }

            return GetDeviceInfoFromName(OutputList, name);
        }

        public static DeviceInfo GetInputDeviceInfo(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("Name cannot be null.");
            }

            return GetDeviceInfoFromName(InputList, name);
        }

        /// <summary>
        /// Reverse lookup that returns the DirectSound information of the first output entry
        /// stamped with this WinMM index; for example, -1 gives the entry matched to the mapper
        /// name. With no match, a new DeviceInformation is returned.
        /// </summary>
        public static SlimDX.DirectSound.DeviceInformation GetDirectSoundOutputFromWinMM(int winMMId)
        {
            lock(OutputList)
            {
                foreach(var di in OutputList)
                {
                    if(di.WinMMId == winMMId)
                    {
                        return di.DirectSoundId;
                    }
                }

                return new SlimDX.DirectSound.DeviceInformation();
            }
        }

        /// <summary>
        /// There is no null check here, but a null name still throws ArgumentNullException from
        /// GetDeviceInfoFromName. On a miss this returns the WinMMId of a fresh DeviceInfo.
        /// </summary>
        public static int GetOutputDeviceId(string name)
        {
            return GetDeviceInfoFromName(OutputList, name).WinMMId;
        }

        public static int GetInputDeviceId(string name)
        {
            return GetDeviceInfoFromName(InputList, name).WinMMId;
        }

        /// <summary>
        /// True when either list has an entry containing the name; both lists are searched even
        /// when the first one already matched.
        /// </summary>
        public static bool DoesDeviceExist(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("Name cannot be null.");
            }

            var inDev = GetInputDeviceInfo(name);
            var outDev = GetOutputDeviceInfo(name);

            return !string.IsNullOrEmpty(inDev.Name) || !string.IsNullOrEmpty(outDev.Name);
        }
    }
}
