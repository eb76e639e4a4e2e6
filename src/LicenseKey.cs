using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;

namespace UiCore.Code
{
    class LicenseKey
    {
        const int m_idLength = 7;
        const int m_productCodeLength = 4;
        const int m_typeCodeLength = 3;
        
        const int m_plaintTextParts = 2;
        const int m_productCodePart = 0;
        const int m_typeCodePart = 1;

        const string m_alphabet = "4JKLH79Y5QNSRTWVP3DFUMA2E6ZCX";
        const int m_charsToLong = 13;

        string m_productCode = "UNKNOWN";
        string m_typeCode = "UNKNOWN";
        string m_input;

        string[] m_parts;
        bool m_validFormat;
                
        Dictionary<string, int[]> m_typeCodeData = new Dictionary<string, int[]>()
        {
            { "DEV", new int[] {m_productCodeLength, m_typeCodeLength, 5, 5, 5, 5, 5, 5 }},
            { "PRO", new int[] {m_productCodeLength, m_typeCodeLength, 5, 5, 5, 5, 5} },
            { "ADV", new int[] {m_productCodeLength, m_typeCodeLength, 4, 4, 4, 4, 4} }
        };

        // Constructs a new license key from the parameters. Valid key is ensured, except when combination of
        // type and length is not supported. (Throws exception in that situation.)
        public LicenseKey(string productCode, string typeCode, long id)
        {
            // Compute checksum
            var data = new StringBuilder();
            data.Append(productCode);
            data.Append(typeCode);
            data.Append(LongToString(Mask(id), m_idLength));
            data.Append(ComputeChecksum(data.ToString()));

            // Format string
            // Segmentize
            var keyBuilder = new StringBuilder();
            int copyFrom = 0;
            for (int segment = 0; segment < m_typeCodeData[typeCode].Length; ++segment)
            {
                if (segment != 0)
                    keyBuilder.Append('-');
                int copySize = m_typeCodeData[typeCode][segment];
                keyBuilder.Append(data.ToString(copyFrom, copySize));
                copyFrom += copySize;
            }

            var keyStr = keyBuilder.ToString();
            Init(keyStr);

            if (!IsFormatValid())
            {
                throw new ArgumentException("Parameter format is wrong");
            }
            if (GetProductCode() != productCode)
            {
                throw new InvalidOperationException("Internal productCode consistency check failed.");
            }
            if (GetTypeCode() != typeCode)
            {
                throw new InvalidOperationException("Internal typeCode consistency check failed.");
            }
            if (GetId() != id)
            {
                throw new InvalidOperationException("Internal id consistency check failed.");
            }
            if (!IsValid())
            {
                throw new InvalidOperationException("Internal checksum consistency check failed.");
            }
        }

        // Read license key from a string
        public LicenseKey(string input)
        {
            Init(input);
        }

        void Init(string input)
        {
            // Remove whitespace and capitalize
            m_input = Regex.Replace(input, @"\s", "").ToUpper();

            // Split by '-'
            m_parts = m_input.Split('-');

            // Test 1: Do we have enough parts for plain text?
            if (m_parts.Length <= 1)
            {
                return;
            }

            // Test 2: is typecode valid?
            m_typeCode = m_parts[m_typeCodePart];
            if (!m_typeCodeData.ContainsKey(m_typeCode))
            {
                return;
            }

            // Test 3: is length of data chunks correct?
            int[] lengths = m_typeCodeData[m_typeCode];
            if (lengths.Length != m_parts.Length)
            {
                return;
            }
            for (int i = 0; i < m_parts.Length; ++i)
            {
                if (m_parts[i].Length != lengths[i])
                {
                    return;
                }
            }
            m_productCode = m_parts[m_productCodePart];

            // Count up data and chaksum
            string dataString = string.Join("", m_parts, m_plaintTextParts, m_parts.Length - m_plaintTextParts);

            // Test 4: Do chunks contain only valid characters
            for (int i = 0; i < dataString.Length; ++i)
            {
                if (m_alphabet.IndexOf(dataString[i]) == -1)
                {
                    return;
                }
            }

            m_validFormat = true;
        }

        // Computes checksum bytes from a string
        string ComputeChecksum(string data)
        {
            var encoder = new ASCIIEncoding();
            var data_salted = new List<byte>();
            data_salted.Capacity = 256;
            // First salt
            data_salted.AddRange(encoder.GetBytes(m_alphabet.Substring(5,9)));
            data_salted.Add((byte)'@');
            data_salted.AddRange(encoder.GetBytes(m_alphabet.Substring(11,7)));
            // Then data and second salt
            data_salted.Add((byte)'6');
            data_salted.Add((byte)'&');
            data_salted.AddRange(encoder.GetBytes(data));

            var hasher = new SHA512Managed();
            var hash = hasher.ComputeHash(data_salted.ToArray());

            // Convert back into string representation
            string checksum = LongToString(BytesToLong(hash, 0), m_charsToLong) + LongToString(BytesToLong(hash, 8), m_charsToLong);

            return checksum;
        }

