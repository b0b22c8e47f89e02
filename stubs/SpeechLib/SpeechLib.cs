// Plain stand-in for SAPI's COM automation interface (SpeechLib), which is not on these machines:
// only the members that SayTunes uses, named as SAPI names them. The microphone and the recognizer
// are the program's standard input: each line is heard as "<text>" (at full level and confidence)
// or as "<audio level> <confidence> <text>". A line raises AudioLevel with its level and, when its
// text is a phrase of an active rule (case aside), Recognition with that phrase, on the thread that
// created the context, as SAPI does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;

namespace SpeechLib
{
	public enum SpeechRecognitionType
	{
		SRTStandard = 0
	}

	[Flags]
	public enum SpeechRecoEvents
	{
		SRERecognition = 16,
		SREAudioLevel = 65536
	}

	[Flags]
	public enum SpeechRuleAttributes
	{
		SRATopLevel = 1,
		SRADynamic = 32
	}

	public enum SpeechRuleState
	{
		SGDSInactive = 0,
		SGDSActive = 1
	}

	public enum SpeechGrammarWordType
	{
		SGLexical = 1
	}

	public delegate void _ISpeechRecoContextEvents_RecognitionEventHandler(int StreamNumber, object StreamPosition,
		SpeechRecognitionType RecognitionType, ISpeechRecoResult Result);

	public delegate void _ISpeechRecoContextEvents_AudioLevelEventHandler(int StreamNumber, object StreamPosition,
		int AudioLevel);

	public interface ISpeechRecoResult
	{
		ISpeechPhraseInfo PhraseInfo { get; }
	}

	public interface ISpeechPhraseInfo
	{
		ISpeechPhraseRule Rule { get; }
		string GetText(int StartElement, int Elements, bool UseReplacements);
	}

	public interface ISpeechPhraseRule
	{
		string Name { get; }
		float EngineConfidence { get; }
	}

	public interface ISpeechRecoGrammar
	{
		ISpeechGrammarRules Rules { get; }
		void CmdSetRuleState(string Name, SpeechRuleState State);
	}

	public interface ISpeechGrammarRules
	{
		ISpeechGrammarRule Add(string RuleName, SpeechRuleAttributes Attributes, int RuleId);
		void Commit();
	}

	public interface ISpeechGrammarRule
	{
		string Name { get; }
		ISpeechGrammarRuleState InitialState { get; }
	}

	public interface ISpeechGrammarRuleState
	{
		void AddWordTransition(ISpeechGrammarRuleState DestState, string Words, string Separators,
			SpeechGrammarWordType Type, string PropertyName, int PropertyId, ref object PropertyValue, float Weight);
	}

	class RecoResult : ISpeechRecoResult, ISpeechPhraseInfo, ISpeechPhraseRule
	{
		string rule, text;
		float confidence;

		internal RecoResult(string rule, string text, float confidence)
		{
			this.rule = rule;
			this.text = text;
			this.confidence = confidence;
		}

		public ISpeechPhraseInfo PhraseInfo { get { return this; } }
		public ISpeechPhraseRule Rule { get { return this; } }
		public string Name { get { return rule; } }
		public float EngineConfidence { get { return confidence; } }

		public string GetText(int StartElement, int Elements, bool UseReplacements)
		{
			return text;
		}
	}

	class Rule : ISpeechGrammarRule, ISpeechGrammarRuleState
	{
		internal string name;
		internal bool Active;
		internal List<string> Phrases = new List<string>();

		public string Name { get { return name; } }
		public ISpeechGrammarRuleState InitialState { get { return this; } }

		public void AddWordTransition(ISpeechGrammarRuleState DestState, string Words, string Separators,
			SpeechGrammarWordType Type, string PropertyName, int PropertyId, ref object PropertyValue, float Weight)
		{
			lock (SpSharedRecoContext.Sync)
				Phrases.Add(Words);
		}
	}

	class Grammar : ISpeechRecoGrammar, ISpeechGrammarRules
	{
		internal List<Rule> RuleList = new List<Rule>();
		internal SpSharedRecoContext Context;

		public ISpeechGrammarRules Rules { get { return this; } }

		public ISpeechGrammarRule Add(string RuleName, SpeechRuleAttributes Attributes, int RuleId)
		{
			Rule rule = new Rule();
			rule.name = RuleName;
			lock (SpSharedRecoContext.Sync)
				RuleList.Add(rule);
			return rule;
		}

		public void Commit()
		{
		}

		public void CmdSetRuleState(string Name, SpeechRuleState State)
		{
			lock (SpSharedRecoContext.Sync)
				foreach (Rule rule in RuleList)
					if (Name == null || rule.name == Name)
						rule.Active = State == SpeechRuleState.SGDSActive;
			if (State == SpeechRuleState.SGDSActive)
				Context.Listen();
		}
	}

	public class SpSharedRecoContext
	{
		public event _ISpeechRecoContextEvents_RecognitionEventHandler Recognition;
		public event _ISpeechRecoContextEvents_AudioLevelEventHandler AudioLevel;

		internal static readonly object Sync = new object();
		private SpeechRecoEvents eventInterests = SpeechRecoEvents.SRERecognition;
		private List<Grammar> grammars = new List<Grammar>();
		private SynchronizationContext creatorContext;
		private int streamPosition;
		private Thread listener;

		public SpSharedRecoContext()
		{
			creatorContext = SynchronizationContext.Current;
		}

		/// <summary>
		/// Starts listening to standard input once a rule is active.
		/// </summary>
		internal void Listen()
		{
			lock (Sync)
			{
				if (listener != null)
					return;
				TextReader input = Console.In;
				listener = new Thread(delegate()
				{
					string line;
					while ((line = input.ReadLine()) != null)
						Hear(line);
				});
				listener.IsBackground = true;
				listener.Start();
			}
		}

		public SpeechRecoEvents EventInterests
		{
			get { return eventInterests; }
			set { eventInterests = value; }
		}

		public ISpeechRecoGrammar CreateGrammar(object GrammarId)
		{
			Grammar grammar = new Grammar();
			grammar.Context = this;
			lock (Sync)
				grammars.Add(grammar);
			return grammar;
		}

		static string Normalize(string text)
		{
			return string.Join(" ", text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)).ToLowerInvariant();
		}

		private void Hear(string line)
		{
			int level;
			float confidence;
			string text = line;
			string[] parts = line.Split((char[])null, 3, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 3 && int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out level)
				&& float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out confidence))
				text = parts[2];
			else
			{
				level = 100;
				confidence = 1.0f;
			}

			string heard = Normalize(text);
			RecoResult result = null;
			lock (Sync)
				foreach (Grammar grammar in grammars)
					foreach (Rule rule in grammar.RuleList)
						foreach (string phrase in rule.Phrases)
							if (result == null && rule.Active && Normalize(phrase) == heard)
								result = new RecoResult(rule.name, phrase, confidence);

			object position = ++streamPosition;
			SendOrPostCallback raise = delegate(object state)
			{
				_ISpeechRecoContextEvents_AudioLevelEventHandler audioLevel = AudioLevel;
				if (audioLevel != null && (eventInterests & SpeechRecoEvents.SREAudioLevel) != 0)
					audioLevel(1, position, level);
				_ISpeechRecoContextEvents_RecognitionEventHandler recognition = Recognition;
				if (result != null && recognition != null && (eventInterests & SpeechRecoEvents.SRERecognition) != 0)
					recognition(1, position, SpeechRecognitionType.SRTStandard, result);
			};
			if (creatorContext != null)
				creatorContext.Post(raise, null);
			else
				raise(null);
		}
	}
}
