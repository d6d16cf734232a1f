namespace ValneTia.Logging
{
    /// <summary>
    /// The process-wide log: every call goes to the logger given to SetLogger, a NullLogger until then.
    /// </summary>
    public static class Logger
    {
        static ILogger logger = new NullLogger();

        public static void SetLogger(ILogger newLogger)
        {
            logger = newLogger ?? new NullLogger();
        }

        public static void Debug(string message) { logger.Debug(message); }
        public static void Debug(string name, string message) { logger.Debug(name, message); }
        public static void Warning(string message) { logger.Warning(message); }
        public static void Error(string message) { logger.Error(message); }
        public static void FlushAllFiles() { logger.Flush(); }
    }
}
