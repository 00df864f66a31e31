/*
 * Runs a small HTTP server for the remote control. The constructor starts listening and hands
 * requests to one background thread, which answers them one at a time. Each request's path picks a
 * song method, and that method's result and page flags go back as the response body. Dispose
 * closes the listener, which ends that thread.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Threading;

namespace SongRemote
{
    /// <summary>
    /// The remote control's way in: serves /start, /next, /back, /stop and /close on
    /// http://+:LISTENPORT/ and calls the matching song method of the main window.
    /// </summary>
    public class NetworkListener : IDisposable
    {
        private readonly MainWindow m;
        private readonly HttpListener listener = new HttpListener();

        public NetworkListener(MainWindow m)
        {
            this.m = m;

            // If adding the prefix or starting fails, the error is only logged and no thread is
            // started, so the object stays idle.
            try
            {
                // The same prefix that MainWindow.SetHttp reserves for the Users group.
                listener.Prefixes.Add($"http://+:{Utility.LISTENPORT}/");
                listener.Start();

                new Thread(new ThreadStart(this.Listen)) { IsBackground = true }.Start();
            }
            catch (Exception e)
            {
                Utility.HandleException(e);
            }
        }

        private void Listen()
        {
            // Dispose stops the listener, which ends GetContext with an exception and this loop.
            while (listener.IsListening)
            {
                try
                {
                    Answer(listener.GetContext());
                }
                catch (Exception e)
                {
                    // Only errors raised while still listening are logged, so the one from
                    // shutting down is not, and a failed request does not end the loop.
                    if (listener.IsListening)
                        Utility.HandleException(e);
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            NameValueCollection query = context.Request.QueryString;
            string guid = query["guid"];
            bool result, backpage, nextpage;
            string pageFlags = String.Empty;

            // Lower-casing lets /Start or /NEXT match; a missing guid or flag reaches the song
            // method as null.
            switch (context.Request.Url.AbsolutePath.ToLowerInvariant())
            {
                case "/start":
                    result = m.SongStart(guid, IsOn(query["audio"]), IsOn(query["video"]), IsOn(query["lyrics"]), out nextpage);
                    pageFlags = PageFlag("nextpage", nextpage);
                    break;
                case "/next":
                    result = m.SongNext(guid, out backpage, out nextpage);
                    pageFlags = PageFlag("backpage", backpage) + PageFlag("nextpage", nextpage);
                    break;
                case "/back":
                    result = m.SongBack(guid, out backpage, out nextpage);
                    pageFlags = PageFlag("backpage", backpage) + PageFlag("nextpage", nextpage);
                    break;
                case "/stop":
                    result = m.SongStop();
                    break;
                case "/close":
                    result = m.CloseApp();
                    break;
                // Any other path answers 404 with the FAIL body and no page flags.
                default:
                    context.Response.StatusCode = 404;
                    result = false;
                    break;
            }

            // The body is the OK or FAIL word, then any flags; for example, a /next that can go
            // both ways gives OK\nbackpage=true\nnextpage=true. Disposing the stream ends the
            // response.
            using (Stream output = context.Response.OutputStream)
            {
                output.WriteBool(result);
                output.WriteString(pageFlags);
            }
        }

        // audio, video and lyrics are on unless the request gives them as false.
        private static bool IsOn(string value)
        {
            return !String.Equals(value, "false", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The leading newline puts each flag on its own line after the result word.
        /// </summary>
        private static string PageFlag(string name, bool value)
        {
            return String.Format("\n{0}={1}", name, value ? "true" : "false");
        }

        public void Dispose()
        {
            try
            {
                listener.Close();
            }
            catch (Exception e)
            {
                Utility.HandleException(e);
            }
        }
    }
}
