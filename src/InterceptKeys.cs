using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CatLock
{
	/// <summary>
	/// The low-level keyboard hook and the saved hotkey. The hook may be called on another thread,
	/// so the key events are raised on the thread that built this object.
	/// </summary>
	public class InterceptKeys
	{
		private const int WH_KEYBOARD_LL = 13;
		private const int WM_KEYDOWN = 0x0100;
		private const int WM_SYSKEYDOWN = 0x0104;

		[DllImport("user32.dll")]
		private static extern IntPtr SetWindowsHookEx(int idHook, LowLevelKeyboardProc lpfn, IntPtr hMod, uint dwThreadId);

		[DllImport("user32.dll")]
		private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

		public event KeyPress OnKeyPress;
		public event Action OnHotkey;
		public event Action OnKeysReleased;

		public List<string> trigger_names = new List<string>();
		public bool cat_lock_enabled = true;
		public bool key_blocking_enabled = false;
		public bool singleKeyMode = false;

		// The delegate is kept in a field so that it lives as long as the hook that calls it.
		private LowLevelKeyboardProc proc;
		private IntPtr hookID;
		private WindowsFormsSynchronizationContext uiContext;
		private List<Keys> keysDown = new List<Keys>();

		public InterceptKeys()
		{
			Console.WriteLine("InterceptKeys(): init");

			if (File.Exists(hotkeyFile()))
			{
				trigger_names = new List<string>(File.ReadAllLines(hotkeyFile()));
			}

			uiContext = new WindowsFormsSynchronizationContext();
			proc = hookCallback;
			hookID = SetWindowsHookEx(WH_KEYBOARD_LL, proc, Marshal.GetHINSTANCE(typeof(InterceptKeys).Module), 0);
		}

		/// <summary>
		/// The hotkey is saved one name a line in the app-data folder that SystemTray creates.
		/// </summary>
		private static string hotkeyFile()
		{
			string appdata = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			string appName = typeof(InterceptKeys).Assembly.GetName().Name;
			return Path.Combine(Path.Combine(appdata, appName), "hotkeys.txt");
		}

		public void saveHotkey(List<string> names)
		{
			Console.WriteLine("InterceptKeys(): saveHotkey()");

			File.WriteAllLines(hotkeyFile(), names);
			trigger_names = new List<string>(names);
			singleKeyMode = trigger_names.Count == 1;
		}

		public void saveHotkey(List<Keys> keys)
		{
			saveHotkey(keys.ConvertAll(getNameFromKey));
		}

		public string getNameFromKey(Keys key)
		{
			switch (key)
			{
				case Keys.ControlKey: case Keys.LControlKey: case Keys.RControlKey:
					return "Ctrl";
				case Keys.ShiftKey: case Keys.LShiftKey: case Keys.RShiftKey:
					return "Shift";
				case Keys.Menu: case Keys.LMenu: case Keys.RMenu:
					return "Alt";
			}
			return key.ToString();
		}

		public string getNameFromNames(List<string> names)
		{
			return String.Join(" + ", names);
		}

		public void enableKeypress()
		{
			key_blocking_enabled = false;
		}

		private IntPtr hookCallback(int nCode, IntPtr wParam, IntPtr lParam)
		{
			if (nCode >= 0)
			{
				Keys key = (Keys)Marshal.ReadInt32(lParam);
				bool down = wParam == (IntPtr)WM_KEYDOWN || wParam == (IntPtr)WM_SYSKEYDOWN;
				uiContext.Post(delegate { keyEvent(key, down); }, null);

				if (key_blocking_enabled)
				{
					return (IntPtr)1;
				}
			}
			return CallNextHookEx(hookID, nCode, wParam, lParam);
		}

		/// <summary>
		/// Every key down is a key press, and also the hotkey while all the trigger keys are down.
		/// Releasing any trigger key raises OnKeysReleased.
		/// </summary>
		private void keyEvent(Keys key, bool down)
		{
			if (!down)
			{
				keysDown.Remove(key);
				if (trigger_names.Contains(getNameFromKey(key)) && OnKeysReleased != null)
				{
					OnKeysReleased();
				}
				return;
			}

			if (!keysDown.Contains(key))
			{
				keysDown.Add(key);
			}
			if (OnKeyPress != null)
			{
				OnKeyPress(key);
			}
			List<string> namesDown = keysDown.ConvertAll(getNameFromKey);
			if (cat_lock_enabled && trigger_names.Count > 0 && trigger_names.TrueForAll(namesDown.Contains) && OnHotkey != null)
			{
				OnHotkey();
			}
		}
	}
}
