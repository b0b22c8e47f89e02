using System;
using System.Threading;

namespace Welmetia.Timing
{
	/// <summary>
	/// A cancellable sleep; a Set releases one waiter, or if none is waiting, the next wait returns
	/// at once.
	/// </summary>
	public class WaitTimer: IDisposable
	{
		private AutoResetEvent resetEvent;
		// if a signal is sent before we're actually waiting, a wait might fail.
		// since we might want to signal a wait when we're not sure whether we're waiting,
		// keep a flag indicating whether we're waiting.
		private bool bIsWaiting;
		private object syncObject = new object();

		public WaitTimer()
		{
			resetEvent = new AutoResetEvent(false); 
		}
		public void Wait(int millisecondsTimeout)
		{
			// The flag is set without the lock, so a cancel racing the start of a wait may still
			// be missed.
			bIsWaiting = true; 
			resetEvent.WaitOne(millisecondsTimeout, false); 
			bIsWaiting = false; 
		}
		public void Wait(TimeSpan timeout)
		{
			bIsWaiting = true; 
			resetEvent.WaitOne(timeout, false); 
			bIsWaiting = false; 
		}
		public void CancelIfWaitingOrCancelNextWait()
		{
			resetEvent.Set(); 
		}
		public void CancelIfWaiting()
		{
			if (bIsWaiting) resetEvent.Set();
		}
		public void Dispose()
		{
			resetEvent.Close(); 
		}
	}
}
