using System;
using System.Collections;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using SpeedTouch_Speed_Monitor;
using Xunit;
using static Harness;

public class JobTests : IClassFixture<ModemProcess>
{
	private ModemProcess modem;

	public JobTests(ModemProcess modem)
	{
		this.modem = modem;
	}

	[Fact]
	public void log_window_shows_centred_and_hides_from_a_worker_thread()
	{
		FormLog log = start(modem, "secret", null);
		try
		{
			Thread worker = new Thread(log.Show);
			worker.Start();
			worker.Join();
			Assert.True(wait(() => log.Visible, 5));
			Rectangle screen = Screen.PrimaryScreen.WorkingArea;
			Assert.Equal(new Point((screen.Width - log.Width) / 2, (screen.Height - log.Height) / 2), log.Location);
			worker = new Thread(log.Hide);
			worker.Start();
			worker.Join();
			Assert.False(log.Visible);
		}
		finally
		{
			close(log);
		}
	}

	[Fact]
	public void monitoring_shows_the_modem_rates_in_the_graph_title_and_the_tray()
	{
		FormLog log = start(modem, "secret", null);
		try
		{
			Assert.True(rates_come(log, 120, 30), log.form_display.Text);
			Assert.StartsWith("Down:", field<NotifyIcon>(log, "notifyIcon").Text);
		}
		finally
		{
			close(log);
		}
	}

	[Fact]
	public void wrong_login_asks_for_the_pair_and_the_right_one_gets_through()
	{
		FormLog log = start(modem, "wrong", null);
		try
		{
			FormBadUserPass dialog = null;
			Assert.True(wait(() => (dialog = open_form<FormBadUserPass>()) != null, 20));
			on(dialog, delegate
			{
				field<TextBox>(dialog, "textBox_login").Text = "admin";
				field<TextBox>(dialog, "textBox_password").Text = "secret";
				field<Button>(dialog, "button_ok").PerformClick();
			});
			Assert.True(rates_come(log, 120, 30), log.form_display.Text);
			Assert.Equal("secret", FormLog.Password);
		}
		finally
		{
			close(log);
		}
	}

	[Fact]
	public void options_update_lists_the_modem_interfaces()
	{
		FormLog log = start(modem, "secret", null);
		try
		{
			FormOptions options = field<FormOptions>(log, "form_options");
			ComboBox list = field<ComboBox>(options, "comboBox_interface");
			Assert.True(rates_come(log, 120, 30));
			ui(delegate { field<MenuItem>(log, "menuItem_options").PerformClick(); });
			Assert.True(wait(() => options.Visible, 5));
			ui(delegate { field<Button>(options, "button_interface_update").PerformClick(); });
			Assert.True(wait(() => list.Items.Count == 3 && options.Enabled, 20));
			Assert.Equal(new object[] {"loop", "Internet", "LocalNetwork"}, new ArrayList(list.Items).ToArray());
		}
		finally
		{
			close(log);
		}
	}
}
