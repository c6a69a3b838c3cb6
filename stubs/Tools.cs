// Stand-in for the outside Tools library (Text.ClassEreg, GUI.XPStyle,
// GUI.CCheck_user_interface_inputs, Drawing.CDrawString): only the members that src/ calls,
// written from their callers. The chart is in SimpleChart.cs.
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Tools.Text
{
	public class ClassEreg
	{
		/// <summary> True when pattern matches anywhere in str; result[0] is the match, result[i] group i. </summary>
		public static bool ereg(string pattern, string str, ref string[] result)
		{
			Match match = Regex.Match(str, pattern);
			if (!match.Success)
				return false;
			result = new string[match.Groups.Count];
			for (int i = 0; i < result.Length; i++)
				result[i] = match.Groups[i].Value;
			return true;
		}
	}
}

namespace Tools.GUI
{
	public class XPStyle
	{
		/// <summary> Gives the buttons, check boxes and group boxes within control the system look. </summary>
		public static void MakeXPStyle(Control control)
		{
			foreach (Control child in control.Controls)
			{
				if (child is ButtonBase)
					((ButtonBase) child).FlatStyle = FlatStyle.System;
				else if (child is GroupBox)
					((GroupBox) child).FlatStyle = FlatStyle.System;
				MakeXPStyle(child);
			}
		}
	}

	public class CCheck_user_interface_inputs
	{
		public static bool check_uint(string str)
		{
			uint value;
			return check(uint.TryParse(str, NumberStyles.Integer, CultureInfo.CurrentCulture, out value), str, "0", uint.MaxValue.ToString());
		}

		public static bool check_ushort(string str)
		{
			ushort value;
			return check(ushort.TryParse(str, NumberStyles.Integer, CultureInfo.CurrentCulture, out value), str, "0", ushort.MaxValue.ToString());
		}

		private static bool check(bool valid, string str, string min, string max)
		{
			if (!valid)
				MessageBox.Show(null, "Invalid value: \"" + str + "\"\r\nEnter a whole number from " + min + " to " + max + ".", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			return valid;
		}
	}
}

namespace Tools.Drawing
{
	public class CDrawString
	{
		public enum TEXT_POSITION
		{
			INSIDE_TOP_RIGHT,
			OUTSIDE_TOP_RIGHT
		}
	}
}
