/*
 * Builds in-memory indexes of an iTunes music library from two sources and answers lookups on
 * them. ITunesTrackTable walks the live library over COM once, in its constructor. It wraps each
 * track in an ITunesTrackInfo snapshot and files it by name, ID key, artist and album, and it
 * files user playlists by name. ITunesXmlLib instead loads the library's XML plist file, finds its
 * Tracks dictionary and turns each entry into an ITunesXmlLibTrackNode, indexed by genre, artist,
 * album and decade with case-insensitive keys. All indexes are filled during construction and
 * nothing in these classes changes them afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using iTunesLib;
using PriroRix;
using SayTunes;
using SayTunes.UI;
using SayTunes.Voice;

namespace SayTunes
{
    class ITunesTrackTable
    {
        List<ITunesTrackInfo> allTracks;
        /// <summary>
        /// Keyed by the string from TrackIDKey: track 12 with database ID 3456 gives "12-3456".
        /// </summary>
        Hashtable trackIDToTrackTable;
        /// <summary>
        /// Keyed by track name; tracks sharing a name overwrite each other, so the last one
        /// enumerated wins.
        /// </summary>
        Hashtable nameToTrackTable;
        /// <summary>
        /// Maps an artist string to the list of its tracks in library order; these keys compare
        /// case-sensitively, so "Abba" and "ABBA" are separate entries.
        /// </summary>
        Hashtable artistToTracksTable;
        Hashtable albumToTracksTable;
        /// <summary>
        /// Holds only user playlists, keyed by name; a later playlist with the same name replaces
        /// the earlier one.
        /// </summary>
        Hashtable playlistToPlaylistInfoTable;

        internal ITunesTrackTable(iTunesApp app)
        {
            allTracks = new List<ITunesTrackInfo>();
            trackIDToTrackTable = new Hashtable();
            nameToTrackTable = new Hashtable();
            artistToTracksTable = new Hashtable();
            albumToTracksTable = new Hashtable();
            playlistToPlaylistInfoTable = new Hashtable();

            // Single pass over the whole library: every track goes into allTracks and the name and
            // ID tables, and into the artist and album lists only when those fields are not null.
            foreach (IITTrack track in app.LibraryPlaylist.Tracks)
            {
                ITunesTrackInfo tInfo = new ITunesTrackInfo(track);

                allTracks.Add(tInfo);
                nameToTrackTable[tInfo.Name] = tInfo;
                trackIDToTrackTable[tInfo.TrackIDKey] = tInfo;

                // Artist is read from the COM track rather than from tInfo; a null artist leaves
                // the track out of every artist list.
                string artist = track.Artist;
                if (artist != null)
                {
                    // Get-or-create: the first track of an artist creates its list, and later
                    // tracks append to it.
                    List<ITunesTrackInfo> artistList = (List<ITunesTrackInfo>)artistToTracksTable[artist];
                    if (artistList == null)
                    {
                        artistList = new List<ITunesTrackInfo>();
                        artistToTracksTable[artist] = artistList;
                    }
                    artistList.Add(tInfo);
                }

                // Same get-or-create grouping as for artists, keyed by the album text.
                string album = track.Album;
                if (album != null)
                {
                    List<ITunesTrackInfo> albumList = (List<ITunesTrackInfo>)albumToTracksTable[album];
                    if (albumList == null)
                    {
                        albumList = new List<ITunesTrackInfo>();
                        albumToTracksTable[album] = albumList;
                    }
                    albumList.Add(tInfo);
                }            
            }

            // Playlists are read after tracks; only ITPlaylistKindUser playlists are kept, so the
            // library and other non-user playlists are not offered.
            foreach (IITPlaylist playlist in app.LibrarySource.Playlists)
            {
                if (playlist.Kind == ITPlaylistKind.ITPlaylistKindUser)
                    playlistToPlaylistInfoTable[playlist.Name] = new ITunesPlaylistInfo(playlist);
            }
        }

        /// <summary>
        /// Returns the internal list itself, not a copy, so changes a caller makes show up in this
        /// table.
        /// </summary>
        public ICollection<ITunesTrackInfo> GetAllTracks()
        {
            return allTracks;
        }

        /// <summary>
        /// Copies the artist keys into a new array whose order follows Hashtable enumeration, not
        /// library order.
        /// </summary>
        public string[] GetAllArtists()
        {
            ICollection keys = artistToTracksTable.Keys;
            string[] array = new string[keys.Count];
            keys.CopyTo(array, 0);
            return array;
        }

        /// <summary>
        /// Same copy as GetAllArtists, over the album keys.
        /// </summary>
        public string[] GetAllAlbums()
        {
            ICollection keys = albumToTracksTable.Keys;
            string[] array = new string[keys.Count];
            keys.CopyTo(array, 0);
            return array;
        }

        public string[] GetAllPlaylists()
        {
            ICollection keys = playlistToPlaylistInfoTable.Keys;
            string[] array = new string[keys.Count];
            keys.CopyTo(array, 0);
            return array;
        }

        /// <summary>
        /// Exact, case-sensitive name lookup; returns null when no track has the name, and the
        /// last-indexed track when several do.
        /// </summary>
        public ITunesTrackInfo GetTrackInfoByName(string name)
        {
            return (ITunesTrackInfo)nameToTrackTable[name];
        }

        /// <summary>
        /// Returns a copy of the artist's list so callers cannot change the index; an unknown
        /// artist gives an empty array rather than null.
        /// </summary>
        public ITunesTrackInfo[] GetTrackInfosForArtist(string artist)
        {
            List<ITunesTrackInfo> list = (List<ITunesTrackInfo>)artistToTracksTable[artist];
            if (list != null)
                return list.ToArray();

            return new ITunesTrackInfo[0];
        }

        /// <summary>
        /// Same as GetTrackInfosForArtist but keyed by album.
        /// </summary>
        public ITunesTrackInfo[] GetTrackInfosForAlbum(string album)
        {
            List<ITunesTrackInfo> list = (List<ITunesTrackInfo>)albumToTracksTable[album];
            if (list != null)
                return list.ToArray();

            return new ITunesTrackInfo[0];
        }

        /// <summary>
        /// Returns null for a name that is not a user playlist.
        /// </summary>
        public ITunesPlaylistInfo GetPlaylistInfoForPlaylist(string playlist)
        {
            return (ITunesPlaylistInfo)playlistToPlaylistInfoTable[playlist];
        }
    }

    /// <summary>
    /// Snapshot of a COM track's identifying fields, copied at construction; TrackID and
    /// TrackDatabaseID together are what the voice commands pass to GetITObjectByID to fetch the
    /// live track again.
    /// </summary>
    public class ITunesTrackInfo
    {
        int trackID;
        int trackDatabaseID;
        string name;
        string artist;
        string album;

        public ITunesTrackInfo(IITTrack track)
        {
            this.trackID = track.trackID;
            this.trackDatabaseID = track.TrackDatabaseID;
            this.name = track.Name;
            this.artist = track.Artist;
            this.album = track.Album;
        }

        /// <summary>
        /// Builds the same "trackID-databaseID" text as TrackIDKey directly from a COM track, so a
        /// live track can be matched against that key without wrapping it first.
        /// </summary>
        public static string GetTrackIDKey(IITTrack track)
        {
            return track.trackID.ToString() + "-" + track.TrackDatabaseID.ToString();
        }

        public string TrackIDKey
        {
            get { return this.TrackID.ToString() + "-" + this.TrackDatabaseID.ToString(); }
        }

        public int TrackID
        {
            get { return this.trackID; }
        }

        public int TrackDatabaseID
        {
            get { return this.trackDatabaseID; }
        }

        public string Name
        {
            get { return this.name; }
        }

        public string Artist
        {
            get { return this.artist; }
        }

        public string Album
        {
            get { return this.album; }
        }
    }

    /// <summary>
    /// Keeps a playlist's name and numeric ID; ITunesPlaylistVoiceCommand matches on the ID to find
    /// the live playlist.
    /// </summary>
    public class ITunesPlaylistInfo
    {
        string name;
        int playlistID;

        public ITunesPlaylistInfo(IITPlaylist playlist)
        {
            this.name = playlist.Name;
            this.playlistID = playlist.playlistID;
        }

        public string Name
        {
            get { return this.name; }
        }

        public int PlaylistID
        {
            get { return this.playlistID; }
        }
    }


    class ITunesXmlLib
    {
        private XmlDocument xml;
        /// <summary>
        /// The dict value under the root's "Tracks" key; its children alternate between a key
        /// element holding a track ID and a dict holding that track's fields.
        /// </summary>
        private XmlNode tracksNode;

        /// <summary>
        /// Keyed by the track ID text taken from the XML key element.
        /// </summary>
        private Hashtable trackIDToTrackMapping;
        /// <summary>
        /// These four tables use case-insensitive hashing and comparison, so "Rock" and "rock"
        /// share one list, stored under whichever spelling came first.
        /// </summary>
        private Hashtable genreToTrackMapping;
        private Hashtable artistToTrackMapping;
        private Hashtable albumToTrackMapping;
        /// <summary>
        /// Keys are decade labels such as "1980s", built in ProcessAllTrackNodes.
        /// </summary>
        private Hashtable decadeToTrackMapping;

        internal ITunesXmlLib()
        {
            // The file is expected at My Music\iTunes\iTunes Music Library.xml; if it is missing,
            // an error box is shown and an exception is thrown, so no partly built object is
            // returned.
            string iTunesMusicLibraryPath = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
            iTunesMusicLibraryPath += "\\iTunes\\iTunes Music Library.xml";

            if (!File.Exists(iTunesMusicLibraryPath))
            {
                MessageBox.Show("The iTunes Music Library could not be found at the following path: \r\n\r\n" +
                    iTunesMusicLibraryPath, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                throw new Exception("iTunes Music Library.xml not found.");
            }

            xml = new XmlDocument();
            // With no resolver, loading does not fetch external resources such as a DTD.
            xml.XmlResolver = null;
            // Each loading stage shows the user an error box with the exception text, then
            // rethrows the same exception to the caller.
            try
            {
                xml.Load(iTunesMusicLibraryPath);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to parse XML in iTunes Music Library.xml: \r\n\r\n" +
                    ex.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                throw;
            }

            XmlNode dictNode = null;
            try
            {
                dictNode = xml.SelectSingleNode("/plist/dict");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to find root dictonary in iTunes Music Library.xml \r\n\r\n" +
                    ex.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                throw;
            }

            this.tracksNode = FindDictNode(dictNode, "Tracks");
            // The tables must exist before ProcessAllTrackNodes runs, since it fills them.
            this.trackIDToTrackMapping = new Hashtable();
            this.genreToTrackMapping = new Hashtable(new CaseInsensitiveHashCodeProvider(), new CaseInsensitiveComparer());
            this.artistToTrackMapping = new Hashtable(new CaseInsensitiveHashCodeProvider(), new CaseInsensitiveComparer());
            this.albumToTrackMapping = new Hashtable(new CaseInsensitiveHashCodeProvider(), new CaseInsensitiveComparer());
            this.decadeToTrackMapping = new Hashtable(new CaseInsensitiveHashCodeProvider(), new CaseInsensitiveComparer());

            try
            {
                ProcessAllTrackNodes();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to parse track nodes in iTunes Music Library.xml: \r\n\r\n" +
                    ex.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                
                throw;
            }
        }

        /// <summary>
        /// Plist dictionaries store each entry as a key element followed by its value element. This
        /// returns the sibling after the first key whose text matches exactly, or null if none
        /// does: for &lt;key&gt;Tracks&lt;/key&gt;&lt;dict&gt;…&lt;/dict&gt; and "Tracks" it
        /// returns that dict.
        /// </summary>
        internal static XmlNode FindDictNode(XmlNode node, string key)
        {
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name == "key" && child.InnerText == key)
                    return child.NextSibling;
            }

            return null;
        }

        /// <summary>
        /// Returns the list stored under key, adding an empty one first if absent; in the
        /// case-insensitive tables, keys differing only in case get the same list.
        /// </summary>
        ArrayList GetOrCreateListForKey(Hashtable table, string key)
        {
            ArrayList result = (ArrayList)table[key];
            if (result == null)
            {
                result = new ArrayList();
                table[key] = result;
            }

            return result;
        }

        private void ProcessAllTrackNodes()
        {
            // Only key elements are handled. Each key's text is the track ID and its next sibling
            // is that track's dict, so the continue skips the dict elements themselves.
            foreach (XmlNode node in this.tracksNode)
            {
                if (node.Name != "key")
                {
                    continue;
                }

                string trackID = node.InnerText;
                XmlNode trackNode = node.NextSibling;

                ITunesXmlLibTrackNode track = new ITunesXmlLibTrackNode(trackNode);
                // A repeated track ID replaces the earlier entry here, while the group lists below
                // keep both nodes.
                this.trackIDToTrackMapping[trackID] = track;

                if (track.Genre != null)
                    GetOrCreateListForKey(this.genreToTrackMapping, track.Genre).Add(track);

                if (track.Artist != null)
                    GetOrCreateListForKey(this.artistToTrackMapping, track.Artist).Add(track);

                if (track.Album != null)
                    GetOrCreateListForKey(this.albumToTrackMapping, track.Album).Add(track);

                // A four-character year becomes its decade by keeping the first three characters:
                // "1987" gives "198" + "0s" = "1980s". Other non-empty values, such as "87", are
                // used unchanged as their own key, and missing or empty years are not grouped.
                string decade = track.Year;
                if (decade != null && decade.Length > 0)
                {
                    if (decade.Length == 4)
                        decade = decade.Substring(0, 3) + "0s";

                    GetOrCreateListForKey(this.decadeToTrackMapping, decade).Add(track);
                }
            }
        }

        /// <summary>
        /// Looks up by the COM track's TrackDatabaseID as decimal text, so a node is found only
        /// when the XML key equals that number; otherwise it returns null.
        /// </summary>
        internal ITunesXmlLibTrackNode GetTrackNode(IITTrack track)
        {
            string key = track.TrackDatabaseID.ToString();

            return (ITunesXmlLibTrackNode)trackIDToTrackMapping[key];
        }

        /// <summary>
        /// Copies the group names for Genre, Artist, Album or Decade into a new string array, in
        /// Hashtable order.
        /// </summary>
        internal string[] GetKeyList(TrackProperty key)
        {
            ArrayList retval = null;

            switch (key)
            {
                case TrackProperty.Genre:
                    retval = new ArrayList(this.genreToTrackMapping.Keys);
                    break;
                case TrackProperty.Artist:
                    retval = new ArrayList(this.artistToTrackMapping.Keys);
                    break;
                case TrackProperty.Album:
                    retval = new ArrayList(this.albumToTrackMapping.Keys);
                    break;
                case TrackProperty.Decade:
                    retval = new ArrayList(this.decadeToTrackMapping.Keys);
                    break;
            }

            return (string[])retval.ToArray(typeof(string));
        }

        /// <summary>
        /// Case-insensitive lookup of one group: Decade with "1980S" finds the "1980s" list. An
        /// unknown value gives an empty array, not null.
        /// </summary>
        internal ITunesXmlLibTrackNode[] GetTracksByKey(TrackProperty key, string keyValue)
        {
            ArrayList retval = null;

            switch (key)
            {
                case TrackProperty.Genre:
                    retval = (ArrayList)this.genreToTrackMapping[keyValue];
                    break;
                case TrackProperty.Artist:
                    retval = (ArrayList)this.artistToTrackMapping[keyValue];
                    break;
                case TrackProperty.Album:
                    retval = (ArrayList)this.albumToTrackMapping[keyValue];
                    break;
                case TrackProperty.Decade:
                    retval = (ArrayList)this.decadeToTrackMapping[keyValue];
                    break;
            }

            if (retval == null)
                return new ITunesXmlLibTrackNode[0];

            return (ITunesXmlLibTrackNode[])retval.ToArray(typeof(ITunesXmlLibTrackNode));
        }

        /// <summary>
        /// Collects each indexed node, one per distinct track ID, in Hashtable order rather than
        /// file order.
        /// </summary>
        internal ITunesXmlLibTrackNode[] GetAllTracks()
        {
            List<ITunesXmlLibTrackNode> allTracks = new List<ITunesXmlLibTrackNode>();

            foreach (ITunesXmlLibTrackNode track in this.trackIDToTrackMapping.Values)
            {
                allTracks.Add(track);
            }

            return allTracks.ToArray();
        }
    }

    /// <summary>
    /// Parses one track's plist dict into strings at construction; only the keys Genre, Artist,
    /// Album, Year, Name and Location are read, and other keys are ignored.
    /// </summary>
    internal class ITunesXmlLibTrackNode : ITrackNode
    {
        private XmlNode node;
        private string genre = null;
        private string artist = null;
        private string album = null;
        private string year = null;
        private string name = null;
        private string localPath = null;
        private string fileExtension = null;

        internal ITunesXmlLibTrackNode(XmlNode node)
        {
            this.node = node;

            // Walks the key elements and takes each value from the next sibling. Values are
            // trimmed, a key that appears twice keeps its last value, and fields whose key is
            // absent stay null.
            foreach (XmlNode child in this.node)
            {
                if (child.Name != "key")
                    continue;

                string key = child.InnerText.Trim();

                switch (key)
                {
                    case "Genre":
                        this.genre = child.NextSibling.InnerText.Trim();
                        break;
                    case "Artist":
                        this.artist = child.NextSibling.InnerText.Trim();
                        break;
                    case "Album":
                        this.album = child.NextSibling.InnerText.Trim();
                        break;
                    case "Year":
                        this.year = child.NextSibling.InnerText.Trim();
                        break;
                    case "Name":
                        this.name = child.NextSibling.InnerText.Trim();
                        break;
                    case "Location":
                        // Location holds a file URL; ParseLocalPath turns it into a Windows path,
                        // or into null for other forms.
                        this.localPath = ParseLocalPath(child.NextSibling.InnerText.Trim());
                        break;
                }
            }

            // Path.GetExtension can throw for paths with invalid characters; any exception is
            // swallowed and fileExtension stays null.
            try
            {
                if (this.localPath != null)
                    this.fileExtension = Path.GetExtension(this.localPath);
            }
            catch
            {
            }
        }

        private string ParseLocalPath(string path)
        {
            if (path.StartsWith("file://localhost/"))
            {
                path = path.Replace("+", "%" + 0x2B.ToString("x"));
                path = System.Web.HttpUtility.UrlDecode(path);
                path = path.Substring("file://localhost/".Length);
                path = path.Replace("/", "\\");

                if (path.EndsWith("\\"))
                    path = path.Substring(0, path.Length - 1);

                return path;
            }

            return null;
        }

        #region ITrackNode Members

        public string Genre
        {
            get { return this.genre; }
        }

        public string Artist
        {
            get { return this.artist; }
        }

        public string Album
        {
            get { return this.album; }
        }

        public string Year
        {
            get { return this.year; }
        }

        public string Name
        {
            get { return this.name; }
        }

        public string LocalPath
        {
            get { return this.localPath; }
        }

        #endregion
    }
}
