using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace PriroRix
{
	/// <summary>
	/// This struct looks very complicated, but it essentially holds the unmanaged version of the
	/// SHFILEINFO structure.  This is used by the IconHelper class to call SHGetFileInfo in shell32.dll.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct SHFILEINFO
	{
		public IntPtr hIcon;
		public int iIcon;
		public uint dwAttributes;
		/// <summary>
		/// Fixed sizes keep the marshalled layout matching the native struct; 260 is the shell path
		/// length limit.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
		public string szDisplayName;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
		public string szTypeName;
	}

	/// <summary>
	/// This class encapsulates the SHGetFileInfo method in shell32.dll.
	/// </summary>
	public class IconHelper
	{
		#region Methods

		private IconHelper()
		{ }//Cannot instanciate

		public static Icon GetIconForFile(
			string filePath,
			bool bSmallIcon,
			bool bOpenFolderIcon
			)
		{
			SHFILEINFO shinfo = new SHFILEINFO();
			// Empty strings give the fixed-size fields defined contents before the struct is
			// measured and marshalled.
			shinfo.szDisplayName = "";
			shinfo.szTypeName = "";

			// The shell call needs the native struct size, not the managed one.
			uint cbSizeFILEINFO = (uint)Marshal.SizeOf(shinfo);

			uint uFlags = SHELL32.SHGFI_ICON;
			if (bSmallIcon)
				uFlags = uFlags | SHELL32.SHGFI_SMALLICON;
			else
				uFlags = uFlags | SHELL32.SHGFI_LARGEICON;

			// The open flag only changes the result for folders.
			if (bOpenFolderIcon)
				uFlags = uFlags | SHELL32.SHGFI_OPENICON;

			//Call SHGetFileInfo
			SHELL32.SHGetFileInfo(
				filePath,
				0,
				out shinfo,
				cbSizeFILEINFO,
				uFlags
				);

			//Copy returned icon
			return Icon.FromHandle(shinfo.hIcon);
		}
		#endregion
	}
}
