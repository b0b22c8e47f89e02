using System.Threading;

namespace FenroTix
{
	/// <summary>
	/// Helper class for running an fenroTix function in an STA thread.
	/// </summary>
	internal class FenroTixThreadWorker
	{
		private FenroTixThreadCallback callback;
		private object state;
		private object result;

		private Thread thread;

		/// <summary>
		/// Constructs an FenroTixThreadWorker object.
		/// </summary>
		/// <param name="callback">Callback to run on the STA thread.</param>
		/// <param name="state">Worker context state.</param>
		internal FenroTixThreadWorker(FenroTixThreadCallback callback, object state)
		{
			this.callback = callback;
			this.state = state;
		}

		/// <summary>
		/// Invoke the worker callback.
		/// </summary>
		internal void Start()
		{
			ThreadStart ts = new ThreadStart(this.Invoke);
			thread = new Thread(ts);
			// The apartment state must be set before Start; eLink calls made through this worker
			// always run in an STA.
			thread.ApartmentState = ApartmentState.STA;
			thread.Start();
		}

		/// <summary>
		/// Wait until the worker callback has returned.
		/// </summary>
		internal void Wait()
		{
			// Result is read only after Join returns, so the callback's write is visible without
			// locking.
			thread.Join();
		}

		private void Invoke()
		{
			callback(this);
		}

		/// <summary>
		/// Worker context state.
		/// </summary>
		internal object State
		{
			get
			{
				return state;
			}
		}

		/// <summary>
		/// Worker result.
		/// </summary>
		internal object Result
		{
			get
			{
				return result;
			}
			set
			{
				result = value;
			}
		}

	}
}
