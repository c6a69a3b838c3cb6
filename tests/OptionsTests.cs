/*
 * Checks two round trips that need no window: FormLog's login encoding, and ClassOptions saved to
 * a file and loaded back. Tests in the assembly run one at a time, since the UI tests share one
 * options file and one UI thread.
 */
using System.IO;
using System.Reflection;
using SpeedTouch_Speed_Monitor;
using Tools.GUI.Components.SimpleChart;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class OptionsTests
{
	[Fact]
	public void encode_gives_hexa_and_decode_gives_the_login_back()
	{
		// The expected text is fixed here, and decoding the encoded login must give back the
		// input.
		Assert.Equal("616361", FormLog.encode("abc"));
		Assert.Equal("abc", FormLog.decode(FormLog.encode("abc")));
	}

	[Fact]
	public void saved_options_load_back_the_same()
	{
		ClassOptions options = new ClassOptions();
		options.speed_touch_ip = "127.0.0.1";
		options.speed_touch_port = 2323;
		options.available_interfaces = new string[] {"loop", "Internet"};
		options.graph_type = CSimpleChart.GRAPH_TYPE.FILLED_LINE;
		options.opacity = 0.4;
		options.display_width = 400;
		string filename = Path.GetTempFileName();
		Assert.True(options.save(filename));
		ClassOptions loaded = ClassOptions.load(filename);
		File.Delete(filename);
		// Every public field is compared by reflection, so a field added to ClassOptions is
		// covered without changing this test.
		foreach (FieldInfo field in typeof(ClassOptions).GetFields())
			Assert.Equal(field.GetValue(options), field.GetValue(loaded));
	}
}
