using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SpeedTouch_Speed_Monitor;
using Tools.GUI.Components.SimpleChart;
using easy_socket.tcp;
using Xunit;
using static Harness;

public class ProgramTests : IClassFixture<ModemProcess>
{
	private ModemProcess modem;

	public ProgramTests(ModemProcess modem)
	{
		this.modem = modem;
	}

	[Fact]
	public void log_window_shows_centred_and_hides_from_a_worker_thread()
	{
		write_options(modem, "secret", null);
		with_program(log =>
		{
			// Show is called from a thread that owns no window, and the worker is joined before
			// the form is checked.
			Thread worker = new Thread(log.Show);
			worker.Start();
			worker.Join();
			Assert.True(wait(() => log.Visible, 5));
			Rectangle screen = Screen.PrimaryScreen.WorkingArea;
			// Integer division rounds down: a 1024 by 768 working area and a 400 by 300 window
			// give (312, 234).
			Assert.Equal(new Point((screen.Width - log.Width) / 2, (screen.Height - log.Height) / 2), log.Location);
			worker = new Thread(log.Hide);
			worker.Start();
			worker.Join();
			// Not polled: the hide must already have taken effect once Join returns.
			Assert.False(log.Visible);
		});
	}

	[Fact]
	public void monitoring_shows_the_modem_rates_in_the_graph_title_and_the_tray()
	{
		write_options(modem, "secret", null);
		with_program(log =>
		{
			Assert.True(rates_come(log, 120, 30), log.form_display.Text);
			Assert.True(wait(() => field<NotifyIcon>(log, "notifyIcon").Text.StartsWith("Down:"), 5));
			// Each refresh draws a new tray icon; the ones before it are released, so memory stays.
			MethodInfo update_notify_icon = typeof(FormLog).GetMethod("update_notify_icon", BindingFlags.NonPublic | BindingFlags.Instance);
			// The first batch absorbs allocations that stay for good, such as caches, so only the
			// second batch is measured.
			MethodInvoker refresh = delegate { for (int i = 0; i < 3000; i++) update_notify_icon.Invoke(log, new object[] {60f, 15f}); };
			ui(refresh);
			long before = native_memory();
			ui(refresh);
			long growth = native_memory() - before;
			// 1 << 20 is 1 MiB, so across 3000 more icons each may leave at most about 349 bytes
			// behind.
			Assert.True(growth < 1 << 20, growth.ToString());
		});
	}

	[Fact]
	public void wrong_login_asks_for_the_pair_and_the_right_one_gets_through()
	{
		write_options(modem, "wrong", null);
		with_program(log =>
		{
			FormBadUserPass dialog = null;
			Assert.True(wait(() => (dialog = open_form<FormBadUserPass>(null)) != null, 20));
			// Typed and clicked on the dialog's own thread, as the user would.
			on(dialog, delegate
			{
				field<TextBox>(dialog, "textBox_login").Text = "admin";
				field<TextBox>(dialog, "textBox_password").Text = "secret";
				field<Button>(dialog, "button_ok").PerformClick();
			});
			Assert.True(rates_come(log, 120, 30), log.form_display.Text);
			// The pair typed in the dialog replaces the stored password.
			Assert.Equal("secret", FormLog.Password);
		});
	}

	[Fact]
	public void options_update_lists_the_modem_interfaces()
	{
		write_options(modem, "secret", null);
		with_program(log =>
		{
			Assert.True(rates_come(log, 120, 30));
			FormOptions options = open_options(log);
			ComboBox list = field<ComboBox>(options, "comboBox_interface");
			bool changed_off_ui_thread = false;
			// The handler is added on the UI thread; |= keeps the flag true once any invalidation
			// arrives from another thread.
			ui(delegate { list.Invalidated += delegate { changed_off_ui_thread |= list.InvokeRequired; }; });
			ui(delegate { field<Button>(options, "button_interface_update").PerformClick(); });
			// Waits until the list holds the modem's three interfaces and the form is enabled.
			Assert.True(wait(() => ui(() => list.Items.Count == 3 && options.Enabled), 20));
			// The list takes the modem's order, replacing the items it held before.
			Assert.Equal(new object[] {"loop", "Internet", "LocalNetwork"}, new ArrayList(list.Items).ToArray());
			Assert.False(changed_off_ui_thread);
		});
	}

