/*
 * A named file suffix; ToString gives the name shown in lists.
 */
namespace DownloadArchivedMags
{
    public class FileFormat
    {
        public string FormatName;
        public string Suffix;

        public override string ToString()
        {
            return FormatName;
        }
    }
}
