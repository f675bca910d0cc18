using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CatLock.Tests
{
	/// <summary>
	/// The program started as a user starts it, SystemTray.Main on a thread of its own, in a fresh
	/// app-data folder, with keys and clicks sent by xdotool to the X display the tests run on.
	/// </summary>
	static class Program
	{
		private static Control invoker;

		private static Control Invoker
		{
			get
			{
				lock (typeof(Program))
				{
					if (invoker == null)
					{
						invoker = Start();
					}
					return invoker;
				}
			}
		}

		private static Control Start()
		{
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", NewFolder());
			Control control = null;
			ManualResetEvent made = new ManualResetEvent(false);
			Thread ui = new Thread(() =>
			{
				// Main's message loop serves this control too, which lets the tests run code on its thread.
				control = new Control();
				control.CreateControl();
				made.Set();
				SystemTray.Main();
			});
			ui.SetApartmentState(ApartmentState.STA);
			ui.IsBackground = true;
			ui.Start();
			made.WaitOne();
			for (int i = 0; i < 200 && @global.sysTray == null; i++)
			{
				Thread.Sleep(50);
			}
			// A first run opens the register window, which the tests that need it open again.
			control.Invoke((MethodInvoker)(() => @global.sysTray.registerForm.Close()));
			return control;
		}

		public static string NewFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(folder);
			return folder;
		}

		public static T Run<T>(Func<T> work)
		{
			return (T)Invoker.Invoke(work);
		}

		public static void Run(Action work)
		{
			Invoker.Invoke(work);
		}

		public static bool WaitFor(Func<bool> condition)
		{
			for (int i = 0; i < 100; i++)
			{
				if (Run(condition))
				{
					return true;
				}
				Thread.Sleep(50);
			}
			return false;
		}

		/// <summary>Sends keys or clicks with xdotool, then leaves the program time to take them.</summary>
		public static void Xdotool(string arguments)
		{
			using (Process xdotool = Process.Start(new ProcessStartInfo("xdotool", arguments) { UseShellExecute = false }))
			{
				xdotool.WaitForExit();
			}
			Thread.Sleep(700);
		}

		public static void Click(Control control)
		{
			Point centre = Run(() => control.PointToScreen(new Point(control.Width / 2, control.Height / 2)));
			Xdotool("mousemove " + centre.X + " " + centre.Y + " click 1");
		}
	}
}
