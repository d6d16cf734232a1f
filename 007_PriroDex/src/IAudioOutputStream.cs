/*
 * Disposable playback stream contract: data arrives as byte arrays, with left/right volume control
 * and a stopped event.
 */
using System;

namespace PriroDex
{
    public interface IAudioOutputStream : IDisposable
    {
        event Action OnPlayerStopped;
        bool HasDataToPlay();
        void SetLeftRightVolume(float left, float right);
        void StopWhenEmpty();
        void Write(byte[] data);
    }
}
