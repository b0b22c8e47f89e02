using System;
using System.Runtime.InteropServices;

namespace PriroRix
{
	/// <summary>
	/// This class holds a reference to a Windows Hook.
	/// </summary>
	public class WindowsHookHandle:IDisposable
	{
		private IntPtr hHook;
		/// <summary>
		/// Kept only so the object behind the hook callback stays reachable for as long as this
		/// handle lives.
		/// </summary>
		private Object hookCallbackCaller;

		[DllImport("User32.dll")]
		private static extern bool UnhookWindowsHookEx(
			IntPtr hhk//handle to hook procedure
			);

		internal WindowsHookHandle(IntPtr hHook,
			Object hookCallbackCaller)
		{
			this.hHook = hHook;
			this.hookCallbackCaller = hookCallbackCaller;
		}

		/// <summary>
		/// dtor.  Removes the hook.
		/// </summary>
		~WindowsHookHandle()
		{
			if (hHook != IntPtr.Zero)
			{
				//remove the hook.
				UnhookWindowsHookEx(hHook);

				// Zeroing the handle means a later Dispose or finalizer run skips the unhook, so
				// it is called at most once.
				hHook = IntPtr.Zero;
			}
		}

		#region IDisposable Members

		public void Dispose()
		{
			//remove the hook.
			if (hHook != IntPtr.Zero)
			{
				//remove the hook.
				UnhookWindowsHookEx(hHook);

				// The finalizer still runs after Dispose, but the zeroed handle makes it do
				// nothing.
				hHook = IntPtr.Zero;
			}
		}

		#endregion
	}
}
