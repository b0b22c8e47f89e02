/*
 * Limits work items to maxPerInterval per window of resetInterval, counting from the first report
 * after a window ends.
 */
using System;

namespace Welmetia.Timing
{
	public class IntervalBasedWorkItemThrottle : Welmetia.Timing.IWorkItemThrottle
	{
		private TimeSpan resetInterval;
		private int maxPerInterval; 
		private DateTime startOfInterval;
		private DateTime endOfInterval;
		private int intervalCount; 

		public IntervalBasedWorkItemThrottle(TimeSpan resetInterval, int maxPerInterval)
		{
			this.resetInterval = resetInterval;
			this.maxPerInterval = maxPerInterval; 
			intervalCount = 0;
		}

		#region IWorkItemThrottle Members

		public DateTime RequestNextTime(DateTime scheduledTime)
		{
			lock(this)
			{
				DateTime now = DateTime.UtcNow;  
				// if we're on a new interval or still below the limit, keep the scheduled time
				if (now > endOfInterval || intervalCount < maxPerInterval)
					return scheduledTime; 
				else
					return endOfInterval; 
			}
		}

		public void ReportScheduledTime(DateTime scheduledTime)
		{
			lock(this)
			{
				DateTime now = DateTime.UtcNow;  
				// A new window opens based on the current time, not the reported time.
				if (now > endOfInterval || intervalCount == 0)
				{
					startOfInterval = now; 
					endOfInterval = startOfInterval + resetInterval; 
					intervalCount = 1; 
				}
				else
				{
					intervalCount++; 
				}
			}
		}
		#endregion
	}
}
