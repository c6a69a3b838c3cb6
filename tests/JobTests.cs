using System;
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
}
