/*
 * Recording contract: callers start recording for an AudioID, then receive data through
 * OnRecordNewData and state changes through OnRecorderStateChange, with samples in the exposed PCM
 * format.
 */
namespace PriroDex
{
    public delegate void OnRecorderStateChangeDel(RECORDERSTATE state, TurboVUi.AudioID aid);
    public delegate void OnRecordNewDataDel(object sender, TurboVUi.AudioID aid, byte[] data, int pNum);

    public interface IAudioInput
    {
        event OnRecordNewDataDel OnRecordNewData;
        event OnRecorderStateChangeDel OnRecorderStateChange;

        TurboVUi.PCMAudioFormat AudioFormat { get; }

        void StartRecording(TurboVUi.AudioID audioId);
        void StopRecording();
        void ForceStop();
        bool IsRecording { get; }
    }
}
