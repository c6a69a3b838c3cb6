using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using SpeedTouch_Speed_Monitor;

/// <summary>
/// Runs the program's forms on one UI thread, as Application.Run does, and starts the modem stand-in.
/// </summary>
public static class Harness
{
	public static readonly string options_file = Application.ExecutablePath + "options.xml";
	private static Form host;

	[DllImport("libX11.so.6")]
	private static extern IntPtr XOpenDisplay(IntPtr name);

	static Harness()
	{
		// Xvfb resets when its last client leaves, and System.Drawing's start opens and closes a display
		// connection of its own: the UI thread's first form, made during that reset, finds no display. One
		// connection held for the whole run keeps the display from resetting.
		wait(() => XOpenDisplay(IntPtr.Zero) != IntPtr.Zero, 20);
		// The UI thread must not touch Harness' statics while this constructor runs.
		ManualResetEvent ready = new ManualResetEvent(false);
		Form form = null;
		Exception error = null;
		Thread thread = new Thread(delegate()
		{
			try
			{
				form = new Form();
				IntPtr handle = form.Handle;
			}
			catch (Exception e)
			{
				error = e;
			}
			ready.Set();
			if (error == null)
				Application.Run();
		});
		thread.SetApartmentState(ApartmentState.STA);
		thread.IsBackground = true;
		thread.Start();
		ready.WaitOne();
		// A UI thread that died would leave every test waiting on it: the run fails instead.
		if (error != null)
			throw new Exception("The UI thread could not start", error);
		host = form;
	}

	/// <summary> Runs f on the UI thread. </summary>
	public static T ui<T>(Func<T> f)
	{
		return (T) host.Invoke(f);
	}

	public static void ui(MethodInvoker f)
	{
		host.Invoke(f);
	}

	/// <summary> Runs f on the thread of the control, as the user's click would. </summary>
	public static void on(Control control, MethodInvoker f)
	{
		control.Invoke(f);
	}

	public static T field<T>(object obj, string name)
	{
		return (T) obj.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static).GetValue(obj);
	}

	[DllImport("libc")]
	private static extern MallocInfo mallinfo2();
	private struct MallocInfo { public UIntPtr arena, ordblks, smblks, hblks, hblkhd, usmblks, fsmblks, uordblks, fordblks, keepcost; }

	/// <summary> The bytes that native code holds from malloc once the collectable objects are gone. </summary>
	public static long native_memory()
	{
		GC.Collect();
		GC.WaitForPendingFinalizers();
		MallocInfo info = mallinfo2();
		return (long) info.uordblks + (long) info.hblkhd;
	}

	public static bool wait(Func<bool> condition, int seconds)
	{
		DateTime end = DateTime.Now.AddSeconds(seconds);
		while (!condition())
		{
			if (DateTime.Now > end)
				return false;
			Thread.Sleep(100);
		}
		return true;
	}

	/// <summary> The first visible form of type T with that title (any when null), or null. </summary>
	public static T open_form<T>(string title) where T : Form
	{
		// Read on the UI thread, which opens and closes the forms.
		return ui<T>(delegate
		{
			foreach (Form form in Application.OpenForms)
				if (form is T && form.Visible && (title == null || form.Text == title))
					return (T) form;
			return null;
		});
	}

	/// <summary> Writes the options file to reach the modem, and the stored login. </summary>
	public static void write_options(ModemProcess modem, string password, Action<ClassOptions> change)
	{
		ClassOptions options = new ClassOptions();
		options.speed_touch_ip = "127.0.0.1";
		options.speed_touch_port = modem.port;
		options.use_login_and_password = true;
		options.interface_name = "Internet";
		options.refresh_rate_in_sec = 1;
		if (change != null)
			change(options);
		options.save(options_file);
		FormLog.Login = "admin";
		FormLog.Password = password;
	}

	/// <summary> Starts the program's FormLog on the UI thread, runs job with it, then closes it. </summary>
	public static void with_program(Action<FormLog> job)
	{
		FormLog log = ui(delegate
		{
			FormLog started = new FormLog();
			((Form) started).Show();
			return started;
		});
		try
		{
			job(log);
		}
		finally
		{
			if (!log.IsDisposed)
				ui(delegate { log.Close(); });
		}
	}

	/// <summary> Opens the Options window from the tray menu. </summary>
	public static FormOptions open_options(FormLog log)
	{
		FormOptions options = field<FormOptions>(log, "form_options");
		ui(field<MenuItem>(log, "menuItem_options").PerformClick);
		wait(() => options.Visible, 5);
		return options;
	}

	/// <summary> The rates that the graph window's title shows, or null. </summary>
	public static float[] rates(FormLog log)
	{
		// Read on the UI thread, as open_form reads the forms; update() sets it from a worker thread.
		string[] words = ui(() => log.form_display.Text).Split(' ');
		if (words.Length != 5 || words[4] != "kbs")
			return null;
		string[] rates = words[3].Split('/');
		return new float[] {float.Parse(rates[0]), float.Parse(rates[1])};
	}

	public static bool rates_come(FormLog log, float down, float up)
	{
		return wait(delegate
		{
			float[] r = rates(log);
			return r != null && Math.Abs(r[0] - down) < down / 10 && Math.Abs(r[1] - up) < up / 10;
		}, 20);
	}
}

/// <summary> The modem stand-in, started on a free port with the README's user, password and rates. </summary>
public class ModemProcess : IDisposable
{
	public int port;
	private Process process;

	public ModemProcess()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		port = ((IPEndPoint) listener.LocalEndpoint).Port;
		listener.Stop();
		string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Modem.exe");
		process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + port + " --user admin --password secret --down 120 --up 30") {UseShellExecute = false});
		if (!Harness.wait(delegate
		{
			try { new TcpClient("127.0.0.1", port).Close(); return true; }
			catch (SocketException) { return false; }
		}, 20))
			throw new Exception("The modem stand-in did not start: " + exe);
	}

	public void Dispose()
	{
		process.Kill();
	}
}
