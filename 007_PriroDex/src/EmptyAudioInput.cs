/*
 * An IAudioInput that never records: it keeps the format it was given, never raises either event,
 * reports IsRecording as false, and its start and stop calls do nothing.
 */
using TurboVUi;

namespace PriroDex
{
    public class EmptyAudioInput : IAudioInput
    {
        #region IAudioInput Members
        public EmptyAudioInput(PCMAudioFormat format)
        {
            AudioFormat = format;
        }

        public PCMAudioFormat AudioFormat { get; private set; }

        public event OnRecordNewDataDel OnRecordNewData;

        public event OnRecorderStateChangeDel OnRecorderStateChange;

        public void StartRecording(TurboVUi.AudioID audioId)
        {
            //do nothing
        }

        public void StopRecording()
        {
            //do nothing
        }

        public void ForceStop()
        {
            //do nothing
        }

        public bool IsRecording { get { return false; } }

        #endregion
    }
}
