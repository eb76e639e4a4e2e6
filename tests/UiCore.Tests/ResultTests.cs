/*
 * Checks scoring, application info, the result package and formatting through the TestData
 * helpers. A score carries the preset's letter before the number, Custom gives 0 with status "No
 * preset", and a missing test counts as zero. The package must survive Save and Load, and
 * ResultFormatter wraps each result in an export entry with an optional file name.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using UiCore.Code;
using Xunit;

namespace UiCore.Tests
{
    public class ResultTests
    {
        [Theory]
        [InlineData(Preset.Enum.Entry, "E2870")]
        [InlineData(Preset.Enum.Performance, "P2890")]
        [InlineData(Preset.Enum.Extreme, "X2910")]
        public void ScoresRunnerResultsWithThePresetsLetter(Preset.Enum preset, string score)
        {
            XmlDocument xml = TestData.ScoredResult(preset).Xml;

            Assert.Equal(score, TestData.Value(xml, "result", "3DMarkScore"));
            Assert.Equal("OK", xml.SelectSingleNode("//result[name='3DMarkScore']/status").InnerText);
            // The part scores are the same under the three presets; only the overall score changes
            // with the preset.
            Assert.Equal("3925 3307 913", string.Join(" ", TestData.Value(xml, "result", "GraphicsScore"),
                TestData.Value(xml, "result", "PhysicsScore"), TestData.Value(xml, "result", "CombinedScore")));
        }

        [Fact]
        public void CustomPresetGivesNoOverallScore()
        {
            ResultXmlBuilder builder = TestData.ScoredResult(Preset.Enum.Custom);
            string file = Path.Combine(TestData.TempFolder(), "result.xml");
            builder.Save(file);
            var saved = new XmlDocument();
            saved.Load(file);

            Assert.Equal("0", TestData.Value(saved, "result", "3DMarkScore"));
            Assert.Equal("No preset", saved.SelectSingleNode("//result[name='3DMarkScore']/status").InnerText);
            Assert.Equal("3925", TestData.Value(saved, "result", "GraphicsScore"));
            // The string form is expected to begin with a byte order mark, U+FEFF, before the XML
            // declaration.
            Assert.StartsWith("\uFEFF<?xml", builder.ResultXmlAsString());
        }

        [Fact]
        public void MissingTestCountsAsZero()
        {
            // Leaves out the ninth and tenth of TestData.AllTests: Take(8) keeps the first eight,
            // and Skip(10) resumes after the tenth.
            XmlDocument xml = TestData.ScoredResult(Preset.Enum.Performance, TestData.AllTests.Take(8).Concat(TestData.AllTests.Skip(10)).ToArray()).Xml;

            // With those tests gone, the physics score is 0 while the graphics score stays 3925,
            // and the overall score falls to P0.
            Assert.Equal("0", TestData.Value(xml, "result", "PhysicsScore"));
            Assert.Equal("3925", TestData.Value(xml, "result", "GraphicsScore"));
            Assert.Equal("P0", TestData.Value(xml, "result", "3DMarkScore"));
        }

        [Fact]
        public void AddsApplicationInfoFilesAndPreset()
        {
            string folder = TestData.TempFolder();
            File.WriteAllText(Path.Combine(folder, "UiCore.dll"), "library");
            // The finish time must fall between one second before the build and the moment after
            // it.
            DateTime before = DateTime.Now.AddSeconds(-1);
            XmlDocument xml = TestData.ResultWithApplicationInfo(folder).Xml;

            Assert.Equal("P2890", TestData.Value(xml, "result", "3DMarkScore"));
            Assert.Equal("3DMark 11|1.0.1|3D11-PRO-44444-44444-44444-44444-44444|Test CPU|Test GPU|performance",
                string.Join("|", new[] { "application_name", "application_version", "upgrade_key", "system_cpu", "system_gpu", "preset" }
                    .Select(name => TestData.Value(xml, "info", name))));
            // RoundtripKind honours the time zone part written with the time.
            DateTime finished = DateTime.Parse(TestData.Value(xml, "info", "benchmark_finish_time"), null, DateTimeStyles.RoundtripKind);
            Assert.InRange(finished, before, DateTime.Now);

            var files = xml.SelectNodes("//file").Cast<XmlNode>().ToDictionary(file => file["name"].InnerText, file => file["hash"].InnerText);
            // Only UiCore.dll is created in the folder, so it is the one file expected to have a
            // hash; a file missing from the folder, such as 3DMark11.exe, is listed with an empty
            // hash.
            Assert.Equal(new[] { "3DMark11.exe", "3DMark11Cmd.exe", "UiCore.dll", "BenchmarkUtility.dll", "3DMark11Workload1.exe", "3DMark11Workload2.exe" }, files.Keys);
            Assert.NotEmpty(files["UiCore.dll"]);
            Assert.Equal("", files["3DMark11.exe"]);
        }

        [Fact]
        public void BuildsSavesLoadsAndClearsAResultPackage()
        {
            ResultManager manager = TestData.BuiltResultManager();
            Assert.Equal("P2890|Test CPU|Test GPU", manager.OffLineResult + "|" + manager.OffLineCpuInfo + "|" + manager.OffLineGpuInfo);
            // OffLineTime is parsed with the current culture and must be at most a minute old.
            Assert.InRange(DateTime.Now - DateTime.Parse(manager.OffLineTime), TimeSpan.Zero, TimeSpan.FromMinutes(1));
            Assert.Equal(TestSystemInfo.Xml, manager.SystemInfo);

            string file = Path.Combine(TestData.TempFolder(), "default.3dmark-11-result");
            manager.Save(file);
            var loaded = new ResultManager("1.0.1", "4.0");
            loaded.Load(file);
            Assert.Equal(manager.Result, loaded.Result);
            Assert.Equal(manager.SystemInfo, loaded.SystemInfo);
            // The loaded manager must produce the same offline fields from the file alone, without
            // building anything.
            Assert.Equal(manager.OffLineResult + manager.OffLineCpuInfo + manager.OffLineGpuInfo + manager.OffLineTime,
                loaded.OffLineResult + loaded.OffLineCpuInfo + loaded.OffLineGpuInfo + loaded.OffLineTime);

            manager.Clear();
            Assert.Null(manager.Result);
            Assert.Null(manager.SystemInfo);
        }

        [Fact]
        public void FormatsOneResult()
        {
            var formatter = new ResultFormatter();
            formatter.Format(TestData.ScoredResult(Preset.Enum.Entry).Xml);

            XmlNode entry = formatter.Xml.SelectSingleNode("/export/entry");
            Assert.Equal(1, formatter.Xml.SelectNodes("/export/entry").Count);
            Assert.Equal("E2870", TestData.Value(entry, "result", "3DMarkScore"));
            Assert.Null(entry["file"]);
        }

        [Fact]
        public void FormatsSeveralResults()
        {
            var formatter = new ResultFormatter();
            formatter.Format(new[] { TestData.ScoredResult(Preset.Enum.Entry).Xml, TestData.ScoredResult(Preset.Enum.Extreme).Xml });

            // Entries keep the order of the input array.
            Assert.Equal(new[] { "E2870", "X2910" }, formatter.Xml.SelectNodes("/export/entry/benchmark/results/result[name='3DMarkScore']/value")
                .Cast<XmlNode>().Select(value => value.InnerText));
            Assert.Empty(formatter.Xml.SelectNodes("//file").Cast<XmlNode>());
        }

        [Fact]
        public void FormatsSeveralResultsWithTheirFileNames()
        {
            var formatter = new ResultFormatter();
            formatter.Format(new[] { TestData.ScoredResult(Preset.Enum.Entry).Xml, TestData.ScoredResult(Preset.Enum.Extreme).Xml },
                new[] { "entry.xml", "extreme.xml" });

            // File names pair with results by position.
            Assert.Equal(new[] { "entry.xml E2870", "extreme.xml X2910" }, formatter.Xml.SelectNodes("/export/entry").Cast<XmlNode>()
                .Select(entry => entry["file"].InnerText + " " + TestData.Value(entry, "result", "3DMarkScore")));
        }
    }
}
