// Stand-in for the outside Tools.GUI.Components.SimpleChart chart: the members that src/ sets or
// calls, written from their callers, drawing plainly (range, axes, ticks, grid, bars or lines).
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Tools.Drawing;

namespace Tools.GUI.Components.SimpleChart
{
	public class CAxisLabel
	{
		internal CSimpleChart chart;
		private Font font = new Font("Arial", 7f);
		private string label = "";
		private Brush brush = Brushes.White;
		public CDrawString.TEXT_POSITION PositionRelativeToControl { get; set; }
		public Font Font { get { return font; } set { font = value; chart.changed(); } }
		public string Label { get { return label; } set { label = value; chart.changed(); } }
		public Brush Brush { get { return brush; } set { brush = value; chart.changed(); } }
	}

	public class CAxis
	{
		internal CSimpleChart chart;
		private Pen pen = new Pen(Color.White, 1);
		public CAxisLabel Label = new CAxisLabel();
		public Pen Pen { get { return pen; } set { pen = value; chart.changed(); } }
	}

	public class CPlotInfoList
	{
		internal CSimpleChart chart;
		private ArrayList values = new ArrayList();
		private Brush graph_brush = Brushes.Green;
		/// <summary> How many of the last values are kept; 0 keeps them all. </summary>
		public int FixedLength { get; set; }
		public Brush GraphBrush { get { return graph_brush; } set { graph_brush = value; chart.changed(); } }

		public void AddPlot(float value)
		{
			lock (values)
			{
				values.Add(value);
				while (FixedLength > 0 && values.Count > FixedLength)
					values.RemoveAt(0);
			}
			chart.changed();
		}

		public void Clear()
		{
			lock (values)
				values.Clear();
			chart.changed();
		}

		internal float[] get_values()
		{
			lock (values)
				return (float[]) values.ToArray(typeof(float));
		}
	}

	public class CSimpleChart : UserControl
	{
		public enum GRAPH_TYPE { BAR, LINE, FILLED_LINE }
		public enum BAR_TYPE { SPLITTED, MIXED }

		private ArrayList plot_info_lists = new ArrayList();
		private bool auto_redraw = true, auto_size = false, auto_size_increase_only = false, auto_tick_frequency = false;
		private bool show_horizontal_grid = false, vertical_axis_negative_value_seem_positive = false;
		private int auto_tick_frequency_number_of_ticks = 4;
		private float min_value = 0, max_value = 50, vertical_axis_tick_frequency = 2;
		private GRAPH_TYPE graph_type = GRAPH_TYPE.BAR;
		private Pen horizontal_grid_pen = new Pen(Color.Gray, 1);
		private Font labels_font = new Font("Arial", 7f);
		public CAxis HorizontalAxis = new CAxis();
		public CAxis VerticalLeftAxis = new CAxis();

		public BAR_TYPE BarType { get; set; }
		public Font LegendFont { get; set; }
		public CDrawString.TEXT_POSITION LegendPosition { get; set; }
		public bool ShowLegend { get; set; }
		public bool ShowPlotsLabel { get; set; }
		public bool ShowVerticalLeftAxisValues { get; set; }
		public bool ShowVerticalRightAxisValues { get; set; }
		public int SpaceBetweenPlots { get; set; }
		public int VerticalLeftAxisValuesAngle { get; set; }
		public int VerticalRightAxisValuesAngle { get; set; }

		public bool AutoRedraw { get { return auto_redraw; } set { set(ref auto_redraw, value); } }
		public new bool AutoSize { get { return auto_size; } set { set(ref auto_size, value); } }
		public bool AutoSizeIncreaseOnly { get { return auto_size_increase_only; } set { set(ref auto_size_increase_only, value); } }
		public bool AutoTickFrequency { get { return auto_tick_frequency; } set { set(ref auto_tick_frequency, value); } }
		public int AutoTickFrequencyNumberOfTicks { get { return auto_tick_frequency_number_of_ticks; } set { set(ref auto_tick_frequency_number_of_ticks, value); } }
		public float MinValue { get { return min_value; } set { set(ref min_value, value); } }
		public float MaxValue { get { return max_value; } set { set(ref max_value, value); } }
		public float VerticalAxisTickFrequency { get { return vertical_axis_tick_frequency; } set { set(ref vertical_axis_tick_frequency, value); } }
		public bool VerticalAxisNegativeValueSeemPositive { get { return vertical_axis_negative_value_seem_positive; } set { set(ref vertical_axis_negative_value_seem_positive, value); } }
		public bool ShowHorizontalGrid { get { return show_horizontal_grid; } set { set(ref show_horizontal_grid, value); } }
		public GRAPH_TYPE GraphType { get { return graph_type; } set { set(ref graph_type, value); } }
		public Pen HorizontalGridPen { get { return horizontal_grid_pen; } set { set(ref horizontal_grid_pen, value); } }
		public Font LabelsFont { get { return labels_font; } set { set(ref labels_font, value); } }

