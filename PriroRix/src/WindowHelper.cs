using System;

namespace PriroRix
{
	public class WindowHelper
	{
		private WindowHelper()
		{ }//Cannot instanciate

		/// <summary>
		/// A window shown on the taskbar: visible, top-level, with no owner, and not a tool window.
		/// </summary>
		public static bool IsTaskbarWindow(IntPtr hWnd)
		{
			return USER32.IsWindowVisible(hWnd)
				&& GetTopLevelParentWindow(hWnd) == hWnd
				&& USER32.GetWindow(hWnd, USER32.GW_OWNER) == IntPtr.Zero
				&& (USER32.GetWindowLong(hWnd, USER32.GWL_EXSTYLE) & USER32.WS_EX_TOOLWINDOW) == 0;
		}

		/// <summary>
		/// Redraws the window, its frame and its children, so whatever was drawn over it goes.
		/// </summary>
		public static void RefreshWindow(IntPtr hWnd)
		{
			USER32.RedrawWindow(hWnd, IntPtr.Zero, IntPtr.Zero,
				USER32.RDW_FRAME | USER32.RDW_INVALIDATE | USER32.RDW_ERASE | USER32.RDW_UPDATENOW | USER32.RDW_ALLCHILDREN);
		}

		/// <summary>
		/// The window's ancestor that is a child of the desktop (the window itself when it is one).
		/// </summary>
		public static IntPtr GetTopLevelParentWindow(IntPtr hWnd)
		{
			return USER32.GetAncestor(hWnd, USER32.GA_ROOT);
		}
	}
}
