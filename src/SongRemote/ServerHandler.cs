using System;
using System.IO;
using System.Net;
using System.Threading;

namespace SongRemote
{
    /// <summary>
    /// Fetches the community's songs and media from the song server and reports each projection.
    /// </summary>
    public class ServerHandler
    {
        private readonly MainWindow m;

        public ServerHandler(MainWindow m)
        {
            this.m = m;
            Refresh();
        }

        private static string CommunityAddress
        {
            get { return Utility.config.ServerAddress + Utility.config.CommunityGUID + "/"; }
        }

        public void Refresh()
        {
            new Thread(new ThreadStart(this.DownloadContent)) { IsBackground = true }.Start();
        }

        private void DownloadContent()
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    string fileList;
                    try
                    {
                        fileList = client.DownloadString(CommunityAddress);
                    }
                    catch (WebException e) when ((e.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.NotFound)
                    {
                        // The server does not know the community: ask for the ID again on the next start.
                        Utility.SaveCommunityGUID(String.Empty);
                        m.InvalidCommunityGUID();
                        return;
                    }

                    // One file a line, as Songs/<songguid>.xml or Media/<name>.
                    foreach (string file in fileList.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        string folder = file.StartsWith("Songs/") ? Utility.songPath : file.StartsWith("Media/") ? Utility.mediaPath : null;
                        if (folder == null)
                            continue;

                        string fileName = Path.Combine(folder, Path.GetFileName(file));
                        if (!File.Exists(fileName))
                            client.DownloadFile(CommunityAddress + file, fileName);
                    }
                }
            }
            catch (Exception e)
            {
                Utility.HandleException(e);
            }
        }

        public void UpdateSongProjectCount(string guid)
        {
            // Posted on its own thread so that SongStart is not held up by the server.
            new Thread(new ThreadStart(delegate ()
            {
                try
                {
                    using (WebClient client = new WebClient())
                    {
                        client.UploadString(CommunityAddress + "projected/" + guid, String.Empty);
                    }
                }
                catch (Exception e)
                {
                    Utility.HandleException(e);
                }
            })) { IsBackground = true }.Start();
        }
    }
}
