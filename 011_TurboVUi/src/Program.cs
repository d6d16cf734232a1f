/*
 * Runs the TurboVUi server as a Windows service through Topshelf, with a WinForms window alongside
 * it. Main sets up logging and configures the host, and Topshelf then builds a StartServer and
 * calls its Start, Stop and Shutdown methods. Start kills other processes with the same name,
 * loads the global settings, and runs Form1 on a background STA thread. The static form field is
 * the only state shared between that GUI thread and Stop, which closes the form from Topshelf's
 * thread. Unhandled exceptions on any thread are logged and flushed, and then the process exits
 * with -1.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Topshelf;
using Topshelf.Runtime;
using System.Threading;

//
// This pattern below is how TopShelf requires you to implement the program.
//
// View the setupService function below to link the service object to the topshelf service object.
//
// You can also view the assembly info tab of the properties to set the server's name etc...
//
namespace TurboVUi
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // Set before HostFactory.Run, which blocks until the service ends, so every later step
            // runs with this logger already in place.
            ValneTia.Logging.Logger.SetLogger(new ValneTia.Windows.Logging.NLogger("logs", "DrabeLio", true));

            //
            // Startup using topshelf see: http://docs.topshelf-project.com/en/latest/index.html
            //
            HostFactory.Run(x =>
            {
                // Topshelf builds and drives the StartServer instance through the callbacks
                // registered in setupService.
                x.Service<Program.StartServer>(setupService);

                // Restarts the service one minute after a failure, so a crash that ends the
                // process through Environment.Exit(-1) in HandleException is followed by a
                // restart.
                x.EnableServiceRecovery(rc => rc.RestartService(1));

                // Lets Topshelf pass system shutdown notifications on to StartServer.Shutdown,
                // which is registered through WhenShutdown.
                x.EnableShutdown();

                x.BeforeInstall(() =>
                {
                    // The version is built from the three version parts on
                    // TurboVUi_Gateway_Server, joined with dots.
                    FileLogLib.FileLog.Debug("*** Installing Server version " + TurboVUi_Gateway_Server.MajVersion.ToString() + "." + TurboVUi_Gateway_Server.MinVersion.ToString() + "." + TurboVUi_Gateway_Server.BuildVersion.ToString() + " ***");
                });

                x.BeforeUninstall(() =>
                {
                    FileLogLib.FileLog.Debug("Uninstalling using topshelf: " + TurboVUi_Gateway_Server.MajVersion.ToString() + "." + TurboVUi_Gateway_Server.MinVersion.ToString() + "." + TurboVUi_Gateway_Server.BuildVersion.ToString());
                });

                x.SetDescription("TurboVUi_Server");
                x.SetDisplayName("TurboVUi_Server");
                // Description, display name and service name all use the same string, and the
                // service name is the key the service controller uses to find the service.
                x.SetServiceName("TurboVUi_Server");

                // The service runs under the LocalSystem account.
                x.RunAsLocalSystem();

            });
        }

        //
        // Setup the server in here.
        //
        private static void setupService(ServiceConfigurator<Program.StartServer> config)
        {
            // The name argument is ignored, and one StartServer is created for each host.
            config.ConstructUsing(name => new Program.StartServer());
            config.WhenShutdown(server => server.Shutdown());
            config.WhenStarted(server => server.Start());
            config.WhenStopped(server => server.Stop());
        }

        //
        // This server object represents both the windows form and the service.
        // You can change it to do what you want.
        //
        public class StartServer
        {
            /// <summary>
            /// Static and written by the GUI thread, then read by Stop on Topshelf's thread; it
            /// stays null until that thread has constructed Form1.
            /// </summary>
            private static Form1 form;

            public void Start()
            {
                // Application.ThreadException only covers exceptions on WinForms message-loop
                // threads, and UnhandledException covers every other thread.
                Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

                Process Proc = Process.GetCurrentProcess();
                // Matches by process name only, so any other running copy of this executable is
                // found, including a copy started from the console.
                Process[] procs = Process.GetProcessesByName(Proc.ProcessName);

                //
                // kill other processes.
                //
                foreach (Process item in procs)
                {
                    if (item.Id != Proc.Id)
                    {
                        // Each other instance is killed so that only this one runs the gateway.
                        item.Kill();
                    }
                }

                bool loadResult = GlobalServerSettings.ServerSettings.LoadSettings();

                // Flushing before the throw gets the error onto disk. The exception then leaves
                // Start, so Topshelf treats the start as failed.
                if (loadResult == false)
                {
                    FileLogLib.FileLog.Error("Could not load file settings");
                    FileLogLib.FileLog.FlushAllFiles();
                    throw new Exception("Could not load file settings");
                }

                // The obj parameter is never used, and Start passes nothing for it.
                ParameterizedThreadStart aThread = new ParameterizedThreadStart((obj) =>
                {
                    // Enables the use of modern-looking controls 
                    Application.EnableVisualStyles();

                    // Allows controls (like labels) which support transparency to display 
                    // properly 
                    Application.SetCompatibleTextRenderingDefault(false);

                    try
                    {
                        form = new Form1();
                        // Blocks this thread until the form closes, which is how Stop ends the
                        // GUI.
                        Application.Run(form);
                    }
                    catch (Exception ex)
                    {
                        FileLogLib.FileLog.Error("Application.Run() Exception:");
                        // HandleException ends the whole process, not just this thread.
                        Program.HandleException(ex);
                    }
                });

                Thread guiThread = new Thread(aThread);
                // WinForms needs an STA thread. As a background thread it does not keep the
                // process alive, and Start returns at once so Topshelf sees the service as
                // started.
                guiThread.SetApartmentState(ApartmentState.STA);
                guiThread.IsBackground = true;
                guiThread.Start();
            }

            /// <summary>
            /// Only writes a log entry; the gateway keeps running until Stop is called.
            /// </summary>
            public void Shutdown()
            {
                FileLogLib.FileLog.Debug ("Service Shutdown");
            }

            /// <summary>
            /// Invoke moves Close onto the GUI thread that owns the form and waits for it to
            /// finish. If the form has not been created yet, nothing is closed.
            /// </summary>
            public void Stop()
            {
                // Closing the window stops the gateway (Form1 stops it when closed).
                if (form != null)
                    form.Invoke(new Action(form.Close));
                FileLogLib.FileLog.Debug ("Service stopped");
            }
        }

        //
        // Following are exception functions.
        //
        static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            FileLogLib.FileLog.Error("ThreadException:");
            HandleException(e.Exception);
        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            FileLogLib.FileLog.Error("UnhandledException:");

            if (e != null)
            {
                if (e.ExceptionObject != null)
                {
                    if (e.ExceptionObject is Exception)
                    {
                        // Falls back when ExceptionObject is not an Exception: its text is logged
                        // and HandleException(null) is called, which only exits.
                        HandleException((Exception)e.ExceptionObject);
                    }
                    else
                    {
                        FileLogLib.FileLog.Error("UnhandledException Object: " + e.ExceptionObject.ToString());
                        HandleException(null);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the error to the console in red and resets the colour to White, not to the
        /// earlier colour. It logs the exception and its inner exception with their stack traces,
        /// and flushes both loggers so the entries reach disk before the exit.
        /// </summary>
        private static void HandleException(Exception ex)
        {
            if (ex != null)
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine(ex.ToString());
                Console.ForegroundColor = ConsoleColor.White;

                FileLogLib.FileLog.Error(ex.ToString());
                if (ex.StackTrace != null) FileLogLib.FileLog.Error(ex.StackTrace);

                if (ex.InnerException != null)
                {
                    FileLogLib.FileLog.Error(ex.InnerException.ToString());
                    if (ex.InnerException.StackTrace != null) FileLogLib.FileLog.Error(ex.InnerException.StackTrace);
                }

                FileLogLib.FileLog.FlushAllFiles();
                ValneTia.Logging.Logger.FlushAllFiles();
            }

            // Runs even when ex is null, so every call ends the process with exit code -1.
            Environment.Exit(-1);
        }
    }
}
