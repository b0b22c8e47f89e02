using System;
using System.Windows.Forms;

namespace SayTunes
{
	public class Program
	{
		/// <summary>
		/// The main entry point for the application: reads the trial status, then shows the main
		/// window.
		/// </summary>
		[STAThread]
		public static void Main()
		{
			AppSettings.CheckTrialStatus();

			Application.Run(new MainForm());
		}
	}
}
