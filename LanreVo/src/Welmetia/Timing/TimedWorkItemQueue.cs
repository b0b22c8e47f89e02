using System;
using System.Collections;
using System.Threading;

namespace Welmetia.Timing
{
	/// <summary>
	/// Holds work items sorted by due time and runs them one at a time on a background thread;
	/// nothing runs until Start.
	/// </summary>
	public class TimedWorkItemQueue
	{
		private object queueLock = new Object(); 
		private ArrayList queue = new ArrayList(); 
		private ManualResetEvent takeActionEvent = new ManualResetEvent(false);
		private Thread workerThread; 

		public TimedWorkItemQueue()
		{
			ThreadStart ts = new ThreadStart(DrainTimedQueue);
			workerThread = new Thread(ts);
			workerThread.IsBackground = true; 
		}
		public void Start()
		{
			workerThread.Start(); 
		}
		private void DrainTimedQueue()
		{
			for(;;)
			{
				// reset the event before determining the wait time, so an item
				// added in the meantime still wakes us up
				takeActionEvent.Reset(); 

				// see whether there's anything to take care of 
				int waitTime; 
				// Runs every item already due before sleeping, so several overdue items run back
				// to back.
				while ( (waitTime = DetermineWaitTimeForNextWorkItem()) == 0 )
				{
					// if there's an event waiting, remove it from the queue
					// and do it 
					if (Count > 0)
					{
						TimedWorkItem item = null; 
						lock(queueLock)
						{
							// the first item in the queue should be waiting 
							if (queue.Count > 0) 
							{
								item = (TimedWorkItem)queue[0];   
								queue.RemoveAt(0); 
							}
						}
						// if there was even 1 item in the queue, execute it 
						if (item != null)
						{			
							// Exceptions from an item are swallowed so one failing job cannot stop
							// the worker thread.
							try 
							{						
								item.DoWork(); 
							}
							catch (Exception) 
							{
							}
						}
					}
				}
				// A wait time of -1 waits until an item is added.
				takeActionEvent.WaitOne(waitTime, false); 
			}
		}
		
		private int DetermineWaitTimeForNextWorkItem()
		{						
			lock(queueLock)
			{						
				int waitTime = -1; 

				// wait forever if there's nothing to take care of 
				if (queue.Count > 0)
				{
					DateTime nextItemTime = ((TimedWorkItem)queue[0]).PerformAtUtc; 
					TimeSpan span = nextItemTime - DateTime.UtcNow; 
					// Delays above int.MaxValue milliseconds, about 24.8 days, overflow this cast.
					waitTime = (int)span.TotalMilliseconds; 
					if (waitTime < 0) waitTime = 0; 
				}
				return waitTime; 
			}
		}
		public int Count
		{
			get
			{
				int count;
				lock(queueLock)
				{
					count = queue.Count;
				}
				return count;
			}
		}
		public void AddWorkItem(TimedWorkItem workItem)
		{
			if (workItem == null) throw new ArgumentNullException("workItem"); 
			lock(queueLock)
			{
				// loop through and find the item before which this item
				// goes
				int count = queue.Count; 
				int i = 0; 
				// Inserts after every item with an equal time, so items due together run in the
				// order added.
				for (; i < count; i++)
				{
					// find the first item with a time > than the item we're adding now 

					if (((TimedWorkItem)queue[i]).PerformAtUtc > workItem.PerformAtUtc)
					{
						break; 
					}
				}
				queue.Insert(i, workItem); 
							
				// let our background thread know we added an item 
				takeActionEvent.Set();						
			}
		}
		public void AddWorkItemIfNoMatchFound(TimedWorkItem workItem, WorkItemComparer comparer)
		{
			if (workItem == null) throw new ArgumentNullException("workItem"); 
			if (comparer == null) throw new ArgumentNullException("comparer"); 
			lock(queueLock)
			{											
				foreach (TimedWorkItem qItem in queue)
				{
					if (comparer(qItem))
					{
						// we found something that was already on the list
						// so we won't add ours 
						return; 
					}
				}
				// Nested locking on the same object is allowed, so AddWorkItem can take queueLock
				// again here.
				AddWorkItem(workItem); 
			}
		}
		public void AddOrReplaceWorkItemIfNoEarlierMatchFound(TimedWorkItem workItem, WorkItemComparer comparer)
		{
			if (workItem == null) throw new ArgumentNullException("workItem"); 
			if (comparer == null) throw new ArgumentNullException("comparer"); 
			lock(queueLock)
			{				
				// the logic for this function is basically: 
				// find the first match in the list
				// if there's no match, add the wi - then return 

				// if the match is earlier than or as early as the new wi, keep it
				// and don't add the new one; otherwise remove the match and add the new wi 

				bool bAddWorkItem = true; 
				int count = queue.Count; 
				// Only the first match is considered; later matches stay in the queue.
				for (int origPos = 0; origPos < count; origPos++)
				{						
					// get the WI
					TimedWorkItem origMatchingWI = (TimedWorkItem)queue[origPos];
					if (comparer(origMatchingWI))
					{
						// this item is early enough that we don't need to add 
						// our new work item 
						if (origMatchingWI.PerformAtUtc <= workItem.PerformAtUtc)  
						{
							bAddWorkItem = false; 
							break; 
						}
						
						// this item is later - so add our new work item
						// and remove this one 
						// break out and add our work item 						
						queue.RemoveAt(origPos); 
						
						break;
					}
				}

				// add a work item - we're either just adding the new one 
				// or removing an existing item that was later and adding 
				// our new one 
				if (bAddWorkItem) AddWorkItem(workItem);
			}
		}

		/// <summary>
		/// The throttle may move the item later; its time is reported even when the queue kept an
		/// earlier match instead.
		/// </summary>
		public void AddOrReplaceWorkItemIfNoEarlierMatchFound(TimedWorkItem workItem, WorkItemComparer comparer, IWorkItemThrottle throttle)
		{
			DateTime scheduledTime = workItem.PerformAtUtc;
			DateTime allowedTime = throttle.RequestNextTime(scheduledTime);
			workItem.ChangeScheduledTime(allowedTime);
			// either add when the throttle would allow it or at the time 
			// our work requests 
			AddOrReplaceWorkItemIfNoEarlierMatchFound(workItem, comparer);
			throttle.ReportScheduledTime(allowedTime);  
		}

		public void RemoveMatchingWorkItems(WorkItemComparer comparer)
		{			
			if (comparer == null) throw new ArgumentNullException("comparer"); 
			lock(queueLock)
			{				
				// Walks backwards so removals do not shift the positions still to be visited.
				for (int origPos = queue.Count-1; origPos >= 0; origPos--)
				{						
					// get the WI
					TimedWorkItem origMatchingWI = (TimedWorkItem)queue[origPos];
					if (comparer(origMatchingWI))
					{
						queue.RemoveAt(origPos); 						
					}
				}
			}
		}
		
	}
}
