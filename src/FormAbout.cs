/*
 * Shows the program name and version in a dialog that hides instead of closing, so one instance
 * can be shown again; only its own Close ends it.
 */
using System.Windows.Forms;

namespace SpeedTouch_Speed_Monitor
{
	/// <summary>
	/// About box of the tray menu. Reused: closing it only hides it.
	/// </summary>
	public class FormAbout : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label_infos;
		private System.Windows.Forms.Button button_ok;
		private bool force_close = false;

		public FormAbout()
		{
			InitializeComponent();
			Tools.GUI.XPStyle.MakeXPStyle(this);
			label_infos.Text = "SpeedTouch Speed Monitor\r\nVersion " + Application.ProductVersion;
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.label_infos = new System.Windows.Forms.Label();
			this.button_ok = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label_infos
			// 
			this.label_infos.Location = new System.Drawing.Point(8, 8);
			this.label_infos.Name = "label_infos";
			this.label_infos.Size = new System.Drawing.Size(200, 40);
			this.label_infos.TabIndex = 1;
			this.label_infos.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// button_ok
			// 
			this.button_ok.Location = new System.Drawing.Point(72, 56);
			this.button_ok.Name = "button_ok";
			this.button_ok.TabIndex = 0;
			this.button_ok.Text = "Ok";
			this.button_ok.Click += new System.EventHandler(this.button_ok_Click);
			// 
			// FormAbout
			// 
			this.AcceptButton = this.button_ok;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(216, 88);
			this.Controls.Add(this.button_ok);
			this.Controls.Add(this.label_infos);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormAbout";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "About";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.FormAbout_Closing);
			this.ResumeLayout(false);
		}
		#endregion

		private void button_ok_Click(object sender, System.EventArgs e)
		{
			this.Hide();
		}

		/// <summary> Really closes the window, at the program's end. </summary>
		public new void Close()
		{
			// Set before base.Close, because the Closing handler reads it during that call; Close
			// is declared new rather than override, so a call through a Form reference leaves this
			// false and is cancelled.
			force_close = true;
			base.Close();
		}

		private void FormAbout_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Closing it by the user only hides it, so the instance is shown again next time.
			if (!force_close)
			{
				e.Cancel = true;
				this.Hide();
			}
		}
	}
}
