/*
 * Tests that drive one running copy of the program: Program.Run executes work on the thread of
 * SystemTray.Main, and xdotool sends real keys and clicks to the X display. The tests share that
 * program's global objects, so each one saves the hotkey it needs with SaveHotkey, and those that
 * disable the lock enable it again at their end. The first test starts a separate mono process
 * instead, and the frame test needs no program at all.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace CatLock.Tests
{
	public class CatLockTests
	{
		// The hook that a new InterceptKeys installs stays for the whole run, so the object must too.
		private static InterceptKeys loaded;

		private static bool Locked()
		{
			// The forms belong to the program's thread, so the search for an open lock screen is
			// made there.
			return Program.Run(() => SystemTray.IsFormAlreadyOpen(typeof(Cats_Lock_Lock_Screen)) != null);
		}

		private static void SaveHotkey(params string[] names)
		{
			Program.Run(() => @global.interceptKeys.saveHotkey(new List<string>(names)));
		}

		[Fact]
		public void FirstRunOpensTheRegisterWindowAndSavesAnEmptyHotkey()
		{
			string home = Program.NewFolder();
			// The separate process gets an empty config folder as its app-data folder, so it sees
			// a first run.
			ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CatLock.exe") + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
			start.EnvironmentVariables["XDG_CONFIG_HOME"] = home;
			using (Process program = Process.Start(start))
			using (Process search = Process.Start(new ProcessStartInfo("timeout", "30 xdotool search --sync --name ^RegisterForm$") { UseShellExecute = false, RedirectStandardOutput = true }))
			{
				// xdotool waits, for at most 30 seconds, for a window named exactly RegisterForm,
				// and exits with 0 once it finds one. The program is killed before the assert so
				// that it never outlives the test.
				search.WaitForExit();
				program.Kill();
				Assert.Equal(0, search.ExitCode);
			}
			// The only file under the app-data folder must be the hotkey file, written with no
			// names.
			string[] saved = Directory.GetFiles(Path.Combine(home, "CatLock"));
			Assert.Single(saved);
			Assert.Equal(0, new FileInfo(saved[0]).Length);
		}

		[Fact]
		public void RegisterSavesTheTypedKeysAndShowsTheirInstructions()
		{
			RegisterForm form = Program.Run(() => { @global.sysTray.showRegisterForm(); return @global.sysTray.registerForm; });
			PictureBox box = (PictureBox)form.Controls["TextBox"];
			Control button = form.Controls["RegisterButton"], instructions = form.Controls["Instructions"];

			// Pressing Register with no keys typed leaves the form on its title, not its
			// instructions.
			Program.Click(box);
			Program.Click(button);
			Assert.False(Program.Run(() => instructions.Visible));
			Assert.True(Program.Run(() => form.Controls["Title"].Visible));

			Program.Xdotool("key ctrl+F5");
			Program.Click(button);
			Assert.True(Program.WaitFor(() => instructions.Visible));
			Assert.Equal("To activate Cats Lock, press Ctrl + F5\nTo deactivate, press Ctrl + F5", Program.Run(() => instructions.Text));
			Assert.Equal(new List<string> { "Ctrl", "F5" }, Program.Run(() => @global.interceptKeys.trigger_names));
			// Once the keys are saved, further key presses leave the disposed key box alone.
			Image saved = Program.Run(() => box.Image);
			Program.Xdotool("key F6");
			Assert.Same(saved, Program.Run(() => box.Image));

			Program.Click(button);
			// The third click closes the form, and the program enables the lock again.
			Assert.True(Program.WaitFor(() => form.IsDisposed && @global.interceptKeys.cat_lock_enabled));
		}

		[Fact]
		public void TheSavedHotkeyIsRaisedOnlyWhenAllItsKeysAreDownAndTheLockIsEnabled()
		{
			Program.Run(() => @global.sysTray.disable_catslock());
			SaveHotkey("Ctrl", "F5");
			// This InterceptKeys reads the hotkey that SaveHotkey just wrote. It is built on the
			// program's thread, so its key events are posted there. Its own cat_lock_enabled
			// starts true whatever the tray's state is.
			InterceptKeys keys = loaded = Program.Run(() => new InterceptKeys());
			Assert.Equal(new List<string> { "Ctrl", "F5" }, keys.trigger_names);
			int hotkeys = 0;
			keys.OnHotkey += () => hotkeys++;

			// With only F5 down, "Ctrl" is missing from the names down, so no hotkey is raised.
			Program.Xdotool("key F5");
			Assert.Equal(0, Program.Run(() => hotkeys));
			Program.Xdotool("key ctrl+F5");
			Assert.True(Program.WaitFor(() => hotkeys == 1));

			Program.Run(() => keys.cat_lock_enabled = false);
			Program.Xdotool("key ctrl+F5");
			Assert.Equal(1, Program.Run(() => hotkeys));
			Program.Run(() => @global.sysTray.enable_catslock());
		}

		[Fact]
		public void TwoKeysLockAndUnlockEveryScreen()
		{
			SaveHotkey("Ctrl", "F5");
			Program.Xdotool("key ctrl+F5");
			Assert.True(Program.WaitFor(() => @global.interceptKeys.key_blocking_enabled));
			Form lockScreen = Program.Run(() => SystemTray.IsFormAlreadyOpen(typeof(Cats_Lock_Lock_Screen)));
			// The lock screen covers the whole primary screen.
			Assert.Equal(Screen.PrimaryScreen.Bounds, Program.Run(() => lockScreen.Bounds));

			Program.Xdotool("key ctrl+F5");
			Assert.True(Program.WaitFor(() => !Locked() && !@global.interceptKeys.key_blocking_enabled));
		}

		[Fact]
		public void OneKeyLocksAndADoubleTapUnlocksWhileTheLockIsEnabled()
		{
			SaveHotkey("F5");
			Program.Run(() => @global.sysTray.disable_catslock());
			Program.Xdotool("key F5");
			Assert.False(Locked());

			Program.Run(() => @global.sysTray.enable_catslock());
			Program.Xdotool("key F5");
			Assert.True(Program.WaitFor(Locked));
			Program.Xdotool("key F5");
			// A single press while locked leaves the screen locked. Two presses 100 ms apart
			// unlock it.
			Assert.True(Locked());
			Program.Xdotool("key --delay 100 F5 F5");
			Assert.True(Program.WaitFor(() => !Locked()));
		}

		[Fact]
		public void TheCatFramesComeInNameOrderAndStartAgainAfterTheLast()
		{
			string[] files = Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cat"));
			Array.Sort(files, StringComparer.Ordinal);
			ImageManager frames = new ImageManager();
			// The loop runs one step past the last file to check the wrap. With 3 files it reads
			// 0, 1, 2 and then 0 again, comparing only the top-left pixel of each frame.
			for (int i = 0; i <= files.Length; i++)
			{
				using (Bitmap expected = new Bitmap(files[i % files.Length]))
				{
					Assert.Equal(expected.GetPixel(0, 0), frames.getNextImage().GetPixel(0, 0));
				}
			}
		}
	}
}