        // Tests if the checksum part of key is valid
        public bool IsValid()
        {
            // Compute checksum based to data part
            string computedChecksum = ComputeChecksum(GetDataPart());

            // Compare checksum of information given
            string presetChecksum = GetChecksumPart();
            bool result = computedChecksum.Substring(0, presetChecksum.Length) == presetChecksum;

            return result;
        }

        // Gets indexes of characters in the alphabet. Relevant only in
        // legacy keys where we shouldn't have limited the alphabet.
        public int[] GetLegacyIndices()
        {
            string idPart = m_input.Substring(m_productCodeLength + m_typeCodeLength + 2);
            int[] chars = new int[idPart.Length];

            for (int i = 0; i < idPart.Length; ++i)
            {
                int index = m_alphabet.IndexOf(idPart[i]);
                chars[i] = (-1 != index) ? index : -1;
            }
            return chars;
        }

        // Returns the size of alphabet
        public int GetAlphabetSize()
        {
            return m_alphabet.Length;
        }

        // Computes a hash from the input of the key
        public string GetHash()
        {
            var converter = new UnicodeEncoding();
            byte[] input = converter.GetBytes(m_input);
            var hasher = new SHA1Managed();

            byte[] hash = hasher.ComputeHash(input);
            return Convert.ToBase64String(hash);
        }

        // Get typecode
        public string GetTypeCode()
        {
            return m_typeCode;
        }

        // Get productcode
        public string GetProductCode()
        {
            return m_productCode;
        }

        // Is format of the key valid
        public bool IsFormatValid()
        {
            return m_validFormat;
        }

        // Helper func: convert array member into value
        private long BytesToLong(byte[] input, int start)
        {
            long value = 0;
            for (int i = 0; i < 8; ++i)
            {
                value += input[start+i];
                value *= 256;
            }
            return Math.Abs(value);
        }

        // Helper func: convert number value into key characters
        static string LongToString(long input, int size)
        {
            var result = new StringBuilder();
            if (input < 0)
            {
                throw new ArgumentException("Parameter cannot be negative", "input");
            }
            else if (input > Math.Pow(m_alphabet.Length, size))
            {
                throw new ArgumentException("Parameter too large", "input");
            }
            else
            {
                for (int i = 0; i < size; ++i)
                {
                    int rem = (int) (input % m_alphabet.Length);
                    result.Append(m_alphabet[rem]);
                    input /= m_alphabet.Length;
                }
            }
            return result.ToString();
        }

        // Helper func to convert key character sequence into numeric value
        static long StringToLong(string input)
        {
            long result = 0;
            if (input.Length > 12) // m_charsToLong-1
            {
                throw new ArgumentException("Parameter is too long for conversion", "input");
            }
            else
            {
                for (int i = 0; i < input.Length; ++i)
                {
                    int val = m_alphabet.IndexOf(input[input.Length - i - 1]);
                    result *= m_alphabet.Length;
                    result += val;
                }
            }
            return result;
        }

        // Returns the checksum part of key as a combined string without separators
        string GetChecksumPartCombined()
        {
            var result = new StringBuilder();
            for (int i = m_plaintTextParts; i < m_parts.Length; ++i)
            {
                result.Append(m_parts[i]);
            }
            return result.ToString();
        }

        // Returns the string and numeric data part of the key (without
        // product and type codes)
        string GetNonPlainTextPart()
        {
            return string.Join("", m_parts, m_plaintTextParts, m_parts.Length - m_plaintTextParts);
        }

        // Returns the id part of the key
        string GetIdPart()
        {
            return GetNonPlainTextPart().Substring(0, m_idLength);
        }

        // Returns the data part of the key (product code, type code and id)
        string GetDataPart()
        {
            string combine = string.Join("", m_parts);
            // Digits up to checksum
            return combine.Substring(0, m_productCodeLength+m_typeCodeLength+m_idLength);
        }

        // Returns the checksum part of the key
        string GetChecksumPart()
        {
            return GetNonPlainTextPart().Substring(m_idLength);
        }

        // Obfuscates given id by XORing with itself shifted
        public long Mask(long a)
        {
            long extract = a & 0xFF;
            a ^= (extract << 8);
            a ^= (extract << 16);
            a ^= (extract << 24);
            return a;
        }

        public long GetId()
        {
            return Mask(StringToLong(GetIdPart()));
        }

        public override string ToString()
        {
            return m_input;
        }
    }
}
