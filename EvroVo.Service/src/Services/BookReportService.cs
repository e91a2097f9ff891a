/*
 * Talks to the report-booking endpoints and fetches finished report files. Add, GetAll and
 * GetDownloadKey each build their parameters in a lambda and pass them, with an endpoint path and
 * an account, to Call from DianjingServiceBase inside Task.Run. Add sends as the account that owns
 * the report; the other two send as Global.CurrentUser. DownloadFile goes straight to a URL with
 * RestSharp and reports its outcome in a ResultData instead of throwing.
 */
using EvroVo.Common.Utils;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Dto;
using EvroVo.Domain.Services;
using EvroVo.Service.Helpers;
using RestSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace EvroVo.Service.Services
{
    /// <summary>
    /// 预约报告: reserved report tasks of the signed-in account, and the download of their files.
    /// </summary>
    public class BookReportService : DianjingServiceBase, IBookReportService
    {
        public Task<ResultData> Add(BookReport bookReport)
        {
            return Task.Run(() =>
            {
                Account account;
                // Falls back to the signed-in account when Global.ActiveUsers keeps no session for
                // the report's AdUserID, so the booking then goes under the current user.
                if (!Global.ActiveUsers.TryGetValue(bookReport.AdUserID, out account))
                {
                    account = Global.CurrentUser;
                }
                return Call("bookreport/add", account, p =>
                {
                    p["name"] = bookReport.Name;
                    // Numeric and enum fields are sent as their ToString text; start and end dates
                    // go through ToDate, while date_range is passed unchanged.
                    p["parent_report_type"] = bookReport.ParentReportType.ToString();
                    p["report_type"] = bookReport.ReportType.ToString();
                    p["query_ceng"] = bookReport.QueryCeng.ToString();
                    p["source_type"] = bookReport.SourceType.ToString();
                    p["group_day"] = bookReport.GroupDay.ToString();
                    p["start_date"] = ToDate(bookReport.StartDate);
                    p["end_date"] = ToDate(bookReport.EndDate);
                    p["date_range"] = bookReport.DateRange;
                });
            });
        }

        public Task<List<BookReportDto>> GetAll(int mainTaskID)
        {
            // A missing Data becomes an empty list, whereas GetDownloadKey below returns Data as
            // it is and so may give null.
            return Task.Run(() => Call<List<BookReportDto>>("bookreport/list", Global.CurrentUser, p => p["main_task_id"] = mainTaskID.ToString()).Data
                ?? new List<BookReportDto>());
        }

        public Task<BookReportDto> GetDownloadKey(int taskID)
        {
            return Task.Run(() => Call<BookReportDto>("bookreport/downloadKey", Global.CurrentUser, p => p["task_id"] = taskID.ToString()).Data);
        }

        public Task<ResultData> DownloadFile(string url, string path)
        {
            return Task.Run(() =>
            {
                var result = new ResultData();
                try
                {
                    var response = new RestClient(url).Execute(new RestRequest(Method.GET));
                    // The file is written only on HTTP 200 with no transport error; otherwise
                    // SiteHelper fills the result from the status code and nothing is written.
                    if (response.StatusCode == HttpStatusCode.OK && response.ErrorException == null)
                    {
                        // Any file already at path is overwritten.
                        File.WriteAllBytes(path, response.RawBytes);
                        result.Errno = 0;
                    }
                    else
                    {
                        SiteHelper.ProcessStatusCode(GetStatusCode(response), result);
                    }
                }
                catch (Exception ex)
                {
                    // Failures, including a failed write, are logged and their message returned;
                    // Errno is not set on this path.
                    CommonHelper.Logger.LogException(ex);
                    result.Message = ex.Message;
                }
                return result;
            });
        }
    }
}
