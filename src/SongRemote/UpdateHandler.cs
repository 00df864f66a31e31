/*
 * Checks the song server for a newer program version on a background thread. When there is one, it
 * downloads the installer into the store folder and starts it. Any failure, whether network or
 * parsing, is logged and skipped.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;

namespace SongRemote
{
    /// <summary>
    /// Looks for a newer program version on the song server and starts its installer.
    /// </summary>
    public class UpdateHandler
    {
        public UpdateHandler()
        {
            new Thread(new ThreadStart(this.CheckForUpdate)) { IsBackground = true }.Start();
        }

        private void CheckForUpdate()
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    Version newest = new Version(client.DownloadString(Utility.config.ServerAddress + "version").Trim());

                    if (newest > Assembly.GetExecutingAssembly().GetName().Version)
                    {
                        string setupFile = Path.Combine(Utility.storePath, "setup.exe");
                        client.DownloadFile(Utility.config.ServerAddress + "setup.exe", setupFile);
                        Process.Start(setupFile);
                    }
                }
            }
            catch (Exception e)
            {
                Utility.HandleException(e);
            }
        }
    }
}
