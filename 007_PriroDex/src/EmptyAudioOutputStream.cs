/*
 * Output stream that plays nothing: writes, volume and stop calls do nothing, HasDataToPlay always
 * returns false, and OnPlayerStopped is never raised here.
 */
using System;

namespace PriroDex
{
    public class EmptyAudioOutputStream : IAudioOutputStream
    {
        public event Action OnPlayerStopped;

        public bool HasDataToPlay()
        {
            return false;
        }

        public void SetLeftRightVolume(float left, float right)
        { 
        }

        public void StopWhenEmpty()
        {
        }

        public void Write(byte[] data)
        {
        }

        public void Dispose()
        {
        }
    }
}
