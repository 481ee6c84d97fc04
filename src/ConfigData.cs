using System.Collections.Generic;

namespace DownloadArchivedMags
{
    /// <summary>
    /// Root object of the XML config file; field names become element names. An element the
    /// file lacks keeps its empty value here.
    /// </summary>
    public class ConfigData
    {
        public string TargetDirectory = "";

        public List<MagCollection> Mags = new List<MagCollection>();

        public List<FileFormat> Formats = new List<FileFormat>();
    }
}
