namespace SayTunes
{
    /// <summary>
    /// Interface for tracks that can be put into heirarchy of folders, genre, year, artists, and albums.
    /// </summary>
    interface ITrackNode
    {
        /// <summary>
        /// Year is a string, not a number, so an empty or non-numeric year can still appear in the
        /// hierarchy.
        /// </summary>
        string Genre { get; }
        string Artist { get; }
        string Album { get; }
        string Year { get; }
        string Name { get; }
        string LocalPath { get; }
    }
}
