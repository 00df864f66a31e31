/*
 * Tests that settings written through Utility are read back by the next Initialise and that errors
 * append to error.log, each in a fresh store folder.
 */
using System;
using System.IO;
using SongRemote;
using Xunit;

// Utility is static: tests that change it must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SongRemote.Tests
{
    public class UtilityTests
    {
        /// <summary>
        /// Points the store at a new temp folder named by a new GUID, so that no test sees
        /// another's files or the real store, then loads defaults there.
        /// </summary>
        public static string NewStore()
        {
            Utility.storePath = Path.Combine(Path.GetTempPath(), "SongRemote.Tests", Guid.NewGuid().ToString());
            Utility.Initialise();
            return Utility.storePath;
        }

        [Fact]
        public void SettingsSurviveTheNextStart()
        {
            string store = NewStore();
            Assert.True(Directory.Exists(Path.Combine(store, "Songs")));
            Assert.True(Directory.Exists(Path.Combine(store, "Media")));
            Assert.False(Utility.config.NetworkConfigured);
            Assert.Equal("http://localhost:8080/", Utility.config.ServerAddress);

            // Each save rewrites the whole Config, so all three values must survive the later
            // writes, and the second Initialise reads them back from disk.
            Utility.SaveCommunityGUID("community-1");
            Utility.SaveWindowPosition(600, 800, 10, 20);
            Utility.SetNetworkConfigured();
            Utility.Initialise();

            Assert.True(Utility.config.NetworkConfigured);
            Assert.Equal("community-1", Utility.config.CommunityGUID);
            Assert.Equal(new[] { 600.0, 800, 10, 20 }, new[] { Utility.config.WindowHeight, Utility.config.WindowWidth, Utility.config.WindowTop, Utility.config.WindowLeft });
        }

        [Fact]
        public void HandleExceptionAppendsToErrorLog()
        {
            string log = Path.Combine(NewStore(), "error.log");

            Utility.HandleException(new InvalidOperationException("first"));
            Utility.HandleException(new InvalidOperationException("second"));

            string text = File.ReadAllText(log);
            // Both entries are kept, in call order, with the exception type in the text.
            Assert.True(text.IndexOf("first") < text.IndexOf("second"));
            Assert.Contains("InvalidOperationException", text);
        }
    }
}
