/*
 * Turns one or more benchmark result documents into a single formatted document and lets the user
 * view or save it. Each Format overload converts its XmlDocument input to XElement and hands it to
 * the exporter from BenchmarkUtilityFactory at full detail. The output is converted back and
 * stored in the Xml property. View and Save read that property, so a Format call must come first
 * or they act on null. CombineSaved chains the steps: it loads the picked files, formats them
 * together, then asks where to save; ViewSaved and View open a file with the shell's handler for
 * .xml.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Minotec.BenchmarkUtility;
using Microsoft.Win32;

namespace UiCore.Code
{
    public class ResultFormatter
    {
        public ResultFormatter()
        {
        }

        /// <summary>
        /// Each Format call replaces this document entirely; it stays null until the first one.
        /// </summary>
        public XmlDocument Xml { get; private set; }

        public void Format(XmlDocument result)
        {
            XElement xmlResult = XmlConversion.ToXElement(result);
            IResultExporter exporter = BenchmarkUtilityFactory.CreateResultExporter();
            // The single-document overload of Export takes no file mapping.
            XElement formatted = exporter.Export(xmlResult, ResultExporterDetailLevel.Full);
            Xml = XmlConversion.ToXmlDocument(formatted);
        }

        public void Format(IEnumerable<XmlDocument> results)
        {
            var xmlResults = new List<XElement>();

            for (int i = 0; i < results.Count(); ++i)
                xmlResults.Add(XmlConversion.ToXElement(results.ElementAt(i)));

            IResultExporter exporter = BenchmarkUtilityFactory.CreateResultExporter();
            // Passing null as the mapping means the combined output is built without source file
            // names.
            XElement formatted = exporter.Export(xmlResults, null, ResultExporterDetailLevel.Full);
            Xml = XmlConversion.ToXmlDocument(formatted);
        }

        public void Format(IEnumerable<XmlDocument> results, string[] filenames)
        {
            var xmlResults = new List<XElement>();
            var mapping = new Dictionary<XElement, string>();

            // filenames is read by the same index as results, so it needs at least as many
            // entries; the n-th name labels the n-th result.
            for (int i = 0; i < results.Count(); ++i)
            {
                XElement xelem = XmlConversion.ToXElement(results.ElementAt(i));
                xmlResults.Add(xelem);
                // The keys are freshly created XElement objects, which compare by reference, so
                // each result gets its own entry even when two documents have identical content.
                mapping.Add(xelem, filenames[i]);
            }

            IResultExporter exporter = BenchmarkUtilityFactory.CreateResultExporter();
            XElement formatted = exporter.Export(xmlResults, mapping, ResultExporterDetailLevel.Full);
            Xml = XmlConversion.ToXmlDocument(formatted);
        }

        public void View()
        {
            // A random name in the temp folder keeps repeated views from overwriting each other;
            // the shell then opens the file by its .xml extension.
            string tempfile = Path.Combine(Path.GetTempPath(), "3Dmark11_" + Path.GetRandomFileName() + ".xml");
            Xml.Save(tempfile);
            ShellView(tempfile);
        }

        public void Save()
        {
            var saveFileDialog = new SaveFileDialog
            {
                Title = "Save XML result file",
                Filter = "XML files (*.xml)|*.xml",
                FileName = "3dmark11_result.xml"
            };

            // ShowDialog returns a nullable bool, so comparing with true treats both cancel and
            // null as no save.
            if (saveFileDialog.ShowDialog() == true)
            {
                Xml.Save(saveFileDialog.FileName);
            }
        }

        public void ViewSaved()
        {
            var openFileDialog = new OpenFileDialog
            {
                Title = "Open XML result file",
                Filter = "XML files (*.xml)|*.xml"
            };

            if (openFileDialog.ShowDialog() == true)
            {
                ShellView(openFileDialog.FileName);
            }
        }

        public void CombineSaved()
        {
            var openFileDialog = new OpenFileDialog
            {
                Title = "Open XML result file",
                Filter = "XML files (*.xml)|*.xml",
                Multiselect = true
            };

            if (openFileDialog.ShowDialog() == true)
            {
                var results = new List<XmlDocument>(openFileDialog.FileNames.Length);
                // Every selected file is parsed in full before formatting; if one is malformed,
                // XmlDocument.Load throws and nothing is saved.
                foreach (string filename in openFileDialog.FileNames)
                {
                    var xml = new XmlDocument();
                    xml.Load(filename);
                    results.Add(xml);
                }
                Format(results);
                // Save opens its own dialog, so the combined document is written only if the user
                // confirms this second prompt.
                Save();
            }
        }

        /// <summary>
        /// Copies a node into parent's document as a child element. An element is deep-imported
        /// with its attributes stripped. An attribute becomes an element named after it, holding
        /// its value. Anything else, including null, yields defaultElement holding defaultValue.
        /// Values are set through InnerXml, so they are parsed as markup rather than escaped.
        /// </summary>
        private void AppendForeign(XmlElement parent, XmlNode foreign, string defaultElement, string defaultValue)
        {
            var element = foreign as XmlElement;
            var attribute = foreign as XmlAttribute;
            if (element != null)
            {
                element = parent.OwnerDocument.ImportNode(element, true) as XmlElement;
                element.RemoveAllAttributes();
            }
            else if (attribute != null)
            {
                element = parent.OwnerDocument.CreateElement(attribute.Name);
                element.InnerXml = attribute.Value;
            }
            else
            {
                element = parent.OwnerDocument.CreateElement(defaultElement);
                element.InnerXml = defaultValue;
            }
            parent.AppendChild(element);
        }

        private void AppendHeaderColumn(XmlElement row, string header)
        {
            XmlElement column = row.OwnerDocument.CreateElement("column");
            // The header text also goes through InnerXml, so it is parsed as markup.
            column.InnerXml = header;
            row.AppendChild(column);
        }

        private void ShellView(string filename)
        {
            // UseShellExecute lets Start open a document path with its associated program instead
            // of needing an executable.
            var process = new Process
            {
                StartInfo =
                {
                    UseShellExecute = true,
                    FileName = filename
                }
            };
            process.Start();
        }

        /// <summary>
        /// Pairs a result element with the file it came from.
        /// </summary>
        private class ResultFilePair
        {
            public ResultFilePair(XmlElement result, string file)
            {
                Result = result;
                File = file;
            }

            public XmlElement Result;
            public string File;
        }
    }
}
