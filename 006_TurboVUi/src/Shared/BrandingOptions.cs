using System.IO;
using System.Windows.Forms;

using CustomSerializer;

namespace Shared
{
    /// <summary>
    /// Class to manage branding options
    /// </summary>
    public class BrandingOptions
    {
        /// <summary>
        /// This is the official name the application.  For example 'sms' means "Service Monitor Station".
        /// </summary>
        public string ApplicationName { get; private set; }

        /// <summary>
        /// This is the official model number of the application, to be used across all documentation and method of procedures.  
        /// During development will be changed to a 'Draft' model number.
        /// A draft model number will have 30 in place of the dash in the diagram below
        /// XX-30XX (Draft)
        /// XX-53XX (Release)
        /// </summary>
        public string PartNumber { get; private set; }


        /// <summary>
        /// Application Icon file for shortcuts, taskbars and installers.  Should be a .ico format file.
        /// </summary>
        public string ApplicationIcon { get; private set; }

        /// <summary>
        /// This is the base of the AppData folder used for files stored by common users.
        /// Common examples would be the %programdata% and %publicdocuments% directories.
        /// Typically should be the same as the ApplicationName from this file.
        /// </summary>
        public string AppDataDir { get; private set; }

        /// <summary>
        /// Reference to the desired theme of the application.
        /// </summary>
        public int ColorTheme { get; private set; }

        /// <summary>
        /// Branding is read once at construction; the setters are private, so values stay fixed
        /// afterwards.
        /// </summary>
        public BrandingOptions()
        {
            // Empty strings rather than null, so callers can use the values directly when no
            // branding file exists.
            ApplicationName = "";
            PartNumber = "";
            ApplicationIcon = "";
            AppDataDir = "";

            BrandingFileSettings newfile = new BrandingFileSettings();
            // LoadSettings runs only when the file at GetFilename exists, so with no branding file
            // every value stays empty.
            if (File.Exists(newfile.GetFilename()))
            {
                // No try block here, so an exception from LoadSettings escapes the constructor.
                newfile.LoadSettings();
                ApplicationName = newfile.ApplicationName;
                PartNumber = newfile.PartNumber;
                ApplicationIcon = newfile.ApplicationIcon;
                AppDataDir = newfile.AppDataDir;
            }
        }
    }
}
