using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace PriroRix
{
	public class ScreenCapture
	{
		[DllImport("User32.dll")]
		private static extern bool PrintWindow(IntPtr hwnd, IntPtr hdcBlt, UInt32 nFlags);

		private ScreenCapture()
		{ }//cannot instanciate

		public static Bitmap CaptureDesktop()
		{
			// The desktop window is the one case copied with BitBlt instead of PrintWindow.
			return CaptureWindow(USER32.GetDesktopWindow());
		}

		public static Bitmap CaptureWindow(IntPtr hWnd)
		{
			//get te hDC of the target window
			IntPtr hdcSrc = USER32.GetWindowDC(hWnd);

			//get the size
			RECT windowRect;

			USER32.GetWindowRect(hWnd, out windowRect);

			// Window rectangle is in screen coordinates, so e.g. left 100, right 900 gives width
			// 800.
			int width = windowRect.right - windowRect.left;
			int height = windowRect.bottom - windowRect.top;

			//create a device context we can copy to
			IntPtr hdcDest = GDI32.CreateCompatibleDC(hdcSrc);

			//create a bitmap we can copy it to
			IntPtr hBitmap = GDI32.CreateCompatibleBitmap(hdcSrc, width, height);

			//select the bitmap object
			GDI32.SelectObject(hdcDest, hBitmap);


			//bitblt over
			if (hWnd != USER32.GetDesktopWindow())
				PrintWindow(hWnd, hdcDest, 0);
			else
				GDI32.BitBlt(hdcDest, 0, 0, width, height, hdcSrc, 0, 0, GDI32.SRCCOPY);

			//Get a .NET image object for it
			Bitmap bmp = Bitmap.FromHbitmap(hBitmap);

			//free up the Device Context object
			USER32.ReleaseDC(hWnd, hdcSrc);
			// The memory DC comes from CreateCompatibleDC, so it is deleted rather than released.
			GDI32.DeleteDC(hdcDest);

			//free up the Bitmap object
			GDI32.DeleteObject(hBitmap);

			//return the image
			return bmp;
		}
	}
}
