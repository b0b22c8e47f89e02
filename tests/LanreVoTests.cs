using System;
using System.IO;
using System.Threading;
using LanreVo;
using Welmetia.IO;
using Welmetia.Timing;
using Xunit;

namespace SayTunes.Tests
{
	public class LanreVoTests
	{
		[Fact]
		public void FileAndStreamHelpersCopyAndReadFiles()
		{
			string dir = TempDir.Create();
			string file = Path.Combine(dir, "copy.txt");
			StreamHelper.CopyStreamToFile(StringHelper.CreateMemoryStream("h\u00e9llo\nworld"), file);
			Assert.Equal("h\u00e9llo\nworld", StringHelper.ReadFromFile(file));
			using (Stream stream = FileHelper.OpenReadStream(file))
			using (Stream again = FileHelper.OpenReadStream(file))
				Assert.Equal("h\u00e9llo\nworld", StringHelper.ReadFromStream(stream));

			string temp = FileHelper.CreateTemporaryFileWithExtension("saytunes-", ".wav");
			Assert.True(File.Exists(temp));
			Assert.StartsWith("saytunes-", Path.GetFileName(temp.Replace('\\', '/')));
			Assert.EndsWith(".wav", temp);
			File.Delete(temp);
		}

		[Fact]
		public void HtmlHelperEscapesMarkupLinesQuotesAndQueryValues()
		{
			Assert.Equal("a &lt;b&gt; &amp; c<br>d<br>e", HtmlHelper.EscapeHtmlString("a <b> & c\r\nd\ne"));
			Assert.Equal("say \"hi\" 'x'", HtmlHelper.EscapeHtmlString("say \"hi\" 'x'"));
			Assert.Equal("say &quot;hi&quot; &apos;x&apos;", HtmlHelper.EscapeHtmlString("say \"hi\" 'x'", true));
			Assert.Null(HtmlHelper.EscapeHtmlString(null));
			Assert.Equal("http://example.test/?a=1&amp;b=2", HtmlHelper.EscapeAbsoluteUrl("example.test/?a=1&b=2"));
			Assert.Equal("HTTPS://x.test", HtmlHelper.EscapeAbsoluteUrl("HTTPS://x.test"));
			Assert.Equal("rock%26roll=yes", HtmlHelper.EscapeQueryStringValue("rock&roll=yes"));
			Assert.Equal("<a & b>", HtmlHelper.UnescapeHtmlString("&lt;a &amp; b&gt;"));
		}

		[Fact]
		public void StringHelperComparesAndCutsWithoutCase()
		{
			Assert.True(StringHelper.StartsWithIgnoreCase("Play Album", "play"));
			Assert.False(StringHelper.StartsWithIgnoreCase("pl", "play"));
			Assert.True(StringHelper.EndsWithIgnoreCase("Track.MP3", ".mp3"));
			Assert.False(StringHelper.EndsWithIgnoreCase("mp3", ".mp3"));
			Assert.Equal("val", StringHelper.SubstringUntilSequence("key=val;x", 4, ";"));
			Assert.Equal("x;y", StringHelper.SubstringUntilSequence("key=x;y", 4, "|"));
		}

		[Fact]
		public void ProcessHelperRunsAProgramToItsEnd()
		{
			string file = Path.Combine(TempDir.Create(), "ran.txt");
			ProcessHelper.ExecuteProgram("/bin/sh", "-c \"sleep 0.2; echo done > " + file + "\"", true);
			Assert.Equal("done\n", File.ReadAllText(file));
		}

		public class Settings
		{
			public string Name;
			public int[] Values;
		}

		[Fact]
		public void XmlSerializationRoundTripsThroughAFile()
		{
			string file = Path.Combine(TempDir.Create(), "sub", "settings.xml");
			Settings settings = new Settings();
			settings.Name = "mix";
			settings.Values = new int[] { 3, 5 };
			XmlSerializationHelper.SerializeToFile(settings, file, true);
			Assert.Contains("\n  <Name>mix</Name>", File.ReadAllText(file));
			Settings read = (Settings)XmlSerializationHelper.DeserializeFromFile(typeof(Settings), file);
			Assert.Equal("mix", read.Name);
			Assert.Equal(new int[] { 3, 5 }, read.Values);
			Assert.Throws<ArgumentNullException>(delegate { XmlSerializationHelper.SerializeToFile(null, file, false); });
			// a bare file name is written to the current folder
			XmlSerializationHelper.SerializeToFile(settings, "bare-settings.xml", false);
			Assert.Equal("mix", ((Settings)XmlSerializationHelper.DeserializeFromFile(typeof(Settings), "bare-settings.xml")).Name);
			File.Delete("bare-settings.xml");
		}

		[Fact]
		public void ProgressTrackerReportsStatusResultAndFailure()
		{
			StringProgressTracker tracker = new StringProgressTracker();
			int changes = 0;
			tracker.StatusChanged += delegate { changes++; };
			tracker.SetStatusString("working");
			Assert.Equal("working", tracker.StatusString);
			Assert.False(tracker.IsFinished);
			Assert.False(tracker.WaitUntilFinished(10));

			Thread worker = new Thread(delegate() { Thread.Sleep(50); tracker.SetResult(42); });
			worker.Start();
			Assert.True(tracker.WaitUntilFinished(5000));
			worker.Join();
			Assert.True(tracker.IsFinished);
			Assert.Equal(42, tracker.Result);
			Assert.Null(tracker.Exception);
			Assert.Equal(2, changes);

			ObjectProgressTracker failing = new ObjectProgressTracker();
			failing.SetStatusObject(7);
			Assert.Equal("7", failing.StatusString);
			failing.SetStatusObject(null);
			Assert.Null(failing.StatusString);
			InvalidOperationException failure = new InvalidOperationException("broken");
			failing.SetException(failure);
			Assert.True(failing.WaitUntilFinished(TimeSpan.Zero));
			Assert.Same(failure, failing.Exception);
			Assert.Same(failure, Assert.Throws<InvalidOperationException>(delegate { object r = failing.Result; }));
		}

