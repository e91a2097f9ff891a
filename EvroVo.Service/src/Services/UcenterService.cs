/*
 * Client for a remote user-center API that logs a user in and fetches a captcha image with its
 * token. Every call goes through BuildRequest, which makes a random 117-character string and
 * RSA-encrypts it with an embedded public key. The last 8 characters of that string become a DES
 * key. BuildRequest signs the parameters with MD5 and a configured key, then DES-encrypts the
 * query string into the posted form. It returns the DES key so Login can decrypt the "ret" field
 * of the reply. Both public methods run the blocking RestSharp call on a task and handle
 * exceptions through AspectF's ErrorHandle callback.
 */
using EvroVo.Common.Utils;
using EvroVo.Domain.Models;
using EvroVo.Domain.Services;
using EvroVo.Service.Helpers;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security;
using System.Text;
using System.Threading.Tasks;

using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;
using RestSharp;
using System.Collections.Generic;
using System.Configuration;
using System.Security.Cryptography;

namespace EvroVo.Service.Services
{
	public class UCenterService : IUcenterService
	{
		private class UCenterConfig
		{
			/// <summary>
			/// Read once when the class is first used. A missing app setting leaves the field null.
			/// </summary>
			public static string host = ConfigurationManager.AppSettings["ucenter_url"];
			public static string action = "request.php";
			/// <summary>
			/// 该值来源于360账户管理系统中的“API自动化SDK接入”页面中的“SDK版本号”
			/// </summary>
			public static string version = "1.0.0.0";
			/// <summary>
			/// 该值来源于360账户管理系统中的“后台账户接入”页面中的“产品标识”
			/// </summary>
			public static string invokedFrom = ConfigurationManager.AppSettings["ucenter_from"];
			/// <summary>
			/// 该值来源于360账户管理系统中的“后台账户接入”页面中的“参数签名密钥”
			/// </summary>
			public static string signKey = ConfigurationManager.AppSettings["ucenter_sign_key"];
			/// <summary>
			/// 该值来源于360账户管理系统中的“后台账户接入”页面中的“通信加密密钥”
			/// </summary>
			public static string cryptKey = "YOUR_CRYPT_KEY"; 
		}

		#region private method

		/// <summary>
		/// 生产请求
		/// </summary>
		/// <param name="method">方法名</param>
		/// <param name="businessParas">除公共参数外的参数</param>
		/// <param name="cookieInfo">cookie信息</param>
		private Tuple<RestClient, RestRequest, string> BuildRequest(string method, Dictionary<string, string> businessParas, Dictionary<string, string> cookieInfo = null)
		{
			// 117 ASCII characters are 117 bytes. PKCS#1 v1.5 fits at most the key size in bytes
			// minus 11, which is 117 for a 1024-bit key; ProcessBlock throws if the key is too
			// small.
			string sCn = SiteHelper.GetRandomString(117, true, true, true, false, string.Empty);
			// All characters are digits or letters, so the 8 characters give exactly the 8 bytes
			// that DesEncrypt needs.
			string sKey = sCn.Substring(sCn.Length - 8);

	        RsaKeyParameters rsaPublicKey;
			var assemble = Assembly.GetExecutingAssembly();
			// A wrong resource name gives a null stream, and the StreamReader constructor then
			// throws.
			using (var publicKey = assemble.GetManifestResourceStream("EvroVo.Service.Resource.quc_rsa_public_key.pem"))
			using (var keyReader = new StreamReader(publicKey))
			{
				var pemReader = new PemReader(keyReader);
				rsaPublicKey = (RsaKeyParameters)pemReader.ReadObject();
			}

			Pkcs1Encoding encryptEngine = new Pkcs1Encoding(new RsaEngine());
			encryptEngine.Init(true, rsaPublicKey);
			byte[] plainData = Encoding.UTF8.GetBytes(sCn);
			byte[] data = encryptEngine.ProcessBlock(plainData, 0, plainData.Length);

			var param = new Dictionary<string, string>();
			// Business parameters go in first. A key named v, from or method makes the later Add
			// throw ArgumentException.
			if (businessParas != null && businessParas.Count > 0)
			{
				foreach (var key in businessParas)
				{
					param.Add(key.Key, key.Value);
				}
			}

			param.Add("v", UCenterConfig.version);
			param.Add("from", UCenterConfig.invokedFrom);
			param.Add("method", method);

			string[] sortedParaKeys = param.Keys.OrderBy(x => x, StringComparer.Ordinal).ToArray();
			StringBuilder sortedQueryString = new StringBuilder();
			foreach (var para in sortedParaKeys)
			{
				sortedQueryString.Append(para);
				sortedQueryString.Append('=');
				sortedQueryString.Append(param[para]);
			}
			sortedQueryString.Append(UCenterConfig.signKey);

			var strQueryString = sortedQueryString.ToString();

			var strSign = CommonHelper.GetMd5Hash(strQueryString);
			param.Add("sig", strSign);

			sortedQueryString.Clear();
			// The sent query includes sig and URL-encodes the values, unlike the signed string.
			foreach (var para in param)
			{
				sortedQueryString.Append(para.Key);
				sortedQueryString.Append('=');
				sortedQueryString.Append(WebUtility.UrlEncode(para.Value));
				sortedQueryString.Append('&');
			}

			strQueryString = sortedQueryString.ToString();
			// This is always true, since param holds at least v, from, method and sig.
			if (strQueryString.Length > 0) //remove the last '&'
			{
				strQueryString = strQueryString.Substring(0, strQueryString.Length - 1);
			}

			string strDes = SiteHelper.DesEncrypt(strQueryString, sKey);
			// The RSA-encrypted random string goes as "key" next to the DES-encrypted query
			// "parad"; from and method are also sent unencrypted.
			string des_key = Convert.ToBase64String(data);

			RestClient client = new RestClient(UCenterConfig.host);
			var request = new RestSharp.RestRequest(UCenterConfig.action, Method.POST);
			request.AddParameter("from", UCenterConfig.invokedFrom);
			request.AddParameter("method", method);
			request.AddParameter("parad", strDes);
			request.AddParameter("key", des_key);
			if (cookieInfo != null && cookieInfo.Count > 0)
			{
				foreach (var key in cookieInfo)
				{
					request.AddParameter(key.Key, key.Value, ParameterType.Cookie);
				}
			}


			// sKey is returned because the reply's "ret" is decrypted with the same DES key.
			return new Tuple<RestClient, RestRequest, string>(client, request, sKey);
		}

