/*
 * Turns library entries and transport actions into IVoiceCommand objects that drive iTunes over
 * COM. ITunesManager lazily creates one shared iTunesAppClass, which every command here uses, and
 * supplies a freshly emptied "SayTunes Playlist" for the commands that play a group of tracks.
 * Track, artist, album and playlist commands hold snapshots taken earlier and re-resolve them to
 * live iTunes objects by ID when executed. In trial mode they first refuse names that do not start
 * with a letter from a to l. The control and now-playing commands act directly on the application
 * object.
 */
using System;
using iTunesLib;
using PriroRix;
using SayTunes;
using SayTunes.UI;

namespace SayTunes.Voice
{
    public class ITunesManager
    {
        private static object s_syncObject = new object();
        private static iTunesAppClass s_application;

        /// <summary>
        /// Double-checked lazy creation: the lock is taken only while no instance exists, and the
        /// second null test stops two threads that both passed the first test from creating two
        /// application objects.
        /// </summary>
        public static iTunesAppClass Application
        {
            get
            {
                if (s_application == null)
                {
                    lock (s_syncObject)
                    {
                        if (s_application == null)
                        {                        
                            s_application = new iTunesAppClass();
                        }
                    }
                }

                return s_application;
            }
        }

        /// <summary>
        /// Deletes the first playlist named "SayTunes Playlist", if there is one, then creates a
        /// new playlist under that name, so each call discards whatever the previous group command
        /// queued. The cast assumes the matching playlist is a user playlist.
        /// </summary>
        public static IITUserPlaylist GetBlankPlaylistForControl()
        {
            iTunesAppClass app = Application;

            //
            // See if the SayTunes Playlist already exists
            //
            IITUserPlaylist playlist = null;
            foreach (IITPlaylist p in app.LibrarySource.Playlists)
            {
                if (p.Name == "SayTunes Playlist")
                {
                    playlist = (IITUserPlaylist)p;
                    break;               
                }
            }

            //
            // If the SayTunes Playlist exists, delete it
            //
            if (playlist != null)
                playlist.Delete();

            //
            // Create an empty SayTunes Playlist
            //
            playlist = (IITUserPlaylist)app.CreatePlaylist("SayTunes Playlist");

            return playlist;
        }
    }

    /// <summary>
    /// Plays one library track chosen through a stored ITunesTrackInfo.
    /// </summary>
    public class ITunesTrackVoiceCommand : IVoiceCommand
    {
        ITunesTrackInfo trackInfo;

        public ITunesTrackVoiceCommand(ITunesTrackInfo trackInfo)
        {
            this.trackInfo = trackInfo;
        }

        #region IVoiceCommand Members

        public string Description
        {
            get
            {
                return "Play \"" + this.trackInfo.Name + "\"";
            }
        }

        public void Execute()
        {
            // Trial limit: the lower-cased first character must lie from 'a' to 'l'. "Hello" gives
            // 'h' and plays, while "Yesterday" gives 'y' and "3 AM" gives '3', and both of those
            // show the trial notice instead. The artist, album and playlist commands apply the
            // same check.
            if (AppSettings.IsTrialVersion)
            {
                string name = this.trackInfo.Name.ToLowerInvariant();
                char c = name[0];

                if ((c < 'a') || (c > 'l'))
                {
                    TrialNotificationForm.ShowTrialNotification();
                    return;
                }
            }

            // The stored TrackID and TrackDatabaseID are combined with the library playlist's
            // source and playlist IDs to fetch the current COM track object.
            iTunesAppClass app = ITunesManager.Application;
            int sourceID = app.LibraryPlaylist.sourceID;
            int playlistID = app.LibraryPlaylist.playlistID;

            IITTrack track = (IITTrack)app.GetITObjectByID(sourceID, playlistID,
                this.trackInfo.TrackID, this.trackInfo.TrackDatabaseID);

            // A track the lookup no longer finds is skipped.
            if (track != null)
                track.Play();
        }

        #endregion
    }

    public class ITunesArtistVoiceCommand : IVoiceCommand
    {
        ITunesTrackInfo[] trackInfos;
        string artistName;

        public ITunesArtistVoiceCommand(string artistName, ITunesTrackInfo[] trackInfos)
        {
            this.artistName = artistName;
            this.trackInfos = trackInfos;
        }

        #region IVoiceCommand Members

        public string Description
        {
            get
            {
                return "Play songs by " + artistName;
            }
        }

        public void Execute()
        {
            if (AppSettings.IsTrialVersion)
            {
                string name = this.artistName.ToLowerInvariant();
                char c = name[0];

                if ((c < 'a') || (c > 'l'))
                {
                     TrialNotificationForm.ShowTrialNotification();
                    return;
                }
            }

            iTunesAppClass app = ITunesManager.Application;

            // This must come before the loop: it deletes and recreates the control playlist, so
            // the tracks are added to an empty one.
            IITUserPlaylist playlist = ITunesManager.GetBlankPlaylistForControl();

            //
            // Add the songs by this artist
            //
            foreach (ITunesTrackInfo trackInfo in this.trackInfos)
            {
                // Each track is looked up in the main library by its stored IDs; tracks that no
                // longer resolve are left out rather than stopping the command.
                int sourceID = app.LibraryPlaylist.sourceID;
                int playlistID = app.LibraryPlaylist.playlistID;

                IITTrack track = (IITTrack)app.GetITObjectByID(sourceID, playlistID,
                    trackInfo.TrackID, trackInfo.TrackDatabaseID);

                if (track != null)
                {
                    // AddTrack takes its argument by ref as object, so the track is first held in
                    // an object local.
                    object refTrack = track;
                    playlist.AddTrack(ref refTrack);
                }
            }

            //
            // At this point, we've created and populated our playlist
            //
            playlist.PlayFirstTrack();
        }

