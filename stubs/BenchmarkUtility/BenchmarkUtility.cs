/*
 * Small working replacement for the result library: the factory, XML conversion, the result
 * exporter and the application info builder. ResultPackage.cs holds the result package.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Linq;

namespace Minotec.BenchmarkUtility
{
    public static class BenchmarkUtilityFactory
    {
        public static IResultExporter CreateResultExporter()
        {
            return new ResultExporter();
        }

        public static IResultPackage CreateResultPackage()
        {
            return new ResultPackage();
        }

        public static IApplicationInfoBuilder CreateApplicationInfoBuilder()
        {
            return new ApplicationInfoBuilder();
        }
    }

    public static class XmlConversion
    {
        public static XElement ToXElement(XmlDocument document)
        {
            using (var reader = new XmlNodeReader(document))
                return XElement.Load(reader, LoadOptions.PreserveWhitespace);
        }

        public static XmlDocument ToXmlDocument(XElement element)
        {
            var document = new XmlDocument { PreserveWhitespace = true };
            using (var reader = element.CreateReader())
                document.Load(reader);
            return document;
        }
    }

    public enum ResultExporterDetailLevel
    {
        Full
    }

    public interface IResultExporter
    {
        XElement Export(XElement result, ResultExporterDetailLevel detailLevel);
        XElement Export(IEnumerable<XElement> results, IDictionary<XElement, string> fileNames, ResultExporterDetailLevel detailLevel);
    }

    internal class ResultExporter : IResultExporter
    {
        public XElement Export(XElement result, ResultExporterDetailLevel detailLevel)
        {
            return Export(new[] { result }, null, detailLevel);
        }

        // One entry per result, holding the whole result and, where the map gives one, its file name.
        public XElement Export(IEnumerable<XElement> results, IDictionary<XElement, string> fileNames, ResultExporterDetailLevel detailLevel)
        {
            var export = new XElement("export");
            foreach (XElement result in results)
            {
                var entry = new XElement("entry");
                string fileName;
                if (fileNames != null && fileNames.TryGetValue(result, out fileName))
                    entry.Add(new XElement("file", fileName));
                entry.Add(new XElement(result));
                export.Add(entry);
            }
            return export;
        }
    }

    public static class ApplicationInfoName
    {
        public const string ApplicationName = "application_name";
        public const string ApplicationVersion = "application_version";
        public const string UpgradeKey = "upgrade_key";
        public const string BenchmarkFinishTime = "benchmark_finish_time";
    }

    // Handed in by the library's caller.
    public interface ISystemInfo
    {
        string GetXML();
    }

    public interface IApplicationInfoBuilder
    {
        void SetBenchmarkXml(XElement benchmarkXml);
        void AddInfo(string name, string value);
        void AddTimeInfo(string name, DateTime time);
        void AddSystemInfo(ISystemInfo systemInfo);
        void AddFile(string fileName, string folder);
        XElement GetBenchmarkXml();
    }

    internal class ApplicationInfoBuilder : IApplicationInfoBuilder
    {
        private XElement m_benchmarkXml;
        private readonly List<XElement> m_infos = new List<XElement>();
        private readonly XElement m_files = new XElement("files");

        public void SetBenchmarkXml(XElement benchmarkXml)
        {
            m_benchmarkXml = benchmarkXml;
        }

        public void AddInfo(string name, string value)
        {
            m_infos.Add(new XElement("info", new XElement("name", name), new XElement("value", value)));
        }

        public void AddTimeInfo(string name, DateTime time)
        {
            AddInfo(name, time.ToString("o"));
        }

        public void AddSystemInfo(ISystemInfo systemInfo)
        {
            foreach (XElement element in XElement.Parse(systemInfo.GetXML()).Elements())
                AddInfo("system_" + element.Name.LocalName, element.Value);
        }

        public void AddFile(string fileName, string folder)
        {
            string path = Path.Combine(folder, fileName);
            string hash = "";
            if (File.Exists(path))
            {
                using (var sha1 = SHA1.Create())
                    hash = Convert.ToBase64String(sha1.ComputeHash(File.ReadAllBytes(path)));
            }
            m_files.Add(new XElement("file", new XElement("name", fileName), new XElement("hash", hash)));
        }

        public XElement GetBenchmarkXml()
        {
            var benchmarkXml = new XElement(m_benchmarkXml);
            benchmarkXml.Add(m_infos.Select(info => new XElement(info)));
            benchmarkXml.Add(new XElement(m_files));
            return benchmarkXml;
        }
    }
}
