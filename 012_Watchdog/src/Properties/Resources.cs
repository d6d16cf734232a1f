namespace Watchdog.Properties
{
    /// <summary>
    /// Placeholder resources: the real ones are the watchdog board's Windows DLLs, which cannot be
    /// had. They are empty, so Program writes an empty WdInterface.dll and Mono loads the stand-in
    /// stubs/native/libWdInterface.so in its place (README).
    /// </summary>
    internal static class Resources
    {
        internal static byte[] WdInterface { get { return new byte[0]; } }
        internal static byte[] WdInterface7 { get { return new byte[0]; } }
    }
}
