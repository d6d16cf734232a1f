/*
 * Writes log messages to the console, the debugger output and daily NLog files in a log directory,
 * with one file target per logger name. createLogger creates targets on first use, under a lock,
 * and adds them to the LoggingConfiguration the constructor installs as NLog's active
 * configuration. A timer removes old files of the default logger every hour, and the constructor
 * also runs that cleanup once. Debug messages reach files only when writeDebug is true; Warning
 * also flushes NLog, Error does not.
 */
using ValneTia;
using ValneTia.Logging;
using NLog;
using NLog.Config;
using NLog.Targets;
using NLog.Targets.Wrappers;
using System;
using System.Collections.Generic;
using System.Threading;
using ConsoleColor = System.ConsoleColor;
using Console = System.Console;
using System.IO;
using ILogger = ValneTia.Logging.ILogger;
using Logger = NLog.Logger;


namespace ValneTia.Windows.Logging
{
    public class NLogger : ILogger {
        public NLogger() : this("logs", "Log", false) { }
        public NLogger(String baseName) : this("logs", baseName, false) { }

        #region Private Fields
        private readonly String defaultLoggerName;
        private readonly TimeSpan DELETE_CALLBACK_PERIOD = TimeSpan.FromHours(1);
        private String logDir;
        private readonly Timer timer;
        private readonly Dictionary<String, String> knownLogs;
        private readonly LoggingConfiguration config;
        private readonly Object lockObj = new Object();

        private int maxDaysOfLogs;
        private bool writeDebug;
        #endregion

        #region Constructors
        /// <summary>
        /// Log files older than maxDaysOfLogs (30 days) are deleted. The timer's first tick comes
        /// one hour after construction, which is why deleteLogsCallback is also called directly at
        /// the end.
        /// </summary>
        public NLogger(String logPath, String baseName, bool writeDebug) {
            var rootDirInfo = new DirectoryInfo(logPath);
            maxDaysOfLogs           = 30;
            knownLogs               = new Dictionary<String,String>();
            logDir                  = logPath;
            defaultLoggerName       = baseName;
            config                  = new LoggingConfiguration();
            LogManager.Configuration= config;
            createLogger(baseName);

            timer = new Timer(deleteLogsCallback, null, DELETE_CALLBACK_PERIOD, DELETE_CALLBACK_PERIOD);
            this.writeDebug         = writeDebug;

            deleteLogsCallback(null);
        }
        #endregion

        public void Flush() {
            lock (lockObj) {
                LogManager.Flush();
            }
        }

        private Logger createLogger(String name) {
            lock (lockObj) {
                // A target with this name already present means the logger was set up before, so
                // repeated calls only look it up.
                var target = LogManager.Configuration.FindTargetByName(name);
                if (target == null) {
                    var fileTarget = new FileTarget();
                    {
                        fileTarget.AutoFlush = false;
                        fileTarget.Name = name;
                        // ${shortdate} puts the current date into the file name, so each logger
                        // name gets a new file per day.
                        fileTarget.FileName = logDir + "/" + name + " ${shortdate}.txt";
                        fileTarget.ArchiveFileName = logDir + "/" + name + " ${shortdate}.txt";
                        // Each line holds a 12-hour time with milliseconds and AM or PM, the level
                        // in upper case padded to five characters, and the message.
                        fileTarget.Layout = "${date:format=hh\\:mm\\:ss.fff tt} ${pad:padding=5:inner=${level:uppercase=true}} ${message}";
                        fileTarget.MaxArchiveFiles = 3;
                    }
                    var asyncWrapper = new AsyncTargetWrapper(fileTarget);
                    {
                        asyncWrapper.Name = name;
                        // Writes go through an asynchronous wrapper whose queue holds up to 2000
                        // messages.
                        asyncWrapper.QueueLimit = 2000;
                    }
                    LogManager.Configuration.AddTarget(name, asyncWrapper);
                    // The rule routes the logger with this name, at Debug level and above, to the
                    // new target. Reassigning the configuration after Reload makes NLog apply the
                    // change.
                    LogManager.Configuration.LoggingRules.Add(new LoggingRule(name, LogLevel.Debug, asyncWrapper));
                    LogManager.Configuration.Reload();
                    LogManager.Configuration = LogManager.Configuration;
                } 
                
                return LogManager.GetLogger(name);
            }
        }
        #region Debug
        public void Debug(String message) {
            Debug(defaultLoggerName, message, true);
        }
        public void Debug(String name, String message) {
            Debug(name, message, true);
        }
        /// <summary>
        /// showOutput controls only console and debugger output; the file write depends on
        /// writeDebug alone.
        /// </summary>
        public void Debug(String name, String message, bool showOutput) {
            if (showOutput) {
                Console.ForegroundColor = ConsoleColor.DarkGray;
                Console.WriteLine(name + "> " + message);
                Console.ForegroundColor = ConsoleColor.White;

                System.Diagnostics.Debug.WriteLine(name + "> " + message);
            }

            if (writeDebug)
                createLogger(name).Debug(message);
        }
        #endregion
        #region Warning
        public void Warning(String message) {
            Warning(defaultLoggerName, message);
        }
        public void Warning(String name, String message) {
            Console.ForegroundColor = ConsoleColor.DarkYellow;
            Console.WriteLine(name + "> " + message);
            Console.ForegroundColor = ConsoleColor.White;

            System.Diagnostics.Debug.WriteLine("WARNING:");
            System.Diagnostics.Debug.WriteLine("   " + name + "> " + message);

            createLogger(name).Warn(message);
            Flush();
        }
        #endregion
        #region Error
        public void Error(String message) {
            Error(defaultLoggerName, message);
        }
        public void Error(String name, String message) {
            Console.ForegroundColor = ConsoleColor.Red;
            Console.WriteLine(name + "> " + message);
            Console.ForegroundColor = ConsoleColor.White;

            System.Diagnostics.Debug.WriteLine("ERROR:");
            System.Diagnostics.Debug.WriteLine("   " + name + "> " + message);

            createLogger(name).Error(message);
        }
        #endregion

        private void deleteLogsCallback(object state) {
            DeleteLogsFromDisk();
        }

        private void DeleteLogsFromDisk() {
            if (Directory.Exists(logDir)) {
                // The pattern matches file names that start with the default logger name and a
                // space, so files of other logger names are left alone unless their names also
                // start that way.
                var deleteUs = Directory.GetFiles(logDir, defaultLoggerName + " *.txt");

                foreach (var path in deleteUs) {
                    var fileInfo = new FileInfo(path);
                    var totalFileAge = (float)(DateTime.Now - fileInfo.CreationTime).TotalDays;
                    // Ages are counted in days from creation time. With the 30-day limit, a file
                    // created 31 days ago is deleted, and so is one whose creation time lies more
                    // than a day in the future.
                    if (totalFileAge < -1 || totalFileAge >= this.maxDaysOfLogs) {
                        try {
                            fileInfo.Delete();
                        } catch (Exception) {
                            // If this raises an exception, then we just won't delete the file.
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Changing Path affects targets created afterwards and later cleanups; targets already
        /// created keep their file names.
        /// </summary>
        public String Path {
            get { return logDir; }
            set { logDir = value; }
        }
    }
}
