using System;
using System.Drawing;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Tools.GUI.Components.SimpleChart;

namespace SpeedTouch_Speed_Monitor
{
	/// <summary>
	/// The program's options, kept as XML in the options file beside the program.
	/// </summary>
	public class ClassOptions
	{
		// SpeedTouch
		public string speed_touch_ip = "10.0.0.138";
		public int speed_touch_port = 23;
		public bool use_login_and_password = false;
		public string interface_name = "";
		public string[] available_interfaces = new string[0];
		// telnet session
		public string login_cmd = "Username : ";
		public string password_cmd = "Password : ";
		public string invalid_password = "Invalid";
		public string prompt_cmd = "=>";
		public string query_interface_speed = "ip iflist\r\n";
		public int timout_ms = 5000;
		public int speedtouch_telnet_timeout_in_sec = 300;
		public int nb_query_before_clear_log = 10;
		// graph
		public int refresh_rate_in_sec = 5;
		public bool display_topmost = true;
		public double opacity = 0.75;
		public bool transparent_background = false;
		public bool show_grid = true;
		public int number_of_ticks = 4;
		public CSimpleChart.GRAPH_TYPE graph_type = CSimpleChart.GRAPH_TYPE.BAR;
		public int connection_max_speed_down_in_kbs = 56;
		public int connection_max_speed_up_in_kbs = 16;
		public int background_color = Color.Black.ToArgb();
		public int text_color = Color.White.ToArgb();
		public int axis_color = Color.White.ToArgb();
		public int grid_color = Color.Gray.ToArgb();
		public int download_color = Color.Green.ToArgb();
		public int upload_color = Color.Red.ToArgb();
		// graph window place and size
		public int display_x = 0;
		public int display_y = 0;
		public int display_width = 288;
		public int display_height = 78;

		/// <summary> The saved options when the file exists, else the defaults. </summary>
		public static ClassOptions load(string filename)
		{
			if (!File.Exists(filename))
				return new ClassOptions();
			using (FileStream stream = new FileStream(filename, FileMode.Open, FileAccess.Read))
				return (ClassOptions) new XmlSerializer(typeof(ClassOptions)).Deserialize(stream);
		}

		/// <summary> Writes the options as XML; false when the file cannot be written. </summary>
		public bool save(string filename)
		{
			try
			{
				// Line ends are written as entities so that "\r\n" in the commands comes back as is.
				XmlWriterSettings settings = new XmlWriterSettings();
				settings.Indent = true;
				settings.NewLineHandling = NewLineHandling.Entitize;
				using (XmlWriter writer = XmlWriter.Create(filename, settings))
					new XmlSerializer(typeof(ClassOptions)).Serialize(writer, this);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
