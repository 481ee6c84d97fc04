// Stand-in for the Id3Lib library, which no package registry serves: only the members that
// MusicTrack calls. The tag is parsed by the TagLibSharp package.
using System.IO;

namespace Id3Lib
{
    /// <summary>
    /// The ID3v1 tag: the last 128 bytes of an MP3 file.
    /// </summary>
    public class ID3v1
    {
        public string Album { get; set; }
        public string Song { get; set; }

        /// <summary>
        /// Reads the tag from the end of the stream; throws when the stream holds none.
        /// </summary>
        public void Deserialize(Stream src)
        {
            byte[] bytes = new byte[128];
            src.Seek(-bytes.Length, SeekOrigin.End);
            int read = 0;
            while (read < bytes.Length)
            {
                int n = src.Read(bytes, read, bytes.Length - read);
                if (n == 0)
                    throw new EndOfStreamException();
                read += n;
            }

            TagLib.Id3v1.Tag tag = new TagLib.Id3v1.Tag(new TagLib.ByteVector(bytes));
            Song = tag.Title;
            Album = tag.Album;
        }
    }
}
