/*
 * Tracks progress as a plain status string; each SetStatusString call replaces it and raises
 * StatusChanged.
 */
namespace LanreVo
{
	public class StringProgressTracker: ProgressTracker
	{
		public StringProgressTracker()
		{
		}
		public override string StatusString { get { return statusString; } }
		public void SetStatusString(string statusString)
		{
			this.statusString = statusString; 
			InvokeStatusChanged(); 
		}
		private string statusString; 
	}
}
