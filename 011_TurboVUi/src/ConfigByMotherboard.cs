/*
 * Reads the lowercased volume label of drive C and compares it with the names of the *.cfg files
 * in a relative config folder. Each file whose lowercased name appears inside that label is read
 * as CSV rows and applied as SetDeviceState or SetDeviceFxProperty commands on audio device
 * registry data. Config runs the flow: GetVolumeLabel supplies the label, LoadConfig applies one
 * file through its own RegistryAudioDeviceFile, and GetValueFromString turns a text field into a
 * byte array or an int. If any step reports a change, the logs are flushed and Explorer.Restart is
 * called after a five-second pause.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Web.Services.Protocols;

using System.IO;
using System.Diagnostics;
using Shared;
using FileLogLib;

namespace TurboVUi {
    public class ConfigByMotherboard {
        public static void Config() {
            bool changesMade = false;

            // Only OS major versions 6 and above are scanned; on older systems nothing is applied
            // and changesMade stays false.
            if (Environment.OSVersion.Version.Major >= 6) 
            {
                //Get Motherboad Name
                string MotherboardNameString = GetVolumeLabel();
                //Check Against Configs
                FileLog.Debug( "Detected Motherboard: " + MotherboardNameString );
                string[] Files;
                // The folder path is relative, so it resolves against the process's current
                // working directory, and an exception from GetFiles is not caught inside Config.
                Files = Directory.GetFiles( "config", "*.cfg" );
                foreach( string file in Files ) {
                    // This is a substring match, not equality: a label such as "asus-p8h61" would
                    // match both p8h61.cfg and asus.cfg, and each matching file is applied in the
                    // order GetFiles returns them.
                    if( MotherboardNameString.Contains( Path.GetFileNameWithoutExtension( file ).ToLower() ) ) {
                        FileLog.Debug( "Applying config file: " + file );
                        try {
                            CSVReader reader = new CSVReader( file );
                            // The |= keeps changesMade true once any file reports a change, so a
                            // later file that returns false cannot clear it.
                            changesMade |= LoadConfig( reader.Rows );
                        }
                        catch( Exception err ) {
                            // If a row throws while parsing (an unknown enum name or too few
                            // fields), LoadConfig exits before ImportToRegistry, so none of that
                            // file's rows are imported and its changes don't count; later files
                            // are still processed.
                            FileLog.Error( "Error reading config file: " + file );
                            FileLog.Error( err.ToString() );
                        }
                        //Apply Config
                    }
                }
            }
            //if the registry changed, we need to reboot the machine for those changes to take affect
            if( changesMade ) {
                //exit the program and reboot
                FileLog.Error( "Changes applied to registry. Rebooting..." );
                // Flush first so the log lines above reach disk before the pause and restart.
                FileLog.FlushAllFiles();
                Thread.Sleep( 5000 );
                Explorer.Restart();
            }
        }

        #region MotherboardFunctions
        /// <summary>
        /// The drive C volume label is the value matched against; it is lowercased because Config
        /// also lowercases the file names it compares.
        /// </summary>
        private static string GetVolumeLabel() {
            DriveInfo dinfo = new DriveInfo( "C" );
            return dinfo.VolumeLabel.ToLower();
        }

        /// <summary>
        /// Applies every row to one shared RegistryAudioDeviceFile and imports it once at the end,
        /// returning true if any setter reported a change; the command in the first field is
        /// matched case-insensitively, and empty rows or unknown commands are skipped.
        /// </summary>
        private static bool LoadConfig( CSVRow[] rows ) {
            RegistryAudioDeviceFile audioDeviceFile = new RegistryAudioDeviceFile();
            bool changesMade = false;
            foreach( CSVRow row in rows ) {
                if( row.Fields.Length > 0 ) {
                    string firstToken = row.Fields[ 0 ].ToLower();
                    if( firstToken == "SetDeviceState".ToLower() ) {
                        // Row layout: command, DeviceType name, hardware name, line name,
                        // AudioDeviceState name; enum names are parsed case-insensitively.
                        DeviceType type = ( DeviceType )Enum.Parse( typeof( DeviceType ), row.Fields[ 1 ], true );
                        string hardware_name = row.Fields[ 2 ];
                        string line_name = row.Fields[ 3 ];
                        AudioDeviceState state = ( AudioDeviceState )Enum.Parse( typeof( AudioDeviceState ), row.Fields[ 4 ], true );
                        changesMade |= SetDeviceState( type, hardware_name, line_name, state, audioDeviceFile );
                    }
                    else if( firstToken == "SetDeviceFxProperty".ToLower() ) {
                        DeviceType type = ( DeviceType )Enum.Parse( typeof( DeviceType ), row.Fields[ 1 ], true );
                        string hardware_name = row.Fields[ 2 ];
                        string line_name = row.Fields[ 3 ];
                        string key = row.Fields[ 4 ];
                        // Field 5 holds the value: for example "hex:0A,FF" gives the byte array
                        // {10, 255}, and "3" gives the int 3.
                        object value = GetValueFromString( row.Fields[ 5 ] );
                        changesMade |= SetDeviceFxProperty( type, hardware_name, line_name, key, value, audioDeviceFile );
                    }
                }
            }
            // The import runs after all rows, even when no row changed anything.
            audioDeviceFile.ImportToRegistry();
            return changesMade;
        }

        /// <summary>
        /// Returns a byte[] for a byte: prefix (decimal entries) or a hex: prefix (hexadecimal
        /// entries), with entries separated by commas and/or spaces, and an int otherwise; an entry
        /// that won't parse or is over 255 throws out to LoadConfig.
        /// </summary>
        private static object GetValueFromString( string str ) {
            //Check for byte tags
            if( str.ToLower().StartsWith( "byte:" ) ) {
                //Trim the tag
                str = str.Replace( "byte:", "" );

                //split
                string[] split = str.Split( new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries );

                //Create a list
                List<byte> values = new List<byte>();
                foreach( string s in split ) {
                    // Example: "byte:1, 20,255" splits into "1", "20" and "255", because empty
                    // pieces between adjacent separators are dropped, giving {1, 20, 255}.
                    values.Add( byte.Parse( s.Trim() ) );
                }

                //return
                return values.ToArray();
            }
            else if( str.ToLower().StartsWith( "hex:" ) ) {
                //Trim the tag
                str = str.Replace( "hex:", "" );

                //split
                string[] split = str.Split( new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries );

                //Create a list
                List<byte> values = new List<byte>();
                foreach( string s in split ) {
                    values.Add( byte.Parse( s.Trim(), System.Globalization.NumberStyles.HexNumber ) );
                }

                //return
                return values.ToArray();
            }
            else {
                return int.Parse( str );
            }
        }

        /// <summary>
        /// A failure inside the registry call is logged with its arguments and counted as no
        /// change, so it does not abort the rest of the file the way a parse error does.
        /// </summary>
        private static bool SetDeviceState( DeviceType type, string harwareName, string lineName, AudioDeviceState state, RegistryAudioDeviceFile regFile ) {
            try {
                return regFile.SetDeviceState( type, harwareName, lineName, state );
            }
            catch( Exception err ) {
                FileLog.Error( string.Format( "SetDeviceState: {0}, {1}, {2}, {3}:  {4}", type, harwareName, lineName, state, err.Message ) );
                return false;
            }
        }

        /// <summary>
        /// Same handling as SetDeviceState: any exception is logged with all arguments, including
        /// the converted value, and the method returns false.
        /// </summary>
        private static bool SetDeviceFxProperty( DeviceType type, string harwareName, string lineName, string key, object value, RegistryAudioDeviceFile regFile ) {
            try {
                return regFile.SetDeviceFxProperty( type, harwareName, lineName, key, value );
            }
            catch( Exception err ) {
                FileLog.Error( string.Format( "SetDeviceFxProperty: {0}, {1}, {2}, {3}, {4}:  {5}", type, harwareName, lineName, key, value, err.Message ) );
                return false;
            }
        }
        #endregion
    }
}
