using System;

namespace PriroRix
{
	#region Delegates

	/// <summary>
	/// Like the native hook procedure, with a flag to stop the message passing on.
	/// </summary>
	public delegate IntPtr ShellHookCallback(
		Int32 nCode,
		IntPtr wParam,
		IntPtr lParam,
		out bool swallowMsg
		);

	internal delegate IntPtr ShellHookProc(
		Int32 nCode,
		IntPtr wParam,
		IntPtr lParam
		);
	#endregion
}
