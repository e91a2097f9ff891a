using System;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;

namespace EvroVo.Common.Utils
{
    /// <summary>
    /// Encrypts the content of an XML document (the saved-logins configuration) in place with
    /// AES-256, as an XML Encryption EncryptedData element, and decrypts it back. Without a key
    /// given, the key is derived from the Windows user and the machine, so the file opens only
    /// for the user who saved it, on that machine.
    /// </summary>
    public static class XmlEncryptHelper
    {
        private static readonly byte[] Salt = Encoding.UTF8.GetBytes("EvroVo.Common.XmlEncryptHelper");

        private static byte[] UserKey
        {
            get
            {
                var identity = Environment.UserDomainName + "\\" + Environment.UserName + "@" + Environment.MachineName;
                using (var derive = new Rfc2898DeriveBytes(identity, Salt, 10000))
                {
                    return derive.GetBytes(32);
                }
            }
        }

        public static void EncryptEntireXml(XmlDocument doc)
        {
            EncryptEntireXml(doc, UserKey);
        }

        public static void EncryptEntireXml(XmlDocument doc, byte[] key)
        {
            var element = doc.DocumentElement;
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                var encryptedData = new EncryptedData
                {
                    Type = EncryptedXml.XmlEncElementContentUrl,
                    EncryptionMethod = new EncryptionMethod(EncryptedXml.XmlEncAES256Url),
                    CipherData = new CipherData(new EncryptedXml().EncryptData(element, aes, true))
                };
                EncryptedXml.ReplaceElement(element, encryptedData, true);
            }
        }

        public static void DecryptEntireXml(XmlDocument doc)
        {
            DecryptEntireXml(doc, UserKey);
        }

        /// <summary>
        /// Puts the decrypted content back in place of the EncryptedData element; a document without
        /// one stays as it is. A wrong key throws (CryptographicException or XmlException).
        /// </summary>
        public static void DecryptEntireXml(XmlDocument doc, byte[] key)
        {
            var element = doc.GetElementsByTagName("EncryptedData", EncryptedXml.XmlEncNamespaceUrl)[0] as XmlElement;
            if (element == null)
            {
                return;
            }
            var encryptedData = new EncryptedData();
            encryptedData.LoadXml(element);
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                var encryptedXml = new EncryptedXml();
                encryptedXml.ReplaceData(element, encryptedXml.DecryptData(encryptedData, aes));
            }
        }
    }
}
