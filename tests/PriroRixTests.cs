using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using PriroRix;
using PriroRix.UI;
using Xunit;

namespace SayTunes.Tests
{
	public class PriroRixTests
	{
		static Form NewForm(Color color, int x, int y)
		{
			Form form = new Form();
			form.BackColor = color;
			form.StartPosition = FormStartPosition.Manual;
			form.Location = new Point(x, y);
			form.Size = new Size(240, 160);
			return form;
		}

		static uint OwnProcessID
		{
			get { return (uint)Process.GetCurrentProcess().Id; }
		}

		[Fact]
		public void WindowsOfAProcessAreFound()
		{
			Ui.Run<Form>(delegate { Application.Run(NewForm(Color.Blue, 30, 30)); }, delegate(Form form)
			{
				IntPtr handle = Ui.On(form, delegate { return form.Handle; });
				IntPtr topLevel = WindowHelper.GetTopLevelParentWindow(handle);
				Assert.Equal(OwnProcessID, ProcessHelper.GetProcessIDForWindow(handle));
				Assert.Contains(handle, ProcessHelper.GetTopLevelWindowsForProcessID(OwnProcessID));
				Assert.Contains(topLevel, ProcessHelper.GetTaskbarWindowsForProcessID(OwnProcessID));
				Assert.DoesNotContain(handle, ProcessHelper.GetTaskbarWindowsForProcessID(OwnProcessID));
				Assert.Empty(ProcessHelper.GetTopLevelWindowsForProcessID(OwnProcessID + 100000));
				Assert.Equal(0u, ProcessHelper.GetProcessIDForWindow(new IntPtr(0x7ffffff)));

				IntPtr[] offTaskbar = Ui.On(form, delegate
				{
					Form tool = NewForm(Color.Green, 300, 30), hidden = NewForm(Color.Gray, 300, 220);
					tool.FormBorderStyle = FormBorderStyle.FixedToolWindow;
					hidden.ShowInTaskbar = false;
					tool.Show();
					hidden.Show();
					return new IntPtr[] { WindowHelper.GetTopLevelParentWindow(tool.Handle), WindowHelper.GetTopLevelParentWindow(hidden.Handle) };
				});
				foreach (IntPtr window in offTaskbar)
					Assert.True(USER32.IsWindowVisible(window));
				IntPtr[] taskbar = ProcessHelper.GetTaskbarWindowsForProcessID(OwnProcessID);
				foreach (IntPtr window in offTaskbar)
					Assert.DoesNotContain(window, taskbar);
				Assert.Contains(topLevel, taskbar);

				Ui.On(form, delegate { form.Hide(); });
				Assert.DoesNotContain(topLevel, ProcessHelper.GetTaskbarWindowsForProcessID(OwnProcessID));
			});
		}

		[Fact]
		public void CapturesHoldTheWindowsPixels()
		{
			Ui.Run<Form>(delegate { Application.Run(NewForm(Color.Red, 40, 50)); }, delegate(Form form)
			{
				IntPtr handle = Ui.On(form, delegate { return form.Handle; });
				Point origin = Ui.On(form, delegate { return form.PointToScreen(Point.Empty); });
				System.Threading.Thread.Sleep(300);
				RECT rect;
				Assert.True(USER32.GetWindowRect(handle, out rect));
				Assert.Equal(origin.X, rect.left);

				using (Bitmap window = Ui.On(form, delegate { return ScreenCapture.CaptureWindow(handle); }))
				{
					Assert.Equal(new Size(rect.Width, rect.Height), window.Size);
					Assert.Equal(Color.Red.ToArgb(), window.GetPixel(20, 20).ToArgb());
				}
				using (Bitmap desktop = ScreenCapture.CaptureDesktop())
				{
					Assert.Equal(Ui.On(form, delegate { return Screen.PrimaryScreen.Bounds.Size; }), desktop.Size);
					Assert.Equal(Color.Red.ToArgb(), desktop.GetPixel(origin.X + 20, origin.Y + 20).ToArgb());
				}
			});
		}

