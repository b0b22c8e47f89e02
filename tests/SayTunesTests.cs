using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using FenroTix.UI;
using Microsoft.Win32;
using SayTunes.UI;
using SayTunes.Voice;
using Xunit;

namespace SayTunes.Tests
{
	/// <summary>
	/// The program as a user meets it: started through Main on a small library of its own,
	/// spoken to on its standard input, watched on its window and on what the iTunes stand-in says.
	/// </summary>
	public class SayTunesTests
	{
		const string Library = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<!DOCTYPE plist PUBLIC ""-//Apple Computer//DTD PLIST 1.0//EN"" ""http://www.apple.com/DTDs/PropertyList-1.0.dtd"">
<plist version=""1.0""><dict>
<key>Tracks</key><dict>
<key>101</key><dict><key>Track ID</key><integer>101</integer><key>Name</key><string>Blue Moon</string><key>Artist</key><string>Ella Rivers</string><key>Album</key><string>Evening Songs</string></dict>
<key>102</key><dict><key>Track ID</key><integer>102</integer><key>Name</key><string>Candle Light</string><key>Artist</key><string>Ella Rivers</string><key>Album</key><string>Evening Songs</string></dict>
<key>103</key><dict><key>Track ID</key><integer>103</integer><key>Name</key><string>Yellow Road</string><key>Artist</key><string>Zed Parker</string><key>Album</key><string>Open Highway</string></dict>
</dict>
<key>Playlists</key><array>
<dict><key>Name</key><string>Library</string><key>Master</key><true/><key>Playlist ID</key><integer>1</integer></dict>
<dict><key>Name</key><string>Dinner Mix</string><key>Playlist ID</key><integer>2</integer><key>Playlist Items</key><array>
<dict><key>Track ID</key><integer>102</integer></dict><dict><key>Track ID</key><integer>101</integer></dict></array></dict>
</array></dict></plist>";

		static SayTunesTests()
		{
			// the library and the user's settings live in a home of the tests' own
			string home = TempDir.Create();
			Directory.CreateDirectory(Path.Combine(home, "Music", "iTunes"));
			File.WriteAllText(Path.Combine(home, "Music", "iTunes", "iTunes Music Library.xml"), Library);
			Environment.SetEnvironmentVariable("XDG_MUSIC_DIR", Path.Combine(home, "Music"));
			Directory.CreateDirectory(Path.Combine(home, "data", "Welmetia", "SayTunes"));
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(home, "data"));

			PhraseActivationSettings settings = new PhraseActivationSettings();
			settings.Phrase = "Play Candle Light";
			settings.MinVolumeLevel = 50;
			settings.MinConfidenceLevel = 0.5f;
			PhraseActivationManager manager = new PhraseActivationManager();
			manager.Set(settings);
			manager.SaveToFile(AppSettings.UserSpecificSettingsPath + @"\PhraseActivationSettings.xml");
		}

		Microphone microphone = new Microphone();
		StringWriter output = new StringWriter();
		TextWriter said;

		public SayTunesTests()
		{
			said = TextWriter.Synchronized(output);
		}

		/// <summary>
		/// Starts SayTunes through Main, listening to the test's microphone.
		/// </summary>
		void RunSayTunes(Action<MainForm> script)
		{
			TextReader stdin = Console.In;
			TextWriter stdout = Console.Out;
			Console.SetIn(microphone);
			Console.SetOut(said);
			try
			{
				Ui.Run<MainForm>(delegate { Program.Main(); }, script);
			}
			finally
			{
				microphone.Dispose();
				Console.SetIn(stdin);
				Console.SetOut(stdout);
			}
		}

		string Said()
		{
			lock (said)
				return output.ToString();
		}

		/// <summary>
		/// Says a line and waits until iTunes has said what is expected.
		/// </summary>
		void SayAndExpect(string line, string expected)
		{
			int before = Said().Length;
			microphone.Say(line);
			Ui.WaitUntil(delegate { return Said().IndexOf(expected, before) >= 0; }, expected + " in [" + Said() + "]");
		}

