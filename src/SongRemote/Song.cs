using System.Collections.Generic;

namespace SongRemote
{
    /// <summary>
    /// A song file, storePath\Songs\&lt;songguid&gt;.xml, read with XmlSerializer.
    /// background and audio are file names in Utility.mediaPath.
    /// </summary>
    public class Song
    {
        public string songguid;
        public string background;
        public string audio;
        public List<Page> pages = new List<Page>();

        public class Page
        {
            public string pagetext;
        }
    }
}
