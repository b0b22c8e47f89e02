using System;
using System.Windows.Forms;
using SayTunes.UI;
using SayTunes.Voice;

namespace SayTunes
{
	/// <summary>
	/// Main window: fills the voice commands from the iTunes library, hands their phrases to the
	/// recognizer, and runs the commands of each phrase it hears.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		private const string c_phraseActivationSettingsFile = @"\PhraseActivationSettings.xml";

		private SpeechControl speechControl;
		private VoiceCommandSet voiceCommandSet;
		private VolumeTracker volumeTracker;
		private PhraseActivationManager phraseActivationManager;

		private System.Windows.Forms.Label labelCommand;
		private System.Windows.Forms.TextBox textBoxCommand;
		private System.Windows.Forms.Label labelRecognized;
		private System.Windows.Forms.ListView listViewRecognized;
		private System.Windows.Forms.ColumnHeader columnRecognizedPhrase;
		private System.Windows.Forms.ColumnHeader columnRecognizedConfidence;
		private System.Windows.Forms.ColumnHeader columnRecognizedVolume;
		private System.Windows.Forms.Label labelPhrases;
		private System.Windows.Forms.ListView listViewPhrases;
		private System.Windows.Forms.ColumnHeader columnPhrase;
		private System.Windows.Forms.ColumnHeader columnMinVolume;
		private System.Windows.Forms.ColumnHeader columnMinConfidence;
		private System.ComponentModel.Container components = null;

		public MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.Text = AppSettings.ApplicationName + (AppSettings.IsTrialVersion ? " (Trial Version)" : "");

			phraseActivationManager = PhraseActivationManager.LoadFromFile(
				AppSettings.UserSpecificSettingsPath + c_phraseActivationSettingsFile);
			foreach (PhraseActivationSettings pas in phraseActivationManager.GetAllSettings())
			{
				listViewPhrases.Items.Add(new PhraseListItem(pas));
			}

			voiceCommandSet = new VoiceCommandSet();
			ITunesTrackTable trackTable = new ITunesTrackTable(ITunesManager.Application);
			foreach (ITunesTrackInfo trackInfo in trackTable.GetAllTracks())
			{
				voiceCommandSet.AddCommand("play " + trackInfo.Name, new ITunesTrackVoiceCommand(trackInfo));
			}
			foreach (string artist in trackTable.GetAllArtists())
			{
				voiceCommandSet.AddCommand("play songs by " + artist,
					new ITunesArtistVoiceCommand(artist, trackTable.GetTrackInfosForArtist(artist)));
			}
			foreach (string album in trackTable.GetAllAlbums())
			{
				voiceCommandSet.AddCommand("play album " + album,
					new ITunesAlbumVoiceCommand(album, trackTable.GetTrackInfosForAlbum(album)));
			}
			foreach (string playlist in trackTable.GetAllPlaylists())
			{
				voiceCommandSet.AddCommand("play playlist " + playlist,
					new ITunesPlaylistVoiceCommand(trackTable.GetPlaylistInfoForPlaylist(playlist)));
			}
			foreach (ITunesControlOption controlOption in Enum.GetValues(typeof(ITunesControlOption)))
			{
				voiceCommandSet.AddCommand(controlOption.ToString().ToLowerInvariant(),
					new ITunesControlVoiceCommand(controlOption));
			}
			voiceCommandSet.AddCommand("what's playing", new CurrentlyPlayingVoiceCommand());

			// ten periods of 100 ms: the peak volume of the last second
			volumeTracker = new VolumeTracker(10, 100);

