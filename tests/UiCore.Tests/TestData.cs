/*
 * Helpers build benchmark-runner result XML, pass it through ResultXmlBuilder and ResultManager,
 * and read values back out for assertions. RunnerResults makes the raw XML, ScoredResult scores it
 * for a preset, ResultWithApplicationInfo adds application details, and BuiltResultManager hands
 * that result to a new manager with a fixed system-info source.
 */
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Minotec.BenchmarkUtility;
using UiCore.Code;

namespace UiCore.Tests
{
    internal static class TestData
    {
        // Graphics 920 / (1/8 + 1/16 + 1/32 + 1/64) = 3925, physics 315 * 10.5 = 3307, combined 215 * 4.25 = 913.
        public static readonly string[] AllTests =
        {
            "GraphicsTest1", "8", "GraphicsTest2", "16", "GraphicsTest3", "32", "GraphicsTest4", "64",
            "PhysicsTest", "10.5", "CombinedTest", "4.25"
        };

        // Runner results as the runner writes them: one set per test, with the test's primary result.
        public static string RunnerResults(params string[] testsAndResults)
        {
            var sets = new XElement("sets");
            // Arguments alternate test name and primary result, so the loop steps by two. An odd
            // count throws IndexOutOfRangeException when it reads i + 1.
            for (int i = 0; i < testsAndResults.Length; i += 2)
            {
                sets.Add(new XElement("set", new XElement("name", testsAndResults[i]),
                    new XElement("workloads", new XElement("workload", new XElement("results",
                        new XElement("result", new XElement("primary_result", testsAndResults[i + 1])))))));
            }
            return new XElement("benchmark", new XElement("name", "3DMark11"), sets).ToString();
        }

        public static ResultXmlBuilder ScoredResult(Preset.Enum preset, params string[] testsAndResults)
        {
            var builder = new ResultXmlBuilder();
            // An empty argument list falls back to AllTests, so callers can score a complete run
            // without naming any tests.
            builder.AddBenchmarkRunResults(RunnerResults(testsAndResults.Length > 0 ? testsAndResults : AllTests));
            builder.Calculate3DMarkScore(new Preset(preset));
            return builder;
        }

        public static ResultXmlBuilder ResultWithApplicationInfo(string binaryFolder)
        {
            ResultXmlBuilder builder = ScoredResult(Preset.Enum.Performance);
            // The Performance preset here matches the one ScoredResult used for scoring above.
            builder.AddApplicationInfo("1.0.1", binaryFolder, "3D11-PRO-44444-44444-44444-44444-44444",
                new Preset(Preset.Enum.Performance), new TestSystemInfo());
            return builder;
        }

        public static ResultManager BuiltResultManager()
        {
            var manager = new ResultManager("1.0.1", "4.0");
            // Each call creates a new temporary folder for the binary-folder argument, then passes
            // the builder's Xml and a TestSystemInfo to BuildResult.
            manager.BuildResult(ResultWithApplicationInfo(TempFolder()).Xml, new TestSystemInfo());
            return manager;
        }

        public static string Value(XmlNode xml, string kind, string name)
        {
            // The XPath finds any descendant of the given element kind whose name child equals
            // name, then reads its value child. If nothing matches, SelectSingleNode returns null
            // and InnerText throws NullReferenceException.
            return xml.SelectSingleNode(".//" + kind + "[name='" + name + "']/value").InnerText;
        }

        public static string TempFolder()
        {
            // GetRandomFileName supplies a fresh name under the temp path, so separate calls
            // normally get separate folders.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }
    }

    internal class TestSystemInfo : ISystemInfo
    {
        /// <summary>
        /// Fixed XML with one cpu and one gpu element lets assertions compare system info against a
        /// known string.
        /// </summary>
        public const string Xml = "<system_info><cpu>Test CPU</cpu><gpu>Test GPU</gpu></system_info>";

        public string GetXML()
        {
            return Xml;
        }
    }
}
