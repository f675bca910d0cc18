/*
 * Runs the hotkey registration window. A picture box acting as a text field shows up to two key
 * names taken from the global key interceptor, and the Register button saves them and switches the
 * window to a confirmation view. Keys are captured only from a click or focus on that box until
 * the form loses focus, gated by focusFlag and by attaching updateTextBox to OnKeyPress. The
 * shared 30 fps timer swaps in the next cat image and repaints, and OnPaint draws it. In the
 * confirmation state the same button closes the form, and FormClosed detaches the handlers and
 * hands cleanup to the tray.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

namespace CatLock {
	public class RegisterForm : System.Windows.Forms.Form
	{

	 	[System.Runtime.InteropServices.DllImport("user32")]  
	   	static extern IntPtr GetWindowDC(IntPtr hwnd);  
		  

		[System.Runtime.InteropServices.DllImport("user32")]  
		 static extern IntPtr ReleaseDC(IntPtr hwnd,IntPtr hdc);  
		
		private System.Windows.Forms.PictureBox pictureBox5;
		private System.Windows.Forms.Label Hint;
		private System.Windows.Forms.Label Title;
		private System.Windows.Forms.PictureBox RegisterButton;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.PictureBox pictureBox4;
		private System.Windows.Forms.PictureBox TextBox;

		public Bitmap cat;
		public ImageManager imageManager;
		
		private System.Windows.Forms.Label Congrats;
		private System.Windows.Forms.Label Instructions;
		
		/// <summary>
		/// Starts as the shared trigger_names list so the box shows the current hotkey; boxFocus
		/// replaces it with a new list before focusFlag is set, so presses never add to
		/// trigger_names.
		/// </summary>
		private List<string> selectedKeys = new List<string>();
		
		private enum State {Register, GotIt};
		/// <summary>
		/// Selects which pair of images the button shows on press and release; goToAck moves it
		/// from Register to GotIt, and nothing moves it back.
		/// </summary>
		private State currentState;
		
		private System.ComponentModel.IContainer components = null;
		
		public RegisterForm()
		{
			Console.WriteLine("RegisterForm(): init");
			// InitializeComponent must run first, because every control used below is created
			// there.
			InitializeComponent();

			currentState = State.Register;
			
			Instructions.Visible = false;
			Congrats.Visible = false;
			
			@global.fontManager.setFont(Instructions, FontManager.FontType.Light);
			@global.fontManager.setFont(Congrats, FontManager.FontType.Book);
			@global.fontManager.setFont(Title, FontManager.FontType.Light);
			@global.fontManager.setFont(Hint, FontManager.FontType.Book);			


			// The handler is added again on each box focus, after removing any copy already there, and
			// removed on lost focus or save, so it is attached at most once.
			@global.interceptKeys.OnKeyPress += updateTextBox;
			
			RegisterButton.MouseClick += goToAck;
			RegisterButton.MouseDown += turnRegisterWhite;
			RegisterButton.MouseUp += turnRegisterYellow;
			RegisterButton.MouseLeave += turnRegisterYellow;
			
			
			TextBox.GotFocus += boxFocus;
			TextBox.Click += boxFocus;
			
			this.LostFocus += LostFocus_event;
			FormClosed += RegisterForm_FormClosed;
			
			// Attached here and detached in RegisterForm_FormClosed, so closing the form stops the
			// per-tick redraws.
			@global.fpsTimer.Tick += tickEvent_handler;
			
			
			this.CenterToScreen();

			imageManager = new ImageManager();
			// An image is loaded before the first paint because OnPaint draws cat without checking
			// it.
			cat = imageManager.getNextImage();

			selectedKeys = @global.interceptKeys.trigger_names;
			// Shows the existing hotkey in the box; two names A and B appear as "A + B".
			redrawTextbox();
		
		
			this.SetStyle(ControlStyles.UserPaint
				 | ControlStyles.AllPaintingInWmPaint
				 | ControlStyles.DoubleBuffer, true);
		}
		
		
		/// <summary>
		/// Runs on each tick of the shared timer, about every 33 ms, advancing to the next image
		/// and repainting.
		/// </summary>
		public void tickEvent_handler(Object Sender, EventArgs e)
		{
			Console.WriteLine("RegisterForm(): tickEvent_handler()");
				DrawNextImage();
		}
		
		
		/// <summary>
		/// hideRegisterForm disposes this form, so the timer and key handlers are detached before
		/// it is called.
		/// </summary>
		private void RegisterForm_FormClosed(Object Sender, FormClosedEventArgs e)
		{
			Console.WriteLine("RegisterForm(): RegisterForm_FormClosed()");
			

			@global.interceptKeys.OnKeyPress -= updateTextBox;
			@global.fpsTimer.Tick -= tickEvent_handler;
			@global.sysTray.hideRegisterForm();
		}
		
		/// <summary>
		/// Same effect as the parameterless DrawNextImage, in event-handler form.
		/// </summary>
		private void DrawNextImage(Object Sender, EventArgs e)
		{
			Console.WriteLine("RegisterForm(): DrawNextImage(object sender, EventArgs e)");
			
			cat = imageManager.getNextImage();
			this.Refresh();
		}

		public void DrawNextImage()
		{
			Console.WriteLine("RegisterForm(): DrawNextImage()");
			
			cat = imageManager.getNextImage();
			this.Refresh();
		}
		
		/// <summary>
		/// Draws the text in white onto a clone of im, so the source image stays unmarked, centred
		/// on the box midpoint (100, 30 for the 200x60 box) because stringFormat centres both ways;
		/// the old box image is disposed only after the new one is in place.
		/// </summary>
		void DrawTextOnPictureBox(PictureBox box, Image im, string text, Font font, StringFormat stringFormat)
		{
			Console.WriteLine("RegisterForm(): DrawTextOnPictureBox()");

			Image img = (Image)im.Clone();
			using (Graphics g = Graphics.FromImage(img))
			{
				g.DrawString(text, font, Brushes.White, new PointF(box.Size.Width / 2, box.Size.Height / 2), stringFormat);
			}
			Image previous = box.Image;
			box.Image = img;
			previous.Dispose();
		}

		private void updateTextBox(Keys key) 
		{
			Console.WriteLine("RegisterForm(): updateTextBox()");
		
			// Keys count only while the box has focus, and at most two distinct names are kept: a
			// repeated name is dropped by Contains, and a third key is ignored.
			if (focusFlag && selectedKeys.Count < 2)
			{
				string keyname = @global.interceptKeys.getNameFromKey(key);
			    
			    if (!selectedKeys.Contains(keyname))
			    {
			    	selectedKeys.Add(keyname);
				}
			}
			
			// Redraws on every press, even when the key was ignored.
			redrawTextbox();
		}
		
		
		private void redrawTextbox() {
			Console.WriteLine("RegisterForm(): redrawTextbox()");
		
			string keytext = "";
            
            // Names are joined with " + ", so an empty list gives a blank box and one key gives
            // just its name.
            for (var i = 0; i < selectedKeys.Count; i ++)
            {
				if (i > 0)
				{
					keytext += " + ";
				}
            	keytext += selectedKeys[i];
			}
			
			if (keytext == null)
			{
				keytext = "";
			}
			
            StringFormat stringFormat = new StringFormat();
            stringFormat.Alignment = StringAlignment.Center;
          	stringFormat.LineAlignment = StringAlignment.Center;
          	
			Image im = Properties.Resources.TextBoxImage;
			// The font is made for each redraw and disposed as soon as the text has been drawn.
			Font font = @global.fontManager.makeFont(FontManager.FontType.Light, 40F);
			
			DrawTextOnPictureBox(TextBox, im, keytext, font, stringFormat);
			font.Dispose();
		}
		
		
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			Console.WriteLine("RegisterForm(): OnPaint()");
		
			// Call the OnPaint method of the base class.
				base.OnPaint(e);

				// Call methods of the System.Drawing.Graphics object.
				int catWidth = 250;
				int catHeight = 310;
				// The 250x310 cat is drawn against the right edge, with its bottom 37 px above the
				// form's bottom edge, e.g. at (434, 173) on the 684x520 window.
				e.Graphics.DrawImage(cat, this.Width - catWidth, this.Height - catHeight - 37, catWidth, catHeight);
		}

		/// <summary>
		/// True from a click or focus on the box until the form loses focus; updateTextBox ignores
		/// keys while it is false.
		/// </summary>
		private bool focusFlag = false;
		
		private void boxFocus(Object Sender, EventArgs e)
		{
			Console.WriteLine("RegisterForm(): boxFocus()");
		
			@global.interceptKeys.OnKeyPress -= updateTextBox;
			@global.interceptKeys.OnKeyPress += updateTextBox;

			// Each focus starts a new selection, so clicking the box again clears the keys already
			// chosen.
			selectedKeys = new List<string>();

			redrawTextbox();

			focusFlag = true;
		}
		
		private void goToAck(Object Sender, EventArgs e)
		{
			Console.WriteLine("RegisterForm(): goToAck()");
		
			Console.WriteLine("selected keys: " + @global.interceptKeys.getNameFromNames(selectedKeys));

			// An empty selection does nothing, and the button stays in the Register state.
			if (selectedKeys.Count > 0)
			{
				@global.interceptKeys.saveHotkey(selectedKeys);

				currentState = State.GotIt;

				RegisterButton.Image = Properties.Resources.GotItImage;
				// The box is disposed rather than hidden; updateTextBox is detached below, so it
				// is not redrawn in this state.
				TextBox.Dispose();
				Hint.Visible = false;
				Title.Visible = false;
				Instructions.Visible = true;
				Congrats.Visible = true;
				
				// With one trigger key the text describes a tap to lock and a double tap to
				// unlock, matching the tray's single-key mode; otherwise it shows the key
				// combination for both.
				if (@global.interceptKeys.trigger_names.Count == 1)
				{
					Instructions.Text = "To activate Cats Lock, tap " + @global.interceptKeys.trigger_names[0] + "\n";
					Instructions.Text += "To deactivate, double tap " + @global.interceptKeys.trigger_names[0];
				}
				else
				{
					Instructions.Text = "To activate Cats Lock, press " + @global.interceptKeys.getNameFromNames(@global.interceptKeys.trigger_names) + "\n";
					Instructions.Text += "To deactivate, press " + @global.interceptKeys.getNameFromNames(@global.interceptKeys.trigger_names);
				}
			
				
				// From here a click on the button closes the form instead of saving again.
				RegisterButton.MouseClick -= goToAck;
				RegisterButton.MouseClick += closeThing;
				
				@global.interceptKeys.OnKeyPress -= updateTextBox;
				
				// Turns the lock back on after showRegisterForm turned it off, and reattaches the
				// tray's hotkey handler.
				@global.sysTray.enable_catslock();
			}
		}
		
		private void LostFocus_event (object sender, EventArgs e)
		{
			Console.WriteLine("RegisterForm(): LostFocus_event()");
		
			focusFlag = false;
			// While lock screens are up, keypress handling and the capture handler are left as
			// they are.
			if (!@global.sysTray.lockedFlag)
			{
				@global.interceptKeys.enableKeypress();
				@global.interceptKeys.OnKeyPress -= updateTextBox;
			}
		
		}
		
		private void turnRegisterWhite(Object sender, EventArgs e)
		{
			Console.WriteLine("RegisterForm(): turnRegisterWhite()");
		
			if (currentState == State.Register)
			{
				RegisterButton.Image = Properties.Resources.RegisterButton_White;
			}
			else if (currentState == State.GotIt)
			{
				RegisterButton.Image = Properties.Resources.Got_It_Rollover;
			}
		}
		
		private void turnRegisterYellow(Object sender, EventArgs e)
		{
			Console.WriteLine("RegisterForm(): turnRegisterYellow()");
		
			if (currentState == State.Register)
			{
				RegisterButton.Image = Properties.Resources.RegisterImage;
			}
			else if (currentState == State.GotIt)
			{
				RegisterButton.Image = Properties.Resources.GotItImage;
			}
		}
		
		
		/// <summary>
		/// Closing raises FormClosed, which detaches this form's handlers and lets the tray dispose
		/// it.
		/// </summary>
		private void closeThing(Object Sender, EventArgs e)
		{
			Console.WriteLine("RegisterForm(): closeThing()");
		
			this.Hide();
			this.Close();
		}

		/// <summary>
		/// Runs only when the collector finalizes the form, not when it closes; it sets the same
		/// two flags that enable_catslock sets.
		/// </summary>
		~RegisterForm()
		{
			Console.WriteLine("RegisterForm(): ~RegisterForm()");
		
			@global.interceptKeys.cat_lock_enabled = true;
			@global.interceptKeys.key_blocking_enabled = false;
			
		}

		

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The image manager reference is dropped on every Dispose call, whether disposing is
			// true or false.
			imageManager = null;
			
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RegisterForm));
			this.Hint = new System.Windows.Forms.Label();
			this.Title = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.pictureBox5 = new System.Windows.Forms.PictureBox();
			this.RegisterButton = new System.Windows.Forms.PictureBox();
			this.pictureBox4 = new System.Windows.Forms.PictureBox();
			this.TextBox = new System.Windows.Forms.PictureBox();
			this.Congrats = new System.Windows.Forms.Label();
			this.Instructions = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.RegisterButton)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.TextBox)).BeginInit();
			this.SuspendLayout();
			// 
			// Hint
			// 
			this.Hint.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Hint.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(254)))), ((int)(((byte)(218)))), ((int)(((byte)(101)))));
			this.Hint.Location = new System.Drawing.Point(42, 135);
			this.Hint.Name = "Hint";
			this.Hint.Size = new System.Drawing.Size(569, 24);
			this.Hint.TabIndex = 14;
			this.Hint.Text = "Make sure that you choose a key that you never use, like F5";
			this.Hint.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// Title
			// 
			this.Title.CausesValidation = false;
			this.Title.Font = new System.Drawing.Font("Microsoft Sans Serif", 24F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Title.ForeColor = System.Drawing.Color.White;
			this.Title.Location = new System.Drawing.Point(54, 90);
			this.Title.Name = "Title";
			this.Title.Size = new System.Drawing.Size(557, 45);
			this.Title.TabIndex = 13;
			this.Title.Text = "Register your new Cats Lock key.";
			this.Title.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.ForeColor = System.Drawing.Color.White;
			this.label4.Location = new System.Drawing.Point(297, 464);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(69, 13);
			this.label4.TabIndex = 15;
			this.label4.Text = "© Example Brands 2016";
			// 
			// pictureBox5
			// 
			this.pictureBox5.Image = ((System.Drawing.Image)(Properties.Resources.dorberioLogo));
			this.pictureBox5.Location = new System.Drawing.Point(284, 390);
			this.pictureBox5.Name = "pictureBox5";
			this.pictureBox5.Size = new System.Drawing.Size(97, 79);
			this.pictureBox5.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.pictureBox5.TabIndex = 17;
			this.pictureBox5.TabStop = false;
			// 
			// RegisterButton
			// 
			this.RegisterButton.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.RegisterButton.BackColor = System.Drawing.Color.Transparent;
			this.RegisterButton.Image = ((System.Drawing.Image)(Properties.Resources.RegisterImage));
			this.RegisterButton.Location = new System.Drawing.Point(234, 297);
			this.RegisterButton.Name = "RegisterButton";
			this.RegisterButton.Size = new System.Drawing.Size(200, 60);
			this.RegisterButton.TabIndex = 12;
			this.RegisterButton.TabStop = false;
			// 
			// pictureBox4
			// 
			this.pictureBox4.Image = ((System.Drawing.Image)(Properties.Resources.CatLockIcon));
			this.pictureBox4.Location = new System.Drawing.Point(284, 26);
			this.pictureBox4.Name = "pictureBox4";
			this.pictureBox4.Size = new System.Drawing.Size(97, 70);
			this.pictureBox4.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox4.TabIndex = 16;
			this.pictureBox4.TabStop = false;
			// 
			// TextBox
			// 
			this.TextBox.BackColor = System.Drawing.Color.Transparent;
			this.TextBox.Image = ((System.Drawing.Image)(Properties.Resources.TextBoxImage));
			this.TextBox.Location = new System.Drawing.Point(234, 228);
			this.TextBox.Name = "TextBox";
			this.TextBox.Size = new System.Drawing.Size(200, 60);
			this.TextBox.TabIndex = 11;
			this.TextBox.TabStop = false;
			// 
			// Congrats
			// 
			this.Congrats.Font = new System.Drawing.Font("Microsoft Sans Serif", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Congrats.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(254)))), ((int)(((byte)(218)))), ((int)(((byte)(101)))));
			this.Congrats.Location = new System.Drawing.Point(201, 135);
			this.Congrats.Name = "Congrats";
			this.Congrats.Size = new System.Drawing.Size(265, 28);
			this.Congrats.TabIndex = 18;
			this.Congrats.Text = "Great, your Cats Lock is set.";
			this.Congrats.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// Instructions
			// 
			this.Instructions.BackColor = System.Drawing.Color.Transparent;
			this.Instructions.CausesValidation = false;
			this.Instructions.Font = new System.Drawing.Font("Microsoft Sans Serif", 24F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Instructions.ForeColor = System.Drawing.Color.White;
			this.Instructions.Location = new System.Drawing.Point(60, 163);
			this.Instructions.Name = "Instructions";
			this.Instructions.Size = new System.Drawing.Size(550, 98);
			this.Instructions.TabIndex = 19;
			this.Instructions.Text = "Register your new Cats Lock key.";
			this.Instructions.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// RegisterForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(24)))), ((int)(((byte)(135)))));
			this.ClientSize = new System.Drawing.Size(668, 481);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.pictureBox5);
			this.Controls.Add(this.RegisterButton);
			this.Controls.Add(this.pictureBox4);
			this.Controls.Add(this.TextBox);
			this.Controls.Add(this.Congrats);
			this.Controls.Add(this.Instructions);
			this.Controls.Add(this.Hint);
			this.Controls.Add(this.Title);
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(684, 520);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(684, 520);
			this.Name = "RegisterForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "RegisterForm";
			((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.RegisterButton)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.TextBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion


	}


}
