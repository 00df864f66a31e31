/*
 * Tests that a song file reads into Song with its pages in order, that .mp4 and .jpg each appear
 * only in their own extension list, and the OK or FAIL answer and the whitespace check.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using SongRemote;
using Xunit;

namespace SongRemote.Tests
{
    public class SongTests
    {
        [Fact]
        public void SongFileGivesItsPagesInOrder()
        {
            // Element names match the class and field names; the list field becomes a pages
            // element holding one Page element per entry.
            const string file = @"<Song>
  <songguid>7d1c2a90-3f4e-4b8a-9c61-2e5f0a7b8c3d</songguid>
  <background>sunrise.jpg</background>
  <audio>amazing-grace.mp3</audio>
  <pages>
    <Page><pagetext>Amazing grace, how sweet the sound</pagetext></Page>
    <Page><pagetext>I once was lost, but now am found</pagetext></Page>
  </pages>
</Song>";
            var song = (Song)new XmlSerializer(typeof(Song)).Deserialize(new StringReader(file));

            Assert.Equal("7d1c2a90-3f4e-4b8a-9c61-2e5f0a7b8c3d", song.songguid);
            // Whole sequences are compared, so a swapped or lost page fails.
            Assert.Equal(new[] { "Amazing grace, how sweet the sound", "I once was lost, but now am found" }, song.pages.Select(p => p.pagetext));
        }

        [Fact]
        public void BackgroundExtensionsAreSplitByKind()
        {
            Assert.Contains(".mp4", Extension.videoExtensions);
            Assert.DoesNotContain(".jpg", Extension.videoExtensions);
            Assert.Contains(".jpg", Extension.imageExtensions);
            Assert.DoesNotContain(".mp4", Extension.imageExtensions);
        }

        [Fact]
        public void WriteBoolAnswersOkOrFail()
        {
            var ok = new MemoryStream();
            var fail = new MemoryStream();
            ok.WriteBool(true);
            fail.WriteBool(false);

            // The answer is the bare ASCII word with no line end.
            Assert.Equal(Utility.HTTP_OK, Encoding.ASCII.GetString(ok.ToArray()));
            Assert.Equal(Utility.HTTP_FAIL, Encoding.ASCII.GetString(fail.ToArray()));
        }

        [Fact]
        public void IsNullOrWhitespace()
        {
            // Null and whitespace-only strings count as empty; text with spaces around it does
            // not.
            Assert.True(((string)null).IsNullOrWhitespace());
            Assert.True(" \t".IsNullOrWhitespace());
            Assert.False(" text ".IsNullOrWhitespace());
        }
    }
}
