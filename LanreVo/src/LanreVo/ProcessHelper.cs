/*
 * Runs an external program and blocks the calling thread until it exits, optionally with no
 * visible window.
 */
using System.Diagnostics; 

namespace LanreVo
{
	public class ProcessHelper
	{
		private ProcessHelper()
		{
		}

		public static void ExecuteProgram(string program, string args, bool bHideWindow)
		{
			ProcessStartInfo startInfo = new ProcessStartInfo(program, args); 
			if (bHideWindow)
			{
				startInfo.CreateNoWindow = true; 
				startInfo.WindowStyle = ProcessWindowStyle.Hidden; 
			}
			// Starting the program directly rather than through the shell is what lets
			// CreateNoWindow take effect.
			startInfo.UseShellExecute = false; 
			startInfo.RedirectStandardOutput = false; 
			using (Process newProcess = Process.Start(startInfo)) 
				newProcess.WaitForExit(); 
		}
	}
}
