/*
 * Checks the benchmark definition XML that BenchmarkXmlBuilder builds from Settings and a
 * TestSelection. The first test pins the full ordered settings list and one workload set for each
 * selected test; the second checks when the loop setting is written. Both read the document
 * through XPath, and the private Settings helper flattens a settings node into name=value strings
 * so that whole lists can be compared in order.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Xml;
using UiCore.Code;
using Xunit;

namespace UiCore.Tests
{
    public class BenchmarkXmlBuilderTests
    {
        [Fact]
        public void BuildsSettingsInOrderAndOneSetPerSelectedTest()
        {
            var settings = new Settings { VolumetricSampleCount = 0.75f, FixedFps = 29.97, FrameOutputFileName = "frames/<n>.png" };
            var selection = new TestSelection { Demo = true, GameTest1 = true, GameTest2 = true, GameTest3 = true, GameTest4 = true, GameTest5 = true, GameTest6 = true };
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // German uses a comma as its decimal separator, so the expected "0.75" and "29.97"
            // show that numbers are written culture-invariantly. Restoring the culture in finally
            // keeps a failing build from leaving later tests on German.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            XmlDocument xml;
            try
            {
                xml = new BenchmarkXmlBuilder().BuildBenchmarkXml(settings, selection);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            Assert.Equal("3DMark11", xml.SelectSingleNode("/benchmark/name").InnerText);
            // Apart from the three values set above, these are the values a fresh Settings is
            // expected to produce, compared in document order.
            Assert.Equal(new[]
            {
                "edition=basic", "screen_width=1280", "screen_height=720", "msaa_sample_count=1",
                "texture_filtering_mode=trilinear", "max_af_anisotropy=16", "global_tessellation_factor=1",
                "max_tessellation_factor=10", "max_shadow_map_size=2048", "shadow_cascade_count=1",
                "surface_shadow_sample_count=16", "volumetric_sample_count=0.75", "ambient_occlusion_direction_count=5",
                "ambient_occlusion_step_count=4", "depth_of_field_quality=1", "enable_frame_output=0",
                "frame_output_file_name=frames/<n>.png", "frame_output_sequence_begin=0", "frame_output_sequence_end=0",
                "frame_output_fixed_fps=29.97", "use_refrast=0", "enable_window_mode=1", "debug_d3d=0",
                "use_only_immediate_context=0", "enable_debug_log=0", "gpu_count=1", "disable_cpu_physics=0",
                "enable_vertical_sync=0", "enable_triple_buffering=0", "enable_wireframe=0", "color_saturation=1",
                "ipctimeout=-1", "enableonlinemessaging=0"
            }, Settings(xml.SelectSingleNode("/benchmark/settings")));
            // The file name contains angle brackets, and the test expects its value as a CDATA
            // section rather than escaped text.
            Assert.IsType<XmlCDataSection>(xml.SelectSingleNode("//setting[name='frame_output_file_name']/value").FirstChild);

            // Game tests 1 to 4 run on 3DMark11Workload1.exe, while tests 5 and 6 run on
            // 3DMark11Workload2.exe as PhysicsTest and CombinedTest; only the demo set has
            // enable_audio.
            Assert.Equal(new[]
            {
                "demo: bin=3DMark11Demo.exe config_path=configs/demo.xml enable_audio=1",
                "GraphicsTest1: bin=3DMark11Workload1.exe config_path=configs/gametest_1.xml",
                "GraphicsTest2: bin=3DMark11Workload1.exe config_path=configs/gametest_2.xml",
                "GraphicsTest3: bin=3DMark11Workload1.exe config_path=configs/gametest_3.xml",
                "GraphicsTest4: bin=3DMark11Workload1.exe config_path=configs/gametest_4.xml",
                "PhysicsTest: bin=3DMark11Workload2.exe config_path=configs/gametest_5.xml",
                "CombinedTest: bin=3DMark11Workload2.exe config_path=configs/gametest_6.xml"
            }, xml.SelectNodes("/benchmark/sets/set").Cast<XmlNode>().Select(set =>
                set["name"].InnerText + ": " + string.Join(" ", Settings(set.SelectSingleNode("workloads/workload/settings")))));
        }

        [Fact]
        public void WritesLoopOnlyWhenExactlyOneGameTestIsSelected()
        {
            Func<TestSelection, bool> hasLoop = selection => new BenchmarkXmlBuilder()
                .BuildBenchmarkXml(new Settings { Loop = true }, selection)
                .SelectSingleNode("//setting[name='loop' and value='1']") != null;

            // Loop is kept for one game test plus the demo but dropped for two game tests and for
            // the demo alone, so the demo does not count as a game test.
            Assert.True(hasLoop(new TestSelection { Demo = true, GameTest3 = true }));
            Assert.False(hasLoop(new TestSelection { GameTest3 = true, GameTest6 = true }));
            Assert.False(hasLoop(new TestSelection { Demo = true }));
        }

        /// <summary>
        /// Reads the first name and value children of each direct setting child; a setting lacking
        /// either throws NullReferenceException.
        /// </summary>
        private static string[] Settings(XmlNode settings)
        {
            return settings.SelectNodes("setting").Cast<XmlNode>()
                .Select(setting => setting["name"].InnerText + "=" + setting["value"].InnerText).ToArray();
        }
    }
}
