using System;
using System.Runtime.InteropServices;

namespace PriroRix
{
	/// <summary>
	/// This class wraps the native Windows APIs in GDI32.dll
	/// </summary>
	public class GDI32
	{
		/// <summary>
		/// Private constructor: the class only groups static imports.
		/// </summary>
		private GDI32()
		{ }//Cannot instanciate


		#region Methods

		/// <summary>
		/// Copies a block of pixels from the source DC to the destination DC; returns false on
		/// failure.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern
			bool BitBlt
			(
			IntPtr hdcDest, // handle to destination DC
			int nXDest,		// x-coord of destination upper-left corner
			int nYDest,		// y-coord of destination upper-left corner
			int nWidth,		// width of destination rectangle
			int nHeight,	// height of destination rectangle
			IntPtr hdcSrc,	// handle to source DC
			int nXSrc,		// x-coordinate of source upper-left corner
			int nYSrc,		// y-coordinate of source upper-left corner
			int dwRop		// raster operation code
			);

		/// <summary>
		/// The bitmap matches the colour format of the given DC, not of the memory DC made from it.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern
			IntPtr CreateCompatibleBitmap
			(
			IntPtr hdc,
			int nWidth,
			int nHeight
			);

		/// <summary>
		/// Creates a memory DC that must be freed with DeleteDC, not ReleaseDC.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern
			IntPtr CreateCompatibleDC
			(
			IntPtr hdc
			);

		[DllImport("gdi32.dll")]
		public static extern
			bool DeleteDC
			(
			IntPtr hdc
			);
		
		[DllImport("GDI32.dll")]
		public static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

		/// <summary>
		/// Frees GDI objects such as the bitmap; it must not still be selected into a live DC.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern
			bool DeleteObject
			(
			IntPtr hObject
			);

		[DllImport("gdi32.dll")]
		public static extern
			IntPtr SelectObject
			(
			IntPtr hdc,
			IntPtr hObject
			);

		/// <summary>
		/// Raster code for a plain copy of source pixels to the destination.
		/// </summary>
		public const int SRCCOPY = 0x00CC0020;

		#endregion
	}
}
