using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace UiCore.Code
{
    class KeyValidator
    {
        private HashSet<String> m_DisabledKeys = new HashSet<String>()
        {
            // Disabled keys as hashes.
            ""
        };

        private HashSet<String> m_Watermarks = new HashSet<String>()
        {
            "w51CE9uaVmItJ55t1lVNEh+Z/ok=",
            "m9SHYNABW74nd7pPd6zvkLp1ROo=",
            "qJqujozZlPiNHmb6yV1fOZ3e0oY=",
            "mzdwVUjqILM+l7HxKDP5YsElCy8=",
            "FZuTc9NKKW0ZLGgK5YIthTqHlnI=",
            "/q91kghMZuybVtT9BbCWp10Oc84=",
            "lxAJx6b+hGkdOhw66no6+8j+o5c=",
            "kTE1eAkXLcCdVUBWcLJWI+vRmr8=",
            "ArR+T+Avfgwt3VV2d8CcU926jR0=",
            "5dapy6NuDKp7mmMV1ykfgA7eXWo=",
            "jZjtbcp0bZu7aQR+yqsC4O0NBfY=",
            "fQSUsTP62rISHVkiStTfRUV2zVk=",
            "xqMfi0IQOpMgfTXVxtWV2+CqamQ=",
            "bZVZYHnwbTaZB1yqDp/IiVNUN5M=",
            "G8xSbxd7RHbRI0cIhleIN2CZ7RU=",
            "TQCvkAgkpLfuqMUGzdSOQ3I0K/s=",
            "xtg6om3PUG7mmKmaj/LnseFvEUo=",
            "S/dotA8OfIDQcwLR4BvHmAOmEmk=",
            "Y39KQtqdrfgzzHgIcNBSXiwP+Y0=",
            "HEahPC9gMIZCBNW7LB+voICSBuw="
        };

        public XElement ValidateKey(String keyRaw)
        {
            // Convert input string to license key.
            LicenseKey key = new LicenseKey(keyRaw);

            // Check if the key is valid.
            String edition = "Basic";
            String watermark = "";

            watermark = GetWatermark(key);
            if (watermark.Length > 0)
            {
                // In case the key is watermarked, switch the edition.
                edition = "Developer";
                watermark = "";
            }
            else
            {
                // Check the type code.
                if (key.IsFormatValid() && !IsDisabled(key) && key.GetProductCode() == "3D11")
                {
                    if (key.GetTypeCode() == "ADV" && IsKeyValidAdvanced(key))
                    {
                        edition = "Advanced";
                    }
                    else if (key.GetTypeCode() == "PRO" && IsKeyValidPro(key))
                    {
                        edition = "Professional";
                    }
                    else
                    {
                        edition = "";
                    }
                }
                else
                {
                    edition = "";
                }
            }

            // Create feature set from the key.
            XElement result = new XElement("Features");
            XElement editionElement = new XElement("Feature");
            XElement editionNameElement = new XElement("Name");
            editionNameElement.Value = "Edition";
            XElement editionValueElement = new XElement("Value");
            editionValueElement.Value = edition;
            editionElement.Add(editionNameElement);
            editionElement.Add(editionValueElement);
            result.Add(editionElement);

            XElement watermarkElement = new XElement("Feature");
            XElement watermarkNameElement = new XElement("Name");
            watermarkNameElement.Value = "Watermark";
            watermarkElement.Add(watermarkNameElement);
            XElement watermarkValueElement = new XElement("Value");
            watermarkValueElement.Value = watermark;
            watermarkElement.Add(watermarkValueElement);
            result.Add(watermarkElement);

            return result;
        }

        bool IsKeyValidAdvanced(LicenseKey key)
        {
            int[] ch = key.GetLegacyIndices();
            int alphabetSize = key.GetAlphabetSize();

            int e0 = (287 + ch[15] + ch[2] + ch[5] - ch[18] ^ ch[16]) % alphabetSize;
            int e1 = (611 + ch[13] + ch[23] + ch[20] - ch[0]) % alphabetSize;
            int e2 = (574 + ch[3] + ch[21] + ch[23] - ch[20] ^ ch[15]) % alphabetSize;
            int e3 = (932 + ch[18] + ch[13] + ch[0] - ch[5] ^ ch[2] ^ ch[3]) % alphabetSize;
            int e4 = (773 + ch[16] + ch[0] + ch[18] - ch[21]) % alphabetSize;
            int e5 = (616 + ch[23] + ch[5] + ch[16] - ch[2]) % alphabetSize;
            int e6 = (805 + ch[3] + ch[13] + ch[20] - ch[15] ^ ch[5]) % alphabetSize;
            int e7 = (463 + ch[2] + ch[3] + ch[20] - ch[0]) % alphabetSize;
            int e8 = (388 + ch[21] + ch[18] + ch[16] - ch[13] ^ ch[15]) % alphabetSize;

            return (ch[1] == e0 && ch[6] == e1 && ch[7] == e2 && ch[8] == e3 && ch[10] == e4 && ch[11] == e5 && ch[12] == e6 && ch[17] == e7 && ch[22] == e8);
        }



        bool IsKeyValidPro(LicenseKey key)
        {
            int[] ch = key.GetLegacyIndices();
            int alphabetSize = key.GetAlphabetSize();

            int e0 = (738 + ch[10] + ch[9] + ch[7] - ch[2] ^ ch[25]) % alphabetSize;
            int e1 = (349 + ch[1] + ch[18] + ch[10] - ch[18]) % alphabetSize;
            int e2 = (991 + ch[28] + ch[22] + ch[18] - ch[7] ^ ch[19]) % alphabetSize;
            int e3 = (311 + ch[19] + ch[2] + ch[1] - ch[6] ^ ch[28] ^ ch[24]) % alphabetSize;
            int e4 = (486 + ch[3] + ch[24] + ch[20] - ch[20]) % alphabetSize;
            int e5 = (902 + ch[20] + ch[28] + ch[19] - ch[24]) % alphabetSize;
            int e6 = (670 + ch[6] + ch[3] + ch[9] - ch[3] ^ ch[10]) % alphabetSize;
            int e7 = (297 + ch[4] + ch[2] + ch[24] - ch[1]) % alphabetSize;
            int e8 = (437 + ch[7] + ch[4] + ch[6] - ch[4] ^ ch[9]) % alphabetSize;
            int e9 = (981 + ch[25] + ch[22] + ch[25] - ch[22]) % alphabetSize;

            return (ch[0] == e0 && ch[8] == e1 && ch[12] == e2 && ch[13] == e3 && ch[14] == e4 && ch[15] == e5 && ch[16] == e6 && ch[21] == e7 && ch[26] == e8 && ch[27] == e9);
        }

        bool IsDisabled(LicenseKey key)
        {
            return m_DisabledKeys.Contains(key.GetHash());
        }

        String GetWatermark(LicenseKey key)
        {
            String hash = key.GetHash();
            if (!m_Watermarks.Contains(hash))
            {
                return "";
            }

            return "DEV";
        }
    }
}