			speechControl = new SpeechControl();
			speechControl.AudioLevel += new AudioLevelEventHandler(speechControl_AudioLevel);
			speechControl.WordRecognized += new WordRecognizedEventHandler(speechControl_WordRecognized);
			speechControl.Start(voiceCommandSet.GetPhrases());
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelCommand = new System.Windows.Forms.Label();
			this.textBoxCommand = new System.Windows.Forms.TextBox();
			this.labelRecognized = new System.Windows.Forms.Label();
			this.listViewRecognized = new System.Windows.Forms.ListView();
			this.columnRecognizedPhrase = new System.Windows.Forms.ColumnHeader();
			this.columnRecognizedConfidence = new System.Windows.Forms.ColumnHeader();
			this.columnRecognizedVolume = new System.Windows.Forms.ColumnHeader();
			this.labelPhrases = new System.Windows.Forms.Label();
			this.listViewPhrases = new System.Windows.Forms.ListView();
			this.columnPhrase = new System.Windows.Forms.ColumnHeader();
			this.columnMinVolume = new System.Windows.Forms.ColumnHeader();
			this.columnMinConfidence = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// labelCommand
			// 
			this.labelCommand.Location = new System.Drawing.Point(8, 8);
			this.labelCommand.Name = "labelCommand";
			this.labelCommand.Size = new System.Drawing.Size(200, 16);
			this.labelCommand.TabIndex = 0;
			this.labelCommand.Text = "Last command:";
			// 
			// textBoxCommand
			// 
			this.textBoxCommand.Location = new System.Drawing.Point(8, 24);
			this.textBoxCommand.Multiline = true;
			this.textBoxCommand.Name = "textBoxCommand";
			this.textBoxCommand.ReadOnly = true;
			this.textBoxCommand.Size = new System.Drawing.Size(416, 64);
			this.textBoxCommand.TabIndex = 1;
			this.textBoxCommand.Text = "";
			// 
			// labelRecognized
			// 
			this.labelRecognized.Location = new System.Drawing.Point(8, 96);
			this.labelRecognized.Name = "labelRecognized";
			this.labelRecognized.Size = new System.Drawing.Size(200, 16);
			this.labelRecognized.TabIndex = 2;
			this.labelRecognized.Text = "Recognized phrases:";
			// 
			// listViewRecognized
			// 
			this.listViewRecognized.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.columnRecognizedPhrase,
				this.columnRecognizedConfidence,
				this.columnRecognizedVolume});
			this.listViewRecognized.Location = new System.Drawing.Point(8, 112);
			this.listViewRecognized.Name = "listViewRecognized";
			this.listViewRecognized.Size = new System.Drawing.Size(416, 120);
			this.listViewRecognized.TabIndex = 3;
			this.listViewRecognized.View = System.Windows.Forms.View.Details;
			// 
			// columnRecognizedPhrase
			// 
			this.columnRecognizedPhrase.Text = "Phrase";
			this.columnRecognizedPhrase.Width = 240;
			// 
			// columnRecognizedConfidence
			// 
			this.columnRecognizedConfidence.Text = "Confidence";
			this.columnRecognizedConfidence.Width = 80;
			// 
			// columnRecognizedVolume
			// 
			this.columnRecognizedVolume.Text = "Volume";
			this.columnRecognizedVolume.Width = 80;
			// 
			// labelPhrases
			// 
			this.labelPhrases.Location = new System.Drawing.Point(8, 240);
			this.labelPhrases.Name = "labelPhrases";
			this.labelPhrases.Size = new System.Drawing.Size(200, 16);
			this.labelPhrases.TabIndex = 4;
			this.labelPhrases.Text = "Phrase activation settings:";
			// 
			// listViewPhrases
			// 
			this.listViewPhrases.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.columnPhrase,
				this.columnMinVolume,
				this.columnMinConfidence});
			this.listViewPhrases.Location = new System.Drawing.Point(8, 256);
			this.listViewPhrases.Name = "listViewPhrases";
			this.listViewPhrases.Size = new System.Drawing.Size(416, 96);
			this.listViewPhrases.TabIndex = 5;
			this.listViewPhrases.View = System.Windows.Forms.View.Details;
			// 
			// columnPhrase
			// 
			this.columnPhrase.Text = "Phrase";
			this.columnPhrase.Width = 240;
			// 
			// columnMinVolume
			// 
			this.columnMinVolume.Text = "Min. Volume";
			this.columnMinVolume.Width = 80;
			// 
			// columnMinConfidence
			// 
			this.columnMinConfidence.Text = "Min. Confidence";
			this.columnMinConfidence.Width = 80;
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(432, 360);
			this.Controls.Add(this.listViewPhrases);
			this.Controls.Add(this.labelPhrases);
			this.Controls.Add(this.listViewRecognized);
			this.Controls.Add(this.labelRecognized);
			this.Controls.Add(this.textBoxCommand);
			this.Controls.Add(this.labelCommand);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "MainForm";
			this.Text = "SayTunes";
			this.ResumeLayout(false);
		}
		#endregion

		private void speechControl_AudioLevel(int audioLevel)
		{
			volumeTracker.ReportVolumeChange(audioLevel);
		}

		/// <summary>
		/// Lists the phrase heard; unless it was heard below its activation settings, runs its
		/// commands and shows what they did.
		/// </summary>
		private void speechControl_WordRecognized(SpeechLib.ISpeechRecoResult result)
		{
			string phrase = result.PhraseInfo.GetText(0, -1, true);
			float confidence = result.PhraseInfo.Rule.EngineConfidence;
			float volume = volumeTracker.MaxVolumeOverLastNPeriods(volumeTracker.Count);

			RecognizedPhraseInfo info = new RecognizedPhraseInfo(phrase, confidence, volume);
			listViewRecognized.Items.Insert(0, new RecognizedPhraseListItem(info));

			PhraseActivationSettings settings = phraseActivationManager.Get(phrase);
			if (settings != null &&
				(volume < settings.MinVolumeLevel || confidence < settings.MinConfidenceLevel))
			{
				return;
			}

			foreach (IVoiceCommand command in voiceCommandSet.GetCommands(phrase))
			{
				command.Execute();
				textBoxCommand.Text = command.Description;
			}
		}
	}
}
