/*
 * Listens for a fixed list of phrases through a shared SAPI recognition context. Start builds and
 * activates a one-rule grammar from the phrases and hooks two SAPI events, whose private handlers
 * pass each recognition result and audio level on to this class's own events, so nothing fires
 * before Start.
 */
using SpeechLib;
using System.Windows.Forms;

namespace SayTunes
{
	public class SpeechControl
	{
		private SpeechLib.SpSharedRecoContext recoContext;
		private SpeechLib.ISpeechRecoGrammar grammar;

		public event WordRecognizedEventHandler WordRecognized;
		public event AudioLevelEventHandler AudioLevel;

		/// <summary>
		/// Creates the shared recognition context, asks for its recognition and audio-level events
		/// and activates one rule made of the given phrases.
		/// </summary>
		public void Start(string[] phrases)
		{
			recoContext = new SpeechLib.SpSharedRecoContext();
			recoContext.Recognition += new SpeechLib._ISpeechRecoContextEvents_RecognitionEventHandler(recoContext_Recognition);
			recoContext.AudioLevel += new SpeechLib._ISpeechRecoContextEvents_AudioLevelEventHandler(recoContext_AudioLevel);
			// Only recognition and audio-level events are delivered; the audio-level handler
			// depends on SREAudioLevel being set here.
			recoContext.EventInterests = SpeechLib.SpeechRecoEvents.SRERecognition | SpeechLib.SpeechRecoEvents.SREAudioLevel;

			grammar = recoContext.CreateGrammar(0);
			SpeechLib.ISpeechGrammarRule rule = grammar.Rules.Add("Phrases",
				SpeechLib.SpeechRuleAttributes.SRATopLevel | SpeechLib.SpeechRuleAttributes.SRADynamic, 1);
			object propertyValue = "";
			foreach (string phrase in phrases)
			{
				// A null destination ends the rule after the phrase, so each phrase is one whole
				// alternative; the space separator splits multi-word phrases.
				rule.InitialState.AddWordTransition(null, phrase, " ", SpeechLib.SpeechGrammarWordType.SGLexical,
					phrase, 0, ref propertyValue, 1.0f);
			}
			// Rules are committed before the rule can be activated.
			grammar.Rules.Commit();
			grammar.CmdSetRuleState("Phrases", SpeechLib.SpeechRuleState.SGDSActive);
		}
		
		private void recoContext_AudioLevel(int StreamNumber, object StreamPosition, int AudioLevel)
		{
			// Copied to a local so a handler removed after the null check can't cause a null call.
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
