namespace Shared
{
    /// <summary>
    /// The branding file (BrandingFileSettings.cfg) that BrandingOptions reads.
    /// </summary>
    public class BrandingFileSettings : CustomSerializer.FileSettingsSerializer
    {
        public string ApplicationName = "";
        public string PartNumber = "";
        public string ApplicationIcon = "";
        public string AppDataDir = "";
    }
}
