/*
 * Shows live download and upload rates as a rolling chart in a tool window kept out of the
 * taskbar. The constructor configures the chart, creates one plot list per direction, applies the
 * user options and draws once. After that, reload_options restyles the chart and UpdateValue
 * appends a sample to each list. Both switch AutoRedraw off while they make changes and back on at
 * the end. A close from the user only hides the window; it truly closes only through this class's
 * Close() or when Windows ends the session.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace SpeedTouch_Speed_Monitor
{
	public class FormDisplay : System.Windows.Forms.Form
	{
		public Tools.GUI.Components.SimpleChart.CSimpleChart simple_chart = null;
		public Tools.GUI.Components.SimpleChart.CPlotInfoList plot_info_list_down = null;
		public Tools.GUI.Components.SimpleChart.CPlotInfoList plot_info_list_up = null;

		/// <summary>
		/// Windows message sent to top-level windows when the user session is ending.
		/// </summary>
		private const int WM_QUERYENDSESSION = 0x0011;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Set only by Close() or WM_QUERYENDSESSION; while it is false, FormDisplay_Closing
		/// cancels every close and hides the form instead.
		/// </summary>
		private bool force_close = false;

		public FormDisplay(ClassOptions obj_options)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			this.ShowInTaskbar = false;
			// Simple Chart Initialization
			simple_chart.Dock = DockStyle.Fill;
			// These settings override the values the designer assigned in InitializeComponent.
			simple_chart.LegendPosition = Tools.Drawing.CDrawString.TEXT_POSITION.INSIDE_TOP_RIGHT;
			simple_chart.SpaceBetweenPlots = 25;
			simple_chart.BarType = Tools.GUI.Components.SimpleChart.CSimpleChart.BAR_TYPE.MIXED;
			// Used with MIXED bars because UpdateValue stores upload samples with the opposite
			// sign to download.
			simple_chart.VerticalAxisNegativeValueSeemPositive = true;
			simple_chart.AutoTickFrequency = true;
			simple_chart.AutoSizeIncreaseOnly = false;
			simple_chart.VerticalLeftAxis.Label.Font = new Font("Arial", 7f);
			simple_chart.VerticalLeftAxis.Label.Label = "kb/s";
			simple_chart.VerticalLeftAxis.Label.PositionRelativeToControl = Tools.Drawing.CDrawString.TEXT_POSITION.OUTSIDE_TOP_RIGHT;

			// Order matters: the first list holds download samples and the second holds upload
			// samples, and both are given a FixedLength of 20.
			plot_info_list_down = simple_chart.AddPlotInfoList();
			plot_info_list_up = simple_chart.AddPlotInfoList();
			plot_info_list_down.FixedLength = 20;
			plot_info_list_up.FixedLength = 20;

			simple_chart.ShowLegend = false;

			// Applied before the first Draw, so the initial rendering already uses the user's
			// colors and graph type.
			reload_options(obj_options);

			simple_chart.Draw();
			
		}

		public void reload_options(ClassOptions obj_options)
		{
			this.TopMost = obj_options.display_topmost;
			this.Opacity = obj_options.opacity;
			// When the option is set, the background color becomes the form's TransparencyKey, so
			// areas painted in that color are shown see-through.
			if(obj_options.transparent_background == true)
				this.TransparencyKey = Color.FromArgb(obj_options.background_color);
			else
				this.TransparencyKey = Color.FromArgb(1);
			
			simple_chart.AutoRedraw = false;
			simple_chart.ShowHorizontalGrid = obj_options.show_grid;
			simple_chart.BackColor = Color.FromArgb(obj_options.background_color);
			simple_chart.VerticalLeftAxis.Label.Brush = new SolidBrush(Color.FromArgb(obj_options.text_color));
			simple_chart.HorizontalGridPen = new Pen(new SolidBrush(Color.FromArgb(obj_options.grid_color)), 1);
			simple_chart.HorizontalAxis.Pen = new Pen(new SolidBrush(Color.FromArgb(obj_options.axis_color)), 1);
			simple_chart.VerticalLeftAxis.Pen = new Pen(new SolidBrush(Color.FromArgb(obj_options.axis_color)), 1);
			// Draws an unfilled 6 by 6 arrowhead at the end of each axis line.
			simple_chart.HorizontalAxis.Pen.CustomEndCap = new System.Drawing.Drawing2D.AdjustableArrowCap(6, 6, false);
			simple_chart.VerticalLeftAxis.Pen.CustomEndCap = new System.Drawing.Drawing2D.AdjustableArrowCap(6, 6, false);
			simple_chart.GraphType = obj_options.graph_type;
			simple_chart.AutoTickFrequencyNumberOfTicks = obj_options.number_of_ticks;

			plot_info_list_down.GraphBrush = new SolidBrush(Color.FromArgb(obj_options.download_color));
			plot_info_list_up.GraphBrush = new SolidBrush(Color.FromArgb(obj_options.upload_color));

			simple_chart.AutoRedraw = true;
		}

		public void UpdateValue(float download, float upload)
		{
			// Values are rounded to one decimal for the title, so UpdateValue(12.34f, 3.96f) shows
			// "12.3/4 kbs".
			this.Text = "SpeedTouch Speed Monitor " + Math.Round(download, 1) + "/" + Math.Round(upload, 1) + " kbs";
			simple_chart.AutoRedraw = false;
			plot_info_list_down.AddPlot(download);
			// Upload is added negated, which puts it on the opposite sign to download.
			plot_info_list_up.AddPlot(-upload);
			simple_chart.AutoRedraw = true;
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
			this.simple_chart = new Tools.GUI.Components.SimpleChart.CSimpleChart();
			this.SuspendLayout();
			// 
			// simple_chart
			// 
			this.simple_chart.AutoRedraw = true;
			this.simple_chart.AutoSize = true;
			this.simple_chart.AutoSizeIncreaseOnly = true;
			this.simple_chart.AutoTickFrequency = false;
			this.simple_chart.AutoTickFrequencyNumberOfTicks = 8;
			this.simple_chart.BarType = Tools.GUI.Components.SimpleChart.CSimpleChart.BAR_TYPE.SPLITTED;
			this.simple_chart.GraphType = Tools.GUI.Components.SimpleChart.CSimpleChart.GRAPH_TYPE.BAR;
			this.simple_chart.LabelsFont = new System.Drawing.Font("Arial", 10F);
			this.simple_chart.LegendFont = new System.Drawing.Font("Arial", 10F);
			this.simple_chart.LegendPosition = Tools.Drawing.CDrawString.TEXT_POSITION.OUTSIDE_TOP_RIGHT;
			this.simple_chart.Location = new System.Drawing.Point(0, 0);
			this.simple_chart.MaxValue = 50;
			this.simple_chart.MinValue = 0;
			this.simple_chart.Name = "simple_chart";
			this.simple_chart.ShowHorizontalGrid = false;
			this.simple_chart.ShowLegend = true;
			this.simple_chart.ShowPlotsLabel = true;
			this.simple_chart.ShowVerticalLeftAxisValues = true;
			this.simple_chart.ShowVerticalRightAxisValues = false;
			this.simple_chart.Size = new System.Drawing.Size(288, 78);
			this.simple_chart.SpaceBetweenPlots = 50;
			this.simple_chart.TabIndex = 0;
			this.simple_chart.VerticalAxisNegativeValueSeemPositive = false;
			this.simple_chart.VerticalAxisTickFrequency = 2F;
			this.simple_chart.VerticalLeftAxisValuesAngle = 0;
			this.simple_chart.VerticalRightAxisValuesAngle = 0;
			// 
			// FormDisplay
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(288, 78);
			this.Controls.Add(this.simple_chart);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Name = "FormDisplay";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "SpeedTouch Speed Monitor";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.FormDisplay_Closing);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The flag is set before base.WndProc runs, so the Closing event raised while the session
		/// ends is not cancelled.
		/// </summary>
		protected override void WndProc(ref System.Windows.Forms.Message uMsg)
		{
			switch(uMsg.Msg)
			{
			case WM_QUERYENDSESSION: // Let the session end close the window :
				force_close = true;
				break;
			}
			base.WndProc(ref uMsg);         
		}

		/// <summary>
		/// Declared with new, so it only takes effect when called through a FormDisplay reference;
		/// calling Close through a Form reference skips setting the flag and only hides the window.
		/// </summary>
		public new void Close()
		{
			force_close = true;
			((Form)this).Close();
		}

		/// <summary>
		/// This also covers the title-bar close button, which therefore only hides the display.
		/// </summary>
		private void FormDisplay_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if(force_close == false)
			{
				e.Cancel = true;
				this.Hide();
			}
		}
	}
}
