/*
 * Topmost, centred window holding just a "Please wait..." label that fills it, with no control
 * box, button or taskbar entry.
 */
namespace SpeedTouch_Speed_Monitor
{
	/// <summary>
	/// "Please wait" window shown while the interface list is fetched from the modem.
	/// </summary>
	public class FormWait : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label_wait;

		public FormWait()
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.label_wait = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label_wait
			// 
			this.label_wait.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label_wait.Name = "label_wait";
			this.label_wait.TabIndex = 0;
			this.label_wait.Text = "Please wait...";
			this.label_wait.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// FormWait
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(168, 48);
			this.ControlBox = false;
			this.Controls.Add(this.label_wait);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "FormWait";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "SpeedTouch Speed Monitor";
			this.TopMost = true;
			this.ResumeLayout(false);
		}
		#endregion
	}
}
