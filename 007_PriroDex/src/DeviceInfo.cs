/*
 * Holds one audio device's display name, a numeric id that defaults to -1, and a DirectSound
 * device description, all settable after construction.
 */
using System;
using SlimDX.DirectSound;

namespace PriroDex
{
    public class DeviceInfo
    {
        public DeviceInfo()
        {
            Name = "";
            WinMMId = -1;
            DirectSoundId = new DeviceInformation();
        }


        public string Name { get; set; }
        public Int32 WinMMId { get; set; }
        public DeviceInformation DirectSoundId { get; set; }
    }
}
