/*
 * Declares the file streamer's two states and delegate types for invoking, delivering data with a
 * position, and reporting state changes; the latter two carry the sending VOIP_FileStreamer.
 */
using TurboVUi;
using PriroDex;
using NAudio.Wave;
using System.Collections.Concurrent;

namespace PriroDex
{
    public enum FILESTREAMERSTATE
    {
        STOPPED,
        STREAMING,
    }

    public delegate void OnInvokeDel();
    public delegate void OnFileStreamerNewDataDel(VOIP_FileStreamer sender, AudioID aid, byte[] data, int pNum, float pos);
    public delegate void OnFileStreamerStateChangeDel(VOIP_FileStreamer sender, AudioID aid, FILESTREAMERSTATE state);
}
