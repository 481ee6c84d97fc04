/*
 * Downloads one music file into a temp file, then files it under the target directory using the
 * album and song names from its ID3v1 tag. DoDownloadMusicTrack gives its SyncMonitor slot back in
 * a finally block, so success and failure both release it. CopyOverFile uses IsWithinFolder to
 * refuse album names that would place the file outside the collection's folder.
 */
using System;
using System.IO;
using Id3Lib;

namespace DownloadArchivedMags
{
    internal class MusicTrack
    {
        internal string Url { get; private set; }
        internal MagCollection Collection { get; private set; }

        public MusicTrack(string Url,
                          MagCollection Collection)
        {
            this.Url = Url;
            this.Collection = Collection;
        }

        internal void DoDownloadMusicTrack()
        {
            // GetTempFileName creates an empty file, which DownloadFile then overwrites.
            string TempFile = Path.GetTempFileName();

            try
            {
                g.Note($"About to download music file: {this.Url}", g.MsgLevel.Always);
                using (PatientWebClient wc = new PatientWebClient())
                {
                    wc.DownloadFile(this.Url, TempFile);
                }
                g.Note($"Finished download for {this.Url}", g.MsgLevel.Always);
                // Reached only after a complete download; if DownloadFile throws, the copy is
                // skipped.
                this.CopyOverFile(TempFile);
            }
            catch (Exception e)
            {
                g.Note($"Error: {e.Message} -- Can't download music file {this.Url} for {this.Collection.MagName}", 
                       g.MsgLevel.Always);
                return;
            }
            finally
            {
                g.SyncMon.Release($"Finished downloading {this.Url}");
            }
         }
        private void CopyOverFile(String Filename)
        {
            string ToPath = null;
            try
            {
                var tag = new Id3Lib.ID3v1();
                using (var fs = new System.IO.FileStream(Filename, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    // Only the ID3v1 tag is read; its Album and Song fields supply the folder and
                    // file names.
                    tag.Deserialize(fs);
                }
                string CollectionPath = Path.Combine(g.Parms.TargetDirectory, this.Collection.MagName);
                // An empty album gives the collection folder itself, while a rooted album or one
                // containing ".." can point elsewhere, which the check below rejects.
                string BasePath = Path.Combine(CollectionPath, tag.Album);
                if (!IsWithinFolder(CollectionPath, BasePath))
                {
                    g.Note($"Album name \"{tag.Album}\" in {this.Url} is not a valid folder name. Skipping...", g.MsgLevel.Always);
                    File.Delete(Filename);
                    return;
                }
                Directory.CreateDirectory(BasePath);
                // Only the song title goes through CleanupBadFilenames; the album is guarded by
                // the folder check instead.
                ToPath = Path.Combine(BasePath, g.CleanupBadFilenames(tag.Song) + ".mp3");

                // An existing file is not overwritten; the temp file is removed and the track is
                // skipped.
                if (File.Exists(ToPath))
                {
                    g.Note($"File {ToPath} exits. Skipping...", g.MsgLevel.Always);
                    File.Delete(Filename);
                    return;
                }

                g.Note($"Copying music - {this.Url} to {ToPath}", g.MsgLevel.Always);
                File.Copy(Filename, ToPath);
                try
                {
                    // A failed delete of the temp file after a good copy is ignored, so it is not
                    // reported as a copy error.
                    File.Delete(Filename);
                }
                catch
                {

                }
            }
            catch (Exception e)
            {
                g.Note($"Error: {e.Message} -- Can't copy the temp file to {ToPath}", g.MsgLevel.Always);
            }
        }
        /// <summary>
        /// Normalises both paths with GetFullPath and trims trailing separators, then accepts the
        /// folder itself or anything below it, ignoring case. The separator appended before
        /// StartsWith stops sibling folders from matching: with folder C:\T\Mag, C:\T\Mag\A passes,
        /// C:\T\Mag2 fails, and an album of ..\X resolves to C:\T\X and fails.
        /// </summary>
        private static bool IsWithinFolder(string Folder, string Candidate)
        {
            string FullFolder = Path.GetFullPath(Folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string FullCandidate = Path.GetFullPath(Candidate).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            return FullCandidate.Equals(FullFolder, StringComparison.OrdinalIgnoreCase) ||
                   FullCandidate.StartsWith(FullFolder + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }
        public override string ToString()
        {
            return "MusicTrack -- " + Url;
        }
    }
}
