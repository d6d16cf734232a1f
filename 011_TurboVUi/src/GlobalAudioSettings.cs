namespace Shared.GlobalAudioSettings
{
    /// <summary>
    /// The gateway's audio format: 16-bit mono at 11025 Hz, the one the playback streams take.
    /// </summary>
    public static class AudioSettings
    {
        public const int SamplesPerSecond = 11025;
        public const int BitsPerSample = 16;
    }
}