		static int Recognized(MainForm form)
		{
			return Ui.On(form, delegate { return ((ListView)Ui.Find(form, "listViewRecognized")).Items.Count; });
		}

		/// <summary>
		/// Says a line that must run nothing: it is heard (or not) and iTunes says nothing.
		/// </summary>
		void SayAndExpectNothing(MainForm form, string line, int recognizedAfter)
		{
			int before = Said().Length;
			microphone.Say(line);
			SayAndExpect("stop", "iTunes: stopped");
			Assert.Equal(recognizedAfter, Recognized(form));
			Assert.Equal("iTunes: stopped", Said().Substring(before).Trim());
		}

		[Fact]
		public void StartReadsTrialStatusShowsTheWindowAndLoadsPhrases()
		{
			RunSayTunes(delegate(MainForm form)
			{
				Assert.True(AppSettings.IsTrialVersion);
				Assert.Equal("SayTunes (Trial Version)", Ui.On(form, delegate { return form.Text; }));
				ListView phrases = (ListView)Ui.Find(form, "listViewPhrases");
				Assert.Equal("Play Candle Light|50|0.5", Ui.On(form, delegate
				{
					ListViewItem item = phrases.Items[0];
					return item.Text + "|" + item.SubItems[1].Text + "|" + item.SubItems[2].Text;
				}));
				SayAndExpect("PLAY  blue moon", "iTunes: playing \"Blue Moon\" by Ella Rivers");
				Assert.Equal("play Blue Moon", Ui.On(form, delegate { return ((ListView)Ui.Find(form, "listViewRecognized")).Items[0].Text; }));
			});
		}

		[Fact]
		public void VoiceCommandsPlayAndControlITunes()
		{
			RunSayTunes(delegate(MainForm form)
			{
				TextBox shown = (TextBox)Ui.Find(form, "textBoxCommand");
				SayAndExpect("play blue moon", "playing \"Blue Moon\"");
				microphone.Say("what's playing");
				Ui.WaitUntil(delegate { return Ui.On(form, delegate { return shown.Text; }) == "Currently Playing:\r\n\"Blue Moon\"\r\nElla Rivers\r\nEvening Songs"; }, "what's playing");

				SayAndExpect("play songs by Ella Rivers", "added \"Candle Light\" by Ella Rivers to playlist \"SayTunes Playlist\"\niTunes: playing \"Blue Moon\"");
				Assert.Equal("Play songs by Ella Rivers", Ui.On(form, delegate { return shown.Text; }));
				SayAndExpect("next", "playing \"Candle Light\"");
				SayAndExpect("previous", "playing \"Blue Moon\"");
				SayAndExpect("pause", "paused \"Blue Moon\"");
				SayAndExpect("resume", "playing \"Blue Moon\"");
				SayAndExpect("stop", "stopped");
				SayAndExpect("play", "playing \"Blue Moon\"");
				SayAndExpect("mute", "muted");
				SayAndExpect("mute", "sound on");
				SayAndExpect("play album evening songs", "deleted playlist \"SayTunes Playlist\"\niTunes: created playlist \"SayTunes Playlist\"");
				SayAndExpect("play playlist dinner mix", "playing \"Candle Light\"");
				// a track removed from iTunes after the phrases were built is skipped
				Ui.On(form, delegate { new ITunesTrackVoiceCommand(new ITunesTrackInfo(new RemovedTrack())).Execute(); });
			});
		}

		class RemovedTrack : iTunesLib.IITTrack
		{
			public string Name { get { return "Gone Home"; } }
			public string Artist { get { return null; } }
			public string Album { get { return null; } }
			public int trackID { get { return 104; } }
			public int TrackDatabaseID { get { return 104; } }
			public void Play() { }
		}

