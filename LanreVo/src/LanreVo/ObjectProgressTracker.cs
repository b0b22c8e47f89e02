/*
 * Tracks progress as an arbitrary status object, keeping a matching string so StatusString stays
 * readable; each setter updates both fields before raising StatusChanged.
 */
namespace LanreVo
{
	public class ObjectProgressTracker: ProgressTracker
	{
		public ObjectProgressTracker()
		{
		}
		public override string StatusString { get { return statusString; } }

		public override object StatusObject { get { return statusObject; } }

		public void SetStatusObject(object statusObject)
		{
			this.statusObject = statusObject; 
			// The string is derived from ToString, and a null object clears it too.
			if (this.statusObject != null) this.statusString = this.statusObject.ToString(); 
			else this.statusString = null; 
			InvokeStatusChanged(); 
		}
		public void SetStatusObject(object statusObject, string statusString)
		{
			this.statusObject = statusObject; 
			this.statusString = statusString; 
			InvokeStatusChanged(); 
		}
			
		private object	statusObject; 
		private string statusString;
	}
}
