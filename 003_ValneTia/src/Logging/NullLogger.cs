/*
 * Implements ILogger so that every Debug, Warning and Error call discards its message and Flush
 * does nothing. Callers can log without producing output, and only Path holds state.
 */
namespace ValneTia.Logging
{
    public class NullLogger : ILogger
    {
        string path;
        public void Debug(string message)
        {
        }

        public void Debug(string name, string message)
        {

        }

        public void Debug(string name, string message, bool showOutput)
        {

        }

        public void Warning(string message)
        {

        }

        public void Warning(string name, string message)
        {

        }

        public void Error(string message)
        {
        }

        public void Error(string name, string message)
        {

        }

        public void Flush()
        {

        }

        /// <summary>
        /// Starts as null until set, and none of the logging methods here read it.
        /// </summary>
        public string Path
        {
            get
            {
                return path;
            }
            set
            {
                path = value;
            }
        }
    }
}
