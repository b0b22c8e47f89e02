/*
 * Pairs an immutable record of a recognized phrase, its confidence and its volume with a list-view
 * row that shows those three values.
 */
using System.Windows.Forms;

namespace SayTunes.Voice
{
	public class RecognizedPhraseInfo
	{
		float confidence;
		float volume;
		string phrase;

		public RecognizedPhraseInfo(string phrase, float confidence, float volume)
		{
			this.phrase = phrase;
			this.confidence = confidence;
			this.volume = volume;
		}

		public string Phrase
		{
			get
			{
				return phrase;
			}
		}

		public float Confidence
		{
			get
			{
				return confidence;
			}
		}

		public float Volume
		{
			get
			{
				return volume;
			}
		}
	}

	public class RecognizedPhraseListItem : System.Windows.Forms.ListViewItem
	{
		RecognizedPhraseInfo info;

		/// <summary>
		/// Columns run confidence then volume, the reverse of PhraseListItem's volume then
		/// confidence.
		/// </summary>
		public RecognizedPhraseListItem(RecognizedPhraseInfo info) : base(new string[] {info.Phrase, info.Confidence.ToString(), info.Volume.ToString()})
		{
			this.info = info;
		}

		public RecognizedPhraseInfo Info
		{
			get
			{
				return this.info;
			}
		}
	}
}
