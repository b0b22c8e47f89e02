using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SayTunes.Tests
{
	/// <summary>
	/// Runs Windows Forms on one thread of its own, as a program does (Mono marshals every
	/// synchronization context post to the first thread that used Windows Forms), while the test
	/// drives it from outside.
	/// </summary>
	static class Ui
	{
		static BlockingCollection<ThreadStart> work = new BlockingCollection<ThreadStart>();

		static Ui()
		{
			Thread ui = new Thread(delegate()
			{
				foreach (ThreadStart item in work.GetConsumingEnumerable())
					item();
			});
			ui.SetApartmentState(ApartmentState.STA);
			ui.IsBackground = true;
			ui.Start();
		}

		static ManualResetEvent Start(ThreadStart code, Exception[] failure)
		{
			ManualResetEvent done = new ManualResetEvent(false);
			work.Add(delegate
			{
				try { code(); } catch (Exception e) { failure[0] = e; }
				done.Set();
			});
			return done;
		}

		static void Finish(ManualResetEvent done, Exception[] failure)
		{
			Assert.True(done.WaitOne(30000), "the forms' thread did not finish");
			if (failure[0] != null)
				ExceptionDispatchInfo.Capture(failure[0]).Throw();
		}

		/// <summary>
		/// Runs code on the forms' thread and waits for it.
		/// </summary>
		public static void Do(ThreadStart code)
		{
			Exception[] failure = new Exception[1];
			Finish(Start(code, failure), failure);
		}

		/// <summary>
		/// Starts run (which shows a form) on the forms' thread, waits for an open form of type T
		/// and hands it to script; the open forms are closed at the end, the newest first.
		/// </summary>
		public static void Run<T>(ThreadStart run, Action<T> script) where T : Form
		{
			Exception[] failure = new Exception[1];
			ManualResetEvent done = Start(run, failure);
			try
			{
				script(WaitForForm<T>());
			}
			finally
			{
				Form[] forms = OpenForms();
				for (int i = forms.Length - 1; i >= 0; i--)
					if (forms[i].IsHandleCreated)
						forms[i].BeginInvoke(new MethodInvoker(forms[i].Close));
				Finish(done, failure);
			}
		}

		public static T WaitForForm<T>() where T : Form
		{
			T found = null;
			WaitUntil(delegate
			{
				foreach (Form form in OpenForms())
					if (form is T && form.IsHandleCreated && form.Visible)
						found = (T)form;
				return found != null;
			}, typeof(T).Name + " shown");
			return found;
		}

		static Form[] OpenForms()
		{
			for (;;)
			{
				// the list changes on the forms' thread while it is copied here
				try
				{
					Form[] forms = new Form[Application.OpenForms.Count];
					((System.Collections.ICollection)Application.OpenForms).CopyTo(forms, 0);
					return forms;
				}
				catch (ArgumentException)
				{
				}
			}
		}

		/// <summary>
		/// Runs code on the form's thread and returns its result.
		/// </summary>
		public static R On<R>(Control control, Func<R> code)
		{
			return (R)control.Invoke(code);
		}

		public static void On(Control control, MethodInvoker code)
		{
			control.Invoke(code);
		}

		public static void WaitUntil(Func<bool> condition, string what)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!condition())
			{
				Assert.True(watch.ElapsedMilliseconds < 15000, "timed out waiting for " + what);
				Thread.Sleep(50);
			}
		}

		public static Control Find(Control parent, string name)
		{
			return parent.Controls.Find(name, true)[0];
		}
	}

	/// <summary>
	/// Mouse input from the X test extension, as a user's hand would give it.
	/// </summary>
	static class Mouse
	{
		[DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(IntPtr name);
		[DllImport("libX11.so.6")] static extern int XFlush(IntPtr display);
		[DllImport("libXtst.so.6")] static extern int XTestFakeMotionEvent(IntPtr display, int screen, int x, int y, ulong delay);
		[DllImport("libXtst.so.6")] static extern int XTestFakeButtonEvent(IntPtr display, uint button, bool press, ulong delay);

		static IntPtr display = XOpenDisplay(IntPtr.Zero);

		public static void MoveTo(System.Drawing.Point p)
		{
			XTestFakeMotionEvent(display, 0, p.X, p.Y, 0);
			XFlush(display);
			Thread.Sleep(100);
		}

		public static void Button(bool press)
		{
			XTestFakeButtonEvent(display, 1, press, 0);
			XFlush(display);
			Thread.Sleep(200);
		}

		public static void Click(System.Drawing.Point p)
		{
			MoveTo(p);
			Button(true);
			Button(false);
		}
	}

	/// <summary>
	/// Standard input for the speech stand-in: the test says lines one at a time.
	/// </summary>
	class Microphone : TextReader
	{
		BlockingCollection<string> lines = new BlockingCollection<string>();

		public void Say(string line)
		{
			lines.Add(line);
		}

		public override string ReadLine()
		{
			string line;
			return lines.TryTake(out line, Timeout.Infinite) ? line : null;
		}

		protected override void Dispose(bool disposing)
		{
			lines.CompleteAdding();
			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// A program of the test's own, registered as the browser for http, that writes down the first
	/// argument it is started with.
	/// </summary>
	static class FakeBrowser
	{
		public static string Open(ThreadStart launch)
		{
			string dir = TempDir.Create().ToLowerInvariant();
			string browser = Path.Combine(dir, "browser.exe");
			string opened = Path.Combine(dir, "opened.txt");
			TempDir.Script(browser, "echo \"$1\" > " + opened);
			using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(@"HTTP\shell\open\command"))
			{
				object before = key.GetValue(null);
				key.SetValue(null, "\"" + browser + "\" -nohome");
				try
				{
					launch();
					Ui.WaitUntil(delegate { return File.Exists(opened) && new FileInfo(opened).Length > 0; }, "the browser");
				}
				finally
				{
					if (before != null) key.SetValue(null, before); else key.DeleteValue("", false);
				}
			}
			return File.ReadAllText(opened).TrimEnd('\n');
		}
	}

	static class TempDir
	{
		/// <summary>
		/// Writes an executable shell script.
		/// </summary>
		public static void Script(string path, string body)
		{
			File.WriteAllText(path, "#!/bin/sh\n" + body + "\n");
			Process.Start("chmod", "+x " + path).WaitForExit();
		}

		static string root = Path.Combine(Path.GetTempPath(), "saytunes-tests-" + Guid.NewGuid().ToString("N"));

		public static string Create()
		{
			return Directory.CreateDirectory(Path.Combine(root, Guid.NewGuid().ToString("N"))).FullName;
		}
	}
}