	[Fact]
	public void first_run_asks_the_modem_type_and_opens_the_options_with_its_values()
	{
		// With no options file, the program starts as on a first run.
		File.Delete(options_file);
		with_program(log =>
		{
			FormModemType dialog = null;
			Assert.True(wait(() => (dialog = open_form<FormModemType>(null)) != null, 10));
			on(dialog, field<Button>(dialog, "button_speedtouch530").PerformClick);
			FormOptions options = field<FormOptions>(log, "form_options");
			Assert.True(wait(() => ui(() => options.Visible), 10));
			// These are the defaults that choosing this modem type fills in, before any modem is
			// reached.
			Assert.Equal("192.168.1.254", field<TextBox>(options, "textBox_ip").Text);
			ComboBox list = field<ComboBox>(options, "comboBox_interface");
			Assert.Equal("Internet", list.Text);
			Assert.Equal(new object[] {"Internet", "LocalNetwork", "loop"}, new ArrayList(list.Items).ToArray());
			// The user points it at the modem, updates the interface list, and Ok starts the monitoring.
			on(options, delegate
			{
				field<TextBox>(options, "textBox_ip").Text = "127.0.0.1";
				field<TextBox>(options, "textBox_port").Text = modem.port.ToString();
				options.checkBox_login_pass.Checked = true;
				options.textBox_log.Text = "admin";
				options.textBox_pass.Text = "secret";
				field<Button>(options, "button_interface_update").PerformClick();
			});
			// The default list also has three items, so "loop" coming first is what shows that the
			// list now comes from the modem.
			Assert.True(wait(() => ui(() => list.Items.Count == 3 && (string) list.Items[0] == "loop" && options.Enabled), 20));
			on(options, delegate
			{
				// Internet is chosen again in the replaced list before Ok.
				list.Text = "Internet";
				field<Button>(options, "button_ok").PerformClick();
			});
			Assert.True(rates_come(log, 120, 30), log.form_display.Text);
		});
	}

	[Fact]
	public void options_ok_keeps_and_applies_the_values_and_refuses_a_bad_port()
	{
		write_options(modem, "secret", null);
		with_program(log =>
		{
			Assert.True(rates_come(log, 120, 30));
			FormOptions options = open_options(log);
			on(options, delegate { field<TextBox>(options, "textBox_port").Text = "23x"; });
			// BeginInvoke queues the click without waiting for it, so the test can go on to find
			// and close the Error window that the bad port brings up.
			options.BeginInvoke(new MethodInvoker(field<Button>(options, "button_ok").PerformClick));
			Form message = null;
			Assert.True(wait(() => (message = open_form<Form>("Error")) != null, 10));
			on(message, message.Close);
			// A refused value keeps the window open and leaves the saved port as it was.
			Assert.True(options.Visible);
			Assert.Equal(modem.port, ClassOptions.load(options_file).speed_touch_port);

			on(options, delegate
			{
				field<TextBox>(options, "textBox_ip").Text = "localhost";
				field<TextBox>(options, "textBox_port").Text = modem.port.ToString();
				// A 2 second refresh becomes a timer Interval of 2000 milliseconds, checked below.
				field<NumericUpDown>(options, "numericUpDown_graph_refresh_rate").Value = 2;
				// Index 1 stands for LINE in the graph type list, as the saved value shows.
				field<ComboBox>(options, "comboBox_graph_type").SelectedIndex = 1;
				field<NumericUpDown>(options, "numericUpDown_graph_number_ticks").Value = 6;
				field<CheckBox>(options, "checkBox_graph_show_grid").Checked = false;
				// A transparency of 40 gives an opacity of 0.6, that is 1 - 40/100.
				field<TrackBar>(options, "trackBar_form_display_transparency").Value = 40;
				field<CheckBox>(options, "checkBox_graph_topmost_window").Checked = false;
				field<PictureBox>(options, "pictureBox_graph_download_color").BackColor = Color.Blue;
				field<TextBox>(options, "textBox_graph_connection_speed_down").Text = "100";
				field<TextBox>(options, "textBox_graph_connection_speed_up").Text = "20";
				field<Button>(options, "button_ok").PerformClick();
			});
			// Ok with valid values hides the window before PerformClick returns.
			Assert.False(options.Visible);
			ClassOptions saved = ClassOptions.load(options_file);
			Assert.Equal(new object[] {"localhost", 2, CSimpleChart.GRAPH_TYPE.LINE, 6, false, 0.6, false, Color.Blue.ToArgb(), 100, 20},
				new object[] {saved.speed_touch_ip, saved.refresh_rate_in_sec, saved.graph_type, saved.number_of_ticks, saved.show_grid, saved.opacity, saved.display_topmost, saved.download_color, saved.connection_max_speed_down_in_kbs, saved.connection_max_speed_up_in_kbs});
			CSimpleChart chart = log.form_display.simple_chart;
			// Opacity is rounded to two places before it is compared with 0.6.
			Assert.Equal(new object[] {CSimpleChart.GRAPH_TYPE.LINE, 6, false, 0.6, false, 2000.0},
				new object[] {chart.GraphType, chart.AutoTickFrequencyNumberOfTicks, chart.ShowHorizontalGrid, Math.Round(log.form_display.Opacity, 2), log.form_display.TopMost, field<System.Timers.Timer>(log, "timer").Interval});
			// The changed address makes the program reconnect to it.
			Assert.True(wait(() => field<Socket_Data>(log, "clt").RemoteIP == "localhost", 10));
			Assert.True(rates_come(log, 120, 30), log.form_display.Text);
		});
	}

