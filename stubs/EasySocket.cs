// Stand-in for the outside easy_socket library (hexa_convert and tcp.Socket_Data): only the
// members that src/ calls, written from their callers. Not the library itself.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace easy_socket
{
	public class hexa_convert
	{
		public static byte[] string_to_byte(string str)
		{
			return Encoding.Default.GetBytes(str);
		}

		public static string byte_to_hexa(byte[] buffer, string separator)
		{
			string[] hexa = new string[buffer.Length];
			for (int i = 0; i < buffer.Length; i++)
				hexa[i] = buffer[i].ToString("X2");
			return string.Join(separator, hexa);
		}

		public static byte[] hexa_to_byte(string str)
		{
			byte[] buffer = new byte[str.Length / 2];
			for (int i = 0; i < buffer.Length; i++)
				buffer[i] = Convert.ToByte(str.Substring(i * 2, 2), 16);
			return buffer;
		}
	}
}

namespace easy_socket.tcp
{
	public delegate void Socket_Data_Closed_by_Remote_Side_EventHandler(Socket_Data sender, EventArgs e);
	public delegate void Socket_Data_Connected_To_Remote_Host_EventHandler(Socket_Data sender, EventArgs e);
	public delegate void Socket_Data_DataArrival_EventHandler(Socket_Data sender, EventArgs_ReceiveDataSocket e);
	public delegate void Socket_Data_Error_EventHandler(Socket_Data sender, EventArgs_Exception e);

	public class EventArgs_ReceiveDataSocket : EventArgs
	{
		public byte[] buffer;
		public int buffer_size;
	}

	public class EventArgs_Exception : EventArgs
	{
		public Exception exception;
	}

	/// <summary>
	/// TCP client. Its events are raised with Send on the SynchronizationContext that was current
	/// when it was created, and only for the connection that is still the current one.
	/// </summary>
	public class Socket_Data
	{
		public event Socket_Data_Closed_by_Remote_Side_EventHandler event_Socket_Data_Closed_by_Remote_Side;
		public event Socket_Data_Connected_To_Remote_Host_EventHandler event_Socket_Data_Connected_To_Remote_Host;
		public event Socket_Data_DataArrival_EventHandler event_Socket_Data_DataArrival;
		public event Socket_Data_Error_EventHandler event_Socket_Data_Error;

		private SynchronizationContext context = SynchronizationContext.Current;
		// The current connection; null once it is closed by either side.
		private Socket socket = null;
		private string remote_ip = "";
		private int remote_port = 0;

		public bool Connected
		{
			get { Socket s = socket; return s != null && s.Connected; }
		}
		public string RemoteIP
		{
			get { return remote_ip; }
		}
		public int RemotePort
		{
			get { return remote_port; }
		}
		public IPEndPoint LocalIPEndPoint
		{
			get { Socket s = socket; return (s != null && s.Connected) ? (IPEndPoint) s.LocalEndPoint : null; }
		}

		public void connect(string ip, int port)
		{
			close();
			remote_ip = ip;
			remote_port = port;
			Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			socket = s;
			try
			{
				s.Connect(ip, port);
			}
			catch (Exception e)
			{
				raise_error(s, e);
				return;
			}
			raise(s, false, delegate
			{
				if (event_Socket_Data_Connected_To_Remote_Host != null)
					event_Socket_Data_Connected_To_Remote_Host(this, EventArgs.Empty);
			});
			Thread thread = new Thread(delegate() { read(s); });
			thread.IsBackground = true;
			thread.Start();
		}

		public void send(string str)
		{
			send(Encoding.Default.GetBytes(str));
		}

		public void send(byte[] buffer)
		{
			Socket s = socket;
			if (s == null)
				return;
			try
			{
				s.Send(buffer);
			}
			catch (Exception e)
			{
				raise_error(s, e);
			}
		}

		/// <summary> Closes the current connection at once; none of its events is raised after. </summary>
		public void close()
		{
			Socket s = socket;
			socket = null;
			if (s != null)
				s.Close();
		}

		private void read(Socket s)
		{
			byte[] buffer = new byte[4096];
			int size;
			try
			{
				while ((size = s.Receive(buffer)) > 0)
				{
					EventArgs_ReceiveDataSocket e = new EventArgs_ReceiveDataSocket();
					e.buffer = buffer;
					e.buffer_size = size;
					raise(s, false, delegate
					{
						if (event_Socket_Data_DataArrival != null)
							event_Socket_Data_DataArrival(this, e);
					});
				}
			}
			catch (Exception e)
			{
				raise_error(s, e);
				return;
			}
			raise(s, true, delegate
			{
				if (event_Socket_Data_Closed_by_Remote_Side != null)
					event_Socket_Data_Closed_by_Remote_Side(this, EventArgs.Empty);
			});
		}

		private void raise_error(Socket s, Exception exception)
		{
			EventArgs_Exception e = new EventArgs_Exception();
			e.exception = exception;
			raise(s, true, delegate
			{
				if (event_Socket_Data_Error != null)
					event_Socket_Data_Error(this, e);
			});
		}

		/// <summary> Raises an event of connection s if it is still the current one; last ends it first. </summary>
		private void raise(Socket s, bool last, ThreadStart handler)
		{
			SendOrPostCallback call = delegate
			{
				if (s != socket)
					return;
				if (last)
					close();
				handler();
			};
			if (context == null)
				call(null);
			else
				context.Send(call, null);
		}
	}
}
