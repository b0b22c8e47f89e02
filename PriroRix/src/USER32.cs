using System;
using System.Runtime.InteropServices;

namespace PriroRix
{
	/// <summary>
	/// Rectangle in the native layout: left, top, right, bottom.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct RECT
	{
		public int left;
		public int top;
		public int right;
		public int bottom;

		public int Width
		{
			get { return right - left; }
		}

		public int Height
		{
			get { return bottom - top; }
		}
	}

	/// <summary>
	/// Point in the native layout.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct POINT
	{
		public int x;
		public int y;

		public POINT(System.Drawing.Point pt)
		{
			x = pt.X;
			y = pt.Y;
		}
	}

	/// <summary>
	/// This class wraps the native Windows APIs in User32.dll
	/// </summary>
	public class USER32
	{
		private USER32()
		{ }//Cannot instanciate

		#region Methods

		[DllImport("user32.dll")]
		public static extern IntPtr GetDesktopWindow();

		/// <summary>
		/// Returns the thread that made the window, and its process in processID.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processID);

		/// <summary>
		/// DC of the whole window; it must be given back with ReleaseDC.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern IntPtr GetWindowDC(IntPtr hWnd);

		[DllImport("user32.dll")]
		public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

		/// <summary>
		/// The window's rectangle in screen coordinates.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern bool GetWindowRect(IntPtr hWnd, out RECT rect);

		[DllImport("user32.dll")]
		public static extern IntPtr SetCapture(IntPtr hWnd);

		[DllImport("user32.dll")]
		public static extern bool ReleaseCapture();

		[DllImport("user32.dll")]
		public static extern IntPtr WindowFromPoint(POINT point);

		public delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

		[DllImport("user32.dll")]
		public static extern bool EnumChildWindows(IntPtr hWndParent, EnumWindowsProc lpEnumFunc, IntPtr lParam);

		[DllImport("user32.dll")]
		public static extern bool IsWindowVisible(IntPtr hWnd);

		[DllImport("user32.dll")]
		public static extern IntPtr GetAncestor(IntPtr hWnd, uint gaFlags);

		[DllImport("user32.dll")]
		public static extern IntPtr GetWindow(IntPtr hWnd, uint uCmd);

		[DllImport("user32.dll")]
		public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

		[DllImport("user32.dll")]
		public static extern bool RedrawWindow(IntPtr hWnd, IntPtr lprcUpdate, IntPtr hrgnUpdate, uint flags);

		#endregion

		public const uint GA_ROOT = 2;
		public const uint GW_OWNER = 4;
		public const int GWL_EXSTYLE = -20;
		public const int WS_EX_TOOLWINDOW = 0x00000080;
		public const uint RDW_INVALIDATE = 0x0001;
		public const uint RDW_ERASE = 0x0004;
		public const uint RDW_ALLCHILDREN = 0x0080;
		public const uint RDW_UPDATENOW = 0x0100;
		public const uint RDW_FRAME = 0x0400;
	}

	/// <summary>
	/// Managed helpers over the User32 imports.
	/// </summary>
	public class USER32Helper
	{
		private USER32Helper()
		{ }//Cannot instanciate

		/// <summary>
		/// The child windows of the parent, their own children included.
		/// </summary>
		public static IntPtr[] EnumChildWindows(IntPtr parent)
		{
			System.Collections.ArrayList windows = new System.Collections.ArrayList();
			USER32.EnumWindowsProc callback = delegate(IntPtr hWnd, IntPtr lParam)
			{
				windows.Add(hWnd);
				return true;
			};
			USER32.EnumChildWindows(parent, callback, IntPtr.Zero);
			GC.KeepAlive(callback);
			return (IntPtr[])windows.ToArray(typeof(IntPtr));
		}
	}
}
