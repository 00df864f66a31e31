/*
 * Maps the background media file extensions to MIME types and derives the video and image
 * extension lists from that one table, by the leading part of each type.
 */
using System.Collections.Generic;
using System.Linq;

namespace SongRemote
{
    /// <summary>
    /// MIME types of the background media, by lower-case file extension.
    /// </summary>
    public static class MIMEType
    {
        private static readonly Dictionary<string, string> types = new Dictionary<string, string>
        {
            { ".mp4", "video/mp4" },
            { ".wmv", "video/x-ms-wmv" },
            { ".avi", "video/x-msvideo" },
            { ".mpg", "video/mpeg" },
            { ".jpg", "image/jpeg" },
            { ".jpeg", "image/jpeg" },
            { ".png", "image/png" },
            { ".bmp", "image/bmp" },
            { ".gif", "image/gif" },
        };

        public static string[] GetVideoExtensions()
        {
            return GetExtensions("video/");
        }

        public static string[] GetImageExtensions()
        {
            return GetExtensions("image/");
        }

        /// <summary>
        /// Keeps each key whose type starts with the prefix; for "image/" that gives .jpg, .jpeg,
        /// .png, .bmp and .gif, and every call builds a new array.
        /// </summary>
        private static string[] GetExtensions(string typePrefix)
        {
            return types.Where(t => t.Value.StartsWith(typePrefix)).Select(t => t.Key).ToArray();
        }
    }
}
