/*
 * Provides extension helpers for the remote-control window: a blank-string test, choosing the main
 * window's background from a song's media file, and writing ASCII text to a stream. Background
 * selection searches Utility.mediaPath with the song's background value, then classifies the first
 * match by its extension against two MIME-derived arrays.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SongRemote
{
    public static class Extension
    {
        /// <summary>
        /// Entries are compared with Path.GetExtension output, which includes the leading dot, so
        /// entries need the dot to match.
        /// </summary>
        public static string[] videoExtensions = MIMEType.GetVideoExtensions();
        public static string[] imageExtensions = MIMEType.GetImageExtensions();

        public static bool IsNullOrWhitespace(this string s)
        {
            if (s == null)
                return true;
            // A whitespace-only value such as "  \t" trims to empty and counts as blank.
            if (s.Trim() == String.Empty)
                return true;
            return false;
        }

        /// <summary>
        /// Set song background according to background media extension.
        /// </summary>
        /// <param name="m">The main window.</param>
        /// <param name="song">Song.</param>
        public static void SetSongBackground(this MainWindow m, Song song)
        {
            // The background value is used as a search pattern, so wildcards may match several
            // files and only the first returned is used. With no match, the window's background is
            // left unchanged.
            var bgFilePath = Directory.GetFiles(Utility.mediaPath, song.background).FirstOrDefault();
            if (bgFilePath != null)
            {
                var bgURI = new Uri(bgFilePath);
                // Extensions are matched without regard to case, as Windows file names are: ".MP4"
                // matches ".mp4".
                if (videoExtensions.Contains(Path.GetExtension(bgFilePath), StringComparer.OrdinalIgnoreCase))
                {
                    var videoDrawing = new VideoDrawing();
                    videoDrawing.Player = new MediaPlayer();
                    // This is a unit rectangle; the DrawingBrush stretches it to fill the window.
                    videoDrawing.Rect = new System.Windows.Rect(0, 0, 1, 1);
                    var tl = new MediaTimeline(bgURI);
                    tl.RepeatBehavior = System.Windows.Media.Animation.RepeatBehavior.Forever;
                    // Playback runs from the clock, and the Forever repeat behavior makes the
                    // video loop.
                    videoDrawing.Player.Clock = tl.CreateClock();
                    m.Background = new DrawingBrush(videoDrawing);
                }
                else if (imageExtensions.Contains(Path.GetExtension(bgFilePath), StringComparer.OrdinalIgnoreCase))
                {
                    var bgImage = new BitmapImage(bgURI);
                    m.Background = new ImageBrush(bgImage);
                }
                else
                    m.Background = Brushes.Black;
            }
        }

        /// <summary>
        /// Write http response message to stream.
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="success"></param>
        public static void WriteBool(this Stream stream, bool success)
        {
            WriteString(stream, success ? Utility.HTTP_OK : Utility.HTTP_FAIL);
        }

        public static void WriteString(this Stream stream, string raw)
        {
            // Encoding.ASCII turns non-ASCII characters into '?'.
            var response = Encoding.ASCII.GetBytes(raw);
            stream.Write(response, 0, response.Length);
        }
    }
}