		#endregion

		public async Task<Account> Login(string userName, string md5Password, string authCode = null, string sc = null)
		{
			// The blocking call runs on a task. After the await, tsk.Result returns at once,
			// because the task has already completed.
			var tsk = Task.Factory.StartNew(() =>
			{
				var account = new Account();
				AspectF.Define.Log(CommonHelper.Logger, "Call service login")
					.ErrorHandle(error =>
						{
							// An exception inside Do ends as a failed login with UnConnectToServer
							// and the exception's message.
							account.LoginStatus = LoginState.LoginFail;
							account.DetailErrorNo = DianjingErrNo.UnConnectToServer;
							account.DetailErrorMsg = error.Message;

							CommonHelper.Logger.LogException(error);
						})
					.Do(() =>
						{
							var paras = new Dictionary<string, string>();
							paras.Add("username", userName);
							using (var md5 = MD5.Create())
							{
								paras.Add("password", md5Password);
							}
							// The captcha token and code are added only when both are given; sc is
							// the header value that GetCaptcha returns.
							if (!string.IsNullOrEmpty(authCode) && !string.IsNullOrEmpty(sc))
							{
								paras.Add("sc", sc);
								paras.Add("uc", authCode);
							}

							var resultTuple = BuildRequest("UserIntf.login", paras);
							var client = resultTuple.Item1;
							var request = resultTuple.Item2;
							var sKey = resultTuple.Item3;

							var response = client.Execute(request);
							if (response.StatusCode == HttpStatusCode.OK && response.ErrorException == null)
							{

								var lastResponse = JObject.Parse(response.Content);
								// The outer errno is the envelope status, and a non-zero value
								// becomes ApiError. The inner errno, inside the decrypted ret, is
								// the login outcome.
								if (Convert.ToInt32(lastResponse.Property("errno").Value) == 0)
								{
									var retJson = SiteHelper.DesDecrypt(Convert.ToString(lastResponse.GetValue("ret")), sKey);
									var ret = JObject.Parse(retJson);

									var loginStatus = (DianjingErrNo)Convert.ToInt32(ret.GetValue("errno"));

									account.LoginStatus = loginStatus == DianjingErrNo.Success ? LoginState.LoginSuccess : LoginState.LoginFail;
									account.DetailErrorNo = loginStatus;

									if (account.LoginStatus == LoginState.LoginSuccess)
									{
										// The user fields are read only on success; a missing
										// field throws inside Do.
										account.Q = Convert.ToString(ret["user"]["q"]);
										account.T = Convert.ToString(ret["user"]["t"]);
										account.UserId = Convert.ToInt64(ret["user"]["qid"]);
									}
								}
								else
								{
									account.LoginStatus = LoginState.LoginFail;
									account.DetailErrorNo = DianjingErrNo.ApiError;
								}
							}
							else
							{
								account.LoginStatus = LoginState.LoginFail;
								account.DetailErrorNo = DianjingErrNo.UnConnectToServer;

								int statuCode = (int)response.StatusCode;

								// The code to describe is chosen in this order. A non-zero, non-OK
								// HTTP status is used first. Otherwise a WebException's Status is
								// used, for example Timeout gives 14 and "请求超时". Otherwise it is
								// -1, which gives the unknown-error text.
								if (response.StatusCode != HttpStatusCode.OK && (int)response.StatusCode != 0)
								{
									statuCode = (int)response.StatusCode;
								}
								else if (response.ErrorException != null &&
									response.ErrorException is WebException)
								{
									statuCode = (int)(response.ErrorException as WebException).Status;
								}
								else
								{
									statuCode = -1;
								}
								account.DetailErrorMsg = SiteHelper.GetResponseStatusErrorMessage(statuCode);
							}
						});

				return account;
			});

			await tsk;
			return tsk.Result;
		}

		public async Task<Tuple<string, byte[]>> GetCaptcha()
		{
			// Returns null when the call throws, reports an error, or has no "sc" header.
			var tsk = Task.Factory.StartNew(() =>
			{
				Tuple<string, byte[]> resoult = null;

				AspectF.Define.Log(CommonHelper.Logger, "Call service login")
					.ErrorHandle(error =>
					{
						CommonHelper.Logger.LogException(error);
					})
					.Do(() =>
					{
						var resultTuple = BuildRequest("UserIntf.getCaptcha", null);
						var client = resultTuple.Item1;
						var request = resultTuple.Item2;

						var response = client.Execute(request);
						if (response.ErrorException == null)
						{
							// The name match is case-sensitive. More than one "sc" header makes
							// SingleOrDefault throw inside Do.
							var header = response.Headers.SingleOrDefault(b => b.Name == "sc");
							if (header != null)
							{
								var sc = header.Value.ToString();
								// The response body is the captcha image, and sc is the token that
								// Login sends back as "sc".
								var image = response.RawBytes;

								resoult = new Tuple<string, byte[]>(sc, image);
							}
						}
					});

				return resoult;
			});

			await tsk;
			return tsk.Result;
		}
	}
}
