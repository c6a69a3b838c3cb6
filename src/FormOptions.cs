/*
 * Edits a ClassOptions object through a two-tab dialog that is hidden instead of closed, so one
 * instance is reused. load_options copies options and FormLog's login into the controls with
 * dont_update set. That keeps the change handlers from firing their live previews on
 * form_log.form_display. Ok validates and writes the controls back, saves to filename and asks
 * form_log to reload, while Cancel refills the controls and the display from options. The
 * interface refresh runs on a worker thread: it asks WndProc to show and hide the wait form
 * through blocking SendMessage calls, then fills the combo box via Invoke.
 */
using System;
using System.Threading; 
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using Tools.GUI;
using Tools.GUI.Components.SimpleChart;

namespace SpeedTouch_Speed_Monitor
{
	public class FormOptions : Form
	{
		// windows message
		private const int WM_QUERYENDSESSION = 0x0011;

		// Const Value Message
		private const uint MsgShowWait = 0x8002;
		private const uint MsgHideWait = 0x8003;

		/// <summary>
		/// SendMessage blocks the caller until the window's own thread has handled the message.
		/// That lets the worker thread show and hide the wait form without touching it directly.
		/// </summary>
		// Mono answers User32's SendMessage with a no-op: the stand-in runs WndProc instead.
		static int SendMessage(IntPtr hWnd, uint Msg, ref short wParam, ref int lParam) { return User32.SendMessage(hWnd, Msg, ref wParam, ref lParam); }

		private System.Windows.Forms.Button button_ok;
		private System.Windows.Forms.Button button_cancel;

		/// <summary>
		/// save_options writes into this object before options.save(filename) is attempted, so a
		/// failed file save still leaves the edited values in it.
		/// </summary>
		private ClassOptions options;
		/// <summary>
		/// Path handed to options.save when Ok is pressed.
		/// </summary>
		private string filename;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// True while load_options fills the controls, so the live-preview handlers ignore the
		/// change events it raises.
		/// </summary>
		private bool dont_update = false;
		/// <summary>
		/// Created once in the constructor, shown and hidden by WndProc for each interface refresh,
		/// and closed only by Close.
		/// </summary>
		private FormWait form_wait;
		private FormLog form_log;
		private System.Windows.Forms.Button button_exit;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage_speedtouch;
		private System.Windows.Forms.TabPage tabPage_graph;
		public System.Windows.Forms.CheckBox checkBox_login_pass;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textBox_port;
		private System.Windows.Forms.TextBox textBox_ip;
		private System.Windows.Forms.GroupBox groupBox_log_pass;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label4;
		public System.Windows.Forms.TextBox textBox_pass;
		public System.Windows.Forms.TextBox textBox_log;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.GroupBox groupBox_interface;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Button button_interface_update;
		private System.Windows.Forms.ComboBox comboBox_interface;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label label13;
		public System.Windows.Forms.CheckBox checkBox_graph_topmost_window;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.CheckBox checkBox_graph_show_grid;
		private System.Windows.Forms.NumericUpDown numericUpDown_graph_refresh_rate;
		private System.Windows.Forms.TrackBar trackBar_form_display_transparency;
		private System.Windows.Forms.PictureBox pictureBox_graph_download_color;
		private System.Windows.Forms.PictureBox pictureBox_graph_upload_color;
		private System.Windows.Forms.PictureBox pictureBox_graph_background_color;
		private System.Windows.Forms.PictureBox pictureBox_graph_axis_color;
		private System.Windows.Forms.PictureBox pictureBox_graph_grid_color;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.ColorDialog colorDialog;
		private System.Windows.Forms.ComboBox comboBox_graph_type;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.PictureBox pictureBox_graph_text_color;
		private System.Windows.Forms.NumericUpDown numericUpDown_graph_number_ticks;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.CheckBox checkBox_graph_background_transparent;
		private System.Windows.Forms.TextBox textBox_graph_connection_speed_down;
		private System.Windows.Forms.Label label18;
		private System.Windows.Forms.Label label19;
		private System.Windows.Forms.TextBox textBox_graph_connection_speed_up;
		private System.Windows.Forms.Label label20;
		private System.Windows.Forms.Label label21;
		private System.Windows.Forms.TextBox textBox_prompt;
		/// <summary>
		/// Set by Close or by WM_QUERYENDSESSION; until then Form_Closing turns every close request
		/// into a hide.
		/// </summary>
		private bool force_close = false;

		/// <summary>
		/// load_options runs last because it reads options, which is assigned just before it.
		/// </summary>
		public FormOptions(FormLog form_log, ClassOptions obj_options, string options_filename)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			XPStyle.MakeXPStyle(this);

			form_wait = new FormWait();

			filename=options_filename;

