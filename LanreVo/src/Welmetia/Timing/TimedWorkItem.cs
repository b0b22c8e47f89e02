/*
 * A unit of work with a UTC due time fixed at construction as now plus delay; only this assembly
 * can move it.
 */
using System;

namespace Welmetia.Timing
{
	public delegate bool WorkItemComparer(TimedWorkItem workItem); 
	public abstract class TimedWorkItem
	{
		public abstract void DoWork(); 
		public TimedWorkItem(TimeSpan delay)
		{
			performAtUtc = DateTime.UtcNow + delay; 
		}
		internal void ChangeScheduledTime(DateTime performAt)
		{
			performAtUtc = performAt; 
		}
		private DateTime performAtUtc; 
		
		public DateTime PerformAtUtc
		{
			get { return performAtUtc; }
		}

	}
}
