// Stand-in for the outside easy_socket.Telnet library: a telnet parser that writes what the
// modem prints into a TextBox. Only the members that src/ calls, written from their callers.
using System;
using System.Collections;
using System.Text;
using System.Windows.Forms;

namespace easy_socket.Telnet
{
	public class Telnet
	{
		private const char IAC = (char) 255, DONT = (char) 254, DO = (char) 253, WONT = (char) 252, WILL = (char) 251, SB = (char) 250, SE = (char) 240;
		private const char ESC = (char) 27, BEL = (char) 7;

		public bool b_allow_beep = true;
		private TextBox text_box;
		// The start of a sequence that has not fully arrived yet.
		private string pending = "";

		public Telnet(TextBox text_box)
		{
			this.text_box = text_box;
		}

		public void reset()
		{
			pending = "";
		}

		/// <summary>
		/// Puts the text into the box, without its telnet commands and escape sequences, and
		/// returns the answers to send back (WONT to each DO, DONT to each WILL), or null.
		/// </summary>
		public byte[][] parse(string str)
		{
			string data = pending + str;
			pending = "";
			StringBuilder text = new StringBuilder();
			ArrayList to_send = new ArrayList();
			bool clear = false;
			int i = 0;
			while (i < data.Length)
			{
				char c = data[i];
				int length = 1;
				if (c == IAC)
				{
					length = command_length(data, i);
					if (length == 0)
						break;
					if (data[i + 1] == IAC)
						text.Append(IAC);
					else if (data[i + 1] == DO || data[i + 1] == WILL)
						to_send.Add(new byte[] {(byte) IAC, (byte) (data[i + 1] == DO ? WONT : DONT), (byte) data[i + 2]});
				}
				else if (c == ESC)
				{
					length = escape_length(data, i);
					if (length == 0)
						break;
					if (data.Substring(i, length) == ESC + "[2J")
					{
						clear = true;
						text.Length = 0;
					}
				}
				else if (c == BEL)
				{
					if (b_allow_beep)
						System.Media.SystemSounds.Beep.Play();
				}
				else
					text.Append(c);
				i += length;
			}
			pending = data.Substring(i);
			show(text.ToString(), clear);
			return to_send.Count == 0 ? null : (byte[][]) to_send.ToArray(typeof(byte[]));
		}

		/// <summary> Length of the telnet command at i, or 0 when it has not fully arrived. </summary>
		private static int command_length(string data, int i)
		{
			if (i + 1 >= data.Length)
				return 0;
			char command = data[i + 1];
			if (command == SB)
			{
				int end = data.IndexOf(IAC.ToString() + SE, i + 2);
				return end < 0 ? 0 : end + 2 - i;
			}
			if (command >= WILL && command <= DONT)
				return i + 2 < data.Length ? 3 : 0;
			return 2;
		}

		/// <summary> Length of the escape sequence at i, or 0 when it has not fully arrived. </summary>
		private static int escape_length(string data, int i)
		{
			if (i + 1 >= data.Length)
				return 0;
			if (data[i + 1] != '[')
				return 2;
			for (int j = i + 2; j < data.Length; j++)
				if (char.IsLetter(data[j]) || data[j] == '@' || data[j] == '~')
					return j + 1 - i;
			return 0;
		}

		/// <summary> Adds the text to the box on the box's own thread, caret at the end. </summary>
		private void show(string text, bool clear)
		{
			if (text == "" && !clear)
				return;
			MethodInvoker add = delegate
			{
				if (clear)
					text_box.Text = "";
				text_box.AppendText(text.Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", "\r\n"));
				text_box.SelectionLength = 0;
				text_box.SelectionStart = text_box.Text.Length;
				text_box.ScrollToCaret();
			};
			if (text_box.InvokeRequired)
				text_box.Invoke(add);
			else
				add();
		}
	}
}
