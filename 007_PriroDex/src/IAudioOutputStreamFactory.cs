/*
 * Builds an IAudioOutputStream from a caller-supplied state object.
 */
using TurboVUi;

namespace PriroDex
{
    public interface IAudioOutputStreamFactory
    {
        IAudioOutputStream Create(object state);
    }
}
