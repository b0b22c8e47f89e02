/*
 * Shows a PhraseActivationSettings as a list-view row with the columns phrase, minimum volume and
 * minimum confidence; UpdateSettings swaps in new settings and rebuilds those columns.
 */
using System.Windows.Forms;

namespace SayTunes.UI
{
	public class PhraseListItem : System.Windows.Forms.ListViewItem
	{
		SayTunes.Voice.PhraseActivationSettings settings;

		public PhraseListItem(SayTunes.Voice.PhraseActivationSettings pas) : base(new string[] {pas.Phrase, pas.MinVolumeLevel.ToString(), pas.MinConfidenceLevel.ToString()})
		{
			settings = pas;
		}

		public SayTunes.Voice.PhraseActivationSettings Settings
		{
			get
			{
				return this.settings;
			}
		}

		public void UpdateSettings(SayTunes.Voice.PhraseActivationSettings newSettings)
		{
			this.settings = newSettings;

			// Clearing drops the phrase column too; setting Text refills it before the two adds,
			// keeping the constructor's column order.
			SubItems.Clear();

			this.Text = settings.Phrase;
			SubItems.Add(settings.MinVolumeLevel.ToString());
			SubItems.Add(settings.MinConfidenceLevel.ToString());
		}
	}
}
