/*
 * Runs a tray-resident monitor that keeps a telnet session open to a modem and logs in. At a timed
 * interval it sends a configured query, reads the received and sent byte counters for one
 * interface from the reply, and turns them into KB/s for the display window and the tray icon.
 * Incoming socket data passes through the telnet parser into the hidden log text box. Worker
 * threads poll that text box for prompts, waking on shared events that the socket handlers set.
 * Connecting, login and each update run on their own threads, coordinated by events for connected,
 * logged in, socket closed, app closing and update idle; UI work asked for by those threads goes
 * through private window messages handled in WndProc, or through Invoke.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Timers;

namespace SpeedTouch_Speed_Monitor
{
	/// <summary>
	/// Hidden log window holding the telnet session to the modem.
	/// </summary>
	public class FormLog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.TextBox textBox_telnet;
		private System.Windows.Forms.NotifyIcon notifyIcon;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Options file name, looked up in the executable's directory (see exe_path).
		/// </summary>
		private const string CONFIG_FILENAME = "options.xml";

		/// <summary>
		/// Private window messages in the range starting at 0x8000 (WM_APP); show_options, Show and
		/// Hide send them to this window and WndProc acts on them.
		/// </summary>
		const uint MsgShowOptions		= (0x8000 | 0x0001);
		const uint MsgShowLog			= (0x8000 | 0x0000004);
		const uint MsgHideLog			= (0x8000 | 0x0000005);
		/// <summary>
		/// Sent at logoff or shutdown; WndProc then sets force_close so the Closing handler lets
		/// the form close instead of hiding it.
		/// </summary>
		const int  WM_QUERYENDSESSION	= (0x0011);

		/// <summary>
		/// Previous byte counters; -1 means no sample yet, so the next update only records a
		/// baseline and draws nothing.
		/// </summary>
		private float last_rcv_bytes = -1;
		private float last_sent_bytes = -1;
		/// <summary>
		/// Executable directory with its trailing backslash, set in the constructor.
		/// </summary>
		private string exe_path = "";
		private ClassOptions obj_options = null;
		private easy_socket.tcp.Socket_Data clt = null;
		/// <summary>
		/// Counts queries modulo nb_query_before_clear_log; clear_terminal runs whenever it comes
		/// back to 0.
		/// </summary>
		private int nb_query_since_last_log_clear = 0;
		/// <summary>
		/// While false, the Closing handler cancels the close and only hides the log window.
		/// </summary>
		private bool force_close = false;
		/// <summary>
		/// Raises timer_Elapsed on a timer thread; update turns it off at its start and back on at
		/// its end.
		/// </summary>
		static private System.Timers.Timer timer= null;

		private ContextMenu contextMenu;
		private System.Windows.Forms.MenuItem menuItem_show_hide_display;
		private System.Windows.Forms.MenuItem menuItem_show_hide_log;
		private System.Windows.Forms.MenuItem menuItem_options;
		private System.Windows.Forms.MenuItem menuItem_exit;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem_about;
		public System.Windows.Forms.MenuItem menuItem_top_most;
		/// <summary>
		/// Time of the previous sample, used as the base of the elapsed time in the speed
		/// calculation.
		/// </summary>
		private System.DateTime old_ticks;
		private easy_socket.Telnet.Telnet telnet;

		public FormDisplay form_display;
		private FormOptions form_options;
		private FormAbout form_about;
		/// <summary>
		/// Set once in Close and never reset; every wait treats it as a reason to give up.
		/// </summary>
		private System.Threading.ManualResetEvent evt_form_close;
		/// <summary>
		/// Set at the end of a successful login and reset on every close of the socket.
		/// </summary>
		private System.Threading.ManualResetEvent evt_logged_in;
		/// <summary>
		/// Set on any close or socket error, and reset at the start of connect so that an old close
		/// does not end the new connection wait.
		/// </summary>
		private System.Threading.ManualResetEvent evt_socket_close;
		/// <summary>
		/// Auto-reset: each data arrival wakes one waiter, which then scans the text box again.
		/// </summary>
		private System.Threading.AutoResetEvent evt_data_arrival_parsed;
		/// <summary>
		/// Auto-reset: consumed by the single WaitAny in connect.
		/// </summary>
		private System.Threading.AutoResetEvent evt_connected;
		/// <summary>
		/// Reset while update runs and set when it finishes, so retreive_interfaces can wait until
		/// no query is under way.
		/// </summary>
		private System.Threading.ManualResetEvent evt_update_unlock;
		/// <summary>
		/// Undrawn tray icon; every tray update draws its bars on a copy of it.
		/// </summary>
		private System.Drawing.Icon original_notify_icon;

		/// <summary>
		/// Outcome of a prompt wait; TIMEOUT also covers any WaitAny result other than the three
		/// handles.
		/// </summary>
		private enum WaitForStringResult
		{
			SUCCESS,
			TIMEOUT,
			SOCKET_CLOSED,
			FORM_CLOSED
		};
		/// <summary>
		/// Where the awaited string must sit in the text after the start index.
		/// </summary>
		private enum WaitForStringPosition
		{
			ANY,
			BEGIN,
			END
		};

		#region DllImport for Win32 Functions
		// Mono answers User32's SendMessage with a no-op: the stand-in runs WndProc instead.
		static int SendMessage(IntPtr hWnd,uint Msg,ref Int16 wParam,ref Int32 lParam) { return User32.SendMessage(hWnd, Msg, ref wParam, ref lParam); }
		// Mono has no User32's DestroyIcon: the stand-in frees the icon that Bitmap.GetHicon made.
		static bool DestroyIcon(IntPtr hIcon) { return User32.DestroyIcon(hIcon); }
		#endregion //DllImport for Win32 Functions

		/// <summary>
		/// The UI thread is a single-threaded apartment, as Windows Forms needs; the log form owns
		/// the message loop for the whole run.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.Run(new FormLog());
		}

		public FormLog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			ShowInTaskbar = false;
			// Parks the window twice its own width to the left of the screen, so it exists and
			// gets a handle without being seen; WndProc and the show/hide log menu test Location.X
			// < 0 to detect this parked state.
			Location = new System.Drawing.Point( -Width * 2, 0 );
			Tools.GUI.XPStyle.MakeXPStyle(this);
			evt_logged_in = new ManualResetEvent(false);
			evt_form_close = new ManualResetEvent(false);
			evt_socket_close = new ManualResetEvent(false);
			evt_data_arrival_parsed = new AutoResetEvent(false);
			evt_connected = new AutoResetEvent(false);
			// Starts signalled because no update is running yet.
			evt_update_unlock = new System.Threading.ManualResetEvent(true);
			// The telnet parser writes the terminal text into textBox_telnet.
			telnet = new easy_socket.Telnet.Telnet(textBox_telnet);
			telnet.b_allow_beep = false;
			clt = new easy_socket.tcp.Socket_Data();
			// The socket handlers are hooked before any connect, so the connected event cannot be
			// missed.
			add_events();
			timer = new System.Timers.Timer();	
			timer.Elapsed +=new ElapsedEventHandler(timer_Elapsed);

			// Get the exe directory, keeping the trailing \
			exe_path = System.Windows.Forms.Application.ExecutablePath;
			// For example, C:\Apps\Monitor.exe gives C:\Apps\; when no backslash is found past
			// position 0, the full path is kept.
			int index = exe_path.LastIndexOf("\\");
			if (index > 0)
				exe_path = exe_path.Substring(0, index + 1);
			//add the options.xml filename
			obj_options = ClassOptions.load(exe_path + CONFIG_FILENAME);
			// The menu check follows the saved option and replaces the checked state set in
			// InitializeComponent.
			menuItem_top_most.Checked= obj_options.display_topmost;
			form_display = new FormDisplay(obj_options);
			// Mono scales a form to its font when it is first shown; the saved size is restored as is.
			form_display.AutoScaleMode = AutoScaleMode.None;
			// Restores the display window's saved position and size, which Close writes back on
			// exit.
			form_display.Location = new System.Drawing.Point(obj_options.display_x, obj_options.display_y);
			form_display.Width = obj_options.display_width;
			form_display.Height = obj_options.display_height;
			form_options = new FormOptions(this, obj_options, exe_path + CONFIG_FILENAME);
			form_about = new FormAbout();
			// Kept so update_notify_icon always draws on the clean icon and never disposes of it.
			original_notify_icon = notifyIcon.Icon;
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormLog));
			panel1 = new System.Windows.Forms.Panel();
			this.textBox_telnet = new System.Windows.Forms.TextBox();
			this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
			contextMenu = new System.Windows.Forms.ContextMenu();
			menuItem_show_hide_display = new System.Windows.Forms.MenuItem();
			menuItem_top_most = new System.Windows.Forms.MenuItem();
			menuItem_show_hide_log = new System.Windows.Forms.MenuItem();
			menuItem_options = new System.Windows.Forms.MenuItem();
			menuItem1 = new System.Windows.Forms.MenuItem();
			menuItem_about = new System.Windows.Forms.MenuItem();
			menuItem2 = new System.Windows.Forms.MenuItem();
			menuItem_exit = new System.Windows.Forms.MenuItem();
			panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.textBox_telnet);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(618, 296);
			this.panel1.TabIndex = 2;
			// 
			// textBox_telnet
			// 
			this.textBox_telnet.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textBox_telnet.Location = new System.Drawing.Point(0, 0);
			this.textBox_telnet.Multiline = true;
			this.textBox_telnet.Name = "textBox_telnet";
			this.textBox_telnet.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBox_telnet.Size = new System.Drawing.Size(618, 296);
			this.textBox_telnet.TabIndex = 3;
			this.textBox_telnet.Text = "";
			// 
			// notifyIcon
			// 
			this.notifyIcon.ContextMenu = contextMenu;
			this.notifyIcon.Icon = (System.Drawing.Icon)resources.GetObject("notifyIcon.Icon");
			this.notifyIcon.Text = "SpeedTouch Speed Monitor";
			this.notifyIcon.Visible = true;
			this.notifyIcon.DoubleClick +=new System.EventHandler(menuItem_show_hide_display_Click);
			contextMenu.MenuItems.AddRange(new MenuItem[]{
				menuItem_show_hide_display,
				menuItem_top_most,
				menuItem_show_hide_log,
				menuItem_options, 
				menuItem1,
				menuItem_about,
				menuItem2,
				menuItem_exit});

			menuItem_show_hide_display.Index = 0;
			menuItem_show_hide_display.Text = "Show/Hide";
			menuItem_show_hide_display.Click +=new EventHandler(menuItem_show_hide_display_Click);
			menuItem_top_most.Checked= true;
			menuItem_top_most.Index = 1;
			menuItem_top_most.Text = "Top Window";
			menuItem_top_most.Click +=new EventHandler(menuItem_top_most_Click);
			menuItem_show_hide_log.Index = 2;
			menuItem_show_hide_log.Text = "Show/Hide Log Window";
			menuItem_show_hide_log.Click +=new EventHandler(menuItem_show_hide_log_Click);
			menuItem_options.Index = 3;
			menuItem_options.Text = "Options";
			menuItem_options.Click +=new EventHandler(menuItem_options_Click);
			menuItem1.Index = 4;
			menuItem1.Text = "-";
			menuItem_about.Index = 5;
			menuItem_about.Text = "About";
			menuItem_about.Click +=new EventHandler(menuItem_about_Click);
			menuItem2.Index = 6;
			menuItem2.Text = "-";
			menuItem_exit.Index = 7;
			menuItem_exit.Text = "Exit";
			menuItem_exit.Click +=new EventHandler(menuItem_exit_Click);
			// 
			// FormLog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(7, 11);
			this.ClientSize = new System.Drawing.Size(618, 296);
			this.Controls.Add(this.panel1);
			this.Font = new System.Drawing.Font("Lucida Console", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "FormLog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Log Window";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.FormLog_Closing);
			this.Load += new System.EventHandler(this.FormLog_Load);
			panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		private void FormLog_Load(object sender, System.EventArgs e)
		{
			// Mono raises Load again when MsgShowLog recreates the handle: monitoring starts once.
			this.Load -= new System.EventHandler(this.FormLog_Load);
			// The display window appears first; connecting and login then run on a worker thread,
			// so their unbounded waits never block the UI thread.
			form_display.Show();
			ThreadStart thread_stat = new ThreadStart(form_start);
			Thread thread = new Thread(thread_stat);
			thread.Start();
		}

		/// <summary> Thread function to run to start monitoring </summary>
		private void form_start()
		{
			// A missing options file is treated as a first run: the user picks a modem type,
			// matching presets go into the options, and the options form is refreshed and shown;
			// monitoring is not started on this path.
			if (!System.IO.File.Exists(exe_path + CONFIG_FILENAME))
			{
				FormModemType.ModemType modem_type = FormModemType.ModemType.Other;
				// As for FormBadUserPass in login(): the dialog runs on the UI thread under Mono.
				this.Invoke(new MethodInvoker(delegate { modem_type = new FormModemType().GetModemType(); }));
				// Launch the modem dialog
				switch (modem_type)
				{
					// Presets for this model; any other choice leaves the loaded options
					// unchanged.
					case FormModemType.ModemType.SpeedTouch530:
						obj_options.speed_touch_ip = "192.168.1.254";
						obj_options.interface_name = "Internet";
						obj_options.available_interfaces = new String[] {"Internet", "LocalNetwork", "loop"};
						break;
					default:
						break;
				}
				form_options.UpdateOptions();
				show_options();
			}
			else
				start_stat_until_valid();
		}

		#region backup and restore passwords
		/// <summary>
		/// Login name kept in the per-user application registry key under the value user, written
		/// through encode and read back through decode; a missing value reads as an empty string.
		/// </summary>
		public static string Login
		{
			get
			{
				Microsoft.Win32.RegistryKey reg_key = System.Windows.Forms.Application.UserAppDataRegistry;
				// Store login/password pair
				string buffer = (string) reg_key.GetValue("user", "");
				return decode(buffer);
			}
			set
			{
				Microsoft.Win32.RegistryKey reg_key = System.Windows.Forms.Application.UserAppDataRegistry;
				// Store login/password pair
				reg_key.SetValue("user", encode(value));
			}
		}
		/// <summary>
		/// Same scheme as Login, under the registry value pwd.
		/// </summary>
		public static string Password
		{
			get
			{
				Microsoft.Win32.RegistryKey reg_key = System.Windows.Forms.Application.UserAppDataRegistry;
				// Store login/password pair
				string buffer = (string) reg_key.GetValue("pwd", "");
				return decode(buffer);
			}
			set
			{
				Microsoft.Win32.RegistryKey reg_key = System.Windows.Forms.Application.UserAppDataRegistry;
				// Store login/password pair
				reg_key.SetValue("pwd", encode(value));
			}
		}
		/// <summary>
		/// Each byte is XORed with its position and the result is written as hex; an empty string
		/// stays empty. The key is the position masked to 8 bits, so a byte 0x41 at position 1
		/// becomes 0x40, and position 256 uses key 0 again.
		/// </summary>
		public static string encode(string str)
		{
			if (str == "")
				return "";
			byte[] buffer = easy_socket.hexa_convert.string_to_byte(str);
			for (int i = 0; i < buffer.Length; i++)
				buffer[i] = (byte) ((buffer[i] ^ i) & 0xff);
			return easy_socket.hexa_convert.byte_to_hexa(buffer, "");
		}
		/// <summary>
		/// Reverses encode: hex back to bytes, the same position XOR (which undoes itself), then
		/// the bytes to text with the system default encoding.
		/// </summary>
		public static string decode(string str)
		{
			if (str == "")
				return "";
			byte[] buffer = easy_socket.hexa_convert.hexa_to_byte(str);
			for (int i = 0; i < buffer.Length; i++)
				buffer[i] = (byte) ((buffer[i] ^ i) & 0xff);
			return System.Text.Encoding.Default.GetString(buffer);
		}
		#endregion

		/// <summary>
		/// Description: wait for the text just wrote to be find in the telnet text buffer.
		///     ex: wait_for_string("Login : ", text_box_telnet.Text.Length, 5000);
		/// </summary>
		/// <param name="str">string to wait</param>
		/// <param name="text_box_start_index">index to start comparing</param>
		/// <param name="timeout_in_ms">timeout</param>
		/// <returns>return a value from the enum "WaitForStringResult".</returns>
		private WaitForStringResult wait_for_string(string str, int text_box_start_index, int timeout_in_ms)
		{
			// With ANY, the string may appear anywhere after the start index.
			return wait_for_string(str, text_box_start_index, timeout_in_ms, WaitForStringPosition.ANY);
		}
		private WaitForStringResult wait_for_string(string str, int text_box_start_index, int timeout_in_ms, WaitForStringPosition position)
		{
			int index;
			TimeSpan span;
			bool time_out_ok = true;
			System.DateTime timeout_start = System.DateTime.Now;
			// Index 0 is data parsed, 1 is socket closed and 2 is app closing; this order fixes
			// the case numbers below.
			System.Threading.WaitHandle[] wait_list_any_event = new System.Threading.WaitHandle[3] {evt_data_arrival_parsed, evt_socket_close, evt_form_close};

			while (time_out_ok)
			{
				// Each wait gets the full timeout again; when nothing is signalled, WaitAny
				// returns WaitHandle.WaitTimeout, which falls to the default case.
				index = System.Threading.WaitHandle.WaitAny(wait_list_any_event, timeout_in_ms, false);

				if (index != 0)
				{
					switch (index)
					{
						case 1:
							return WaitForStringResult.SOCKET_CLOSED;
						case 2:
							return WaitForStringResult.FORM_CLOSED;
						default:
							return WaitForStringResult.TIMEOUT;
					}
				}
				// Text is compared only once the caret, which textBox_telnet_add moves to the end
				// of the text, has reached the start index; this also keeps the Substring calls
				// below in range.
				if (text_box_start_index <= this.textBox_telnet.SelectionStart)
				{
					switch (position)
					{
						default:
						case WaitForStringPosition.ANY:
							if (this.textBox_telnet.Text.IndexOf(str, text_box_start_index) >= 0)
								return WaitForStringResult.SUCCESS;
							break;
						case WaitForStringPosition.BEGIN:
							string str_begin = this.textBox_telnet.Text.Substring(text_box_start_index);
							if (str_begin.StartsWith(str))
								return WaitForStringResult.SUCCESS;
							break;
						// END suits a prompt: the reply counts as complete only when the text
						// stops with the prompt, so a prompt seen earlier in the reply does not
						// match.
						case WaitForStringPosition.END:
							string str_end = this.textBox_telnet.Text.Substring(text_box_start_index);
							if (str_end.EndsWith(str))
								return WaitForStringResult.SUCCESS;
							break;
					}
					// Total time is measured from the first call but checked only after a compare;
					// going past the timeout ends the loop with TIMEOUT.
					span = System.DateTime.Now.Subtract(timeout_start);
					if (span.TotalMilliseconds > timeout_in_ms)
						time_out_ok = false;
				}
			}

			return WaitForStringResult.TIMEOUT;
		}
		/// <summary> Call WaitAny to wait one of multiple string to appear on the telnet screen. </summary>
		private WaitForStringResult wait_for_multiple_string(string[] str, int text_box_start_index, int timeout_in_ms, ref int found_item_index)
		{
			// A null list counts as found and leaves found_item_index unchanged.
			if (str == null)
				return WaitForStringResult.SUCCESS;

			int index;
			System.DateTime timeout_start = System.DateTime.Now;
			found_item_index = -1;
			TimeSpan span;
			bool time_out_ok = true;
			System.Threading.WaitHandle[] wait_list_any_event = new System.Threading.WaitHandle[3] {evt_data_arrival_parsed, evt_socket_close, evt_form_close};

			while (time_out_ok)
			{
				index = System.Threading.WaitHandle.WaitAny(wait_list_any_event, timeout_in_ms, false);

				if (index != 0)
				{
					switch (index)
					{
						case 1:
							return WaitForStringResult.SOCKET_CLOSED;
						case 2:
							return WaitForStringResult.FORM_CLOSED;
						default:
							return WaitForStringResult.TIMEOUT;
					}
				}

				if (text_box_start_index <= this.textBox_telnet.SelectionStart)
				{
					int min_pos = -1, pos;

					// Keeps the string found earliest in the text, and on equal positions the
					// lower array index wins. Example: with the password prompt at 40 and the
					// command prompt at 25, found_item_index becomes 1.
					for (index = 0 ; index < str.Length ; index++)
					{
						pos = this.textBox_telnet.Text.IndexOf(str[index], text_box_start_index);
						if (pos >= 0)
						{
							if ((min_pos == -1) || (min_pos > pos))
							{
								min_pos = pos;
								found_item_index = index;
							}
						}
					}

					if (min_pos != -1)
						return WaitForStringResult.SUCCESS;

					span = System.DateTime.Now.Subtract(timeout_start);
					if (span.TotalMilliseconds > timeout_in_ms)
						time_out_ok = false;
				}
			}

			return WaitForStringResult.TIMEOUT;
		}
		/// <summary> display a Error Messagebox box if some "Wait for multiple/simple"-string failed. </summary>
		private void show_wait_for_string_error_message(WaitForStringResult wait_res, string waited_string)
		{
			// Only socket closed and timeout show a box; an app close stays silent, and SUCCESS
			// needs none.
			switch (wait_res)
			{
				case WaitForStringResult.SOCKET_CLOSED:
					MessageBox.Show(null, "Socket closed by remote side", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					break;
				case WaitForStringResult.TIMEOUT:
					MessageBox.Show(null, "Protocol error (Timeout occurs)\r\nHost may not be a SpeedTouch modem", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					break;
			}
		}

		/// <summary>
		/// Makes a single connect-and-login attempt; if it fails and the app is not closing, the
		/// options form opens so the user can correct the settings.
		/// </summary>
		private void start_stat_until_valid()
		{
			// Loop until we get a valid connection or until the threading object is closed (user requested to close process)
			if (! start_stat() && ! evt_form_close.WaitOne(0, false))
				show_options();
		}
		private bool start_stat()
		{
			if (!connect())
				return false;
		
			if (!login())
			{
				// After a failed login the session is closed and the events are updated as the
				// close handler would, so later waits see a closed, logged-out socket.
				clt.close();
				evt_socket_close.Set();
				evt_logged_in.Reset();
				return false;
			}

			//periodicaly check stat
			timer_Elapsed(null, null);
			timer.Interval = obj_options.refresh_rate_in_sec * 1000;
			timer.Enabled = true;
			return true;
		}
		/// <summary> Thread function to run to connect to the speed touch </summary>
		private bool connect()
		{
			// Wait until reconnected or form closed or connection cut
			evt_socket_close.Reset();
			// The close event is reset first so that a close signalled for an earlier session
			// cannot end this wait; an app that is closing returns false at once.
			if (evt_form_close.WaitOne(0, false))
				return false;
			// An open session is dropped before reconnecting, with the same event updates as any
			// other close.
			if (clt.Connected)
			{
				clt.close();
				evt_socket_close.Set();
				evt_logged_in.Reset();
			}
			form_display.Text = "Connecting to " + obj_options.speed_touch_ip + ":" + obj_options.speed_touch_port;
			clt.connect(obj_options.speed_touch_ip, obj_options.speed_touch_port);
			int index;
			// Waits with no timeout until the connected handler fires, the socket closes or errors
			// (both set evt_socket_close), or the app closes; only the first counts as success.
			System.Threading.WaitHandle[] wait_list_any_event = new System.Threading.WaitHandle[3] {evt_connected, evt_socket_close, evt_form_close};
			index = System.Threading.WaitHandle.WaitAny(wait_list_any_event);
			if (index != 0)
				return false;
			form_display.Text = "Connected to " + obj_options.speed_touch_ip + ":" + obj_options.speed_touch_port;
			return true;
		}

		/// <summary> Thread function to run to login. </summary>
		private bool login()
		{
			// Wait until logged or form closed or connection cut
			if (evt_form_close.WaitOne(0, false))
				return false;

			//Wait Login prompt
			bool time_out_ok = true;
			int found_item_index = 0, found_item_index_cmd = 0;
			FormLog.WaitForStringResult wait_res;

			form_display.Text = "Login to " + obj_options.speed_touch_ip + ":" + obj_options.speed_touch_port;

			// Repeats only when the password is refused and new credentials are entered. Each pass
			// waits for the login prompt, answers it, then handles the password prompt or the
			// command prompt; time_out_ok turns false once the command prompt is seen.
			while (time_out_ok)
			{
				// Scanning starts at the caret; if the text already ends with the login prompt, it
				// is answered without waiting.
				int index = textBox_telnet.SelectionStart;
				if (!textBox_telnet.Text.EndsWith(obj_options.login_cmd))
				{
					wait_res = wait_for_string(obj_options.login_cmd, index, obj_options.timout_ms);
					if (wait_res != FormLog.WaitForStringResult.SUCCESS)
					{
						this.show_wait_for_string_error_message(wait_res, obj_options.login_cmd);
						return false;
					}
					// index tracks where the echo of what was sent should end, so the next wait
					// skips text already checked.
					index += obj_options.login_cmd.Length;
				}

				// The index grows by the login's length, or by 2 for the bare CRLF when
				// credentials are off.
				if (obj_options.use_login_and_password)
				{	//send Login
					clt.send(Login + "\r\n");
					index += Login.Length;
				}
				else
				{
					clt.send("\r\n");
					index += 2;
				}

				//login not verify : wait Password prompt or Prompt
				string[] test = new string[]{obj_options.password_cmd, obj_options.prompt_cmd};
				// Some modems ask for no password and go straight to the command prompt, so both
				// are awaited together; found_item_index tells which came first.
				wait_res = wait_for_multiple_string(test, index, obj_options.timout_ms, ref found_item_index);

				if (wait_res != FormLog.WaitForStringResult.SUCCESS)
				{
					this.show_wait_for_string_error_message(wait_res, obj_options.password_cmd + " or " + obj_options.prompt_cmd);
					return false;
				}

				
				// Need password?
				switch (found_item_index)
				{
					case 0: //passwd prompt detected
						index += obj_options.password_cmd.Length;
						if (obj_options.use_login_and_password)
							clt.send(Password + "\r\n");
						else
							clt.send("\r\n");

						//wait "Incorrect password" or Prompt cmd
						test = new string[]{obj_options.invalid_password, obj_options.prompt_cmd};
						// After the password, either the refusal text or the command prompt is
						// expected.
						wait_res = wait_for_multiple_string(test, index, obj_options.timout_ms, ref found_item_index_cmd);

						if (wait_res != FormLog.WaitForStringResult.SUCCESS) 
						{
							this.show_wait_for_string_error_message(wait_res, obj_options.invalid_password + " or " + obj_options.prompt_cmd);
							return false;
						}

						// The refusal text came first: the user is asked for new credentials on
						// the UI thread, and cancelling ends the login with failure.
						if (found_item_index_cmd == 0)
						{
							string login, password;
							bool new_login = false;

							login = Login;
							password = Password;
							// Mono paints a dialog of this thread beside the UI thread on one X connection,
							// which can crash: the dialog runs on the UI thread.
							this.Invoke(new MethodInvoker(delegate { new_login = new FormBadUserPass().get_new_login_password(ref login, ref password); }));
							if (new_login)
							{
								// New credentials are stored encoded in the registry, credentials
								// are switched on if they were off, and the options form fields
								// are filled in to match.
								Login = login;
								Password = password;
								if (obj_options.use_login_and_password == false)
								{
									obj_options.use_login_and_password = true;
									this.form_options.checkBox_login_pass.Checked = true;
								}
								form_options.textBox_log.Text = login;
								form_options.textBox_pass.Text = password;
								//reconnect needs
								index = textBox_telnet.Text.Length;
								if (!connect())
									return false;
							}
							else
								return false;
						}
						else
							time_out_ok = false;
						break;
					// The command prompt came without a password: if credentials were on, they are
					// switched off and the user is warned.
					case 1: //prompt detected
						if (obj_options.use_login_and_password)
						{
							obj_options.use_login_and_password = false;
							this.form_options.checkBox_login_pass.Checked = false;
							MessageBox.Show( null, "Warning no password is required.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning );
						}
						time_out_ok = false;
						break;
				}
			} //while (time_out_ok)

			form_display.Text = "Logged to " + obj_options.speed_touch_ip + ":" + obj_options.speed_touch_port;
			// Releases retreive_interfaces, which waits on this event before querying.
			evt_logged_in.Set();
			return true;
		}

		/// <summary>
		/// The chart's AutoRedraw is off while both plot lists are cleared. The counter baseline is
		/// dropped, so the next sample starts a new one.
		/// </summary>
		public void reset_vars()
		{
			form_display.simple_chart.AutoRedraw = false;
			form_display.plot_info_list_down.Clear();
			form_display.plot_info_list_up.Clear();
			form_display.simple_chart.AutoRedraw = true;
			last_rcv_bytes = -1;
			last_sent_bytes = -1;
		}
		/// <summary>
		/// Each tick starts a new thread running update.
		/// </summary>
		private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			ThreadStart thread_stat = new ThreadStart(update);
			Thread thread = new Thread(thread_stat);
			thread.Start();
		}
		private void update()
		{
			// Nothing runs once the app is closing.
			if (evt_form_close.WaitOne(0, false))
				return;

			evt_update_unlock.Reset();

			int index;
			float rcv_bytes = 0, sent_bytes = 0;
			FormLog.WaitForStringResult wait_res;

			index = textBox_telnet.SelectionStart;
			timer.Enabled = false;

			// A dropped session is rebuilt through start_stat_until_valid, which re-enables the
			// timer when it succeeds.
			if (! this.clt.Connected)
			{
				start_stat_until_valid();
				evt_update_unlock.Set();
				return;
			}

			// For nb_query_before_clear_log 10, the counter runs 1 to 9 and then 0, so the
			// terminal is cleared on every tenth query.
			this.nb_query_since_last_log_clear = (this.nb_query_since_last_log_clear + 1) % obj_options.nb_query_before_clear_log;
			if (this.nb_query_since_last_log_clear == 0)
				clear_terminal();

			// The reply is searched from the end of the current text plus the length of the echoed
			// query.
			index = this.textBox_telnet.Text.Length;
			clt.send(obj_options.query_interface_speed);
			index += obj_options.query_interface_speed.Length;
			wait_res = wait_for_string(obj_options.prompt_cmd, index, obj_options.timout_ms, WaitForStringPosition.END);
			if (wait_res != FormLog.WaitForStringResult.SUCCESS)
			{
				if (wait_res == FormLog.WaitForStringResult.FORM_CLOSED)
					return;
				else if (wait_res == FormLog.WaitForStringResult.TIMEOUT)
				{
					// A timeout closes the session so the next update reconnects; a socket close
					// has already done this.
					clt.close();
					evt_socket_close.Set();
					evt_logged_in.Reset();
				}
				//par exemple si le modem a été redémarré on doit pouvoir retrouver l'état logged.
				this.show_wait_for_string_error_message(wait_res, obj_options.prompt_cmd);
				Show();
				this.show_options();
				evt_update_unlock.Set();
				return;
			}

			// The text after the echoed query is parsed; if the interface is missing, the session
			// is closed and the log and options windows open.
			if (! parse_speed(textBox_telnet.Text.Substring(index), out rcv_bytes, out sent_bytes))
			{
				clt.close();
				evt_socket_close.Set();
				evt_logged_in.Reset();
				Show();
				this.show_options();
				evt_update_unlock.Set();
				return;
			}

			//calculate in K byte/sec
			DateTime new_ticks = DateTime.Now;
			float download_speed, upload_speed;
			// Example: 1,048,576 more bytes received over 2 s gives 524,288 bytes/s, divided by
			// 1024, which is 512 KB/s. The first sample after a reset only sets the baseline.
			if (last_rcv_bytes >= 0.0)
			{
				float time_elapsed_in_sec = (float) (new_ticks - old_ticks).TotalSeconds;
				download_speed = ((rcv_bytes - last_rcv_bytes) / time_elapsed_in_sec) / 1024.0f;
				upload_speed = ((sent_bytes - last_sent_bytes) / time_elapsed_in_sec) / 1024.0f;
				form_display.UpdateValue(download_speed, upload_speed);
				// Mono's tray icon paints on the thread that changes it and frees its old picture then,
				// so it changes on the UI thread only, where it is painted too.
				BeginInvoke(new MethodInvoker(delegate
				{
					this.notifyIcon.Text = "Down:" + Math.Round(download_speed, 1) + " Up:" + Math.Round(upload_speed, 1);
					update_notify_icon(download_speed, upload_speed);
				}));
			}
			old_ticks = new_ticks;
			last_rcv_bytes = rcv_bytes;
			last_sent_bytes = sent_bytes;

			//check if we need to reconnect the telnet session.
			if (obj_options.refresh_rate_in_sec > obj_options.speedtouch_telnet_timeout_in_sec)
			{
				clt.close();
				evt_socket_close.Set();
				evt_logged_in.Reset();
			}

			timer.Enabled = true;
			evt_update_unlock.Set();
		}

		/// <summary>
		/// Matches the line for the configured interface with a regex built around its name, and
		/// reads the 9th and 11th entries of the ereg result as the received and sent counters;
		/// with no match it shows an error and returns false with both outputs at 0.
		/// </summary>
		bool parse_speed(string str, out float down_speed, out float up_speed)
		{
			string[] result = null;
			// example of valid response:
			// 0    Internet   0     206 60 {176, 176} 131800 245 {115, 119}
			string pattern = "([0-9]+)( +)(" + obj_options.interface_name + ")([\\. ]+)([0-9a-zA-Z]+)( +)([0-9]+)( +)([0-9]+)( +)([0-9]+)"; 

			if (Tools.Text.ClassEreg.ereg(pattern, str, ref result))
			{
				down_speed = (float) Convert.ToDouble(result[9]);
				up_speed = (float) Convert.ToDouble(result[11]);
				return true;
			}
			else
			{
				MessageBox.Show(null, "Interface " + obj_options.interface_name + " not found.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				down_speed = 0;
				up_speed = 0;
				return false;
			}
		}
		/// <summary> clear terminal command </summary>
		void clear_terminal()
		{
			// Feeds a fixed byte sequence to the telnet parser as if it had come from the modem;
			// nothing is sent on the socket.
			this.telnet.parse(System.Text.Encoding.Default.GetString(new byte[] {0x1b, 0x5b, 0x32, 0x4a}, 0, 4));
		}

		/// <summary> update notify_icon with the value down_speed and up_speed</summary>
		private void update_notify_icon(float download_speed, float upload_speed)
		{
			try
			{
				// Bar heights scale the speed to the icon height against the configured maximum,
				// capped at full height: with a 16-pixel icon and a 512 KB/s maximum, 256 KB/s
				// gives 8 pixels.
				float download_speed_img_height = Math.Min(notifyIcon.Icon.Height, download_speed * notifyIcon.Icon.Height / obj_options.connection_max_speed_down_in_kbs);
				float upload_speed_img_height = Math.Min(notifyIcon.Icon.Height, upload_speed * notifyIcon.Icon.Height / obj_options.connection_max_speed_up_in_kbs);
				// Integer arithmetic: a 16-pixel icon puts the download bar at x 8 and the upload
				// bar at x 13, both 3 wide; a 32-pixel icon gives 16, 26 and 6.
				float x_download = (8 * notifyIcon.Icon.Height) / 16;
				float x_upload = (13 * notifyIcon.Icon.Height) / 16;
				float width = (3 * notifyIcon.Icon.Height) / 16;
				//get a bitmap version of the icon
				System.Drawing.Bitmap bitmap = this.original_notify_icon.ToBitmap();
				System.Drawing.Graphics graph = System.Drawing.Graphics.FromImage(bitmap);
				// Bars rise from the bottom edge, in the same brushes as the chart's download and
				// upload plots.
				graph.FillRectangle(form_display.plot_info_list_down.GraphBrush, 
					x_download, notifyIcon.Icon.Height - download_speed_img_height, 
					width, download_speed_img_height);
				graph.FillRectangle(form_display.plot_info_list_up.GraphBrush, 
					x_upload, notifyIcon.Icon.Height - upload_speed_img_height, 
					width, upload_speed_img_height);
				System.Drawing.Icon previous_icon = notifyIcon.Icon;
				notifyIcon.Icon = Icon.FromHandle(bitmap.GetHicon());
				// The icon drawn at the previous update is released; the original one is drawn on again.
				if (previous_icon != original_notify_icon)
				{
					DestroyIcon(previous_icon.Handle);
					previous_icon.Dispose();
				}
				graph.Dispose();
				bitmap.Dispose();
			}
			catch (Exception)
			{	//"Parameter is not valid" exception appear when we display an icon in a panel.
				//OK do nothing
			}
		}

		/// <summary>
		/// Sends MsgShowOptions to this window so that form_options.Show runs in WndProc; worker
		/// threads call this after a failed start or query.
		/// </summary>
		private void show_options()
		{
			Int16 pWParam=0;
			Int32 pLParam=0;
			SendMessage( this.Handle, MsgShowOptions, ref pWParam, ref pLParam);
		}
		public void update_options()
		{
			// For example, refresh_rate_in_sec 2 gives 2000 ms.
			timer.Interval = obj_options.refresh_rate_in_sec * 1000;

			// Also restarts when logged in with the monitoring stopped (timer off, no update running),
			// as after Options' Update on a first run; a login or query under way is not cut.
			if ((clt.RemoteIP != obj_options.speed_touch_ip) || (clt.RemotePort != obj_options.speed_touch_port) || (! clt.Connected) || (! timer.Enabled && evt_logged_in.WaitOne(0, false) && evt_update_unlock.WaitOne(0, false)))
			{
				//close connection, reset and reconnect
				timer.Enabled = false;
				// The session is closed and the events updated before a new start_stat_until_valid
				// thread starts, which keeps connect's unbounded wait off the calling thread.
				reset_vars();
				clt.close();
				evt_socket_close.Set();
				evt_logged_in.Reset();
				//reconnect and login
				ThreadStart thread_stat = new ThreadStart(start_stat_until_valid);
				Thread thread = new Thread(thread_stat);
				thread.Start();
			}
		}

		public string[] retreive_interfaces()
		{
			// Blocks until no update is running; the timer is then paused so none starts during
			// the fetch, and its earlier state is restored on each exit except an app close.
			this.evt_update_unlock.WaitOne();
			bool previous_timer_state = timer.Enabled;			
			timer.Enabled = false;

			// A failed fetch gives the timer back its state, so the monitoring goes on (update()
			// reconnects when the session is closed).
			if ((clt.RemoteIP != obj_options.speed_touch_ip) || (clt.RemotePort != obj_options.speed_touch_port) || (! clt.Connected))
			{
				if (! connect())
				{
					timer.Enabled = previous_timer_state;
					return null;
				}
				if (! login())
				{
					clt.close();
					evt_socket_close.Set();
					evt_logged_in.Reset();
					timer.Enabled = previous_timer_state;
					return null;
				}
			}

			// Wait until logged or form closed or connection cut
			System.Threading.WaitHandle[] wait_list_any_event = new System.Threading.WaitHandle[3] {evt_logged_in, evt_socket_close, evt_form_close};
			if (System.Threading.WaitHandle.WaitAny(wait_list_any_event) != 0)
			{
				timer.Enabled = previous_timer_state;
				return null;
			}

			int index;
			FormLog.WaitForStringResult wait_res;

			index = this.textBox_telnet.Text.Length;
			clt.send(obj_options.query_interface_speed);
			index += obj_options.query_interface_speed.Length;
			// Same query and prompt wait as update, but the reply is read for interface names.
			wait_res = wait_for_string(obj_options.prompt_cmd, index, obj_options.timout_ms, WaitForStringPosition.END);
			if (wait_res != FormLog.WaitForStringResult.SUCCESS)
			{
				if (wait_res == FormLog.WaitForStringResult.FORM_CLOSED)
					return null;
				else if (wait_res == FormLog.WaitForStringResult.TIMEOUT)
				{
					clt.close();
					evt_socket_close.Set();
					evt_logged_in.Reset();
				}
				this.show_wait_for_string_error_message(wait_res, obj_options.prompt_cmd);
				Show();
				timer.Enabled = previous_timer_state;
				return null;
			}

			string[] interfaces = parse_interfaces(textBox_telnet.Text.Substring(index));
			timer.Enabled = previous_timer_state;
			return interfaces;
		}

		private string[] parse_interfaces(string str)
		{
			// Each line that matches a leading number, spaces and a word with no spaces adds the
			// entry ereg returns at index 3; if no line matches, an error is shown, the log window
			// opens and null is returned.
			string[] split_str = str.Split(new char[] {'\n'});
			ArrayList list = new ArrayList();
			string[] result = null;
			//pattern ex: "0    Internet       0    206 60 {176, 176} 131800 245 {115, 119}"
			string pattern = "([0-9]+)( +)([^ ]+)";

			foreach (string tmp in split_str)
			{
				if (Tools.Text.ClassEreg.ereg(pattern, tmp, ref result))
					list.Add(result[3]);
			}
			
			if (list.Count == 0)
			{
				MessageBox.Show(null, "No interface found.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				this.Show();
				return null;
			}

			return (string[]) list.ToArray(typeof(string));
		}

		/// <summary>
		/// Handles the private messages on the window's thread; every message, handled or not, is
		/// still passed to the base window procedure.
		/// </summary>
		protected override void WndProc(ref Message uMsg)
		{
			switch (uMsg.Msg)
			{
				case (int) MsgShowOptions:
					form_options.Show();
					break;
				case (int) MsgShowLog:
					// On first showing from the parked position, the window is hidden, added to
					// the taskbar, shown, then centred on the primary working area; for example, a
					// 620-wide form on a 1920-wide area lands at x 650.
					if (this.Location.X < 0)
					{
						base.Hide();
						this.ShowInTaskbar = true;
						base.Show();
						this.Location = new System.Drawing.Point((Screen.PrimaryScreen.WorkingArea.Width - Width) / 2, (Screen.PrimaryScreen.WorkingArea.Height - Height) / 2);
					}
					else
						base.Show();
					break;
				case (int) MsgHideLog:
					base.Hide();
					break;
				case WM_QUERYENDSESSION:
					force_close = true;
					break;
			}
			base.WndProc(ref uMsg);
		}

		/// <summary>
		/// Hides Form.Show with new: calls through a FormLog reference go to WndProc via
		/// MsgShowLog, while a call through a Form reference still runs the base method.
		/// </summary>
		public new void Show()
        {
			Int16 pWParam=0;
			Int32 pLParam=0;
			SendMessage( this.Handle, MsgShowLog, ref pWParam, ref pLParam);
		}

		/// <summary>
		/// Like Show, this hides the base method and goes through MsgHideLog.
		/// </summary>
		public new void Hide()
		{
			Int16 pWParam=0;
			Int32 pLParam=0;
			SendMessage( this.Handle, MsgHideLog, ref pWParam, ref pLParam);
		}

		/// <summary>
		/// Shutdown order: stop the timer, hide every window and the tray icon, set evt_form_close
		/// to release waiting threads, close the socket and unhook its handlers before setting
		/// evt_socket_close, and save the display window's geometry. The forms are then closed and
		/// force_close is set so FormLog_Closing lets the base close through. Each one-second sleep
		/// gives worker threads time to return.
		/// </summary>
		public new void Close()
		{
			if (timer != null)
				timer.Enabled = false;
			this.form_display.Hide();
			this.form_options.Hide();
			this.form_about.Hide();
			this.Hide();
			notifyIcon.Visible = false;

			// This will wake-up all working threads that wait for this event.
			// So the thread can terminate as soon as possible.
			this.evt_form_close.Set();
			System.Threading.Thread.Sleep(1000);
			if (this.clt != null)
			{
				this.clt.close();
				this.evt_logged_in.Reset();
				remove_events();
				this.evt_socket_close.Set();
				System.Threading.Thread.Sleep(1000);
			}
			//save options
			this.obj_options.display_height = form_display.Height;
			this.obj_options.display_width = form_display.Width;
			this.obj_options.display_x = form_display.Location.X;
			this.obj_options.display_y = form_display.Location.Y;
			this.obj_options.save(exe_path + CONFIG_FILENAME);

			this.form_options.Close();
			this.form_display.Close();
			this.form_about.Close();
			force_close = true;
			base.Close();
		}

		#region menu and event handler
		/// <summary>
		/// Without force_close, closing the log window only hides it; WM_QUERYENDSESSION and Close
		/// set the flag.
		/// </summary>
		private void FormLog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (! force_close)
			{
				e.Cancel = true;
				Hide();
			}
		}

		private void menuItem_show_hide_display_Click(object sender, System.EventArgs e) 
		{
			if (form_display.Visible)
				form_display.Hide();
			else
				form_display.Show();
		}

		private void menuItem_show_hide_log_Click(object sender, System.EventArgs e) 
		{
			// A parked window counts as hidden, so it is shown even though Visible may be true.
			if (this.Location.X < 0) 
				this.Show();
			else if (Visible) 
				this.Hide();
			else 
				this.Show();
		}
		private void menuItem_options_Click(object sender, System.EventArgs e) 
		{
			show_options();
		}
		private void menuItem_exit_Click(object sender, System.EventArgs e) 
		{
			this.Close();
		}
		private void menuItem_top_most_Click(object sender, System.EventArgs e)
		{
			// The options form's checkbox is set to match the menu; the saved flag is then read
			// from the display window rather than from the menu.
			menuItem_top_most.Checked = ! menuItem_top_most.Checked;
			this.form_options.checkBox_graph_topmost_window.Checked = menuItem_top_most.Checked;
			obj_options.display_topmost = form_display.TopMost;
		}
		private void menuItem_about_Click(object sender, System.EventArgs e) 
		{
			form_about.Show();
		}
		#endregion

		#region socket events
		/// <summary>
		/// Hooks the four socket events; Close unhooks them through remove_events before its final
		/// close signal.
		/// </summary>
		protected void add_events()
		{
			this.clt.event_Socket_Data_Closed_by_Remote_Side += new easy_socket.tcp.Socket_Data_Closed_by_Remote_Side_EventHandler(socket_closed_by_remote_side);
			this.clt.event_Socket_Data_Connected_To_Remote_Host += new easy_socket.tcp.Socket_Data_Connected_To_Remote_Host_EventHandler(socket_connected_to_remote_host);
			this.clt.event_Socket_Data_DataArrival += new easy_socket.tcp.Socket_Data_DataArrival_EventHandler(socket_data_arrival);
			this.clt.event_Socket_Data_Error += new easy_socket.tcp.Socket_Data_Error_EventHandler(socket_error);
		}
		protected void remove_events()
		{
			this.clt.event_Socket_Data_Closed_by_Remote_Side -= new easy_socket.tcp.Socket_Data_Closed_by_Remote_Side_EventHandler(socket_closed_by_remote_side);
			this.clt.event_Socket_Data_Connected_To_Remote_Host -= new easy_socket.tcp.Socket_Data_Connected_To_Remote_Host_EventHandler(socket_connected_to_remote_host);
			this.clt.event_Socket_Data_DataArrival -= new easy_socket.tcp.Socket_Data_DataArrival_EventHandler(socket_data_arrival);
			this.clt.event_Socket_Data_Error -= new easy_socket.tcp.Socket_Data_Error_EventHandler(socket_error);
		}

		/// <summary> Socket has been closed by remote </summary>
		protected void socket_closed_by_remote_side(easy_socket.tcp.Socket_Data sender, EventArgs e)
		{
			// Signals waiting threads and marks the session as logged out, then notes the close in
			// the log on its own line.
			this.evt_socket_close.Set();
			this.evt_logged_in.Reset();
			if (! textBox_telnet.Text.EndsWith("\r\n"))
				textBox_telnet_add("\r\n");
			textBox_telnet_add("Connection closed by remote side.\r\n");
		}
		protected void socket_connected_to_remote_host(easy_socket.tcp.Socket_Data sender, EventArgs e)
		{
			if (this.clt.LocalIPEndPoint != null)
			{
				form_display.Text = "Connected to " + sender.RemoteIP + ":" + sender.RemotePort;
			}
			// Each new connection clears the chart, the counter baseline and the telnet parser
			// state, then releases the wait in connect.
			reset_vars();
			this.telnet.reset();
			this.evt_connected.Set();
		}

		// DataArrival event handler
		// beware called by an other thread ! But mono-thread when called !
		// A thread call the send function and the listen thread. When the listen thread call this function we send the telnet "SE" reply in the send thread.
		protected void socket_data_arrival(easy_socket.tcp.Socket_Data sender, easy_socket.tcp.EventArgs_ReceiveDataSocket e)
		{
			// Bytes are decoded with the system default encoding. Replies from telnet.parse are
			// sent back before the data event is set, so a waiter woken by that event sees the
			// parsed text.
			string str = System.Text.Encoding.Default.GetString(e.buffer, 0, e.buffer_size);
			byte[][] to_send = this.telnet.parse(str);

			if (to_send != null)
				for (int i = 0; i <= to_send.GetUpperBound(0); i++)
					clt.send(to_send[i]);

			this.evt_data_arrival_parsed.Set();
		}
		
		protected void socket_error(easy_socket.tcp.Socket_Data sender, easy_socket.tcp.EventArgs_Exception e)
		{
			// An error stops the timer, signals a close to waiting threads and logs the message on
			// its own line before showing it.
			timer.Enabled = false;
			evt_socket_close.Set();
			evt_logged_in.Reset();
			if (textBox_telnet.Text != "" && ! textBox_telnet.Text.EndsWith("\r\n"))
				textBox_telnet_add("\r\n");
			textBox_telnet_add("Socket Error: "		+ e.exception.Message + "\r\n");
			MessageBox.Show(null, e.exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
		#endregion

		#region TextBox Telnet
		// Add a text to the telnet log window, ignoring any failure
		public void textBox_telnet_add(string txt)
		{
			try
			{
				//delete the \r added by the modem
				txt = txt.Replace("\r\n", "\n");
				// Line ends become CRLF: x\ry\nz becomes x\r\ny\r\nz. The caret is then moved to
				// the end of the text, and the prompt waits compare their start index against it.
				txt = txt.Replace("\r", "\n");
				txt = txt.Replace("\n", "\r\n");
				textBox_telnet.AppendText(txt);
				textBox_telnet.SelectionLength = 0;
				textBox_telnet.SelectionStart = textBox_telnet.Text.Length;
				textBox_telnet.ScrollToCaret();
			}
			catch
			{}
		} 
		#endregion
	}
}
