using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace UiCore.Code
{
    public class FeatureManager
    {
        // definitions

        public FeatureManager()
        {
        }

        // declarations
        public void ValidateKeyOffline(String key)
        {
            KeyValidator keyValidator = new KeyValidator();
            m_Features = keyValidator.ValidateKey(key);
        }

        public String LoadKey()
        {
            try
            {
                var file_key = IsolatedStorageFile.GetUserStoreForAssembly();
                String key;
                using (var isfs = new IsolatedStorageFileStream(
                    m_ProductKeyFile,
                    FileMode.Open,
                    file_key))
                {
                    var data = new byte[128];
                    var nbytes = isfs.Read(data, 0, data.Length);
                    key = Encoding.ASCII.GetString(data, 0, nbytes);
                }
                file_key.Close();
                return key;
            }
            catch (Exception)
            {
                return "";
            }
        }

        public void SaveKey(String key)
        {
            var file_key = IsolatedStorageFile.GetUserStoreForAssembly();
            using (var isfs = new IsolatedStorageFileStream(
                m_ProductKeyFile,
                FileMode.OpenOrCreate,
                file_key))
            {
                isfs.SetLength(0);
                var data = Encoding.ASCII.GetBytes(key);
                isfs.Write(data, 0, data.Length);
            }
            file_key.Close();
        }

        public String GetFeatureValue(String name)
        {
            var featureValues = m_Features.Elements()
                .Where(feature => (String)feature.Element("Name") == name)
                .Select(feature => (String)feature.Element("Value"));

            return featureValues.Count() > 0 ? featureValues.First() : null;
        }

        private String InstallId()
        {
            if (m_InstallId != "")
            {
                return m_InstallId;
            }

            var file_id = IsolatedStorageFile.GetUserStoreForDomain();

            String[] file_names = file_id.GetFileNames(m_InstallIdFile);
            bool exists = false;
            foreach (var file_name in file_names)
            {
                if (file_name == m_InstallIdFile)
                {
                    exists = true;
                    break;
                }
            }

            if (exists)
            {
                using (var isfs = new IsolatedStorageFileStream(
                    m_InstallIdFile,
                    FileMode.Open,
                    file_id))
                {
                    var data = new byte[128];
                    var nbytes = isfs.Read(data, 0, data.Length);
                    m_InstallId = Encoding.ASCII.GetString(data, 0, nbytes);
                }
            }
            else
            {
                m_InstallId = Guid.NewGuid().ToString();
                using (var isfs = new IsolatedStorageFileStream(
                    m_InstallIdFile,
                    FileMode.CreateNew,
                    file_id))
                {
                    var data = Encoding.ASCII.GetBytes(m_InstallId);
                    isfs.Write(data, 0, data.Length);
                }
            }

            file_id.Close();
            return m_InstallId;
        }

        // Data members.

        private const String m_ProductKeyFile = "3dmark_11_product_key.dat";
        private const String m_InstallIdFile = "3dmark_11_install_id.dat";
        private String m_InstallId = "";
        private XElement m_Features;
    }
}
