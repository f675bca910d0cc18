/*
 * Runs the app from the notification area. Main creates the shared services in @global and a 30
 * fps timer, builds this hidden form to own the tray icon and menu, opens registration when no
 * trigger key is saved, and runs a message loop with no main form. The menu items enable or
 * disable the lock, reopen registration, or exit. Hotkey events from the interceptor reach
 * hotkeyActivate, which toggles a set of lock screens, one per monitor; lockedFlag records whether
 * they are up, and RegisterForm reads it. Disabling and enabling detach and reattach that handler,
 * so registration runs with the lock off until its form closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;

using keys = System.Windows.Forms.Keys;
using System.Collections.Generic;


namespace CatLock {
public class SystemTray : Form
{
	public NotifyIcon notifyIcon1;
    private ContextMenu contextMenu1;
    private MenuItem menuItem0;
    private MenuItem menuItem1;
    private MenuItem menuItem2;
    private MenuItem menuItem3;
    private System.ComponentModel.IContainer components=null;

    /// <summary>
    /// Stays false so SetVisibleCore keeps the tray form hidden; showForm is what sets it.
    /// </summary>
    private bool allowshowdisplay = false;
    public FontManager fontManager;
    public RegisterForm registerForm;
    
    /// <summary>
    /// True while lock screens are up; toggleLockScreen branches on it, and RegisterForm checks it
    /// when it loses focus.
    /// </summary>
    public bool lockedFlag = false;
    
    
    /// <summary>
    /// Holds one lock screen per monitor while locked; hideLockScreen empties it.
    /// </summary>
    private List<Cats_Lock_Lock_Screen> lockScreenList = new List<Cats_Lock_Lock_Screen>();

	[STAThread]
	public static void Main() {
		
		Console.WriteLine("Main(): init");
		
		// These services must exist before the SystemTray constructor runs, because it reads
		// interceptKeys and may open RegisterForm, which uses fontManager.
		@global.fontManager = new FontManager();
		Console.WriteLine("Loaded fonts: " + @global.fontManager.fonts.Families.Length);
		@global.interceptKeys = new InterceptKeys();
		@global.rnd = new Random();
		
		
		@global.fpsTimer = new System.Windows.Forms.Timer();
		// 1000/30 is 33.33, which Convert.ToInt32 rounds to a 33 ms interval.
		@global.fpsTimer.Interval = System.Convert.ToInt32(1000.0/30.0);
		@global.fpsTimer.Start();
		
		SystemTray form;
		form = new SystemTray();
		
		// On first run the constructor has already opened the form; this call then finds it
		// through IsFormAlreadyOpen and only shows and activates it again.
		if (@global.interceptKeys.trigger_names.Count == 0)
		{
			form.showRegisterForm();
		}
		
		Console.WriteLine("Trigger key count: " + @global.interceptKeys.trigger_names.Count);
		
		@global.sysTray = form;
		
		form.fontManager = @global.fontManager;
		
		// Run with no main form: under Mono a main form that never shows keeps a paint pending that
		// starves the message loop, so no timer ticks. Exit still ends this loop.
		Application.Run();
	}

	/// <summary>
	/// Time of the tap that opens a double-tap window, in milliseconds from millis(); it starts at
	/// construction time.
	/// </summary>
	public long lastHotkeyTriggerTime = millis();
	/// <summary>
	/// A second tap must come less than this many milliseconds after the recorded one to unlock.
	/// </summary>
	public long maxTimeBetweenKeypress = 400;
	
	/// <summary>
	/// Set by hotkey events while locked in single-key mode, and by every event in combination
	/// mode; debounce_action clears it on key release, so held keys can't toggle again.
	/// </summary>
	public bool debounceLock = false;

	/// <summary>
	/// Set after each single-key toggle; while it is set, a tap clears it only when it comes more
	/// than 600 ms after lastHotkeyTriggerTime, so the tap that finishes one double tap can't start
	/// the next.
	/// </summary>
	public bool repeatLock = false;

	public SystemTray()
    {
		Console.WriteLine("SystemTray(): init");
		
		this.components = new System.ComponentModel.Container();

    	//create your context menu
        this.contextMenu1 = new ContextMenu();
        this.menuItem0 = new MenuItem();
        this.menuItem1 = new MenuItem();
        this.menuItem2 = new MenuItem();
        this.menuItem3 = new MenuItem();
	        
	    //Create the menu with an "Exit" command
        this.contextMenu1.MenuItems.AddRange(new MenuItem[] {this.menuItem0, this.menuItem1, this.menuItem2, this.menuItem3});
		
		
		//Start button
		this.menuItem0.Index = 0;
        this.menuItem0.Text = "Enable";
        this.menuItem0.Click += new System.EventHandler(this.enable_catslock);
        // Enable starts greyed out because the lock starts on; the enable and disable methods flip
        // both items.
        menuItem0.Enabled = false;
		
		//Stop button
		this.menuItem1.Index = 1;
        this.menuItem1.Text = "Disable";
        this.menuItem1.Click += new System.EventHandler(this.disable_catslock);
		
		this.menuItem2.Index = 2;
        this.menuItem2.Text = "Change Hot Keys";
        this.menuItem2.Click += new System.EventHandler(this.change_hotkeys);
        
		//Exit Button
		this.menuItem3.Index = 3;
        this.menuItem3.Text = "E&xit";
        this.menuItem3.Click += new System.EventHandler(this.exit_application);
        
        notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
        //The icon is added to the project resources.
		notifyIcon1.Icon = Properties.Resources.appicon;
		
		// Set up the ContextMenu for the NotifyIcon.
        this.notifyIcon1.ContextMenu = this.contextMenu1;
        
        
        //The Text property sets the text that will be displayed,
		// in a tooltip, when the mouse hovers over the systray icon.
		notifyIcon1.Text = "CatsLock";
		notifyIcon1.Visible = true;
		
		//Handling the doubleclick event to change the hotkeys
        notifyIcon1.DoubleClick += change_hotkeys;
		
		Console.WriteLine("System Tray started");
        
        
        @global.interceptKeys.OnHotkey -= hotkeyActivate;
        @global.interceptKeys.OnHotkey += hotkeyActivate;
		//activate the singleKey mode here!!
		if (@global.interceptKeys.trigger_names.Count == 1) {
			@global.interceptKeys.singleKeyMode = true;
		}
		else {
			@global.interceptKeys.singleKeyMode = false;
		}

   		String My_appdata = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
		String appName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
		String folder = System.IO.Path.Combine(My_appdata, appName);

		// A missing per-user folder, named after the assembly under ApplicationData, marks a first
		// run: it is created, an empty hotkey list is saved and registration opens.
		if (System.IO.Directory.Exists(folder))
			{
			Console.WriteLine(folder);
		} else {
			System.IO.Directory.CreateDirectory(folder);
			@global.interceptKeys.saveHotkey(new List<keys>());
			showRegisterForm();
		}

		System.Windows.Forms.Timer garbageCollect = new System.Windows.Forms.Timer();
		garbageCollect.Tick += new EventHandler(garbageCollect_timer);
		// 600000 ms forces a full collection every ten minutes.
		garbageCollect.Interval = 600000;
		garbageCollect.Start();
		
	}

	void garbageCollect_timer(object sender, EventArgs e)
	{
		System.GC.Collect();
	}


	/// <summary>
	/// Single-key mode locks on one tap but needs a double tap to unlock; combination mode toggles
	/// once per press. For example, while locked, with lastHotkeyTriggerTime long past and
	/// debounceLock clear, a tap gives a delta over 600, clears repeatLock, records the time and
	/// sets debounceLock, and the release clears it. A tap 250 ms later gives 250 &lt; 400 and
	/// unlocks, while one 500 ms later is recorded as a new first tap.
	/// </summary>
	void hotkeyActivate() {
		Console.WriteLine("SystemTray(): hotkeyActivate()");
		if (@global.interceptKeys.singleKeyMode) {
			if (!lockedFlag) {
				toggleLockScreen();
				repeatLock = true;
			} else {
				// Detaching before attaching keeps a single debounce_action subscription.
				@global.interceptKeys.OnKeysReleased -= debounce_action;
				@global.interceptKeys.OnKeysReleased += debounce_action;
				long now = millis();
				long delta = now - lastHotkeyTriggerTime;
				
				if (delta > 600 && !debounceLock) {
					repeatLock = false;
				}

				if (delta < maxTimeBetweenKeypress && !debounceLock && !repeatLock) {
					toggleLockScreen();
					repeatLock = true;
				}
				
				if (!debounceLock && !repeatLock) {
				lastHotkeyTriggerTime = now;
				}
				// Further hotkey events are ignored until the keys are released.
				debounceLock = true;
			}
		} else {
			@global.interceptKeys.OnKeysReleased -= debounce_action;
			@global.interceptKeys.OnKeysReleased += debounce_action;
			
			if (!debounceLock)
			{
				// One toggle per press; repeated events while the keys are held are dropped until
				// the release clears debounceLock.
				toggleLockScreen();
				debounceLock = true;
			} 
		}
	}
	
	
	public void tickEvent_handler(Object Sender, EventArgs e)
	{
		Console.WriteLine("SystemTray(): tickEvent_handler()");

		// Any exception from the register form's drawing is caught and ignored.
		try{
			if (registerForm != null)
				registerForm.DrawNextImage();
		}
		catch {
			}

	}
	
	
	
	void debounce_action() {
		debounceLock = false;
	}

	protected override void SetVisibleCore(bool value)
	{
		Console.WriteLine("SystemTray(): SetVisibleCore(bool value)");
		// The tray form stays hidden unless allowshowdisplay is set, even when something tries to
		// show it.
		base.SetVisibleCore(allowshowdisplay ? value : allowshowdisplay);
	}

	protected override void Dispose( bool disposing )
	{
			
		Console.WriteLine("SystemTray(): Dispose(bool disposing)");
		if( disposing )
		{
			if (components != null) 
			{
				components.Dispose();
			}
		}
		base.Dispose( disposing );
	}

	
	private void showForm(Object Sender, EventArgs e)
	{
		Console.WriteLine("SystemTray(): showForm(object Sender, EventArgs e)");
		
		allowshowdisplay = true;
		// allowshowdisplay must be set before this call, or SetVisibleCore keeps the form hidden.
		SetVisibleCore(true);

		WindowState = FormWindowState.Normal;
		// Using Lime as both the background and the TransparencyKey makes the form's background
		// see-through.
		BackColor = Color.Lime;			
		TransparencyKey = Color.Lime;
		StartPosition = FormStartPosition.Manual;
		Location = new Point(200, 200);

		Activate();
	}
		
	private void exit_application(Object Sender, EventArgs e)
	{
		Console.WriteLine("SystemTray(): exit_application(object Sender, EventArgs e)");
		
		// Nothing disposes the hidden tray form, and under Mono the icon is not in its components
		// either: left to its finalizer, the icon hangs the exit.
		notifyIcon1.Dispose();
    	Application.Exit();
  	}
   
	/// <summary>
	/// With hotkeyActivate detached, hotkey events stop reaching the lock until enable_catslock
	/// reattaches it; the menu enables only the opposite action.
	/// </summary>
	public void disable_catslock()
	{
		Console.WriteLine("SystemTray(): disable_catslock()");
		
	    @global.interceptKeys.cat_lock_enabled = false;
	    @global.interceptKeys.key_blocking_enabled = false;
		menuItem0.Enabled = true;
		menuItem1.Enabled = false;
		@global.interceptKeys.OnHotkey -= hotkeyActivate;
	}
   
	private void disable_catslock(Object Sender, EventArgs e)
	{
		Console.WriteLine("SystemTray(): disable_catslock(object Sender, EventArgs e)");
		disable_catslock();
	}
			
	public void enable_catslock()
	{
		Console.WriteLine("SystemTray(): enable_catslock()");
		
	    @global.interceptKeys.cat_lock_enabled = true;
	    @global.interceptKeys.key_blocking_enabled = false;
		menuItem0.Enabled = false;
		menuItem1.Enabled = true;
		// Removing before adding keeps a single subscription when enable runs more than once.
		@global.interceptKeys.OnHotkey -= hotkeyActivate;
		@global.interceptKeys.OnHotkey += hotkeyActivate;
		
	}
   
	private void enable_catslock(Object Sender, EventArgs e)
	{
		Console.WriteLine("SystemTray(): enable_catslock(object Sender, EventArgs e)");
		enable_catslock();
	}
   
	public void change_hotkeys(Object Sender, EventArgs e)
	{
		Console.WriteLine("SystemTray(): change_hotkeys(object Sender, EventArgs e)");
	    
	    showRegisterForm();
   }
	
	public void showLockScreen_event(Object Sender, EventArgs e) 
	{
		Console.WriteLine("SystemTray(): showLockScreen_event(object Sender, EventArgs e)");
		
		showLockScreen();
	}
	
	public void showLockScreen() {
		Console.WriteLine("SystemTray(): showLockScreen()");
		
		// Keeps a single set of lock screens: if one is already open, the call does nothing and
		// lockedFlag is unchanged.
		if (IsFormAlreadyOpen(typeof(Cats_Lock_Lock_Screen)) != null) {
		    //Form is already open. Break out and don't create another instance of this form.
		    return;
		}
		
		lockedFlag = true;
		
		// Each monitor gets a window sized to its bounds, and all of them are created before any
		// is shown.
		foreach (Screen screen in Screen.AllScreens)
		{
			Console.WriteLine("1");
			Cats_Lock_Lock_Screen lockScreen = new Cats_Lock_Lock_Screen();
			lockScreen.Bounds = screen.Bounds;
			lockScreenList.Add(lockScreen);
			lockScreen = null;
			
		}
		
		foreach (Cats_Lock_Lock_Screen lockScreen in lockScreenList)
		{
			lockScreen.showScreen();
		}
	}
	
	public void hideLockScreen() {
		Console.WriteLine("SystemTray(): hideLockScreen()");
		
		lockedFlag = false;
		
		foreach (Cats_Lock_Lock_Screen lockScreen in lockScreenList)
		{
			lockScreen.Dispose();
		}
		
		// A new list replaces the disposed windows, so the next lock starts empty.
		lockScreenList = new List<Cats_Lock_Lock_Screen>();
		GC.Collect();
	}
	
	public void toggleLockScreen() {
		Console.WriteLine("SystemTray():  toggleLockScreen()");
		
		if (lockedFlag) {
			hideLockScreen();
		} else {
			showLockScreen();
		}
			
	}
	
	public void showRegisterForm() {
		Console.WriteLine("SystemTray(): showRegisterForm()");
		
		// The lock is off while registering, so hotkey presses don't toggle lock screens;
		// hideRegisterForm turns it back on.
		disable_catslock();
		
		// Reuses an open registration window rather than making a second one.
		registerForm = (RegisterForm)IsFormAlreadyOpen(typeof(RegisterForm));
		
		if (registerForm == null)
		{
			registerForm = new RegisterForm();
		}
		
		registerForm.Show();
		registerForm.Activate();
		Console.WriteLine("showRegisterForm()");
	}
	
	/// <summary>
	/// Called from RegisterForm's FormClosed: it turns the lock back on, drops the form's image
	/// references, collects and disposes the form; registerForm keeps pointing at the disposed form
	/// until showRegisterForm creates a new one.
	/// </summary>
	public void hideRegisterForm() {
		Console.WriteLine("SystemTray(): hideRegisterForm()");

		enable_catslock();
		// Removing a handler that is not attached does nothing.
		@global.fpsTimer.Tick -= tickEvent_handler;
		registerForm.cat = null;
		registerForm.imageManager = null;
		
		GC.Collect();
		
		registerForm.Dispose();
	}

	/// <summary>
	/// Matches the exact type only, so subclasses are not found; returns the first match in
	/// Application.OpenForms, or null if there is none.
	/// </summary>
	public static Form IsFormAlreadyOpen(Type FormType)
    {
		Console.WriteLine("SystemTray(): IsFormAlreadyOpen(Type FormType)");
		
        foreach (Form OpenForm in Application.OpenForms)
        {
            if (OpenForm.GetType() == FormType)
            {
                return OpenForm;
            }
        }
        return null;
    }

	/// <summary>
	/// Local time in whole milliseconds: a DateTime tick is 100 ns, so there are 10000 ticks per
	/// millisecond.
	/// </summary>
	public static long millis() {
		return DateTime.Now.Ticks / System.TimeSpan.TicksPerMillisecond;
	}

}
}
