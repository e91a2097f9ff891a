using EvroVo.Common.Utils;
using EvroVo.Domain.Models;
using EvroVo.Domain.Services;
using EvroVo.Service.Helpers;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Text;

namespace EvroVo.Service.Services
{
    /// <summary>
    /// Request builder of the ad platform's API: base URL and client identifiers from the settings,
    /// the common parameters, the md5 signature, the account's session (token, or the passport
    /// cookies Q/T) and its salt. Every failure ends in a result, never in an exception.
    /// </summary>
    public abstract class DianjingServiceBase
    {
        protected static string ApiUrl => ConfigurationManager.AppSettings["dianjing_api_url"];

        protected static string ClientFrom => ConfigurationManager.AppSettings["dianjing_client_from"];

        protected static string ClientSecret => ConfigurationManager.AppSettings["dianjing_client_secret"];

        /// <summary>
        /// The version of EvroVo.Domain, as Global.GetVersion gives it; read without touching Global,
        /// whose static constructor needs the UI synchronisation context.
        /// </summary>
        private static readonly string ClientVersion = typeof(Global).Assembly.GetName().Version.ToString();

        /// <summary>
        /// Lists and objects travel as JSON text in one form field.
        /// </summary>
        protected static string ToJson(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        protected static string ToDate(DateTime date)
        {
            return date.ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// POSTs {api}{resource} for the account (null: an anonymous client call) and reads the
        /// envelope {errno, data, message} into TResult.
        /// </summary>
        protected TResult Call<TResult, TData>(string resource, Account account, Action<IDictionary<string, string>> fillParameters = null, int? timeout = null, Action<IRestRequest> addFiles = null)
            where TResult : ResultData<TData>, new()
        {
            var result = new TResult();
            try
            {
                if (string.IsNullOrEmpty(ApiUrl))
                {
                    result.Errno = (int)DianjingErrNo.UnConnectToServer;
                    return result;
                }

                var parameters = new Dictionary<string, string>();
                fillParameters?.Invoke(parameters);
                var request = CreateRequest(resource, account, parameters);
                addFiles?.Invoke(request);
                if (timeout.HasValue)
                {
                    request.Timeout = timeout.Value;
                }
                return Execute<TResult, TData>(new RestClient(ApiUrl), request);
            }
            catch (Exception ex)
            {
                CommonHelper.Logger.LogException(ex);
                result.Errno = -1;
                result.Message = ex.Message;
            }
            return result;
        }

        protected ResultData<T> Call<T>(string resource, Account account, Action<IDictionary<string, string>> fillParameters = null, int? timeout = null)
        {
            return Call<ResultData<T>, T>(resource, account, fillParameters, timeout);
        }

        protected ResultData Call(string resource, Account account, Action<IDictionary<string, string>> fillParameters = null, int? timeout = null)
        {
            return Call<ResultData, object>(resource, account, fillParameters, timeout);
        }

        /// <summary>
        /// Executes the request; an HTTP status other than 200 or a network failure gives Errno -1
        /// and the text of SiteHelper.GetResponseStatusErrorMessage.
        /// </summary>
        protected static TResult Execute<TResult, TData>(RestClient client, IRestRequest request)
            where TResult : ResultData<TData>, new()
        {
            var response = client.Execute<TResult>(request);
            if (response.StatusCode == HttpStatusCode.OK && response.ErrorException == null && response.Data != null)
            {
                return response.Data;
            }

            var result = new TResult();
            SiteHelper.ProcessStatusCode(GetStatusCode(response), result);
            return result;
        }

        protected static int GetStatusCode(IRestResponse response)
        {
            if (response.StatusCode != HttpStatusCode.OK && (int)response.StatusCode != 0)
            {
                return (int)response.StatusCode;
            }
            if (response.ErrorException is WebException)
            {
                return (int)(response.ErrorException as WebException).Status;
            }
            if (response.ResponseStatus == ResponseStatus.TimedOut)
            {
                return (int)WebExceptionStatus.Timeout;
            }
            return -1;
        }

        private RestRequest CreateRequest(string resource, Account account, IDictionary<string, string> businessParas)
        {
            var request = new RestRequest(resource, Method.POST);
            var param = new Dictionary<string, string>(businessParas);
            param["format"] = "json";
            param["v"] = ClientVersion;
            param["from"] = ClientFrom;
            param["timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
            param["call_id"] = SiteHelper.GetLogID();
            param["sig_method"] = "md5";

            // Anonymous calls, and a passport session before it has its salt, sign with the
            // client secret.
            string salt = ClientSecret;
            if (account != null)
            {
                if (!param.ContainsKey("user_id") && account.UserId > 0)
                {
                    param["user_id"] = account.UserId.ToString();
                }
                if (!string.IsNullOrEmpty(account.Token))
                {
                    param["token"] = account.Token;
                }
                if (!string.IsNullOrEmpty(account.CrmRoleId))
                {
                    param["crm_role_id"] = account.CrmRoleId;
                }
                if (!string.IsNullOrEmpty(account.Q) && !string.IsNullOrEmpty(account.T))
                {
                    request.AddParameter("Q", account.Q, ParameterType.Cookie);
                    request.AddParameter("T", account.T, ParameterType.Cookie);
                }
                if (!string.IsNullOrEmpty(account.SaltCode))
                {
                    salt = account.SaltCode;
                }
            }

            var sortedQueryString = new StringBuilder();
            foreach (var key in param.Keys.OrderBy(x => x, StringComparer.Ordinal))
            {
                sortedQueryString.Append(key);
                sortedQueryString.Append('=');
                sortedQueryString.Append(param[key]);
            }
            sortedQueryString.Append(salt);
            param["sig"] = CommonHelper.GetMd5Hash(sortedQueryString.ToString());

            foreach (var para in param)
            {
                request.AddParameter(para.Key, para.Value ?? string.Empty);
            }
            return request;
        }
    }
}
