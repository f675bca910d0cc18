/*
 * Declares callback delegates, including one matching the Win32 low-level keyboard hook signature.
 */
using System;
using System.Windows.Forms;
namespace CatLock
{
	public delegate void Action();
	public delegate void KeyPress(Keys key);

	/// <summary>
	/// Its parameters mirror the Win32 LowLevelKeyboardProc callback (code, message, event data).
	/// </summary>
	internal delegate IntPtr LowLevelKeyboardProc(int nCode, IntPtr wParam, IntPtr lParam);

}
