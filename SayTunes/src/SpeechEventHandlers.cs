using System;

using SpeechLib;

namespace SayTunes
{
    /// <summary>
    /// Delegate, notifies when audio level (in percent) has changed.  Used to provide visual feedback.
    /// </summary>
    public delegate void AudioLevelEventHandler(int audioLevel);

    /// <summary>
    /// Delegate, notifies when a word (or phrase) from a grammar has been recognized.
    /// </summary>
    public delegate void WordRecognizedEventHandler(ISpeechRecoResult result);
}
