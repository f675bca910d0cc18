using System;
using System.Drawing;
using System.Windows.Forms;

namespace CatLock {
	/// <summary>
	/// The lock screen over one monitor: the register window's purple with the logo in the middle and
	/// the cat animation at the bottom right. While one is shown the keyboard is blocked.
	/// </summary>
	public class Cats_Lock_Lock_Screen : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox Logo;

		public Bitmap cat;
		public ImageManager imageManager;

		public Cats_Lock_Lock_Screen()
		{
			Console.WriteLine("Cats_Lock_Lock_Screen(): init");

			this.Logo = new System.Windows.Forms.PictureBox();
			this.Logo.Image = Properties.Resources.catsLockLogo;
			this.Logo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.Controls.Add(this.Logo);

			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(24)))), ((int)(((byte)(135)))));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			// Manual keeps the bounds that SystemTray sets before showing the screen.
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.ShowInTaskbar = false;
			this.TopMost = true;
			this.Text = "Cats_Lock_Lock_Screen";

			imageManager = new ImageManager();
			cat = imageManager.getNextImage();
			@global.fpsTimer.Tick += tickEvent_handler;

			this.SetStyle(ControlStyles.UserPaint
				 | ControlStyles.AllPaintingInWmPaint
				 | ControlStyles.DoubleBuffer, true);
		}

		public void showScreen()
		{
			Console.WriteLine("Cats_Lock_Lock_Screen(): showScreen()");

			this.Show();
			this.Logo.Location = new Point((this.ClientSize.Width - this.Logo.Width) / 2, (this.ClientSize.Height - this.Logo.Height) / 2);
			this.Activate();

			@global.interceptKeys.key_blocking_enabled = true;
		}

		public void tickEvent_handler(Object Sender, EventArgs e)
		{
			cat = imageManager.getNextImage();
			this.Refresh();
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			base.OnPaint(e);

			int catWidth = 250;
			int catHeight = 310;
			e.Graphics.DrawImage(cat, this.Width - catWidth, this.Height - catHeight - 37, catWidth, catHeight);
		}

		protected override void Dispose(bool disposing)
		{
			Console.WriteLine("Cats_Lock_Lock_Screen(): Dispose(bool disposing)");

			if (disposing)
			{
				@global.fpsTimer.Tick -= tickEvent_handler;
				@global.interceptKeys.enableKeypress();
			}
			base.Dispose(disposing);
		}
	}
}
