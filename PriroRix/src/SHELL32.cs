using System;
using System.Runtime.InteropServices;

namespace PriroRix
{
	/// <summary>
	/// This class wraps the native Windows APIs in Shell32.dll
	/// </summary>
	public class SHELL32
	{
		private SHELL32()
		{ }//Cannot instanciate

		[DllImport("shell32.dll")]
		public static extern IntPtr SHGetFileInfo(
			string pszPath,
			uint dwFileAttributes,
			out SHFILEINFO psfi,
			uint cbSizeFileInfo,
			uint uFlags
			);

		public const uint SHGFI_ICON = 0x000000100;
		public const uint SHGFI_LARGEICON = 0x000000000;
		public const uint SHGFI_SMALLICON = 0x000000001;
		public const uint SHGFI_OPENICON = 0x000000002;
	}
}
