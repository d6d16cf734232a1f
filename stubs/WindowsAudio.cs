// Stand-ins for Windows-only audio helpers that cannot be had: WaveLib's mixer (the WinMM mixer
// API) and the audio registry file (device states and effects written to the Windows registry).
// There is no Windows mixer or audio registry here: the mixer lists no device, and the registry
// file changes nothing. The gateway calls them on Windows only.
using System;
using System.Collections;
using System.Collections.Generic;

namespace WaveLib.AudioMixer
{
    public enum MixerType
    {
        Playback,
        Recording,
    }

    public class MixerControl
    {
        public enum ControlType
        {
            Boolean = 1,
            Unsigned,
            Signed,
        }

        public string Name { get; set; }
        public int ValueAsSigned { get; set; }
        public int ValueAsUnsigned { get; set; }
        public bool ValueAsBoolean { get; set; }
    }

    public class MixerLine
    {
        public string Name { get; set; }
        public bool Mute { get; set; }
        public bool Selected { get; set; }
        public List<MixerControl> Controls { get; private set; }

        public MixerLine()
        {
            Controls = new List<MixerControl>();
        }
    }

    public class MixerLines : IEnumerable<MixerLine>
    {
        readonly List<MixerLine> lines = new List<MixerLine>();
        public IEnumerator<MixerLine> GetEnumerator() { return lines.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class Mixer
    {
        public int DeviceId { get; set; }
        public MixerLines UserLines { get; private set; }

        public Mixer()
        {
            UserLines = new MixerLines();
        }
    }

    /// <summary>
    /// The machine's mixers: none here.
    /// </summary>
    public class Mixers
    {
        public List<object> Devices { get; private set; }
        public Mixer Playback { get; private set; }
        public Mixer Recording { get; private set; }

        public Mixers()
        {
            Devices = new List<object>();
            Playback = new Mixer();
            Recording = new Mixer();
        }
    }
}

namespace Shared
{
    public enum DeviceType
    {
        Playback,
        Recording,
    }

    public enum AudioDeviceState
    {
        Enabled,
        Disabled,
    }

    /// <summary>
    /// Audio device settings gathered for the registry; with no Windows audio registry nothing is
    /// found to change.
    /// </summary>
    public class RegistryAudioDeviceFile
    {
        public bool SetDeviceState(DeviceType type, string hardwareName, string lineName, AudioDeviceState state)
        {
            return false;
        }

        public bool SetDeviceFxProperty(DeviceType type, string hardwareName, string lineName, string key, object value)
        {
            return false;
        }

        public void ImportToRegistry()
        {
        }
    }
}

namespace TurboVUi
{
    /// <summary>
    /// An audio device's topology part (Windows' device topology API).
    /// </summary>
    public class Part
    {
    }

    /// <summary>
    /// A part control's saved state: its device, part, control interface and values.
    /// </summary>
    public class PartControlState
    {
        public string DeviceId { get; private set; }
        public uint PartLocalId { get; private set; }
        public string ControlInterfaceId { get; private set; }
        public object[] Parameters { get; private set; }

        public PartControlState(string deviceId, uint partLocalId, string controlInterfaceId, object[] parameters)
        {
            DeviceId = deviceId;
            PartLocalId = partLocalId;
            ControlInterfaceId = controlInterfaceId;
            Parameters = parameters;
        }
    }

    /// <summary>
    /// Windows' audio device topology: no Windows audio devices here, so no parts.
    /// </summary>
    public class AudioTopology
    {
        public Part[] GetAllAudioParts(string deviceId, NAudio.CoreAudioApi.DataFlow flow, NAudio.CoreAudioApi.DeviceState state)
        {
            return new Part[0];
        }

        public PartControlState[] GetPartControlStates(Part[] parts)
        {
            return new PartControlState[0];
        }

        public void SetPartControlState(PartControlState state)
        {
        }
    }
}