		public CSimpleChart()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.DoubleBuffer | ControlStyles.ResizeRedraw, true);
			HorizontalAxis.chart = VerticalLeftAxis.chart = HorizontalAxis.Label.chart = VerticalLeftAxis.Label.chart = this;
		}

		public CPlotInfoList AddPlotInfoList()
		{
			CPlotInfoList list = new CPlotInfoList();
			list.chart = this;
			plot_info_lists.Add(list);
			return list;
		}

		/// <summary> Repaints now. </summary>
		public void Draw()
		{
			Refresh();
		}

		private void set<T>(ref T field, T value)
		{
			field = value;
			changed();
		}

		internal void changed()
		{
			if (auto_redraw)
				Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.Clear(BackColor);
			float[][] plots = new float[plot_info_lists.Count][];
			int slots = 1;
			float min = min_value, max = max_value;
			for (int i = 0; i < plots.Length; i++)
			{
				CPlotInfoList list = (CPlotInfoList) plot_info_lists[i];
				plots[i] = list.get_values();
				slots = Math.Max(slots, Math.Max(list.FixedLength, plots[i].Length));
				if (auto_size)
					foreach (float value in plots[i])
					{
						min = Math.Min(min, value);
						max = Math.Max(max, value);
					}
			}
			if (auto_size_increase_only)
			{
				min_value = min;
				max_value = max;
			}
			if (max <= min)
				max = min + 1;

			Rectangle area = Rectangle.FromLTRB(40, VerticalLeftAxis.Label.Font.Height + 2, Width - 8, Height - 4);
			if (area.Width <= 0 || area.Height <= 0)
				return;
			float scale = area.Height / (max - min);
			float zero = area.Bottom - (Math.Min(Math.Max(0, min), max) - min) * scale;

			// ticks, their values and the grid
			float step = auto_tick_frequency ? (max - min) / auto_tick_frequency_number_of_ticks : vertical_axis_tick_frequency;
			for (int k = 0; step > 0 && k <= (int) ((max - min) / step + 0.001f); k++)
			{
				float value = min + k * step;
				float y = area.Bottom - k * step * scale;
				if (show_horizontal_grid)
					g.DrawLine(horizontal_grid_pen, area.Left, y, area.Right, y);
				string text = Math.Round(vertical_axis_negative_value_seem_positive ? Math.Abs(value) : value, 1).ToString();
				SizeF size = g.MeasureString(text, labels_font);
				g.DrawString(text, labels_font, VerticalLeftAxis.Label.Brush, area.Left - 3 - size.Width, y - size.Height / 2);
			}

			// each list's values, the newest at the right
			float width = (float) area.Width / slots;
			for (int i = 0; i < plots.Length; i++)
			{
				float[] values = plots[i];
				Brush brush = ((CPlotInfoList) plot_info_lists[i]).GraphBrush;
				PointF[] points = new PointF[values.Length + 2];
				for (int j = 0; j < values.Length; j++)
				{
					float x = area.Right - (values.Length - j) * width;
					float y = area.Bottom - (values[j] - min) * scale;
					points[j + 1] = new PointF(x + width / 2, y);
					if (graph_type == GRAPH_TYPE.BAR)
						g.FillRectangle(brush, x + 1, Math.Min(y, zero), Math.Max(1, width - 2), Math.Abs(zero - y));
				}
				if (values.Length < 2 || graph_type == GRAPH_TYPE.BAR)
					continue;
				if (graph_type == GRAPH_TYPE.LINE)
				{
					PointF[] line = new PointF[values.Length];
					Array.Copy(points, 1, line, 0, values.Length);
					g.DrawLines(new Pen(brush, 2), line);
				}
				else
				{
					points[0] = new PointF(points[1].X, zero);
					points[values.Length + 1] = new PointF(points[values.Length].X, zero);
					g.FillPolygon(brush, points);
				}
			}

			// axes and the left axis label
			g.DrawLine(HorizontalAxis.Pen, area.Left, zero, area.Right, zero);
			g.DrawLine(VerticalLeftAxis.Pen, area.Left, area.Bottom, area.Left, 0);
			g.DrawString(VerticalLeftAxis.Label.Label, VerticalLeftAxis.Label.Font, VerticalLeftAxis.Label.Brush, area.Left + 4, 0);
		}
	}
}
