using System;
using System.Net;

namespace DownloadArchivedMags
{
    /// <summary>
    /// WebClient whose requests wait up to 30 minutes (30*60*1000 ms) before timing out, instead of
    /// the default.
    /// </summary>
    class PatientWebClient : WebClient
    {
        //https://stackoverflow.com/a/13748141

        protected override WebRequest GetWebRequest(Uri uri)
        {
            WebRequest w = base.GetWebRequest(uri);
            w.Timeout = 30*60*1000; // Sometimes it takes a long time to download some of these. 
            return w;
        }
    }
}
