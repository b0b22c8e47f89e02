/*
 * A scheduler asks for an allowed time, then reports the time it used.
 */
using System;

namespace Welmetia.Timing
{
	public interface IWorkItemThrottle
	{
		DateTime RequestNextTime(DateTime scheduledTime); 
		void ReportScheduledTime(DateTime scheduledTime); 
	}
}
