/*
 * Runs UpdateHandler against a local HTTP server that records each path asked for. The server
 * answers /version with the given number and anything else with the word installer. The test then
 * checks that setup.exe appears only when that number is newer.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SongRemote;
using Xunit;

namespace SongRemote.Tests
{
    public class UpdateHandlerTests
    {
        [Theory]
        [InlineData("1.0.0.11", true)]
        [InlineData("1.0.0.10", false)]
        public void OnlyANewerVersionIsDownloaded(string serverVersion, bool downloaded)
        {
            // NewStore comes first because Initialise replaces Utility.config, so a ServerAddress
            // set before it would be lost.
            string setupFile = Path.Combine(UtilityTests.NewStore(), "setup.exe");
            // Port 0 makes the system pick a free port, which is read and then freed for the
            // HttpListener.
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            Utility.config.ServerAddress = $"http://127.0.0.1:{((IPEndPoint)port.LocalEndpoint).Port}/";
            port.Stop();

            var served = new StringBuilder();
            using (var server = new HttpListener())
            {
                server.Prefixes.Add(Utility.config.ServerAddress);
                server.Start();
                new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            var context = server.GetContext();
                            string path = context.Request.Url.AbsolutePath;
                            // The server thread appends and the test thread reads, so both lock
                            // the builder.
                            lock (served) served.Append(path);
                            byte[] body = Encoding.ASCII.GetBytes(path == "/version" ? serverVersion : "installer");
                            context.Response.OutputStream.Write(body, 0, body.Length);
                            context.Response.Close();
                        }
                    }
                    catch (Exception)
                    {
                        // The listener was closed: the test is over.
                    }
                }) { IsBackground = true }.Start();

                new UpdateHandler();

                var clock = Stopwatch.StartNew();
                // Waits up to 10 seconds for the expected end state: the installer fetched and
                // saved, or only the version asked for.
                while (clock.Elapsed < TimeSpan.FromSeconds(10) && !(downloaded ? Served(served, "/setup.exe") && File.Exists(setupFile) : Served(served, "/version")))
                    Thread.Sleep(50);
                // Time for a wrong download to show.
                Thread.Sleep(500);
            }

            Assert.Equal(downloaded, File.Exists(setupFile));
            if (downloaded)
                Assert.Equal("installer", File.ReadAllText(setupFile));
        }

        private static bool Served(StringBuilder served, string path)
        {
            lock (served) return served.ToString().Contains(path);
        }
    }
}
