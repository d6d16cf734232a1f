namespace PCLLogger
{
    /// <summary>
    /// The log the 001 sockets write to.
    /// </summary>
    public interface ILogger
    {
        void Debug(string message);
        void Error(string message);
    }

    /// <summary>
    /// Discards every message.
    /// </summary>
    public class NullLogger : ILogger
    {
        public void Debug(string message) { }
        public void Error(string message) { }
    }
}
