using System;
using System.Threading; 

namespace LanreVo
{
	/// <summary>
	/// Base for tracking work that may finish, fail or be cancelled; IsFinished and Result read the
	/// finish handle and stored outcome.
	/// </summary>
	public abstract class ProgressTracker: IProgressTracker
	{
		public abstract string StatusString { get; }
		public virtual object StatusObject { get { return null; } }
		public event EventHandler StatusChanged;
		public virtual bool IsFinished { get { return wait.WaitOne(0, false); } }
		public virtual bool CanCancel { get { return false; } }
		public virtual bool Canceled { get { return false; } }
		public virtual void Cancel() { }
		protected void InvokeStatusChanged()
		{
			// invoke delegates 
			if (StatusChanged != null) 
				StatusChanged(this, EventArgs.Empty);
		}
		public void WaitUntilFinished()
		{
			wait.WaitOne(); 
		}
		public bool WaitUntilFinished(int millisecondsTimeout)
		{
			return wait.WaitOne(millisecondsTimeout, false); 
		}
		public bool WaitUntilFinished(TimeSpan timeout)
		{
			return wait.WaitOne(timeout, false); 
		}

		/// <summary>
		/// Called by the code doing the work when it is done: keeps the result, sets the finish
		/// handle and raises StatusChanged.
		/// </summary>
		public void SetResult(object result)
		{
			this.result = result; 
			wait.Set(); 
			InvokeStatusChanged(); 
		}
		/// <summary>
		/// Called by the code doing the work when it failed: the failure is kept for Exception
		/// and Result, the finish handle is set and StatusChanged raised.
		/// </summary>
		public void SetException(Exception exception)
		{
			this.exc = exception; 
			wait.Set(); 
			InvokeStatusChanged(); 
		}

		public WaitHandle WaitHandle { get { return wait; } }
		public Exception Exception { get { return exc; } }

		public object Result 
		{ 
			get 
			{
				// A stored failure is thrown again to whoever reads the result.
				if (exc != null) throw exc; 
				return result; 
			}
		}

		private EventWaitHandle wait = new ManualResetEvent(false); 
		private Exception exc; 
		private object result; 
	}
}