	[Fact]
	public void options_cancel_takes_the_previews_back()
	{
		write_options(modem, "secret", null);
		with_program(log =>
		{
			// Each change here shows at once on the graph window, before Ok or Cancel.
			FormOptions options = open_options(log);
			CSimpleChart chart = log.form_display.simple_chart;
			on(options, delegate
			{
				field<CheckBox>(options, "checkBox_graph_show_grid").Checked = false;
				field<NumericUpDown>(options, "numericUpDown_graph_number_ticks").Value = 7;
				// Index 2 stands for FILLED_LINE, as the assertion below expects.
				field<ComboBox>(options, "comboBox_graph_type").SelectedIndex = 2;
				field<TrackBar>(options, "trackBar_form_display_transparency").Value = 50;
				field<CheckBox>(options, "checkBox_graph_topmost_window").Checked = false;
				// A transparent background makes black the graph window's TransparencyKey.
				field<CheckBox>(options, "checkBox_graph_background_transparent").Checked = true;
			});
			Assert.Equal(new object[] {false, 7, CSimpleChart.GRAPH_TYPE.FILLED_LINE, 0.5, false, false, Color.Black.ToArgb()},
				new object[] {chart.ShowHorizontalGrid, chart.AutoTickFrequencyNumberOfTicks, chart.GraphType, Math.Round(log.form_display.Opacity, 2), log.form_display.TopMost, log.menuItem_top_most.Checked, log.form_display.TransparencyKey.ToArgb()});
			on(options, field<Button>(options, "button_cancel").PerformClick);
			// Cancel brings back the values the program started with, which are ClassOptions' own
			// defaults since write_options leaves them unset, and hides the window.
			Assert.Equal(new object[] {true, 4, CSimpleChart.GRAPH_TYPE.BAR, 0.75, true, true, 1, false},
				new object[] {chart.ShowHorizontalGrid, chart.AutoTickFrequencyNumberOfTicks, chart.GraphType, Math.Round(log.form_display.Opacity, 2), log.form_display.TopMost, log.menuItem_top_most.Checked, log.form_display.TransparencyKey.ToArgb(), options.Visible});
		});
	}

	[Fact]
	public void exit_ends_the_program_and_the_graph_window_place_comes_back()
	{
		// The callback places the graph window before the file is saved.
		write_options(modem, "secret", o => { o.display_x = 50; o.display_y = 60; o.display_width = 400; o.display_height = 150; });
		with_program(log =>
		{
			Assert.Equal(new Rectangle(50, 60, 400, 150), log.form_display.Bounds);
			// Moved and resized after start, so only an exit that saves the bounds can bring them
			// back.
			ui(delegate { log.form_display.Bounds = new Rectangle(120, 130, 420, 160); });
			FormOptions options = open_options(log);
			// Exit disposes FormLog itself, so with_program's finally has nothing to close.
			on(options, field<Button>(options, "button_exit").PerformClick);
			Assert.True(log.IsDisposed);
		});
		// A new FormLog reads the options file that exit wrote.
		with_program(log => Assert.Equal(new Rectangle(120, 130, 420, 160), log.form_display.Bounds));
	}

	[Fact]
	public void tray_menu_shows_and_hides_the_graph_toggles_top_most_and_shows_about()
	{
		write_options(modem, "secret", null);
		with_program(log =>
		{
			MenuItem show_hide = field<MenuItem>(log, "menuItem_show_hide_display");
			ui(show_hide.PerformClick);
			Assert.False(log.form_display.Visible);
			ui(show_hide.PerformClick);
			Assert.True(log.form_display.Visible);
			// One click turns top-most off on the graph window, the tray menu item and the Options
			// check box alike.
			ui(log.menuItem_top_most.PerformClick);
			Assert.Equal(new object[] {false, false, false},
				new object[] {log.form_display.TopMost, log.menuItem_top_most.Checked, field<FormOptions>(log, "form_options").checkBox_graph_topmost_window.Checked});
			FormAbout about = field<FormAbout>(log, "form_about");
			MenuItem about_item = field<MenuItem>(log, "menuItem_about");
			ui(about_item.PerformClick);
			Assert.True(about.Visible);
			ui(((Form) about).Close);
			// Closing About only hides it, so the same instance opens again from the menu.
			Assert.False(about.Visible || about.IsDisposed);
			ui(about_item.PerformClick);
			Assert.True(about.Visible);
		});
	}

	[Fact]
	public void closing_the_graph_or_the_log_window_only_hides_it()
	{
		write_options(modem, "secret", null);
		with_program(log =>
		{
			// Called from the test's thread; the first test shows that Show and Hide accept that.
			log.Show();
			ui(((Form) log).Close);
			ui(((Form) log.form_display).Close);
			// Neither window is disposed, so the program can show both again from the tray.
			Assert.Equal(new object[] {false, false, false, false},
				new object[] {log.Visible, log.IsDisposed, log.form_display.Visible, log.form_display.IsDisposed});
		});
	}
}
