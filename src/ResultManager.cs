/*
 * Wraps a result package from BenchmarkUtilityFactory to fill, load, save and upload a benchmark
 * result, and keeps a few display values taken from the result XML. The constructor and Clear both
 * run InitializeExporter, so the package carries the product id, version strings and three server
 * addresses. BuildResult and Load fill the package, then ExtractOffLineInfo parses the result to
 * refresh the OffLine properties, which stay null until one of them runs. The four public Post
 * methods pick a server and an optional file and funnel into one private method that blocks until
 * the upload ends. The static dialog helpers only return chosen paths.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml;
using Minotec.BenchmarkUtility;
using Microsoft.Win32;

namespace UiCore.Code
{
    public class ResultManager
    {
        /// <summary>
        /// This single package is shared by every member; Result and SystemInfo read straight from
        /// it.
        /// </summary>
        private IResultPackage m_ResultPackage;
        private string m_ProductVersion;
        private string m_SystemInfoVersion;

        public string Result { get { return m_ResultPackage.Result; } }
        public string SystemInfo { get { return m_ResultPackage.SystemInfo; } }
        /// <summary>
        /// The four OffLine properties are set only by ExtractOffLineInfo, from the score, GPU, CPU
        /// and finish-time entries of the result XML.
        /// </summary>
        public string OffLineResult { get; private set; }
        public string OffLineGpuInfo { get; private set; }
        public string OffLineCpuInfo { get; private set; }
        public string OffLineTime { get; private set; }

        public ResultManager(string productVersion, string systeminfoVersion)
        {
            m_ProductVersion = productVersion;
            m_SystemInfoVersion = systeminfoVersion;
            m_ResultPackage = BenchmarkUtilityFactory.CreateResultPackage();
            InitializeExporter();
        }

        public void BuildResult(XmlDocument resultXml, ISystemInfo systemInfo)
        {
            // The result is stored as serialized text; ExtractOffLineInfo parses it again through
            // the Result property.
            m_ResultPackage.Result = resultXml.OuterXml;
            m_ResultPackage.SystemInfo = systemInfo.GetXML();

            ExtractOffLineInfo();
        }

        public void Clear()
        {
            m_ResultPackage.Clear();
            // Applies the product metadata and server addresses again, so a cleared package is set
            // up the same way as after construction.
            InitializeExporter();
        }

        public void Load(string filename)
        {
            m_ResultPackage.Load(filename);

            ExtractOffLineInfo();
        }

        public void Save(string filename)
        {
            m_ResultPackage.Save(filename);
        }

        public void Post()
        {
            Post(ServerChoice.DEFAULT, null);
        }

        public void Post(string filename)
        {
            Post(ServerChoice.DEFAULT, filename);
        }

        public void PostLocalHost()
        {
            Post(ServerChoice.LOCALHOST, null);
        }

        public void PostLocalHost(string filename)
        {
            Post(ServerChoice.LOCALHOST, filename);
        }

        private void Post(ServerChoice serverChoice, string filename)
        {
            // The server choice is written to the shared package and left there after the call.
            m_ResultPackage.Server = serverChoice;
            if (filename == null)
                m_ResultPackage.Post();
            else
                m_ResultPackage.Post(filename);

            // Waits in 10 ms steps on the calling thread until IsPosting clears, so the caller is
            // blocked for the whole upload.
            while (m_ResultPackage.IsPosting)
                Thread.Sleep(10);

            // On success the response URL is opened through the shell, normally in the default
            // browser. On failure the package's error text is wrapped in a plain Exception.
            if (m_ResultPackage.GetPostSuccess())
            {
                var process = new Process
                {
                    StartInfo =
                    {
                        UseShellExecute = true,
                        FileName = m_ResultPackage.GetPostResponseUrl()
                    }
                };
                process.Start();
            }
            else
                throw new Exception("Posting result to results.example failed: " + m_ResultPackage.GetPostError());
        }

        public static string OpenFileDialog()
        {
            var openFileDialog = new OpenFileDialog
            {
                Title = "Open 3DMark result file",
                Filter = "3DMark result files (*.3dmark-11-result)|*.3dmark-11-result",
                InitialDirectory = Directory.GetCurrentDirectory()
            };
    
            // If only result is empty, then have the user canceled the operation
            if (openFileDialog.ShowDialog() == true)
                return openFileDialog.FileName;
            else
                return "";
        }

        public static string[] OpenFilesDialog()
        {
            var openFileDialog = new OpenFileDialog
            {
                Title = "Open 3DMark result file",
                Filter = "3DMark result files (*.3dmark-11-result)|*.3dmark-11-result",
                Multiselect = true,
                InitialDirectory = Directory.GetCurrentDirectory()
            };
            // The dialog result is ignored and FileNames is returned as is, so a cancel can be
            // told apart only by the contents of that array.
            openFileDialog.ShowDialog();
            return openFileDialog.FileNames;
        }

        public static string SaveFileDialog()
        {
            var saveFileDialog = new SaveFileDialog
            {
                Title = "Save 3DMark result file",
                Filter = "3DMark result files (*.3dmark-11-result)|*.3dmark-11-result",
                FileName = "default.3dmark-11-result",
                InitialDirectory = Directory.GetCurrentDirectory()
            };

            // If only result is empty, then have the user canceled the operation
            if (saveFileDialog.ShowDialog() == true)
                return saveFileDialog.FileName;
            else
                return "";
        }

        private void InitializeExporter()
        {
            m_ResultPackage.ProductId = Id.Benchmark;
            m_ResultPackage.ProductVersion = m_ProductVersion;
            // ResultVersion and CustomVersion are fixed strings; only the product and system info
            // versions come from the constructor.
            m_ResultPackage.ResultVersion = "2";
            m_ResultPackage.CustomVersion = "0";
            m_ResultPackage.SystemInfoVersion = m_SystemInfoVersion;
            // Each server choice maps to its own receiver address, and Post selects among them by
            // ServerChoice.
            m_ResultPackage.SetUrl(ServerChoice.LOCALHOST, "http://127.0.0.1/receiver/3dm11");
            m_ResultPackage.SetUrl(ServerChoice.NORB, "https://staging.example/receiver/3dm11");
            m_ResultPackage.SetUrl(ServerChoice.DEFAULT, "https://results.example/receiver/3dm11");
        }

        private void ExtractOffLineInfo()
        {
            var xml = new XmlDocument();
            // The score and finish-time entries must be present in the stored result, while
            // missing GPU or CPU entries become empty strings.
            xml.LoadXml(Result);
            // The XPath takes the value of the first result element whose name child holds the
            // overall score name.
            var node = xml.SelectSingleNode("//result[name=\"3DMarkScore\"]/value") as XmlElement;
            OffLineResult = node.InnerXml;

            var gpuNode = xml.SelectSingleNode("//info[name=\"system_gpu\"]/value") as XmlElement;
            OffLineGpuInfo = gpuNode != null ? gpuNode.InnerXml : "";

            var cpuNode = xml.SelectSingleNode("//info[name=\"system_cpu\"]/value") as XmlElement;
            OffLineCpuInfo = cpuNode != null ? cpuNode.InnerXml : "";

            // The timestamp is parsed with US English formatting so it reads the same on any
            // machine. RoundtripKind keeps any UTC or offset marker in the text, and ToLocalTime
            // converts to local time before ToString formats it with the current culture.
            var culture = new CultureInfo("en-us");
            var finishTimeNode = xml.SelectSingleNode("//info[name=\"benchmark_finish_time\"]/value") as XmlElement;
            DateTime dateTime = DateTime.Parse(finishTimeNode.InnerXml, culture.DateTimeFormat,
                                               DateTimeStyles.RoundtripKind);
            OffLineTime = dateTime.ToLocalTime().ToString();
        }
    }
}
