using System;
using System.Diagnostics;
using Microsoft.Win32;

namespace PriroRix
{
	/// <summary>
	/// This class allows you to easily launch the default web browser.
	/// </summary>
	public class BrowserLauncher
	{
		/// <summary>
		/// Launches the default internet browser.
		/// </summary>
		/// <param name="url">The url to open in the default browser window</param>
		public static void LaunchDefaultBrowser(string url)
		{
			Process browser = new Process();
			// Starts the browser executable directly instead of asking the shell to open the URL.
			browser.StartInfo.FileName = GetDefaultBrowserPath();
			//note the extra quotes around the url below
			//this is so it can handle urls with spaces in it
			browser.StartInfo.Arguments = "\"" + url.Replace(" ", "%20").Replace("\"", "%22") + "\"";
			browser.Start();
		}

		public static string FilePathToUrl(string filePath)
		{
			string fileUrl =
				@"file:///" + filePath.Replace(@"\", "/").Replace(" ", "%20");

			return fileUrl;
		}
		/// <summary>
		/// Gets the default browser path from the registry
		/// </summary>
		private static string GetDefaultBrowserPath()
		{
			// Reads the command for the http protocol's open verb; read-only access is enough.
			using(RegistryKey r = Registry.ClassesRoot.OpenSubKey(@"HTTP\shell\open\command", false))
			{
				// Get the string representing the executable that handles "open" on "http:" types
				string result = (string)r.GetValue(null);
				// toss quote characters & make all the same case
				result = result.Replace(@"""", "");
				// Lower-casing makes the ".exe" search case-insensitive, so the returned path is
				// lower-case as well.
				result = result.ToLower();
				// if it ends with exe then we're done! :)
				if (!result.EndsWith(".exe"))
					// otherwise, clip it after the last occurrence of .exe
					// (this removes options sent to the exe)
					result = result.Substring(0, result.LastIndexOf(".exe") + ".exe".Length);
				// send it back
				return result;
			}
		}
	}
}
