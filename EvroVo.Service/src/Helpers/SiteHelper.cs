/*
 * Static helpers for the service layer: AES and DES string encryption with Base64 text, plain
 * UTF-8 Base64 conversion, random strings from chosen character sets, log ids, an MD5 of a
 * downloaded resource, and turning numeric status codes into user-facing error messages. The
 * methods keep no state and can be called in any order. Each encrypt method pairs with the decrypt
 * method of the same algorithm, given the same key strings. UCenterService uses GetRandomString
 * and DesEncrypt to build requests, DesDecrypt to read replies, and GetResponseStatusErrorMessage
 * to describe failed calls.
 */
using EvroVo.Common.Utils;
using EvroVo.Domain.Models;
using EvroVo.Domain.Services;
using RestSharp;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace EvroVo.Service.Helpers
{
	public class SiteHelper
	{
		/// <summary>
		/// Encrypt the string.
		/// </summary>
		public static string AesEncrypt(string pToEncrypt, string sKey, string iv)
		{
			byte[] array;
			using (Aes aes = Aes.Create())
			{
				// Key and IV are the ASCII bytes of the strings, so sKey must be 16, 24 or 32
				// ASCII characters and iv exactly 16, or the setters throw.
				aes.Key = Encoding.ASCII.GetBytes(sKey);
				aes.IV = Encoding.ASCII.GetBytes(iv);

				ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

				using (MemoryStream msEncrypt = new MemoryStream())
				{
					using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
					{
						using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
						{
							// StreamWriter writes UTF-8 without a BOM, which the StreamReader in
							// AesDecrypt reads back.
							swEncrypt.Write(pToEncrypt);
						}
						// This read happens only after the StreamWriter is disposed, because
						// disposing it closes the CryptoStream, and that writes the final padded
						// block; reading any earlier would lose that block.
						array = msEncrypt.ToArray();
					}
				}
			}
			return Convert.ToBase64String(array);
		}

		/// <summary>
		/// Decrypt the string.
		/// </summary>
		public static string AesDecrypt(string pToDecrypt, string sKey, string iv)
		{
			string plaintext = null;
			using (Aes aes = Aes.Create())
			{
				aes.Key = Encoding.ASCII.GetBytes(sKey);
				aes.IV = Encoding.ASCII.GetBytes(iv);

				ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);

				// pToDecrypt must be valid Base64 or this throws FormatException; a wrong key or
				// IV usually fails with a padding error while reading.
				using (MemoryStream msDecrypt = new MemoryStream(Convert.FromBase64String(pToDecrypt)))
				{
					using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
					{
						using (StreamReader srDecrypt = new StreamReader(csDecrypt))
						{
							plaintext = srDecrypt.ReadToEnd();
						}
					}
				}
			}
			return plaintext;
		}

		/// <summary>
		/// Encrypt the string.
		/// </summary>
		public static string DesEncrypt(string pToEncrypt, string sKey)
		{
			using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
			{
				byte[] inputByteArray = Encoding.UTF8.GetBytes(pToEncrypt);
				// DES takes an 8-byte key, and the same string also becomes the IV, so sKey must
				// be exactly 8 ASCII characters.
				des.Key = Encoding.ASCII.GetBytes(sKey);
				des.IV = Encoding.ASCII.GetBytes(sKey);
				var ms = new System.IO.MemoryStream();
				using (var cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write))
				{
					cs.Write(inputByteArray, 0, inputByteArray.Length);
					// FlushFinalBlock writes the padding. ms is read after the CryptoStream is
					// closed, which works because MemoryStream.ToArray still works on a closed
					// stream.
					cs.FlushFinalBlock();
					cs.Close();
				}
				string str = Convert.ToBase64String(ms.ToArray());
				ms.Close();
				return str;
			}
		}

		/// <summary>
		/// Decrypt the string.
		/// </summary>
		public static string DesDecrypt(string pToDecrypt, string sKey)
		{
			Byte[] inputByteArray = Convert.FromBase64String(pToDecrypt);

			using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
			{
				des.Key = Encoding.ASCII.GetBytes(sKey);
				des.IV = Encoding.ASCII.GetBytes(sKey);
				var ms = new System.IO.MemoryStream();
				// Decryption writes the ciphertext through the decryptor. FlushFinalBlock strips
				// the padding and throws if the key does not match.
				using (var cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write))
				{
					cs.Write(inputByteArray, 0, inputByteArray.Length);
					cs.FlushFinalBlock();
					cs.Close();
				}
				string str = Encoding.UTF8.GetString(ms.ToArray());
				ms.Close();
				return str;
			}
		}

		/// <summary>
		/// 对给定的字符串进行Base64编码。
		/// </summary>
		public static string Base64Encode(string plainText)
		{
			var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
			return Convert.ToBase64String(plainTextBytes);
		}

		/// <summary>
		/// 对给定的Base64编码后的数据流进行解码。
		/// </summary>
		public static string Base64Decode(string base64EncodedData)
		{
			var base64EncodedBytes = Convert.FromBase64String(base64EncodedData);
			return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
		}

		/// <summary>
		/// 生成一定长度的字符串
		/// </summary>
		/// <param name="length">长度</param>
		/// <param name="useNum">数字条件</param>
		/// <param name="useLow">小写条件</param>
		/// <param name="useUpp">大写条件</param>
		/// <param name="useSpe">特殊字符串</param>
		/// <param name="custom">自定义条件</param>
		public static string GetRandomString(int length, bool useNum, bool useLow, bool useUpp, bool useSpe, string custom)
		{
			byte[] b = new byte[4];
			// Custom characters come first in the pool. A character that appears twice is picked
			// twice as often.
			string s = null, str = custom;
			if (useNum == true) { str += "0123456789"; }
			if (useLow == true) { str += "abcdefghijklmnopqrstuvwxyz"; }
			if (useUpp == true) { str += "ABCDEFGHIJKLMNOPQRSTUVWXYZ"; }
			if (useSpe == true) { str += @"!""#$%&'()*+,-./:;<=>?@[\]^_`{|}~"; }
			using (var rng = new RNGCryptoServiceProvider())
			{
				for (int i = 0; i < length; i++)
				{
					rng.GetBytes(b);
					// Each character takes 4 random bytes modulo the pool size. For example, with
					// only digits (pool 10), a draw of 4294967295 gives index 5, so '5'. An empty
					// pool divides by zero, a null pool throws, and length 0 returns null.
					s += str.Substring((int)(BitConverter.ToUInt32(b, 0) % (uint)str.Length), 1);
				}
			}
			return s;
		}

		/// <summary>
		/// 生成日志Id
		/// </summary>
		public static string GetLogID()
		{
			StringBuilder items = new StringBuilder();
			// The result is "CLIENT_" followed by a 36-character hyphenated GUID.
			items.Append("CLIENT_");
			items.Append(Guid.NewGuid().ToString());

			return items.ToString();
		}

        public static Task<string> CaculateWebFileMd5(string url)
        {
            // Runs the blocking download on a task. It returns null for a blank url or when the
            // request raised an exception. Only ErrorException is checked, so an HTTP error
            // response body is still hashed.
            return Task.Factory.StartNew<string>(() =>
            {
                if (string.IsNullOrWhiteSpace(url))
                {
                    return null;
                }
                
                RestClient restClient = new RestClient(url);
                RestRequest restRequest = new RestRequest();
                var response = restClient.Execute(restRequest);
                if (response.ErrorException == null)
                {
                    return CommonHelper.GetMd5Hash(response.RawBytes);
                }

                return null;
            });
        }

        /// <summary>
        /// Process Unsucessful statuCode
        /// </summary>
        public static void ProcessStatusCode<T>(int statuCode, ResultData<T> result)
        {
            string message = GetResponseStatusErrorMessage(statuCode);
            CommonHelper.Logger.Error(message);

            // -1 marks the result as failed; the message matches the one that was logged.
            result.Errno = -1;
            result.Message = message;
        }

		/// <summary>
		/// 获取error的信息
		/// </summary>
		public static string GetResponseStatusErrorMessage(int code)
		{
			string result = string.Empty;

			// Codes 100–505 other than 200 count as HTTP status, with 404 given its own text. For
			// example, 500 gives "500：服务器响应错误，请稍后重试。". Code 200, 0, -1 and anything else not
			// covered fall to the last branch.
			if (code >= 100 && code <= 505 && code != 200) //协议返回错误
			{
				if (code == 404)
				{
					result = string.Format("{0}：接口响应超时，请稍后重试。", code);
				}
				else
				{
					result = string.Format("{0}：服务器响应错误，请稍后重试。", code);
				}
			}
			else if (code >= 1 && code <= 20)//webexception里的状态码
			{
				if (code == 14)
				{
					result = "请求超时";
				}
				else
				{
					result = string.Format("{0}：网络异常，请检查您的网络。", code);
				}
			}
			else
			{
				result = string.Format("{0}：未知网络错误", code);
			}

			return result;

		}
	}
}
