/*
 * Hands out a new EmptyAudioOutputStream for every request and ignores the state argument.
 */
using core.audio;
using SlimDirectSoundAudio;

namespace PriroDex
{
    public class EmptyAudioOutputStreamFactory : IAudioOutputStreamFactory
    {


        public IAudioOutputStream Create(object state)
        {
            return new EmptyAudioOutputStream();
        }
    }
}