		[Fact]
		public void ComboTextReaderReadsReadersInTurn()
		{
			Assert.Equal("abcdef", new ComboTextReader(new StringReader("abc"), new StringReader("def")).ReadToEnd());

			ComboTextReader lines = new ComboTextReader(new StringReader("one\ntw"), new StringReader("o\nthree"));
			Assert.Equal("one", lines.ReadLine());
			Assert.Equal("tw", lines.ReadLine());
			Assert.Equal("o", lines.ReadLine());
			Assert.Equal("three", lines.ReadLine());
			Assert.Null(lines.ReadLine());

			ComboTextReader chars = new ComboTextReader(new TextReader[] { new StringReader("ab"), new StringReader(""), new StringReader("cd") });
			char[] buffer = new char[8];
			Assert.Equal(4, chars.Read(buffer, 0, 8));
			Assert.Equal("abcd", new string(buffer, 0, 4));
			Assert.Equal(-1, chars.Read());
			Assert.Equal(-1, chars.Peek());
		}

		[Fact]
		public void CsvParserSplitsQuotedValuesAndStopsAtABlankLine()
		{
			CsvFileParser parser = new CsvFileParser(new StringReader(
				"a,\"b,c\",\"say \"\"hi\"\"\"\nlast,\n\nnever"));
			Assert.Equal(new string[] { "a", "b,c", "say \"hi\"" }, parser.ReadNextLine());
			Assert.Equal(new string[] { "last", "" }, parser.ReadNextLine());
			Assert.Null(parser.ReadNextLine());

			string file = Path.Combine(TempDir.Create(), "x.csv");
			File.WriteAllText(file, "1,2\n");
			CsvFileParser fromFile = CsvFileParser.FromFile(file);
			Assert.Equal(new string[] { "1", "2" }, fromFile.ReadNextLine());
			fromFile.Close();
			Assert.Null(fromFile.ReadNextLine());
		}

		class Job : TimedWorkItem
		{
			public string Name;
			public System.Collections.Generic.List<string> Done;
			public DateTime RanAt;

			public Job(string name, int delayMs, System.Collections.Generic.List<string> done) : base(TimeSpan.FromMilliseconds(delayMs))
			{
				Name = name;
				Done = done;
			}

			public override void DoWork()
			{
				RanAt = DateTime.UtcNow;
				lock (Done)
					Done.Add(Name);
				if (Name == "fails")
					throw new Exception("a failing job");
			}
		}

		[Fact]
		public void TimedQueueRunsJobsInTimeOrderWithinTheThrottle()
		{
			System.Collections.Generic.List<string> done = new System.Collections.Generic.List<string>();
			TimedWorkItemQueue queue = new TimedWorkItemQueue();
			queue.AddWorkItem(new Job("late", 300, done));
			queue.AddWorkItem(new Job("fails", 100, done));
			queue.AddWorkItem(new Job("early", 50, done));
			queue.AddWorkItemIfNoMatchFound(new Job("early", 60, done), delegate(TimedWorkItem w) { return ((Job)w).Name == "early"; });
			queue.AddOrReplaceWorkItemIfNoEarlierMatchFound(new Job("late", 200, done), delegate(TimedWorkItem w) { return ((Job)w).Name == "late"; });
			queue.AddWorkItem(new Job("removed", 150, done));
			queue.RemoveMatchingWorkItems(delegate(TimedWorkItem w) { return ((Job)w).Name == "removed"; });
			Assert.Equal(3, queue.Count);
			queue.Start();
			Ui.WaitUntil(delegate { lock (done) return done.Count == 3; }, "the jobs");
			Assert.Equal(new string[] { "early", "fails", "late" }, done.ToArray());

			// two jobs a second: the third waits for the next window
			IntervalBasedWorkItemThrottle throttle = new IntervalBasedWorkItemThrottle(TimeSpan.FromMilliseconds(500), 2);
			DateTime start = DateTime.UtcNow;
			Job[] jobs = new Job[3];
			for (int i = 0; i < 3; i++)
			{
				jobs[i] = new Job("t" + i, 0, done);
				int n = i;
				queue.AddOrReplaceWorkItemIfNoEarlierMatchFound(jobs[i], delegate(TimedWorkItem w) { return w == jobs[n]; }, throttle);
			}
			Ui.WaitUntil(delegate { lock (done) return done.Count == 6; }, "the throttled jobs");
			Assert.True(jobs[1].RanAt - start < TimeSpan.FromMilliseconds(300));
			Assert.True(jobs[2].RanAt - start >= TimeSpan.FromMilliseconds(450));
		}

		[Fact]
		public void WaitTimerIsCancelledEvenBeforeItWaits()
		{
			using (WaitTimer timer = new WaitTimer())
			{
				PrecisionTimer clock = new PrecisionTimer();
				timer.CancelIfWaitingOrCancelNextWait();
				timer.Wait(5000);
				Assert.True(clock.ElapsedTime < 1);

				timer.CancelIfWaiting();
				timer.Wait(TimeSpan.FromMilliseconds(100));
				Assert.True(clock.GetElapsedTimeAndReset() >= 0.09);

				new Thread(delegate() { Thread.Sleep(100); timer.CancelIfWaiting(); }).Start();
				timer.Wait(5000);
				double elapsed = clock.ElapsedTime;
				Assert.True(elapsed >= 0.09 && elapsed < 2, elapsed.ToString());
			}
		}
	}
}
