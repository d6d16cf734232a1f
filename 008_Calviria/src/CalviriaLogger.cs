using FileLogLib;

namespace Calviria
{
    /// <summary>
    /// The library's log, written to the shared file log.
    /// </summary>
    public static class CalviriaLogger
    {
        public static void Debug(string message)
        {
            FileLog.Debug(message);
        }

        public static void Error(string message)
        {
            FileLog.Error(message);
        }
    }
}
