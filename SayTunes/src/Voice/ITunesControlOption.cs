namespace SayTunes.Voice
{
    /// <summary>
    /// Define a voice recognition command to control iTunes playback
    /// </summary>
    public enum ITunesControlOption { Play, Stop, Pause, Resume, Next, Previous, Mute }
}