        #endregion
    }

    /// <summary>
    /// Same flow as the artist command, with the trial check and description based on the album
    /// name.
    /// </summary>
    public class ITunesAlbumVoiceCommand : IVoiceCommand
    {
        ITunesTrackInfo[] trackInfos;
        string albumName;

        public ITunesAlbumVoiceCommand(string albumName, ITunesTrackInfo[] trackInfos)
        {
            this.albumName = albumName;
            this.trackInfos = trackInfos;
        }

        #region IVoiceCommand Members

        public string Description
        {
            get { return "Play album \"" + albumName + "\""; }
        }

        public void Execute()
        {
            if (AppSettings.IsTrialVersion)
            {
                string name = this.albumName.ToLowerInvariant();
                char c = name[0];

                if ((c < 'a') || (c > 'l'))
                {
                    TrialNotificationForm.ShowTrialNotification();    
                    return;
                }
            }

            iTunesAppClass app = ITunesManager.Application;

            IITUserPlaylist playlist = ITunesManager.GetBlankPlaylistForControl();

            //
            // Add the songs on this album
            //
            foreach (ITunesTrackInfo trackInfo in this.trackInfos)
            {
                int sourceID = app.LibraryPlaylist.sourceID;
                int playlistID = app.LibraryPlaylist.playlistID;

                IITTrack track = (IITTrack)app.GetITObjectByID(sourceID, playlistID,
                    trackInfo.TrackID, trackInfo.TrackDatabaseID);

                if (track != null)
                {
                    object refTrack = track;
                    playlist.AddTrack(ref refTrack);
                }
            }

            //
            // At this point, we've created and populated our playlist
            //
            playlist.PlayFirstTrack();
        }

        #endregion
    }

    /// <summary>
    /// Plays an existing playlist found by the ID captured in ITunesPlaylistInfo rather than by its
    /// name.
    /// </summary>
    public class ITunesPlaylistVoiceCommand : IVoiceCommand
    {
        ITunesPlaylistInfo playlistInfo;

        public ITunesPlaylistVoiceCommand(ITunesPlaylistInfo playlistInfo)
        {
            this.playlistInfo = playlistInfo;
        }

        #region IVoiceCommand Members

        public string Description
        {
            get { return "Play playlist \"" + this.playlistInfo.Name + "\""; }
        }

        public void Execute()
        {
            if (AppSettings.IsTrialVersion)
            {
                string name = this.playlistInfo.Name.ToLowerInvariant();
                char c = name[0];

                if ((c < 'a') || (c > 'l'))
                {
                     TrialNotificationForm.ShowTrialNotification();
                    return;
                }
            }

            iTunesAppClass app = ITunesManager.Application;

            // Scans the library's playlists for the stored ID and plays the first match; if none
            // matches, nothing happens.
            foreach (IITPlaylist playlist in app.LibrarySource.Playlists)
            {
                if (playlist.playlistID == playlistInfo.PlaylistID)
                {
                    playlist.PlayFirstTrack();
                    break;
                }
            }
        }

        #endregion
    }

    //
    // Voice commands for controlling the iTunes interface.
    //

    public class ITunesControlVoiceCommand : IVoiceCommand
    {
        ITunesControlOption controlOption;

        public ITunesControlVoiceCommand(ITunesControlOption controlOption)
        {
            this.controlOption = controlOption;
        }

        #region IVoiceCommand Members

        /// <summary>
        /// Text shown for the command; an option outside the listed cases shows "unknown".
        /// </summary>
        public string Description
        {
            get
            {
                switch (controlOption)
                {
                    case ITunesControlOption.Play:
                        return "Play";
                    case ITunesControlOption.Stop:
                        return "Stop";
                    case ITunesControlOption.Pause:
                        return "Pause";
                    case ITunesControlOption.Resume:
                        return "Resume";
                    case ITunesControlOption.Next:
                        return "Next";
                    case ITunesControlOption.Previous:
                        return "Previous";
                    case ITunesControlOption.Mute:
                        return "Mute";
                    default:
                        return "unknown";
                }
            }
        }

        /// <summary>
        /// Each option maps to one application call. Mute flips the current mute state, so saying
        /// it twice restores sound, and an option outside the cases does nothing.
        /// </summary>
        public void Execute()
        {
            iTunesAppClass app = ITunesManager.Application;

            switch (controlOption)
            {
                case ITunesControlOption.Play:
                    app.Play();
                    break;
                case ITunesControlOption.Stop:
                    app.Stop();
                    break;
                case ITunesControlOption.Pause:
                    app.Pause();
                    break;
                case ITunesControlOption.Resume:
                    app.Resume();
                    break;
                case ITunesControlOption.Next:
                    app.NextTrack();
                    break;
                case ITunesControlOption.Previous:
                    app.PreviousTrack();
                    break;
                case ITunesControlOption.Mute:
                    app.Mute = !app.Mute;
                    break;
            }
        }

        #endregion
    }

    /// <summary>
    /// Reports the current track rather than acting on it: Description asks iTunes afresh on every
    /// read, and Execute does nothing.
    /// </summary>
    public class CurrentlyPlayingVoiceCommand : IVoiceCommand
    {
        #region IVoiceCommand Members

        public string Description
        {
            get
            {
                iTunesAppClass app = ITunesManager.Application;
                IITTrack track = app.CurrentTrack;

                if (track != null)
                    return "Currently Playing:\r\n\"" + track.Name + "\"\r\n" + track.Artist + "\r\n" + track.Album;

                return "<none>";
            }
        }

        public void Execute()
        {
        }

        #endregion
    }
}
