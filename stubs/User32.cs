// Stand-in for User32's SendMessage, which Mono answers with a no-op: it runs the WndProc of the
// control that owns hWnd with the message, on that control's own thread, and returns once it has run.
// And for User32's DestroyIcon, which Mono lacks: an icon of Bitmap.GetHicon is a libgdiplus image there.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

public class User32
{
	private static MethodInfo wnd_proc = typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance);

	[DllImport("gdiplus.dll")]
	private static extern int GdipDisposeImage(IntPtr image);

	public static int SendMessage(IntPtr hWnd, uint Msg, ref short wParam, ref int lParam)
	{
		Control control = Control.FromHandle(hWnd);
		object[] args = new object[] {Message.Create(hWnd, (int) Msg, (IntPtr) wParam, (IntPtr) lParam)};
		control.Invoke(new MethodInvoker(delegate { wnd_proc.Invoke(control, args); }));
		return (int) ((Message) args[0]).Result;
	}

	public static bool DestroyIcon(IntPtr hIcon)
	{
		return GdipDisposeImage(hIcon) == 0;
	}
}
