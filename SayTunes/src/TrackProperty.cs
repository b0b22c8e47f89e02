namespace SayTunes
{
    /// <summary>
    /// Defines all recognized voice properties
    /// </summary>
    enum TrackProperty { Genre, Album, Artist, Decade, Name }
}
