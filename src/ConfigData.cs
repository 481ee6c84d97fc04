using System.Collections.Generic;

namespace DownloadArchivedMags
{
    /// <summary>
    /// Root object of the XML config file; field names become element names.
    /// </summary>
    public class ConfigData
    {
        public string TargetDirectory;

        public List<MagCollection> Mags;

        public List<FileFormat> Formats;
    }
}
