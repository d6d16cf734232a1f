/*
 * Watches ready removable and fixed drives for a root-level ServerSettings.cfg and installs it as
 * the server settings. When the file is found, the settings are loaded from the drive, saved back
 * under the original settings filename, and the file is renamed to ServerSettings_Installed.cfg.
 * The process then kills itself after a short pause. Init must run first: it hands Run to a
 * TaskTimer with a ten-second span.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

using Shared;


namespace TurboVUi
{
    internal class USB_Update
    {
        public static event OnServerSettingsFoundDel OnServerSettingsFound;

        private static TaskTimer taskTimer;

        //methods
        public static void Init()
        {
            taskTimer = new TaskTimer(Run, TimeSpan.FromSeconds(10));
        }

        private static void Run()
        {
            foreach(DriveInfo drive in System.IO.DriveInfo.GetDrives())
            {
                // Drives that are not ready are skipped, so an empty card reader is never touched.
                if (drive.IsReady && (drive.DriveType == DriveType.Removable || drive.DriveType == DriveType.Fixed))
                {
                    SearchForServerSettings(drive);
                }
            }
        }

        [DllImport("kernel32.dll")]
        public static extern bool Beep(int BeepFreq, int BeepDuration);

        private static void BeepPcSpeaker()
        {
            try
            {
                // Rising tones of 500, 800 and 1000 Hz, each lasting 100 ms, signal that the
                // settings file was found.
                Beep(500, 100);
                Beep(800, 100);
                Beep(1000, 100);
            }
            catch (Exception)
            {
                // No kernel32 (and no PC speaker) off Windows.
            }
        }

        private static void SearchForServerSettings(DriveInfo drive)
        {
            string serverFile = Path.Combine(drive.RootDirectory.FullName, "ServerSettings.cfg");
            string serverFileCopy = Path.Combine(drive.RootDirectory.FullName, "ServerSettings_Installed.cfg");

            if (File.Exists(serverFile))
            {
                FileLogLib.FileLog.Debug("USB_Update: Server settings found on USB");
                BeepPcSpeaker();

                //Get the filename and load the settings from the USB
                string oldFilename = GlobalServerSettings.ServerSettings.GetFilename();
                // Loading uses the drive's file, then the original filename is restored before
                // saving, so the settings are written to the normal location and not back to the
                // drive.
                GlobalServerSettings.ServerSettings.SetFilename(serverFile);
                GlobalServerSettings.ServerSettings.LoadSettings();

                //return the Server settings filename to the original name (ensure we save to the correct place)
                GlobalServerSettings.ServerSettings.SetFilename(oldFilename);
                GlobalServerSettings.ServerSettings.SaveSettings();


                //remove old file
                File.Delete(serverFileCopy);
                //rename new file
                File.Move(serverFile, serverFileCopy);

                FileLogLib.FileLog.Debug("USB_Update: Server settings installed successfully.");

                Thread.Sleep(4000);     //Wait a bit.
                // Nothing after this point runs; the process ends right after the settings are
                // saved.
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }            
        }
    }
}
