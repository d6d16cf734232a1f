/*
 * Recorder state and control enums; STOPPED has the same value as IDLE, so the two compare equal.
 */
using NAudio.Wave;

namespace PriroDex
{
    public enum RECORDERSTATE
    {
        RECORDING,
        IDLE,
        STOPPED = IDLE,
    }

    enum RecorderControlCmd
    {
        Start,
        ForceStop,
    }
}
