/*
 * Builds the benchmark result XML step by step in one XmlDocument. The constructor writes the XML
 * declaration, then AddBenchmarkRunResults appends the raw run output as the root.
 * Calculate3DMarkScore reads per-test primary results from that root and appends a results block
 * of four scores. AddApplicationInfo passes the whole document through the application info
 * builder and reloads it from that output. ResultXmlAsString and Save then serialize the final
 * document. Every step edits m_xml in place, so a step run too early sees less data.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Minotec.BenchmarkUtility;

namespace UiCore.Code
{
    public class ResultXmlBuilder
    {
        private XmlDocument m_xml;

        public ResultXmlBuilder()
        {
            // The Preset property defaults to Custom; Calculate3DMarkScore and AddApplicationInfo
            // take their preset as a parameter rather than reading this property.
            Preset = new Preset(Preset.Enum.Custom);

            m_xml = new XmlDocument();
            m_xml.AppendChild(m_xml.CreateXmlDeclaration("1.0", "utf-8", null));
        }

        public XmlDocument Xml { get { return m_xml; } }

        public Preset Preset { get; set; }

        public void AddBenchmarkRunResults(string results)
        {
            XmlDocumentFragment benchmarkRunResults = m_xml.CreateDocumentFragment();
            // The string is parsed as markup. An XmlDocument holds only one root element, so this
            // runs once with the run output's single root, which later steps expect to be named
            // benchmark.
            benchmarkRunResults.InnerXml = results;
            m_xml.AppendChild(benchmarkRunResults);
        }

        public void Calculate3DMarkScore(Preset preset)
        {
            float gameTest1 = ExtractTestResult(Id.GameTest1);
            float gameTest2 = ExtractTestResult(Id.GameTest2);
            float gameTest3 = ExtractTestResult(Id.GameTest3);
            float gameTest4 = ExtractTestResult(Id.GameTest4);
            float physicsTest = ExtractTestResult(Id.GameTest5);
            float combinedTest = ExtractTestResult(Id.GameTest6);

            var node = m_xml.CreateElement("results");
            // The graphics score is a harmonic-mean style score: with four tests at 50 each, 920 /
            // (4/50) = 11500. A missing test reads 0, 1/0f is infinity, and the graphics score
            // truncates to 0.
            int graphicsScore = (int) (920 / (1 / gameTest1 + 1 / gameTest2 + 1 / gameTest3 + 1 / gameTest4));
            // Physics and combined scale linearly: a physics result of 20 gives 6300 and a
            // combined result of 25 gives 5375.
            int physicsScore = (int) (315 * physicsTest);
            int combinedScore = (int) (215 * combinedTest);
            int overallScore = 0;
            string scoreChar = "";

            float w1 = 0.0f;
            float w2 = 0.0f; 
            float w3 = 0.0f;
            string validity_note = "No preset";

            // Each standard preset sets a letter prefix and three weights that sum to 1. Custom
            // keeps the empty prefix, zero weights and the No preset status.
            switch (preset.Enumeration())
            {
                case Preset.Enum.Entry:
                    scoreChar = "E";
                    w1 = 0.7f;
                    w2 = 0.2f;
                    w3 = 0.1f;
                    validity_note = "OK";
                    break;
                case Preset.Enum.Performance:
                    scoreChar = "P";
                    w1 = 0.75f;
                    w2 = 0.15f;
                    w3 = 0.1f;
                    validity_note = "OK";
                    break;
                case Preset.Enum.Extreme:
                    scoreChar = "X";
                    w1 = 0.8f;
                    w2 = 0.1f;
                    w3 = 0.1f;
                    validity_note = "OK";
                    break;
                case Preset.Enum.Custom:
                    break;
            }
            if (preset.Enumeration() != Preset.Enum.Custom)
                overallScore = (int) ((w1+w2+w3) / (w1 / graphicsScore + w2 / physicsScore + w3 / combinedScore));

            // The overall score's status is OK or No preset, while the three sub-scores always
            // report ok.
            string scoreNode = "";
            scoreNode += "<result>\n";
            scoreNode += "    <name>3DMarkScore</name>\n";
            scoreNode += "    <value unit=\"\">" + scoreChar + overallScore + "</value>\n";
            scoreNode += "    <status>" + validity_note + "</status>\n";
            scoreNode += "</result>\n";

            XmlDocumentFragment scoreNodeFragment = m_xml.CreateDocumentFragment();
            scoreNodeFragment.InnerXml = scoreNode;
            node.AppendChild(scoreNodeFragment);

            string graphicsScoreNode = "";
            graphicsScoreNode += "<result>\n";
            graphicsScoreNode += "    <name>GraphicsScore</name>\n";
            graphicsScoreNode += "    <value unit=\"\">" + graphicsScore + "</value>\n";
            graphicsScoreNode += "    <status>ok</status>\n";
            graphicsScoreNode += "</result>\n";
            XmlDocumentFragment graphicsScoreNodeFragment = m_xml.CreateDocumentFragment();
            graphicsScoreNodeFragment.InnerXml = graphicsScoreNode;
            node.AppendChild(graphicsScoreNodeFragment);

            string physicsScoreNode = "";
            physicsScoreNode += "<result>\n";
            physicsScoreNode += "    <name>PhysicsScore</name>\n";
            physicsScoreNode += "    <value unit=\"\">" + physicsScore + "</value>\n";
            physicsScoreNode += "    <status>ok</status>\n";
            physicsScoreNode += "</result>\n";
            XmlDocumentFragment physicsScoreNodeFragment = m_xml.CreateDocumentFragment();
            physicsScoreNodeFragment.InnerXml = physicsScoreNode;
            node.AppendChild(physicsScoreNodeFragment);

            string combinedScoreNode = "";
            combinedScoreNode += "<result>\n";
            combinedScoreNode += "    <name>CombinedScore</name>\n";
            combinedScoreNode += "    <value unit=\"\">" + combinedScore + "</value>\n";
            combinedScoreNode += "    <status>ok</status>\n";
            combinedScoreNode += "</result>\n";
            XmlDocumentFragment combinedScoreNodeFragment = m_xml.CreateDocumentFragment();
            combinedScoreNodeFragment.InnerXml = combinedScoreNode;
            node.AppendChild(combinedScoreNodeFragment);

            // Requires a root element named benchmark; otherwise SelectSingleNode returns null and
            // the append fails.
            m_xml.SelectSingleNode("/benchmark").AppendChild(node);
        }

        public void AddApplicationInfo(string applicationVersion, string binaryPath, string productKey, Preset preset, ISystemInfo systemInfo)
        {
            IApplicationInfoBuilder builder = BenchmarkUtilityFactory.CreateApplicationInfoBuilder();
            // The document is serialized to text and parsed into an XElement because the builder
            // works with LINQ to XML, not XmlDocument.
            var stringWriter = new StringWriter();
            m_xml.WriteTo(new XmlTextWriter(stringWriter));
            builder.SetBenchmarkXml(XElement.Parse(stringWriter.ToString()));

            builder.AddInfo(ApplicationInfoName.ApplicationName, "3DMark 11");
            builder.AddInfo(ApplicationInfoName.ApplicationVersion, applicationVersion);
            builder.AddInfo(ApplicationInfoName.UpgradeKey, productKey);
            builder.AddSystemInfo(systemInfo);
            builder.AddTimeInfo(ApplicationInfoName.BenchmarkFinishTime, DateTime.Now);

            // Every listed binary is registered with the same directory path.
            builder.AddFile("3DMark11.exe", binaryPath);
            builder.AddFile("3DMark11Cmd.exe", binaryPath);
            builder.AddFile("UiCore.dll", binaryPath);
            builder.AddFile("BenchmarkUtility.dll", binaryPath);
            builder.AddFile("3DMark11Workload1.exe", binaryPath);
            builder.AddFile("3DMark11Workload2.exe", binaryPath);

            // The preset parameter is recorded here, not the Preset property.
            builder.AddInfo("preset", preset.TextValue());

            // LoadXml replaces the whole document with the builder's output, so only what the
            // builder carries back survives.
            m_xml.LoadXml(builder.GetBenchmarkXml().ToString());
        }

        public string ResultXmlAsString()
        {
            var sw = new StringWriter();
            m_xml.Save(sw);
            // U+FEFF is prepended as a byte order mark character ahead of the serialized text.
            return "\xFEFF" + sw.ToString();
        }

        public void Save(string filename)
        {
            m_xml.Save(filename);
        }

        private float ExtractTestResult(string testName)
        {
            // Matches the first set whose name child equals testName and takes the first
            // primary_result under it. A missing node yields 0, which Calculate3DMarkScore turns
            // into a 0 score as traced there.
            var node = m_xml.SelectSingleNode("//set[name=\""+testName+"\"]/workloads/workload/results/result/primary_result") as XmlElement;
            if (node == null) return 0;
            // The value is parsed with US English number format, so a value like 45.5 reads the
            // same whatever the machine culture.
            return Single.Parse(node.InnerXml, CultureInfo.GetCultureInfo("en-us").NumberFormat);
        }
    }
}
