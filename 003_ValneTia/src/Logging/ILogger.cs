namespace ValneTia.Logging
{
    /// <summary>
    /// A log that writes to the default log or to one named by the caller.
    /// </summary>
    public interface ILogger
    {
        void Debug(string message);
        void Debug(string name, string message);
        void Debug(string name, string message, bool showOutput);
        void Warning(string message);
        void Warning(string name, string message);
        void Error(string message);
        void Error(string name, string message);
        void Flush();
        string Path { get; set; }
    }
}
