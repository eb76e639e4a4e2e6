/*
 * Result package of the result library's replacement: the result with its system info and
 * versions, saved to and loaded from one XML file, and posted by HTTP to the result service.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace Minotec.BenchmarkUtility
{
    public enum ServerChoice
    {
        DEFAULT,
        LOCALHOST,
        NORB
    }

    public interface IResultPackage
    {
        string Result { get; set; }
        string SystemInfo { get; set; }
        string ProductId { get; set; }
        string ProductVersion { get; set; }
        string ResultVersion { get; set; }
        string CustomVersion { get; set; }
        string SystemInfoVersion { get; set; }
        ServerChoice Server { get; set; }
        bool IsPosting { get; }

        void SetUrl(ServerChoice server, string url);
        void Clear();
        void Save(string filename);
        void Load(string filename);
        void Post();
        void Post(string filename);
        bool GetPostSuccess();
        string GetPostResponseUrl();
        string GetPostError();
    }

    internal class ResultPackage : IResultPackage
    {
        private readonly Dictionary<ServerChoice, string> m_urls = new Dictionary<ServerChoice, string>();
        private volatile bool m_isPosting;
        private bool m_postSuccess;
        private string m_postResponseUrl = "";
        private string m_postError = "";

        public string Result { get; set; }
        public string SystemInfo { get; set; }
        public string ProductId { get; set; }
        public string ProductVersion { get; set; }
        public string ResultVersion { get; set; }
        public string CustomVersion { get; set; }
        public string SystemInfoVersion { get; set; }
        public ServerChoice Server { get; set; }
        public bool IsPosting { get { return m_isPosting; } }

        public void SetUrl(ServerChoice server, string url)
        {
            m_urls[server] = url;
        }

        public void Clear()
        {
            Result = SystemInfo = ProductId = ProductVersion = ResultVersion = CustomVersion = SystemInfoVersion = null;
            Server = ServerChoice.DEFAULT;
            m_urls.Clear();
            m_postSuccess = false;
            m_postResponseUrl = m_postError = "";
        }

        public void Save(string filename)
        {
            using (var stream = File.Create(filename))
                ToXml().Save(stream);
        }

        public void Load(string filename)
        {
            XElement package = XElement.Load(filename);
            ProductId = (string)package.Element("product_id");
            ProductVersion = (string)package.Element("product_version");
            ResultVersion = (string)package.Element("result_version");
            CustomVersion = (string)package.Element("custom_version");
            SystemInfoVersion = (string)package.Element("system_info_version");
            Result = (string)package.Element("result");
            SystemInfo = (string)package.Element("system_info");
        }

        public void Post()
        {
            var stream = new MemoryStream();
            ToXml().Save(stream);
            Send(stream.ToArray());
        }

        public void Post(string filename)
        {
            Send(File.ReadAllBytes(filename));
        }

        public bool GetPostSuccess()
        {
            return m_postSuccess;
        }

        public string GetPostResponseUrl()
        {
            return m_postResponseUrl;
        }

        public string GetPostError()
        {
            return m_postError;
        }

        private XElement ToXml()
        {
            return new XElement("result_package",
                new XElement("product_id", ProductId),
                new XElement("product_version", ProductVersion),
                new XElement("result_version", ResultVersion),
                new XElement("custom_version", CustomVersion),
                new XElement("system_info_version", SystemInfoVersion),
                new XElement("result", Result),
                new XElement("system_info", SystemInfo));
        }

        // Posts in the background; the service answers with the URL of the posted result.
        private void Send(byte[] package)
        {
            string url;
            m_urls.TryGetValue(Server, out url);
            m_postSuccess = false;
            m_postResponseUrl = m_postError = "";
            m_isPosting = true;
            new Thread(() =>
            {
                try
                {
                    using (var client = new WebClient())
                    {
                        client.Headers[HttpRequestHeader.ContentType] = "application/xml";
                        m_postResponseUrl = Encoding.UTF8.GetString(client.UploadData(url, "POST", package)).Trim();
                        m_postSuccess = true;
                    }
                }
                catch (Exception e)
                {
                    m_postError = e.Message;
                }
                finally
                {
                    m_isPosting = false;
                }
            }).Start();
        }
    }
}
