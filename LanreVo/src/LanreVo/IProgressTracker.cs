/*
 * Lets a caller follow a background operation: status with change event, cancellation, a
 * completion handle and its outcome.
 */
using System;
using System.Threading; 

namespace LanreVo
{	
	public interface IProgressTracker
	{		
		string StatusString { get; }
		object StatusObject { get; }
		event EventHandler StatusChanged; 
		bool CanCancel { get; }
		void Cancel(); 
		bool Canceled { get; }
		bool IsFinished { get; }
		WaitHandle WaitHandle { get; }
		Exception Exception { get; }
		object Result { get; }
	}
}
