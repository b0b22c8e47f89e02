using System;
using System.Collections;

namespace PriroRix
{
	public class ProcessHelper
	{
		private ProcessHelper()
		{ }//Cannot instanciate

		/// <summary>
		/// returns the process ID that owns the given window.
		/// </summary>
		/// <param name="hWnd">The windows handle</param>
		/// <returns></returns>
		public static uint GetProcessIDForWindow(IntPtr hWnd)
		{
			// Stays 0 when the handle is not a valid window, so no process matches it.
			uint processID;

			USER32.GetWindowThreadProcessId(hWnd, out processID);

			return processID;
		}

		/// <summary>
		/// Gets the desktop child windows for a process.
		/// We consider a "Top Level Window" to be a child of the desktop window
		/// </summary>
		/// <param name="processID">The Process ID</param>
		/// <returns>The array of window handles</returns>
		public static IntPtr[] GetTopLevelWindowsForProcessID(uint processID)
		{
			//get the desktop windows
			IntPtr[] windows = USER32Helper.EnumChildWindows(USER32.GetDesktopWindow());

			// Empty when no desktop child belongs to the process.
			ArrayList matchingWindows = new ArrayList();
			//iterrate through, looking for the process ID
			foreach (IntPtr hWnd in windows)
			{
				if (GetProcessIDForWindow(hWnd) == processID)
				{
					matchingWindows.Add(hWnd);
				}
			}
			// Typed copy because ArrayList holds boxed handles.
			return (IntPtr[])matchingWindows.ToArray(typeof(IntPtr));
		}

		/// <summary>
		/// Same scan as the top-level search, further filtered to windows shown on the taskbar.
		/// </summary>
		public static IntPtr[] GetTaskbarWindowsForProcessID(uint processID)
		{
			//get the desktop windows
			IntPtr[] windows = USER32Helper.EnumChildWindows(USER32.GetDesktopWindow());

			ArrayList taskbarWindows = new ArrayList();

			//iterrate through and find taskbar windows of the process
			foreach (IntPtr hwnd in windows)
				if (GetProcessIDForWindow(hwnd) == processID && WindowHelper.IsTaskbarWindow(hwnd))
					taskbarWindows.Add(hwnd);

			return (IntPtr[])taskbarWindows.ToArray(typeof(IntPtr));
		}
	}
}