		[Fact]
		public void TrialNameOutsideAToLShowsTheNoticeAndStaysUnpaid()
		{
			RunSayTunes(delegate(MainForm form)
			{
				int before = Said().Length;
				microphone.Say("play yellow road");
				TrialNotificationForm notice = Ui.WaitForForm<TrialNotificationForm>();
				Assert.Equal("Thanks for trying out SayTunes!", Ui.On(notice, delegate { return Ui.Find(notice, "labelThanks").Text; }));

				BuyNowControl buyNow = (BuyNowControl)Ui.Find(notice, "buyNowControl");
				Ui.On(notice, delegate { buyNow.ButtonBuyNow.PerformClick(); });
				Assert.True(AppSettings.IsTrialVersion);

				Mouse.Click(Ui.On(notice, delegate { return buyNow.LinkLabelAlreadyBought.PointToScreen(new System.Drawing.Point(30, 8)); }));
				ManualActivationForm activation = Ui.WaitForForm<ManualActivationForm>();
				Ui.On(activation, delegate
				{
					Ui.Find(activation, "textBoxSerialNumber").Text = "BOUGHT-IT-123";
					((Button)Ui.Find(activation, "buttonActivate")).PerformClick();
				});
				Ui.WaitUntil(delegate { return !Ui.On(notice, delegate { return activation.Visible; }); }, "the activation form to close");
				Assert.Equal("BOUGHT-IT-123", AppSettings.FenroTixManager.SerialNumber);
				Assert.True(AppSettings.IsTrialVersion);

				Ui.On(notice, delegate { notice.Close(); });
				SayAndExpect("play candle light", "playing \"Candle Light\"");
				Assert.DoesNotContain("Yellow Road", Said().Substring(before));
			});
			Registry.CurrentUser.CreateSubKey(AppSettings.RegKeySoftwareRootWithSoftwarePath).DeleteValue("serial", false);
			Registry.LocalMachine.CreateSubKey(AppSettings.RegKeySoftwareRootWithSoftwarePath).DeleteValue("serial", false);
		}

		[Fact]
		public void PhraseBelowItsActivationSettingsRunsNothing()
		{
			RunSayTunes(delegate(MainForm form)
			{
				SayAndExpectNothing(form, "30 0.9 play candle light", 2);
				SayAndExpectNothing(form, "80 0.3 play candle light", 4);
				SayAndExpect("80 0.5 play candle light", "playing \"Candle Light\"");
				Assert.Equal("Play \"Candle Light\"", Ui.On(form, delegate { return Ui.Find(form, "textBoxCommand").Text; }));
			});
		}

		[Fact]
		public void LineMatchingNoPhraseDoesNothing()
		{
			RunSayTunes(delegate(MainForm form)
			{
				SayAndExpectNothing(form, "play something else", 1);
				SayAndExpectNothing(form, "90 1.0 hello there", 2);
			});
		}

		[Fact]
		public void WaitCallbackCommandHandsItsStateToTheCallback()
		{
			object handed = null;
			WaitCallbackVoiceCommand callback = new WaitCallbackVoiceCommand("Say hi", "state");
			callback.Execute();
			callback.Callback += delegate(object state) { handed = state; };
			callback.Execute();
			Assert.Equal("state", handed);
			Assert.Equal("Say hi", callback.Description);
		}

		[Fact]
		public void LaunchBrowserCommandOpensTheUrlInTheDefaultBrowser()
		{
			Assert.Equal("http://example.test/help", FakeBrowser.Open(delegate
			{
				new LaunchBrowserVoiceCommand("Help", "http://example.test/help").Execute();
			}));
		}

		[Fact]
		public void LaunchProgramCommandStartsTheProgram()
		{
			string dir = TempDir.Create();
			string program = Path.Combine(dir, "program.sh");
			TempDir.Script(program, "touch " + Path.Combine(dir, "started"));
			LaunchProgramVoiceCommand launch = new LaunchProgramVoiceCommand("Start it", program);
			launch.Execute();
			Ui.WaitUntil(delegate { return File.Exists(Path.Combine(dir, "started")); }, "the program");
			Assert.Equal("Start it", launch.Description);
		}
	}
}
