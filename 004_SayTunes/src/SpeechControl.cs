using SpeechLib;
using System.Windows.Forms;

namespace SayTunes
{
	public delegate void WordRecognizedEventHandler(SpeechLib.ISpeechRecoResult result);
	public delegate void AudioLevelEventHandler(int audioLevel);
	/// <summary>
	/// Relays recognition and audio-level callbacks from the shared SAPI context to this class's
	/// own events.
	/// </summary>
	public class SpeechControl
	{
		private SpeechLib.SpSharedRecoContext recoContext;
		private SpeechLib.ISpeechRecoGrammar grammar;

		public event WordRecognizedEventHandler WordRecognized;
		public event AudioLevelEventHandler AudioLevel;
		
		private void recoContext_AudioLevel(int StreamNumber, object StreamPosition, int AudioLevel)
		{
			// The delegate is copied before the null check, so an unsubscribe on another thread
			// between the check and the call cannot lead to a null invocation.
			AudioLevelEventHandler audioLevelEventHandler = this.AudioLevel;
			if (audioLevelEventHandler != null)
			{
				audioLevelEventHandler(AudioLevel);
			}
		}

		private void recoContext_Recognition(
			int StreamNumber,
			object StreamPosition,
			SpeechLib.SpeechRecognitionType RecognitionType,
			SpeechLib.ISpeechRecoResult Result)
		{
			WordRecognizedEventHandler wordRecognizedEventHandler = this.WordRecognized;
			if (wordRecognizedEventHandler != null)
			{
				wordRecognizedEventHandler(Result);
			}
		}
	}
}
