/*
 * The front end's part, through the library's classes: checks a product key, applies a preset,
 * prints the benchmark definition XML, scores the runner's results and saves the result package.
 * Usage: mono UiCoreExample.exe <entry|performance|extreme|custom> <product key> <runner results file> <output file>
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Minotec.BenchmarkUtility;
using UiCore.Code;

namespace UiCoreExample
{
    public static class Program
    {
        /// <summary>
        /// Runs the steps in a fixed order on one preset: key check, printed benchmark definition,
        /// scoring, saved package and formatted result. Returns 2 for a wrong argument count and 0
        /// at the end; other failures, such as a missing results file, surface as exceptions
        /// instead of an exit code.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.Error.WriteLine("Usage: UiCoreExample.exe <entry|performance|extreme|custom> <product key> <runner results file> <output file>");
                return 2;
            }
            // Matching ignores case, so "Extreme" and "extreme" both select Preset.Enum.Extreme; a
            // name outside the enum makes Enum.Parse throw ArgumentException.
            var preset = new Preset((Preset.Enum)Enum.Parse(typeof(Preset.Enum), args[0], true));

            var features = new FeatureManager();
            features.ValidateKeyOffline(args[1]);
            Console.WriteLine("Edition: \"" + features.GetFeatureValue("Edition") + "\"");

            var settings = new Settings();
            settings.forcePreset(preset);
            // Selects the demo and all six game tests, the selection for which
            // BenchmarkXmlBuilderTests expects seven sets.
            var selection = new TestSelection { Demo = true, GameTest1 = true, GameTest2 = true, GameTest3 = true, GameTest4 = true, GameTest5 = true, GameTest6 = true };
            // XmlDocument.Save writes no trailing newline, hence the WriteLine after it.
            new BenchmarkXmlBuilder().BuildBenchmarkXml(settings, selection).Save(Console.Out);
            Console.WriteLine();

            var result = new ResultXmlBuilder();
            result.AddBenchmarkRunResults(File.ReadAllText(args[2]));
            result.Calculate3DMarkScore(preset);
            var systemInfo = new MachineInfo();
            // The product key is passed again here; ResultTests reads it back as the upgrade_key
            // info.
            result.AddApplicationInfo("1.0.0", AppDomain.CurrentDomain.BaseDirectory, args[1], preset, systemInfo);

            var manager = new ResultManager("1.0.0", "1.0");
            manager.BuildResult(result.Xml, systemInfo);
            manager.Save(args[3]);
            Console.WriteLine("Score: " + manager.OffLineResult);
            Console.WriteLine("CPU: " + manager.OffLineCpuInfo);
            Console.WriteLine("GPU: " + manager.OffLineGpuInfo);
            Console.WriteLine("Finished: " + manager.OffLineTime);

            var formatter = new ResultFormatter();
            formatter.Format(result.Xml);
            formatter.Xml.Save(Console.Out);
            Console.WriteLine();
            return 0;
        }
    }

    // This machine's processor and the graphics device's feature level.
    internal class MachineInfo : ISystemInfo
    {
        public string GetXML()
        {
            // On Linux the processor name is the trimmed text after the colon of the first "model
            // name" line, so "model name : Example CPU" gives "Example CPU"; elsewhere
            // PROCESSOR_IDENTIFIER is used, and either source can yield null.
            string cpu = File.Exists("/proc/cpuinfo")
                ? File.ReadLines("/proc/cpuinfo").Where(line => line.StartsWith("model name")).Select(line => line.Split(':')[1].Trim()).FirstOrDefault()
                : Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER");
            // A null processor name becomes "unknown", and the gpu element holds the feature level
            // rather than a device name.
            return new XElement("system_info",
                new XElement("cpu", cpu ?? "unknown"),
                new XElement("gpu", "Direct3D feature level " + GraphicsDeviceCaps.Instance.DxFeatureLevel)).ToString();
        }
    }
}
