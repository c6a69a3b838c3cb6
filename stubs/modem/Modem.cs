// Stand-in modem: these machines have no ADSL modem, so this small telnet server on 127.0.0.1
// plays one for the program. Usage: Modem.exe PORT [--user NAME --password PW] [--down KBPS] [--up KBPS]
// It asks for a login (and a password when given), then answers "ip iflist" with byte counters
// that grow with real time: Internet receives at --down kB/s and sends at --up kB/s.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

class Modem
{
	static string user = null, password = null;
	static double down = 0, up = 0;
	static DateTime start = DateTime.Now;

	static void Main(string[] args)
	{
		int port = int.Parse(args[0]);
		for (int i = 1; i + 1 < args.Length; i += 2)
		{
			switch (args[i])
			{
				case "--user": user = args[i + 1]; break;
				case "--password": password = args[i + 1]; break;
				case "--down": down = double.Parse(args[i + 1], CultureInfo.InvariantCulture); break;
				case "--up": up = double.Parse(args[i + 1], CultureInfo.InvariantCulture); break;
			}
		}
		TcpListener listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Console.WriteLine("Modem stand-in listening on 127.0.0.1:" + port);
		while (true)
		{
			Connection connection = new Connection(listener.AcceptTcpClient());
			Thread thread = new Thread(connection.serve);
			thread.IsBackground = true;
			thread.Start();
		}
	}

	/// <summary> The iflist table; counters in bytes since the stand-in started. </summary>
	static string iflist()
	{
		double seconds = (DateTime.Now - start).TotalSeconds;
		return "Interface      Group   MTU     RX          TX          Admin  Oper\r\n"
			+ row(0, "loop", "local", 65535, 1, 1, seconds)
			+ row(1, "Internet", "wan", 1500, down, up, seconds)
			+ row(2, "LocalNetwork", "lan", 1500, up, down, seconds);
	}

	static string row(int number, string name, string group, int mtu, double rx_kbps, double tx_kbps, double seconds)
	{
		return string.Format("{0}   {1,-12}   {2,-5}   {3,-5}   {4,-10}   {5,-10}   UP   [UP]\r\n",
			number, name, group, mtu, (long) (rx_kbps * 1024 * seconds), (long) (tx_kbps * 1024 * seconds));
	}

	class Connection
	{
		TcpClient client;
		NetworkStream stream;
		// A line ended by \r: a \n right after it belongs to the same line end.
		bool skip_lf = false;

		public Connection(TcpClient client)
		{
			this.client = client;
			stream = client.GetStream();
		}

		public void serve()
		{
			try
			{
				write("Modem stand-in\r\nUsername : ");
				string name = read_line(true);
				if (name != null && user != null)
				{
					write("Password : ");
					string pw = read_line(false);
					write("\r\n");
					if (name != user || pw != password)
					{
						write("Invalid Username/Password\r\n");
						name = null;
					}
				}
				while (name != null)
				{
					write("{" + name + "}=>");
					string command = read_line(true);
					if (command == null || command.Trim() == "exit")
						break;
					if (command.Trim() == "ip iflist")
						write(iflist());
					else if (command.Trim() != "")
						write("Unknown command: " + command.Trim() + "\r\n");
				}
			}
			catch (IOException)
			{
			}
			client.Close();
		}

		void write(string text)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(text);
			stream.Write(bytes, 0, bytes.Length);
		}

		/// <summary> Reads a line ended by \r, \n or \r\n; null when the peer closes. </summary>
		string read_line(bool echo)
		{
			StringBuilder line = new StringBuilder();
			int c;
			while ((c = stream.ReadByte()) >= 0)
			{
				if (c == '\n' && skip_lf)
				{
					skip_lf = false;
					continue;
				}
				skip_lf = c == '\r';
				if (c == '\r' || c == '\n')
				{
					if (echo)
						write(line + "\r\n");
					return line.ToString();
				}
				line.Append((char) c);
			}
			return null;
		}
	}
}
