/*
 * Encrypts a small XML document with XmlEncryptHelper, using either its default key or a given
 * one. The test checks that the text no longer shows, that decrypting restores the exact original
 * markup, and that decrypting with a different key throws.
 */
using System.Xml;
using EvroVo.Common.Utils;
using Xunit;

namespace EvroVo.Tests.Common
{
    public class XmlEncryptHelperTests
    {
        private const string Xml = "<SystemConfig><User Name=\"甲\">secret</User></SystemConfig>";

        private static XmlDocument Encrypted(byte[] key)
        {
            // PreserveWhitespace keeps the markup unchanged, so OuterXml can be compared with the
            // source string.
            var doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(Xml);
            if (key == null)
            {
                XmlEncryptHelper.EncryptEntireXml(doc);
            }
            else
            {
                XmlEncryptHelper.EncryptEntireXml(doc, key);
            }
            return doc;
        }

        [Fact]
        public void EncryptedDocumentHidesContentAndDecryptsBack()
        {
            var doc = Encrypted(null);
            Assert.DoesNotContain("secret", doc.OuterXml);

            XmlEncryptHelper.DecryptEntireXml(doc);

            Assert.Equal(Xml, doc.OuterXml);
        }

        [Fact]
        public void WrongKeyFails()
        {
            var key = new byte[32];
            var wrongKey = new byte[32];
            // The two keys differ only in their first byte.
            wrongKey[0] = 1;
            var doc = Encrypted(key);

            Assert.ThrowsAny<System.Exception>(() => XmlEncryptHelper.DecryptEntireXml(doc, wrongKey));
        }
    }
}