			options=obj_options;
			this.form_log = form_log;
			load_options();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormOptions));
			this.button_ok = new System.Windows.Forms.Button();
			this.button_cancel = new System.Windows.Forms.Button();
			this.button_exit = new System.Windows.Forms.Button();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage_speedtouch = new System.Windows.Forms.TabPage();
			this.groupBox_interface = new System.Windows.Forms.GroupBox();
			this.button_interface_update = new System.Windows.Forms.Button();
			this.label7 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.comboBox_interface = new System.Windows.Forms.ComboBox();
			this.checkBox_login_pass = new System.Windows.Forms.CheckBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.textBox_port = new System.Windows.Forms.TextBox();
			this.textBox_ip = new System.Windows.Forms.TextBox();
			this.groupBox_log_pass = new System.Windows.Forms.GroupBox();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.textBox_pass = new System.Windows.Forms.TextBox();
			this.textBox_log = new System.Windows.Forms.TextBox();
			this.tabPage_graph = new System.Windows.Forms.TabPage();
			this.textBox_graph_connection_speed_up = new System.Windows.Forms.TextBox();
			this.label19 = new System.Windows.Forms.Label();
			this.label18 = new System.Windows.Forms.Label();
			this.checkBox_graph_background_transparent = new System.Windows.Forms.CheckBox();
			this.textBox_graph_connection_speed_down = new System.Windows.Forms.TextBox();
			this.label17 = new System.Windows.Forms.Label();
			this.pictureBox_graph_text_color = new System.Windows.Forms.PictureBox();
			this.label16 = new System.Windows.Forms.Label();
			this.comboBox_graph_type = new System.Windows.Forms.ComboBox();
			this.label15 = new System.Windows.Forms.Label();
			this.pictureBox_graph_grid_color = new System.Windows.Forms.PictureBox();
			this.pictureBox_graph_axis_color = new System.Windows.Forms.PictureBox();
			this.pictureBox_graph_background_color = new System.Windows.Forms.PictureBox();
			this.pictureBox_graph_upload_color = new System.Windows.Forms.PictureBox();
			this.pictureBox_graph_download_color = new System.Windows.Forms.PictureBox();
			this.trackBar_form_display_transparency = new System.Windows.Forms.TrackBar();
			this.numericUpDown_graph_refresh_rate = new System.Windows.Forms.NumericUpDown();
			this.numericUpDown_graph_number_ticks = new System.Windows.Forms.NumericUpDown();
			this.checkBox_graph_show_grid = new System.Windows.Forms.CheckBox();
			this.label14 = new System.Windows.Forms.Label();
			this.checkBox_graph_topmost_window = new System.Windows.Forms.CheckBox();
			this.label13 = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.colorDialog = new System.Windows.Forms.ColorDialog();
			this.label20 = new System.Windows.Forms.Label();
			this.label21 = new System.Windows.Forms.Label();
			this.textBox_prompt = new System.Windows.Forms.TextBox();
			this.tabControl1.SuspendLayout();
			this.tabPage_speedtouch.SuspendLayout();
			this.groupBox_interface.SuspendLayout();
			this.groupBox_log_pass.SuspendLayout();
			this.tabPage_graph.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBar_form_display_transparency)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_graph_refresh_rate)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_graph_number_ticks)).BeginInit();
			this.SuspendLayout();
			// 
			// button_ok
			// 
			this.button_ok.Location = new System.Drawing.Point(16, 424);
			this.button_ok.Name = "button_ok";
			this.button_ok.TabIndex = 0;
			this.button_ok.Text = "Ok";
			this.button_ok.Click += new System.EventHandler(this.button_ok_Click);
			// 
			// button_cancel
			// 
			this.button_cancel.Location = new System.Drawing.Point(112, 424);
			this.button_cancel.Name = "button_cancel";
			this.button_cancel.TabIndex = 1;
			this.button_cancel.Text = "Cancel";
			this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
			// 
			// button_exit
			// 
			this.button_exit.Location = new System.Drawing.Point(208, 424);
			this.button_exit.Name = "button_exit";
			this.button_exit.TabIndex = 2;
			this.button_exit.Text = "Exit";
			this.button_exit.Click += new System.EventHandler(this.button_exit_Click);
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPage_speedtouch);
			this.tabControl1.Controls.Add(this.tabPage_graph);
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Top;
			this.tabControl1.Location = new System.Drawing.Point(0, 0);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(298, 416);
			this.tabControl1.TabIndex = 0;
			// 
			// tabPage_speedtouch
			// 
			this.tabPage_speedtouch.Controls.Add(this.textBox_prompt);
			this.tabPage_speedtouch.Controls.Add(this.label21);
			this.tabPage_speedtouch.Controls.Add(this.label20);
			this.tabPage_speedtouch.Controls.Add(this.groupBox_interface);
			this.tabPage_speedtouch.Controls.Add(this.checkBox_login_pass);
			this.tabPage_speedtouch.Controls.Add(this.label2);
			this.tabPage_speedtouch.Controls.Add(this.label1);
			this.tabPage_speedtouch.Controls.Add(this.textBox_port);
			this.tabPage_speedtouch.Controls.Add(this.textBox_ip);
			this.tabPage_speedtouch.Controls.Add(this.groupBox_log_pass);
			this.tabPage_speedtouch.Location = new System.Drawing.Point(4, 22);
			this.tabPage_speedtouch.Name = "tabPage_speedtouch";
			this.tabPage_speedtouch.Size = new System.Drawing.Size(290, 390);
			this.tabPage_speedtouch.TabIndex = 0;
			this.tabPage_speedtouch.Text = "SpeedTouch";
			// 
			// groupBox_interface
			// 
			this.groupBox_interface.Controls.Add(this.button_interface_update);
			this.groupBox_interface.Controls.Add(this.label7);
			this.groupBox_interface.Controls.Add(this.label6);
			this.groupBox_interface.Controls.Add(this.comboBox_interface);
			this.groupBox_interface.Location = new System.Drawing.Point(24, 160);
			this.groupBox_interface.Name = "groupBox_interface";
			this.groupBox_interface.Size = new System.Drawing.Size(248, 120);
			this.groupBox_interface.TabIndex = 4;
			this.groupBox_interface.TabStop = false;
			this.groupBox_interface.Text = "Interface";
			// 
			// button_interface_update
			// 
			this.button_interface_update.Location = new System.Drawing.Point(128, 88);
			this.button_interface_update.Name = "button_interface_update";
			this.button_interface_update.TabIndex = 1;
			this.button_interface_update.Text = "Update";
			this.button_interface_update.Click += new System.EventHandler(this.button_interface_update_Click);
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(16, 64);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(224, 16);
			this.label7.TabIndex = 21;
			this.label7.Text = "Update Interface List from Modem";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(16, 24);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(100, 16);
			this.label6.TabIndex = 20;
			this.label6.Text = "Choose Interface";
			// 
			// comboBox_interface
			// 
			this.comboBox_interface.Location = new System.Drawing.Point(128, 24);
			this.comboBox_interface.Name = "comboBox_interface";
			this.comboBox_interface.Size = new System.Drawing.Size(112, 21);
			this.comboBox_interface.TabIndex = 0;
			// 
			// checkBox_login_pass
			// 
			this.checkBox_login_pass.Location = new System.Drawing.Point(24, 72);
			this.checkBox_login_pass.Name = "checkBox_login_pass";
			this.checkBox_login_pass.Size = new System.Drawing.Size(160, 16);
			this.checkBox_login_pass.TabIndex = 2;
			this.checkBox_login_pass.Text = "Use Login/Password";
			this.checkBox_login_pass.CheckedChanged += new System.EventHandler(this.checkBox_login_pass_CheckedChanged);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(24, 40);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(100, 16);
			this.label2.TabIndex = 14;
			this.label2.Text = "Port";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(24, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(100, 16);
			this.label1.TabIndex = 13;
			this.label1.Text = "IP";
			// 
			// textBox_port
			// 
			this.textBox_port.Location = new System.Drawing.Point(160, 40);
			this.textBox_port.Name = "textBox_port";
			this.textBox_port.TabIndex = 1;
			this.textBox_port.Text = "23";
			// 
			// textBox_ip
			// 
			this.textBox_ip.Location = new System.Drawing.Point(160, 16);
			this.textBox_ip.Name = "textBox_ip";
			this.textBox_ip.TabIndex = 0;
			this.textBox_ip.Text = "10.0.0.138";
			// 
			// groupBox_log_pass
			// 
			this.groupBox_log_pass.Controls.Add(this.label5);
			this.groupBox_log_pass.Controls.Add(this.label4);
			this.groupBox_log_pass.Controls.Add(this.textBox_pass);
			this.groupBox_log_pass.Controls.Add(this.textBox_log);
			this.groupBox_log_pass.Location = new System.Drawing.Point(40, 88);
			this.groupBox_log_pass.Name = "groupBox_log_pass";
			this.groupBox_log_pass.Size = new System.Drawing.Size(231, 72);
			this.groupBox_log_pass.TabIndex = 3;
			this.groupBox_log_pass.TabStop = false;
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(16, 48);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(100, 16);
			this.label5.TabIndex = 3;
			this.label5.Text = "Password";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(16, 24);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(100, 16);
			this.label4.TabIndex = 2;
			this.label4.Text = "Login";
			// 
			// textBox_pass
			// 
			this.textBox_pass.Location = new System.Drawing.Point(120, 40);
			this.textBox_pass.Name = "textBox_pass";
			this.textBox_pass.PasswordChar = '.';
			this.textBox_pass.TabIndex = 1;
			this.textBox_pass.Text = "";
			// 
			// textBox_log
			// 
			this.textBox_log.Location = new System.Drawing.Point(120, 16);
			this.textBox_log.Name = "textBox_log";
			this.textBox_log.TabIndex = 0;
			this.textBox_log.Text = "";
			// 
			// tabPage_graph
			// 
			this.tabPage_graph.Controls.Add(this.textBox_graph_connection_speed_up);
			this.tabPage_graph.Controls.Add(this.label19);
			this.tabPage_graph.Controls.Add(this.label18);
			this.tabPage_graph.Controls.Add(this.checkBox_graph_background_transparent);
			this.tabPage_graph.Controls.Add(this.textBox_graph_connection_speed_down);
			this.tabPage_graph.Controls.Add(this.label17);
			this.tabPage_graph.Controls.Add(this.pictureBox_graph_text_color);
			this.tabPage_graph.Controls.Add(this.label16);
			this.tabPage_graph.Controls.Add(this.comboBox_graph_type);
			this.tabPage_graph.Controls.Add(this.label15);
			this.tabPage_graph.Controls.Add(this.pictureBox_graph_grid_color);
			this.tabPage_graph.Controls.Add(this.pictureBox_graph_axis_color);
			this.tabPage_graph.Controls.Add(this.pictureBox_graph_background_color);
			this.tabPage_graph.Controls.Add(this.pictureBox_graph_upload_color);
			this.tabPage_graph.Controls.Add(this.pictureBox_graph_download_color);
			this.tabPage_graph.Controls.Add(this.trackBar_form_display_transparency);
			this.tabPage_graph.Controls.Add(this.numericUpDown_graph_refresh_rate);
			this.tabPage_graph.Controls.Add(this.numericUpDown_graph_number_ticks);
			this.tabPage_graph.Controls.Add(this.checkBox_graph_show_grid);
			this.tabPage_graph.Controls.Add(this.label14);
			this.tabPage_graph.Controls.Add(this.checkBox_graph_topmost_window);
			this.tabPage_graph.Controls.Add(this.label13);
			this.tabPage_graph.Controls.Add(this.label12);
			this.tabPage_graph.Controls.Add(this.label11);
			this.tabPage_graph.Controls.Add(this.label10);
			this.tabPage_graph.Controls.Add(this.label9);
			this.tabPage_graph.Controls.Add(this.label8);
			this.tabPage_graph.Controls.Add(this.label3);
			this.tabPage_graph.Location = new System.Drawing.Point(4, 22);
			this.tabPage_graph.Name = "tabPage_graph";
			this.tabPage_graph.Size = new System.Drawing.Size(290, 350);
			this.tabPage_graph.TabIndex = 1;
			this.tabPage_graph.Text = "Graph";
			// 
			// textBox_graph_connection_speed_up
			// 
			this.textBox_graph_connection_speed_up.Location = new System.Drawing.Point(224, 328);
			this.textBox_graph_connection_speed_up.Name = "textBox_graph_connection_speed_up";
			this.textBox_graph_connection_speed_up.Size = new System.Drawing.Size(56, 20);
			this.textBox_graph_connection_speed_up.TabIndex = 6;
			this.textBox_graph_connection_speed_up.Text = "16";
			// 
			// label19
			// 
			this.label19.Location = new System.Drawing.Point(176, 330);
			this.label19.Name = "label19";
			this.label19.Size = new System.Drawing.Size(48, 16);
			this.label19.TabIndex = 21;
			this.label19.Text = "Up";
			// 
			// label18
			// 
			this.label18.Location = new System.Drawing.Point(176, 312);
			this.label18.Name = "label18";
			this.label18.Size = new System.Drawing.Size(48, 16);
			this.label18.TabIndex = 20;
			this.label18.Text = "Down";
			// 
			// checkBox_graph_background_transparent
			// 
			this.checkBox_graph_background_transparent.Location = new System.Drawing.Point(192, 168);
			this.checkBox_graph_background_transparent.Name = "checkBox_graph_background_transparent";
			this.checkBox_graph_background_transparent.Size = new System.Drawing.Size(96, 16);
			this.checkBox_graph_background_transparent.TabIndex = 3;
			this.checkBox_graph_background_transparent.Text = "Transparent";
			this.checkBox_graph_background_transparent.CheckedChanged += new System.EventHandler(this.checkBox_graph_background_transparent_CheckedChanged);
			// 
			// textBox_graph_connection_speed_down
			// 
			this.textBox_graph_connection_speed_down.Location = new System.Drawing.Point(224, 308);
			this.textBox_graph_connection_speed_down.Name = "textBox_graph_connection_speed_down";
			this.textBox_graph_connection_speed_down.Size = new System.Drawing.Size(56, 20);
			this.textBox_graph_connection_speed_down.TabIndex = 5;
			this.textBox_graph_connection_speed_down.Text = "56";
			// 
			// label17
			// 
			this.label17.Location = new System.Drawing.Point(24, 312);
			this.label17.Name = "label17";
			this.label17.Size = new System.Drawing.Size(128, 32);
			this.label17.TabIndex = 19;
			this.label17.Text = "Connection max speed (in kbytes per sec)";
			// 
			// pictureBox_graph_text_color
			// 
			this.pictureBox_graph_text_color.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox_graph_text_color.Location = new System.Drawing.Point(168, 240);
			this.pictureBox_graph_text_color.Name = "pictureBox_graph_text_color";
			this.pictureBox_graph_text_color.Size = new System.Drawing.Size(16, 16);
			this.pictureBox_graph_text_color.TabIndex = 28;
			this.pictureBox_graph_text_color.TabStop = false;
			this.pictureBox_graph_text_color.Click += new System.EventHandler(this.pictureBox_graph_color_Click);
			// 
			// label16
			// 
			this.label16.Location = new System.Drawing.Point(24, 240);
			this.label16.Name = "label16";
			this.label16.Size = new System.Drawing.Size(100, 16);
			this.label16.TabIndex = 16;
			this.label16.Text = "Text Color";
			// 
			// comboBox_graph_type
			// 
			this.comboBox_graph_type.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_graph_type.Items.AddRange(new object[] {
																	 "BARS",
																	 "LINES",
																	 "FILLED LINES"});
			this.comboBox_graph_type.Location = new System.Drawing.Point(168, 96);
			this.comboBox_graph_type.Name = "comboBox_graph_type";
			this.comboBox_graph_type.Size = new System.Drawing.Size(104, 21);
			this.comboBox_graph_type.TabIndex = 2;
			this.comboBox_graph_type.SelectedIndexChanged += new System.EventHandler(this.comboBox_graph_type_SelectedIndexChanged);
			// 
			// label15
			// 
			this.label15.Location = new System.Drawing.Point(24, 96);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(100, 16);
			this.label15.TabIndex = 10;
			this.label15.Text = "Graph Type";
			// 
			// pictureBox_graph_grid_color
			// 
			this.pictureBox_graph_grid_color.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox_graph_grid_color.Location = new System.Drawing.Point(168, 216);
			this.pictureBox_graph_grid_color.Name = "pictureBox_graph_grid_color";
			this.pictureBox_graph_grid_color.Size = new System.Drawing.Size(16, 16);
			this.pictureBox_graph_grid_color.TabIndex = 26;
			this.pictureBox_graph_grid_color.TabStop = false;
			this.pictureBox_graph_grid_color.Click += new System.EventHandler(this.pictureBox_graph_color_Click);
			// 
			// pictureBox_graph_axis_color
			// 
			this.pictureBox_graph_axis_color.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox_graph_axis_color.Location = new System.Drawing.Point(168, 192);
			this.pictureBox_graph_axis_color.Name = "pictureBox_graph_axis_color";
			this.pictureBox_graph_axis_color.Size = new System.Drawing.Size(16, 16);
			this.pictureBox_graph_axis_color.TabIndex = 25;
			this.pictureBox_graph_axis_color.TabStop = false;
			this.pictureBox_graph_axis_color.Click += new System.EventHandler(this.pictureBox_graph_color_Click);
			// 
			// pictureBox_graph_background_color
			// 
			this.pictureBox_graph_background_color.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox_graph_background_color.Location = new System.Drawing.Point(168, 168);
			this.pictureBox_graph_background_color.Name = "pictureBox_graph_background_color";
			this.pictureBox_graph_background_color.Size = new System.Drawing.Size(16, 16);
			this.pictureBox_graph_background_color.TabIndex = 24;
			this.pictureBox_graph_background_color.TabStop = false;
			this.pictureBox_graph_background_color.Click += new System.EventHandler(this.pictureBox_graph_color_Click);
			// 
			// pictureBox_graph_upload_color
			// 
			this.pictureBox_graph_upload_color.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox_graph_upload_color.Location = new System.Drawing.Point(168, 144);
			this.pictureBox_graph_upload_color.Name = "pictureBox_graph_upload_color";
			this.pictureBox_graph_upload_color.Size = new System.Drawing.Size(16, 16);
			this.pictureBox_graph_upload_color.TabIndex = 23;
			this.pictureBox_graph_upload_color.TabStop = false;
			this.pictureBox_graph_upload_color.Click += new System.EventHandler(this.pictureBox_graph_color_Click);
			// 
			// pictureBox_graph_download_color
			// 
			this.pictureBox_graph_download_color.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox_graph_download_color.Location = new System.Drawing.Point(168, 120);
			this.pictureBox_graph_download_color.Name = "pictureBox_graph_download_color";
			this.pictureBox_graph_download_color.Size = new System.Drawing.Size(16, 16);
			this.pictureBox_graph_download_color.TabIndex = 22;
			this.pictureBox_graph_download_color.TabStop = false;
			this.pictureBox_graph_download_color.Click += new System.EventHandler(this.pictureBox_graph_color_Click);
			// 
			// trackBar_form_display_transparency
			// 
			this.trackBar_form_display_transparency.AutoSize = false;
			this.trackBar_form_display_transparency.Location = new System.Drawing.Point(24, 72);
			this.trackBar_form_display_transparency.Maximum = 100;
			this.trackBar_form_display_transparency.Name = "trackBar_form_display_transparency";
			this.trackBar_form_display_transparency.Size = new System.Drawing.Size(216, 24);
			this.trackBar_form_display_transparency.TabIndex = 1;
			this.trackBar_form_display_transparency.TickStyle = System.Windows.Forms.TickStyle.None;
			this.trackBar_form_display_transparency.Value = 25;
			this.trackBar_form_display_transparency.ValueChanged += new System.EventHandler(this.trackBar_form_display_transparency_ValueChanged);
			// 
			// numericUpDown_graph_refresh_rate
			// 
			this.numericUpDown_graph_refresh_rate.Location = new System.Drawing.Point(168, 8);
			this.numericUpDown_graph_refresh_rate.Maximum = new System.Decimal(new int[] {
																							  -1,
																							  0,
																							  0,
																							  0});
			this.numericUpDown_graph_refresh_rate.Minimum = new System.Decimal(new int[] {
																							  1,
																							  0,
																							  0,
																							  0});
			this.numericUpDown_graph_refresh_rate.Name = "numericUpDown_graph_refresh_rate";
			this.numericUpDown_graph_refresh_rate.Size = new System.Drawing.Size(72, 20);
			this.numericUpDown_graph_refresh_rate.TabIndex = 0;
			this.numericUpDown_graph_refresh_rate.Value = new System.Decimal(new int[] {
																							5,
																							0,
																							0,
																							0});
			// 
			// numericUpDown_graph_number_ticks
			// 
			this.numericUpDown_graph_number_ticks.Location = new System.Drawing.Point(168, 286);
			this.numericUpDown_graph_number_ticks.Minimum = new System.Decimal(new int[] {
																							  1,
																							  0,
																							  0,
																							  0});
			this.numericUpDown_graph_number_ticks.Name = "numericUpDown_graph_number_ticks";
			this.numericUpDown_graph_number_ticks.Size = new System.Drawing.Size(56, 20);
			this.numericUpDown_graph_number_ticks.TabIndex = 4;
			this.numericUpDown_graph_number_ticks.Value = new System.Decimal(new int[] {
																							4,
																							0,
																							0,
																							0});
			this.numericUpDown_graph_number_ticks.ValueChanged += new System.EventHandler(this.numericUpDown_graph_number_ticks_ValueChanged);
			// 
			// checkBox_graph_show_grid
			// 
			this.checkBox_graph_show_grid.Location = new System.Drawing.Point(24, 264);
			this.checkBox_graph_show_grid.Name = "checkBox_graph_show_grid";
			this.checkBox_graph_show_grid.Size = new System.Drawing.Size(104, 16);
			this.checkBox_graph_show_grid.TabIndex = 17;
			this.checkBox_graph_show_grid.Text = "Show Grid";
			this.checkBox_graph_show_grid.CheckedChanged += new System.EventHandler(this.checkBox_graph_show_grid_CheckedChanged);
			// 
			// label14
			// 
			this.label14.Location = new System.Drawing.Point(24, 288);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(100, 16);
			this.label14.TabIndex = 18;
			this.label14.Text = "Number of Ticks";
			// 
			// checkBox_graph_topmost_window
			// 
			this.checkBox_graph_topmost_window.Location = new System.Drawing.Point(24, 32);
			this.checkBox_graph_topmost_window.Name = "checkBox_graph_topmost_window";
			this.checkBox_graph_topmost_window.Size = new System.Drawing.Size(152, 16);
			this.checkBox_graph_topmost_window.TabIndex = 8;
			this.checkBox_graph_topmost_window.Text = "Top Most Window";
			this.checkBox_graph_topmost_window.CheckedChanged += new System.EventHandler(this.checkBox_graph_topmost_window_CheckedChanged);
			// 
			// label13
			// 
			this.label13.Location = new System.Drawing.Point(24, 56);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(100, 16);
			this.label13.TabIndex = 9;
			this.label13.Text = "Transparency";
			// 
			// label12
			// 
			this.label12.Location = new System.Drawing.Point(24, 216);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(100, 16);
			this.label12.TabIndex = 15;
			this.label12.Text = "Grid Color";
			// 
			// label11
			// 
			this.label11.Location = new System.Drawing.Point(24, 192);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(100, 16);
			this.label11.TabIndex = 14;
			this.label11.Text = "Axis Color";
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(24, 168);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(100, 16);
			this.label10.TabIndex = 13;
			this.label10.Text = "BackGround Color";
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(24, 144);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(100, 16);
			this.label9.TabIndex = 12;
			this.label9.Text = "Upload Color";
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(24, 120);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(100, 16);
			this.label8.TabIndex = 11;
			this.label8.Text = "Download Color";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(24, 10);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(128, 16);
			this.label3.TabIndex = 7;
			this.label3.Text = "Refresh Rate in sec";
			// 
			// label20
			// 
			this.label20.Location = new System.Drawing.Point(24, 328);
			this.label20.Name = "label20";
			this.label20.Size = new System.Drawing.Size(248, 56);
			this.label20.TabIndex = 15;
			this.label20.Text = "Notice : prompt is used to know when the previous command is completed; so if you" +
				" get some errors, check the prompt returned by the modem in the log window";
			// 
			// label21
			// 
			this.label21.Location = new System.Drawing.Point(24, 296);
			this.label21.Name = "label21";
			this.label21.Size = new System.Drawing.Size(80, 16);
			this.label21.TabIndex = 16;
			this.label21.Text = "Prompt";
			// 
			// textBox_prompt
			// 
			this.textBox_prompt.Location = new System.Drawing.Point(152, 296);
			this.textBox_prompt.Name = "textBox_prompt";
			this.textBox_prompt.Size = new System.Drawing.Size(104, 20);
			this.textBox_prompt.TabIndex = 17;
			this.textBox_prompt.Text = "=>";
			// 
			// FormOptions
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(298, 452);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.button_exit);
			this.Controls.Add(this.button_cancel);
			this.Controls.Add(this.button_ok);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormOptions";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Options";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Form_Closing);
			this.tabControl1.ResumeLayout(false);
			this.tabPage_speedtouch.ResumeLayout(false);
			this.groupBox_interface.ResumeLayout(false);
			this.groupBox_log_pass.ResumeLayout(false);
			this.tabPage_graph.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.trackBar_form_display_transparency)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_graph_refresh_rate)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_graph_number_ticks)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void checkBox_login_pass_CheckedChanged(object sender, System.EventArgs e)
		{
			// Only enables or disables the group; the login fields reach FormLog only through
			// save_connection_options.
			groupBox_log_pass.Enabled=checkBox_login_pass.Checked;
		}

		/// <summary>
		/// Refreshes every control from options and FormLog, the same work the constructor does at
		/// its end.
		/// </summary>
		public void UpdateOptions() // call by form log
		{
			load_options();
		}

		private void load_options()
		{
			// Cleared again at the end of this method; while set, the live-preview handlers return
			// at once.
			dont_update=true;
			// SpeedTouch
			textBox_ip.Text=options.speed_touch_ip;
			textBox_port.Text=options.speed_touch_port.ToString();
			checkBox_login_pass.Checked=options.use_login_and_password;
			// Set directly because assigning an unchanged Checked value raises no CheckedChanged
			// event.
			groupBox_log_pass.Enabled=checkBox_login_pass.Checked;
			textBox_log.Text=FormLog.Login;
			textBox_pass.Text=FormLog.Password;
			comboBox_interface.Text=options.interface_name;
			comboBox_interface.Items.Clear();
			comboBox_interface.Items.AddRange(options.available_interfaces);
			textBox_prompt.Text=options.prompt_cmd;
			//Graph options
			numericUpDown_graph_refresh_rate.Value=options.refresh_rate_in_sec;
			// Inverse of the mapping in save_options: opacity 0.75 gives 100-75 = 25.
			// TrackBar.Value throws outside 0..100, so the stored opacity must lie in 0..1.
			trackBar_form_display_transparency.Value=100-(int)(options.opacity*100);
			// Colors are stored as ARGB ints and round-trip through FromArgb and ToArgb with alpha
			// included.
			pictureBox_graph_axis_color.BackColor=Color.FromArgb(options.axis_color);
			pictureBox_graph_background_color.BackColor=Color.FromArgb(options.background_color);
			pictureBox_graph_download_color.BackColor=Color.FromArgb(options.download_color);
			pictureBox_graph_grid_color.BackColor=Color.FromArgb(options.grid_color);
			pictureBox_graph_upload_color.BackColor=Color.FromArgb(options.upload_color);
			pictureBox_graph_text_color.BackColor=Color.FromArgb(options.text_color);
			// Like the refresh rate above, this assignment throws if the stored value lies outside
			// the control's Minimum..Maximum.
			numericUpDown_graph_number_ticks.Value=options.number_of_ticks;
			// The enum value is used as a list index, so the items BARS, LINES and FILLED LINES
			// must stay in the enum's order; an out-of-range value throws.
			comboBox_graph_type.SelectedIndex=(int)options.graph_type;
			checkBox_graph_topmost_window.Checked=options.display_topmost;
			checkBox_graph_show_grid.Checked=options.show_grid;
			textBox_graph_connection_speed_down.Text=options.connection_max_speed_down_in_kbs.ToString();
			textBox_graph_connection_speed_up.Text=options.connection_max_speed_up_in_kbs.ToString();
			checkBox_graph_background_transparent.Checked=options.transparent_background;

			dont_update=false;
		}

		private bool save_options()
		{
			// The speeds are validated before any option is written, so a refused Ok leaves the
			// options as they were for Cancel. A false result leaves the dialog open because
			// button_ok_Click returns early.
			if(!CCheck_user_interface_inputs.check_uint(textBox_graph_connection_speed_down.Text))
				return false;
			if(!CCheck_user_interface_inputs.check_uint(textBox_graph_connection_speed_up.Text))
				return false;
			// The connection fields are written before all the others, so a rejected port stops
			// here with the remaining options untouched.
			if(!save_connection_options()) return false;
			options.interface_name=comboBox_interface.Text;
			// The list is rebuilt from the combo's current items; an empty combo yields an empty
			// array.
			options.available_interfaces=new string[comboBox_interface.Items.Count];
			for(int i=0; i < comboBox_interface.Items.Count;i++) 
				options.available_interfaces[i]=comboBox_interface.Items[i].ToString();
			options.prompt_cmd=textBox_prompt.Text;
			// graph options
			options.refresh_rate_in_sec=(int)numericUpDown_graph_refresh_rate.Value;
			options.display_topmost=checkBox_graph_topmost_window.Checked;
			// A trackbar value of 25 gives opacity 1.0 - 0.25 = 0.75; 0 means fully opaque and 100
			// fully transparent.
			options.opacity=(1.0-(double)trackBar_form_display_transparency.Value/100);
			options.axis_color=pictureBox_graph_axis_color.BackColor.ToArgb();
			options.background_color=pictureBox_graph_background_color.BackColor.ToArgb();
			options.download_color=pictureBox_graph_download_color.BackColor.ToArgb();
			options.grid_color=pictureBox_graph_grid_color.BackColor.ToArgb();
			options.upload_color=pictureBox_graph_upload_color.BackColor.ToArgb();
			options.text_color=pictureBox_graph_text_color.BackColor.ToArgb();
			options.number_of_ticks=(int)numericUpDown_graph_number_ticks.Value;
			options.graph_type=(CSimpleChart.GRAPH_TYPE)comboBox_graph_type.SelectedIndex;
			options.show_grid=checkBox_graph_show_grid.Checked;
			options.connection_max_speed_down_in_kbs=Convert.ToInt32(textBox_graph_connection_speed_down.Text);
			options.connection_max_speed_up_in_kbs=Convert.ToInt32(textBox_graph_connection_speed_up.Text);
			options.transparent_background=checkBox_graph_background_transparent.Checked;
			return true;
		}

		/// <summary>
		/// Writes straight into options and into FormLog's static Login and Password. Both Ok and
		/// the interface refresh call it.
		/// </summary>
		private bool save_connection_options() // check modem connections options
		{
			// check ip port
			// The text is validated before Convert.ToInt32 and before the address is written, so
			// non-numeric input returns false instead of throwing and leaves the options as they were.
			if(!CCheck_user_interface_inputs.check_ushort(textBox_port.Text))
				return false;
			options.speed_touch_ip=textBox_ip.Text;
			options.speed_touch_port=Convert.ToInt32(textBox_port.Text);
			options.use_login_and_password=checkBox_login_pass.Checked;
			// check login pass
			FormLog.Login=textBox_log.Text;
			FormLog.Password=textBox_pass.Text;
			return true;
		}

		private void button_interface_update_Click(object sender, System.EventArgs e)
		{
			// The connection settings are committed first, so they are already in options and
			// FormLog when the worker runs; a rejected port aborts before any thread starts.
			if(!save_connection_options()) return;
			// The dialog stays disabled until WndProc handles MsgHideWait.
			this.Enabled=false;

			// create thread to update interface
			ThreadStart newThreadStart = new ThreadStart(update_interface);
			Thread thread_update_interface = new Thread(newThreadStart);
			thread_update_interface.Start();
		}

		protected override void WndProc(ref Message uMsg) 
		{ 
			switch (uMsg.Msg)
			{
				// Both private messages return without calling the base, so their handling ends
				// here.
				case (int)MsgShowWait:
				{
					form_wait.Show();
					return;
				}
				case (int)MsgHideWait:
				{
					this.Enabled=true;
					form_wait.Hide();
					return;
				}
				// Breaks to the base call after setting the flag, so a close that follows the
				// session end is no longer turned into a hide.
				case WM_QUERYENDSESSION:
				{
					force_close=true;
					break;
				}
			}
			base.WndProc(ref uMsg); 
		}

		private void update_interface()
		{
			short wParam=0;
			int lParam=0;
			// SendMessage blocks until WndProc has shown the wait form, so it is visible before
			// the retrieval starts.
			SendMessage(this.Handle, MsgShowWait, ref wParam, ref lParam);
			string[] interfaces=form_log.retreive_interfaces();
			// Sent before the null test, so the dialog is re-enabled and the wait form hidden
			// whether or not interfaces came back.
			SendMessage(this.Handle, MsgHideWait, ref wParam, ref lParam);
			// A null result keeps the combo's current list.
			if(interfaces==null)  return;
			// The list is changed on the UI thread, which owns the combo box.
			this.Invoke(new MethodInvoker(delegate
			{
				comboBox_interface.Items.Clear();
				comboBox_interface.Items.AddRange(interfaces);
			}));
		}

		/// <summary>
		/// The dialog is seeded with the current color and its result is ignored, so a cancelled
		/// dialog writes the same color back.
		/// </summary>
		private void get_color(PictureBox p)
		{
			colorDialog.Color=p.BackColor;
			colorDialog.ShowDialog(this);
			p.BackColor=colorDialog.Color;
		}

		private void pictureBox_graph_color_Click(object sender, System.EventArgs e)
		{
			// Shared by all six color boxes. The new color stays in the box and reaches options
			// only through save_options on Ok.
			if(!(sender is PictureBox)) return;			
			PictureBox p=(PictureBox)sender;
			get_color(p);
			// update panel real time
			switch(p.Name)
			{
				// Cases match the designer's Name strings, so renaming a box quietly drops its
				// live preview. Each case returns early when its chart target is null, and the
				// picked color still stays in the box.
				case "pictureBox_graph_axis_color":
				{
					if(form_log.form_display.simple_chart==null) return;
					form_log.form_display.simple_chart.AutoRedraw=false;
					form_log.form_display.simple_chart.HorizontalAxis.Pen=
						new Pen(new SolidBrush(p.BackColor), 1);
					form_log.form_display.simple_chart.VerticalLeftAxis.Pen=
						new Pen(new SolidBrush(p.BackColor), 1);
					form_log.form_display.simple_chart.HorizontalAxis.Pen.CustomEndCap=new System.Drawing.Drawing2D.AdjustableArrowCap(6f, 6f, false);
					form_log.form_display.simple_chart.VerticalLeftAxis.Pen.CustomEndCap=new System.Drawing.Drawing2D.AdjustableArrowCap(6f, 6f, false);
					form_log.form_display.simple_chart.AutoRedraw=true;
					break;
				}
				case "pictureBox_graph_background_color":
				{
					if(form_log.form_display.simple_chart==null)  return;
					form_log.form_display.simple_chart.BackColor=p.BackColor;
					break;
				}
				case "pictureBox_graph_upload_color":
				{
					if(form_log.form_display.plot_info_list_up==null) return;
					form_log.form_display.plot_info_list_up.GraphBrush=new SolidBrush(p.BackColor);
					break;
				}
				case "pictureBox_graph_download_color":
				{
					if(form_log.form_display.plot_info_list_down==null) return;
					form_log.form_display.plot_info_list_down.GraphBrush=new SolidBrush(p.BackColor);
					break;
				}
				case "pictureBox_graph_grid_color":
				{
					if(form_log.form_display.simple_chart==null) return;
					form_log.form_display.simple_chart.HorizontalGridPen=new Pen(new SolidBrush(p.BackColor));
					break;
				}
				case "pictureBox_graph_text_color":
				{
					if(form_log.form_display.simple_chart==null) return;
					form_log.form_display.simple_chart.VerticalLeftAxis.Label.Brush=new SolidBrush(p.BackColor);
					break;
				}
			}
		}

		/// <summary>
		/// The interface name is compared before save_options overwrites options.interface_name;
		/// after that the two would always match.
		/// </summary>
		private void button_ok_Click(object sender, System.EventArgs e)
		{
			// si la valeur de l'interface a changer, reset form log
			if(comboBox_interface.Text!=options.interface_name) 
				form_log.reset_vars();
			// on sauve les options si erreur de saisi, on annul tout
			if(!save_options()) return;
			// on sauve dans le fichier
			if(!options.save(filename))  return;
			// on recharge les options de form log
			form_log.update_options();
			// Hidden, not closed, so the same instance and its control state are shown again
			// later.
			this.Hide();
		}

		private void button_cancel_Click(object sender, System.EventArgs e)
		{
			this.Hide();
			// Refilling the controls undoes the edits, and reload_options undoes the live previews
			// already pushed to the display.
			load_options();
			form_log.form_display.reload_options(options);
			// The topmost preview also changed this menu item, so it is set back from options as
			// well.
			form_log.menuItem_top_most.Checked=options.display_topmost;
		}

		private void button_exit_Click(object sender, System.EventArgs e)
		{
			// Hides this dialog and closes form_log; this form itself is closed only by Close.
			this.Hide();
			form_log.Close();
		}

		/// <summary>
		/// This hides Form.Close with new, so only calls made through a FormOptions reference reach
		/// it. The flag is set before base.Close so that Form_Closing lets the close through.
		/// </summary>
		public new void Close() // program closing
		{
			form_wait.Close();

			// on force la fermeture
			force_close=true;			
			base.Close();
		}

		private void Form_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// on empeche la fermeture en sortie sauf pour la fermeture du programme!!
			if(!force_close)
			{
				// Cancelling keeps the instance and its wait form alive for the next time the
				// dialog is shown.
				e.Cancel=true;
				this.Hide();
			}
		}

		private void checkBox_graph_topmost_window_CheckedChanged(object sender, System.EventArgs e)
		{
			// This is a live preview: the display and the menu item follow the box at once, while
			// options change only on Ok.
			if(dont_update) return;
			form_log.form_display.TopMost=checkBox_graph_topmost_window.Checked;
			form_log.menuItem_top_most.Checked=form_log.form_display.TopMost;
		}

		private void checkBox_graph_show_grid_CheckedChanged(object sender, System.EventArgs e)
		{
			if(dont_update) return;
			// Without a chart, the box change is kept only in the control until Ok.
			if(form_log.form_display.simple_chart!=null)
				form_log.form_display.simple_chart.ShowHorizontalGrid=checkBox_graph_show_grid.Checked;
		}

		private void numericUpDown_graph_number_ticks_ValueChanged(object sender, System.EventArgs e)
		{
			if(dont_update) return;
			// Applied to the chart at once; options.number_of_ticks is written only by
			// save_options.
			if(form_log.form_display.simple_chart!=null)
				form_log.form_display.simple_chart.AutoTickFrequencyNumberOfTicks=(int)numericUpDown_graph_number_ticks.Value;
		}

		private void comboBox_graph_type_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(dont_update) return;
			// Uses the same index-to-enum cast as save_options, so it depends on the same item
			// order.
			if(form_log.form_display.simple_chart!=null)
				form_log.form_display.simple_chart.GraphType=(CSimpleChart.GRAPH_TYPE)comboBox_graph_type.SelectedIndex;
		}

		private void trackBar_form_display_transparency_ValueChanged(object sender, System.EventArgs e)
		{
			if(dont_update) return;
			// Uses the same mapping as save_options: a value of 25 gives (100-25)/100 = 0.75.
			form_log.form_display.Opacity=(100-(double)trackBar_form_display_transparency.Value)/100;
		}

		private void checkBox_graph_background_transparent_CheckedChanged(object sender, System.EventArgs e)
		{
			if(dont_update) return;
			// The key is read from the background box when the box is toggled; pixels of that
			// color in form_display are then drawn see-through.
			if(checkBox_graph_background_transparent.Checked)
				form_log.form_display.TransparencyKey=pictureBox_graph_background_color.BackColor;
			else
				form_log.form_display.TransparencyKey=Color.FromArgb(1);
		}
	}
}
