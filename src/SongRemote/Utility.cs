/*
 * Keeps the program's shared state as statics: the store folders, the settings loaded from
 * config.xml and the listening port. Initialise must run first, as it sets the song and media
 * paths and loads the settings. Each Save method then changes part of the settings and rewrites
 * the whole file. HandleException appends errors to error.log in the store folder.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace SongRemote
{
    /// <summary>
    /// Settings kept in config.xml under Utility.storePath.
    /// </summary>
    public class Config
    {
        /// <summary>
        /// XmlSerializer reads and writes these public fields; a field absent from config.xml keeps
        /// its default, such as false, 0 or the server address below.
        /// </summary>
        public bool NetworkConfigured;
        public string CommunityGUID;
        public double WindowHeight;
        public double WindowWidth;
        public double WindowTop;
        public double WindowLeft;
        // Address of the community song server; it ends with '/'.
        public string ServerAddress = "http://localhost:8080/";
    }

    public static class Utility
    {
        public const int LISTENPORT = 8090;
        public const string HTTP_OK = "OK";
        /// <summary>
        /// WriteBool sends HTTP_OK or HTTP_FAIL as the answer to the remote control.
        /// </summary>
        public const string HTTP_FAIL = "FAIL";

        public static string storePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "SongRemote");
        public static string songPath;
        public static string mediaPath;

        public static Config config = new Config();

        public static bool setRightsAttempted;

        private static string ConfigFile
        {
            get { return Path.Combine(storePath, "config.xml"); }
        }

        public static void Initialise()
        {
            songPath = Path.Combine(storePath, "Songs");
            mediaPath = Path.Combine(storePath, "Media");

            Directory.CreateDirectory(storePath);
            Directory.CreateDirectory(songPath);
            Directory.CreateDirectory(mediaPath);

            // The settings are reset first, so that without a config file the defaults apply
            // rather than settings left from before. A file that fails to read throws to the
            // caller.
            config = new Config();
            if (File.Exists(ConfigFile))
            {
                XmlSerializer reader = new XmlSerializer(typeof(Config));
                using (StreamReader stream = new StreamReader(ConfigFile))
                {
                    config = (Config)reader.Deserialize(stream);
                }
            }
        }

        public static void SetNetworkConfigured()
        {
            config.NetworkConfigured = true;
            SaveConfig();
        }

        public static void SaveCommunityGUID(string communityGUID)
        {
            config.CommunityGUID = communityGUID;
            SaveConfig();
        }

        public static void SaveWindowPosition(double height, double width, double top, double left)
        {
            config.WindowHeight = height;
            config.WindowWidth = width;
            config.WindowTop = top;
            config.WindowLeft = left;
            SaveConfig();
        }

        private static void SaveConfig()
        {
            try
            {
                XmlSerializer writer = new XmlSerializer(typeof(Config));
                // StreamWriter replaces the file; a failed write is only logged, which leaves the
                // settings in memory and on disk apart.
                using (StreamWriter stream = new StreamWriter(ConfigFile))
                {
                    writer.Serialize(stream, config);
                }
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        public static void HandleException(Exception e)
        {
            try
            {
                // Creating the folder lets logging work even before Initialise, and the empty
                // catch keeps a failed write from throwing out of the handler.
                Directory.CreateDirectory(storePath);
                File.AppendAllText(Path.Combine(storePath, "error.log"), String.Format("{0:yyyy-MM-dd HH:mm:ss} {1}{2}", DateTime.Now, e, Environment.NewLine));
            }
            catch
            {
            }
        }
    }
}
