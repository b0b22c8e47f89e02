// Plain stand-in for iTunes' COM interface (iTunesLib), which is not on these machines: only the
// members that SayTunes calls. It keeps a library of its own, loaded from iTunes' library file at
// its default place (My Music/iTunes/iTunes Music Library.xml, an XML property list), and says
// each change it makes (playing track, play/pause/stop, mute, playlists) on standard output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace iTunesLib
{
	public enum ITPlaylistKind
	{
		ITPlaylistKindLibrary = 1,
		ITPlaylistKindUser = 2
	}

	public interface IITTrack
	{
		string Name { get; }
		string Artist { get; }
		string Album { get; }
		int trackID { get; }
		int TrackDatabaseID { get; }
		void Play();
	}

	public interface IITTrackCollection : IEnumerable
	{
	}

	public interface IITPlaylist
	{
		string Name { get; }
		int playlistID { get; }
		int sourceID { get; }
		ITPlaylistKind Kind { get; }
		IITTrackCollection Tracks { get; }
		void PlayFirstTrack();
	}

	public interface IITUserPlaylist : IITPlaylist
	{
		IITTrack AddTrack(ref object iTrackToAdd);
		void Delete();
	}

	public interface IITPlaylistCollection : IEnumerable
	{
	}

	public interface IITSource
	{
		IITPlaylistCollection Playlists { get; }
	}

	public interface iTunesApp
	{
		IITSource LibrarySource { get; }
		IITPlaylist LibraryPlaylist { get; }
		IITTrack CurrentTrack { get; }
		bool Mute { get; set; }
		IITPlaylist CreatePlaylist(string playlistName);
		object GetITObjectByID(int sourceID, int playlistID, int trackID, int databaseID);
		void Play();
		void Stop();
		void Pause();
		void Resume();
		void NextTrack();
		void PreviousTrack();
	}

	class Collection<T> : IITTrackCollection, IITPlaylistCollection
	{
		List<T> items;

		internal Collection(List<T> items)
		{
			this.items = items;
		}

		public IEnumerator GetEnumerator()
		{
			// a copy, so the caller may delete or add while it enumerates
			return items.ToArray().GetEnumerator();
		}
	}

	class Track : IITTrack
	{
		internal iTunesAppClass App;
		internal int ID;
		internal string name, artist, album;

		public string Name { get { return name; } }
		public string Artist { get { return artist; } }
		public string Album { get { return album; } }
		public int trackID { get { return ID; } }
		public int TrackDatabaseID { get { return ID; } }

		public void Play()
		{
			App.PlayFrom(App.Library, App.Library.Items.IndexOf(this));
		}

		public override string ToString()
		{
			return "\"" + name + "\"" + (artist != null ? " by " + artist : "");
		}
	}

	class Playlist : IITUserPlaylist
	{
		internal iTunesAppClass App;
		internal List<Track> Items = new List<Track>();
		internal string name;
		internal int ID;
		internal ITPlaylistKind kind;

		public string Name { get { return name; } }
		public int playlistID { get { return ID; } }
		public int sourceID { get { return iTunesAppClass.LibrarySourceID; } }
		public ITPlaylistKind Kind { get { return kind; } }
		public IITTrackCollection Tracks { get { return new Collection<Track>(Items); } }

		public void PlayFirstTrack()
		{
			App.PlayFrom(this, 0);
		}

		public IITTrack AddTrack(ref object iTrackToAdd)
		{
			Track track = (Track)iTrackToAdd;
			Items.Add(track);
			App.Say("added " + track + " to playlist \"" + name + "\"");
			return track;
		}

		public void Delete()
		{
			App.Playlists.Remove(this);
			App.Say("deleted playlist \"" + name + "\"");
		}
	}

	public class iTunesAppClass : iTunesApp, IITSource
	{
		internal const int LibrarySourceID = 1;
		internal Playlist Library;
		internal List<Playlist> Playlists = new List<Playlist>();
		Playlist playing;
		int playingIndex = -1;
		bool isPlaying;
		bool mute;

		/// <summary>
		/// Loads the library from the library file; with no file the library is empty.
		/// </summary>
		public iTunesAppClass()
		{
			string path = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic),
				"iTunes"), "iTunes Music Library.xml");
			Library = NewPlaylist("Library", 0, ITPlaylistKind.ITPlaylistKindLibrary);
			if (!File.Exists(path))
			{
				Say("no library at " + path);
				return;
			}

			XmlDocument xml = new XmlDocument();
			xml.XmlResolver = null;
			xml.Load(path);
			Dictionary<string, XmlNode> root = ReadDict(xml.SelectSingleNode("/plist/dict"));
			Dictionary<int, Track> byID = new Dictionary<int, Track>();
			if (root.ContainsKey("Tracks"))
			{
				foreach (XmlNode trackNode in ReadDict(root["Tracks"]).Values)
				{
					Dictionary<string, XmlNode> fields = ReadDict(trackNode);
					Track track = new Track();
					track.App = this;
					track.ID = int.Parse(fields["Track ID"].InnerText);
					track.name = Text(fields, "Name");
					track.artist = Text(fields, "Artist");
					track.album = Text(fields, "Album");
					byID[track.ID] = track;
					Library.Items.Add(track);
				}
			}
			if (root.ContainsKey("Playlists"))
			{
				foreach (XmlNode playlistNode in root["Playlists"].SelectNodes("dict"))
				{
					Dictionary<string, XmlNode> fields = ReadDict(playlistNode);
					int id = int.Parse(fields["Playlist ID"].InnerText);
					if (fields.ContainsKey("Master") && fields["Master"].Name == "true")
					{
						Library.name = Text(fields, "Name");
						Library.ID = id;
						continue;
					}
					Playlist playlist = NewPlaylist(Text(fields, "Name"), id, ITPlaylistKind.ITPlaylistKindUser);
					if (fields.ContainsKey("Playlist Items"))
						foreach (XmlNode item in fields["Playlist Items"].SelectNodes("dict"))
						{
							Track track;
							if (byID.TryGetValue(int.Parse(ReadDict(item)["Track ID"].InnerText), out track))
								playlist.Items.Add(track);
						}
				}
			}
			Say("library loaded: " + Library.Items.Count + " tracks, " + (Playlists.Count - 1) + " playlists");
		}

		/// <summary>
		/// A plist dict as its keys and the value node that follows each.
		/// </summary>
		static Dictionary<string, XmlNode> ReadDict(XmlNode dict)
		{
			Dictionary<string, XmlNode> result = new Dictionary<string, XmlNode>();
			foreach (XmlNode child in dict.ChildNodes)
				if (child.Name == "key" && child.NextSibling != null)
					result[child.InnerText] = child.NextSibling;
			return result;
		}

		static string Text(Dictionary<string, XmlNode> fields, string key)
		{
			return fields.ContainsKey(key) ? fields[key].InnerText : null;
		}

		Playlist NewPlaylist(string name, int id, ITPlaylistKind kind)
		{
			Playlist playlist = new Playlist();
			playlist.App = this;
			playlist.name = name;
			playlist.ID = id;
			playlist.kind = kind;
			Playlists.Add(playlist);
			return playlist;
		}

		internal void Say(string change)
		{
			Console.WriteLine("iTunes: " + change);
		}

		internal void PlayFrom(Playlist playlist, int index)
		{
			if (index < 0 || index >= playlist.Items.Count)
				return;
			playing = playlist;
			playingIndex = index;
			isPlaying = true;
			Say("playing " + CurrentTrack);
		}

		public IITSource LibrarySource { get { return this; } }
		IITPlaylistCollection IITSource.Playlists { get { return new Collection<Playlist>(Playlists); } }
		public IITPlaylist LibraryPlaylist { get { return Library; } }

		public IITTrack CurrentTrack
		{
			get { return playing != null && playingIndex < playing.Items.Count ? playing.Items[playingIndex] : null; }
		}

		public bool Mute
		{
			get { return mute; }
			set
			{
				mute = value;
				Say(mute ? "muted" : "sound on");
			}
		}

		public IITPlaylist CreatePlaylist(string playlistName)
		{
			int id = 0;
			foreach (Playlist p in Playlists)
				id = Math.Max(id, p.ID);
			Say("created playlist \"" + playlistName + "\"");
			return NewPlaylist(playlistName, id + 1, ITPlaylistKind.ITPlaylistKindUser);
		}

		public object GetITObjectByID(int sourceID, int playlistID, int trackID, int databaseID)
		{
			foreach (Playlist playlist in Playlists)
				if (sourceID == LibrarySourceID && playlist.ID == playlistID)
					return playlist.Items.Find(delegate(Track t) { return t.ID == trackID && t.ID == databaseID; });
			return null;
		}

		/// <summary>
		/// Plays the current track, or the library's first when there is none.
		/// </summary>
		public void Play()
		{
			if (CurrentTrack == null)
				PlayFrom(Library, 0);
			else
				PlayFrom(playing, playingIndex);
		}

		public void Stop()
		{
			isPlaying = false;
			Say("stopped");
		}

		public void Pause()
		{
			if (!isPlaying)
				return;
			isPlaying = false;
			Say("paused " + CurrentTrack);
		}

		public void Resume()
		{
			if (!isPlaying && CurrentTrack != null)
				PlayFrom(playing, playingIndex);
		}

		public void NextTrack()
		{
			if (playing != null)
				PlayFrom(playing, playingIndex + 1);
		}

		public void PreviousTrack()
		{
			if (playing != null)
				PlayFrom(playing, playingIndex - 1);
		}
	}
}