		[Fact]
		public void FileIconsComeInBothSizesForFilesThatExist()
		{
			string file = Path.Combine(TempDir.Create(), "song.mp3");
			File.WriteAllText(file, "");
			Assert.Equal(new Size(16, 16), IconHelper.GetIconForFile(file, true, false).Size);
			Assert.Equal(new Size(32, 32), IconHelper.GetIconForFile(Path.GetDirectoryName(file), false, true).Size);
			Assert.ThrowsAny<Exception>(delegate { IconHelper.GetIconForFile(file + ".missing", true, false); });
		}

		[Fact]
		public void DragSelectorOutlinesAndSelectsTheWindowUnderThePointer()
		{
			DragSelectorDrag(false);
		}

		[Fact]
		public void DragSelectorCanSelectTopLevelWindowsOnly()
		{
			DragSelectorDrag(true);
		}

		static void DragSelectorDrag(bool topLevelOnly)
		{
			Form target = null;
			WindowDragSelectorControl selector = null;
			int changes = 0, selections = 0;
			Ui.Run<Form>(delegate
			{
				Form form = NewForm(SystemColors.Control, 20, 20);
				selector = new WindowDragSelectorControl();
				selector.TopLevelWindowsOnly = topLevelOnly;
				selector.SelectedWindowChanged += delegate { changes++; };
				selector.WindowSelected += delegate { selections++; };
				form.Controls.Add(selector);
				target = NewForm(Color.Green, 400, 100);
				target.Show();
				Application.Run(form);
				target.Dispose();
			}, delegate(Form form)
			{
				Ui.WaitUntil(delegate { return Ui.On(form, delegate { return selector.Visible; }); }, "the selector");
				IntPtr targetHandle = Ui.On(form, delegate { return target.Handle; });
				Point start = Ui.On(form, delegate { return selector.PointToScreen(new Point(40, 40)); });
				Point over = Ui.On(form, delegate { return target.PointToScreen(new Point(100, 60)); });
				Point edge = Ui.On(form, delegate { return target.PointToScreen(new Point(1, 60)); });
				System.Threading.Thread.Sleep(300);

				Mouse.MoveTo(start);
				Mouse.Button(true);
				for (int i = 1; i <= 8; i++)
					Mouse.MoveTo(new Point(start.X + (over.X - start.X) * i / 8, start.Y + (over.Y - start.Y) * i / 8));
				Ui.WaitUntil(delegate { return Ui.On(form, delegate { return selector.SelectedWindow; }) != IntPtr.Zero && changes > 0; }, "a window under the pointer");

				IntPtr expected = topLevelOnly ? WindowHelper.GetTopLevelParentWindow(targetHandle) : targetHandle;
				Assert.Equal(expected, Ui.On(form, delegate { return selector.SelectedWindow; }));
				Assert.Equal(0, selections);
				if (!topLevelOnly)
				{
					using (Bitmap outlined = ScreenCapture.CaptureDesktop())
						Assert.Equal(Color.Black.ToArgb(), outlined.GetPixel(edge.X, edge.Y).ToArgb());
				}

				Mouse.Button(false);
				Ui.WaitUntil(delegate { return selections == 1; }, "WindowSelected");
				Assert.Equal(expected, Ui.On(form, delegate { return selector.SelectedWindow; }));
				System.Threading.Thread.Sleep(300);
				using (Bitmap after = ScreenCapture.CaptureDesktop())
					Assert.Equal(Color.Green.ToArgb(), after.GetPixel(edge.X, edge.Y).ToArgb());
			});
		}

		[Fact]
		public void BrowserLauncherStartsTheProgramRegisteredForHttp()
		{
			Assert.Equal("http://example.test/a%20page?q=%22x%22",
				FakeBrowser.Open(delegate { BrowserLauncher.LaunchDefaultBrowser("http://example.test/a page?q=\"x\""); }));
			Assert.Equal("file:///C:/My%20Music/a.mp3", BrowserLauncher.FilePathToUrl(@"C:\My Music\a.mp3"));
		}
	}
}
