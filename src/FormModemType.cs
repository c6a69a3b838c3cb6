/*
 * Modal dialog asking for the modem type: its two buttons close it with Yes or No, and
 * GetModemType maps Yes to SpeedTouch530.
 */
using System.Windows.Forms;

namespace SpeedTouch_Speed_Monitor
{
	/// <summary>
	/// First run dialog asking for the modem type.
	/// </summary>
	public class FormModemType : System.Windows.Forms.Form
	{
		public enum ModemType
		{
			SpeedTouch530,
			Other
		};

		private System.Windows.Forms.Label label_infos;
		private System.Windows.Forms.Button button_speedtouch530;
		private System.Windows.Forms.Button button_other;

		public FormModemType()
		{
			InitializeComponent();
			Tools.GUI.XPStyle.MakeXPStyle(this);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.label_infos = new System.Windows.Forms.Label();
			this.button_speedtouch530 = new System.Windows.Forms.Button();
			this.button_other = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label_infos
			// 
			this.label_infos.Location = new System.Drawing.Point(8, 8);
			this.label_infos.Name = "label_infos";
			this.label_infos.Size = new System.Drawing.Size(216, 32);
			this.label_infos.TabIndex = 2;
			this.label_infos.Text = "Which modem do you have?";
			// 
			// button_speedtouch530
			// 
			this.button_speedtouch530.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.button_speedtouch530.Location = new System.Drawing.Point(16, 48);
			this.button_speedtouch530.Name = "button_speedtouch530";
			this.button_speedtouch530.Size = new System.Drawing.Size(96, 23);
			this.button_speedtouch530.TabIndex = 0;
			this.button_speedtouch530.Text = "SpeedTouch 530";
			// 
			// button_other
			// 
			this.button_other.DialogResult = System.Windows.Forms.DialogResult.No;
			this.button_other.Location = new System.Drawing.Point(120, 48);
			this.button_other.Name = "button_other";
			this.button_other.Size = new System.Drawing.Size(96, 23);
			this.button_other.TabIndex = 1;
			this.button_other.Text = "Other";
			// 
			// FormModemType
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(232, 84);
			this.Controls.Add(this.button_other);
			this.Controls.Add(this.button_speedtouch530);
			this.Controls.Add(this.label_infos);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormModemType";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Modem Type";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary> Shows the dialog modally; Other when it is closed without a choice. </summary>
		public ModemType GetModemType()
		{
			// Closing by the title bar gives Cancel, which, like No, falls through to Other.
			if (this.ShowDialog() == DialogResult.Yes)
				return ModemType.SpeedTouch530;
			return ModemType.Other;
		}
	}
}
