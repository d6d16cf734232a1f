using System.Collections.Generic;

namespace TurboVUi
{
    /// <summary>
    /// A mixer's saved state: rows of values, one a line control (MixerState7, MixerStateXP).
    /// </summary>
    public interface IMixerState
    {
        List<object[]> GetMixerState();
        void SetMixerState(string[] parms);
    }
}

namespace TurboVUi
{
    /// <summary>
    /// The kind of a saved Windows 7 mixer record (its first field).
    /// </summary>
    public enum Win7MixerState
    {
        AudioEndpointVolume,
        DstCtrl,
        SrcCtrl,
        PartControl,
    }
}
