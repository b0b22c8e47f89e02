using System;

namespace PriroRix
{
	#region Delegates

	/// <summary>
	/// Setting swallowMsg to true asks that the key message not pass on.
	/// </summary>
	public delegate void KeyboardHookCallback(
		Int32 msg,
		Int32 keyCode,
		out bool swallowMsg
		);

	internal delegate IntPtr KeyboardHookProc(
		Int32 nCode,
		IntPtr wParam,
		IntPtr lParam
		);
	#endregion

}
