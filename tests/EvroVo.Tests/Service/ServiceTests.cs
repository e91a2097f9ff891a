/*
 * Drives DianjingService, UCenterService and BookReportService against the in-process server that
 * StandInFixture starts, and reads each reply's Data by indexing it as dictionaries and lists, the
 * way callers do. The tests both read state the server holds (captcha text, session salt, stored
 * PV records) and write it (the announced version), so they share fixture.Server with every other
 * class that uses the fixture. The Global collection keeps these tests from running alongside
 * other classes in that collection. The passport test depends on call order: a wrong password
 * first makes the next plain login require a captcha.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using EvroVo.Common.Utils;
using EvroVo.Domain.Models;
using EvroVo.Domain.Services;
using EvroVo.Service.Services;
using EvroVo.Tests.Domain;
using Newtonsoft.Json.Linq;
using Xunit;

namespace EvroVo.Tests.Service
{
    /// <summary>
    /// DianjingService, UCenterService and BookReportService over HTTP against the in-process
    /// stand-in, read the way their callers read the results.
    /// </summary>
    [Collection("Global")]
    public class ServiceTests : IClassFixture<StandInFixture>
    {
        private readonly StandInFixture fixture;

        public ServiceTests(StandInFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>Signs in as LoginViewModel.LoginByCustomer does and builds the first account from the reply.</summary>
        private static Account CrmAccount()
        {
            var result = new DianjingService().LoginCustomer("crm_demo", CommonHelper.GetMd5Hash("123456")).Result;
            Assert.Equal(0, result.Errno);
            // Data is a sequence of per-account items; the first item's id, token, saltCode and
            // advisor_id become the Account that the consumption test passes to its calls, with
            // advisor_id landing in CRMID.
            dynamic item = (result.Data as IEnumerable<object>).First();
            return new Account { UserId = Convert.ToInt64(item["id"]), Token = item["token"], SaltCode = item["saltCode"], CRMID = item["advisor_id"] };
        }

        [Fact]
        public void CrmLoginGivesEachAccountItsTokenAndSalt()
        {
            var service = new DianjingService();

            // The wrong password goes first on the same service object, and the server is expected
            // to reject it with PasswordWrong before the correct hash succeeds.
            var wrong = service.LoginCustomer("crm_demo", CommonHelper.GetMd5Hash("654321")).Result;
            var result = service.LoginCustomer("crm_demo", CommonHelper.GetMd5Hash("123456")).Result;

            Assert.Equal((int)DianjingErrNo.PasswordWrong, wrong.Errno);
            Assert.Equal(0, result.Errno);
            var items = (result.Data as IEnumerable<object>).Cast<IDictionary>().ToList();
            // Exactly two accounts are expected, in the order 1001 then 1002; both share advisor
            // 9001, and only the second is checked for crm_role_id.
            Assert.Equal(new long[] { 1001, 1002 }, items.Select(b => Convert.ToInt64(b["id"])));
            Assert.All(items, b =>
            {
                Assert.IsType<string>(b["token"]);
                Assert.IsType<string>(b["saltCode"]);
                Assert.Equal("9001", b["advisor_id"]);
            });
            Assert.True(items[1].Contains("crm_role_id"));
        }

        [Fact]
        public void PassportLoginAsksForACaptchaAfterAWrongPassword()
        {
            var service = new UCenterService();
            var md5 = CommonHelper.GetMd5Hash("123456");

            // Order matters: this failed attempt is what makes the correct password alone fail
            // next with NeedAuthCode.
            var wrong = service.Login("dj_demo", CommonHelper.GetMd5Hash("bad")).Result;
            var withoutCaptcha = service.Login("dj_demo", md5).Result;
            var captcha = service.GetCaptcha().Result;
            // Item1 is the captcha key; the server is asked for the text it issued under that key,
            // and the key goes with the text into the fourth login.
            var text = fixture.Server.Passport.CaptchaText(captcha.Item1);
            var signedIn = service.Login("dj_demo", md5, text, captcha.Item1).Result;
            // The salt is fetched with the signed-in account and stored in its SaltCode before the
            // detail call uses that account.
            var salt = new DianjingService().GetSaltCode(signedIn).Result as ResultData;
            signedIn.SaltCode = Convert.ToString(salt.Data);
            var detail = new DianjingService().GetAccountDetail(signedIn).Result as ResultData;

            Assert.Equal(DianjingErrNo.PasswordWrong, wrong.DetailErrorNo);
            Assert.Equal(LoginState.LoginFail, wrong.LoginStatus);
            Assert.Equal(DianjingErrNo.NeedAuthCode, withoutCaptcha.DetailErrorNo);
            Assert.NotEmpty(captcha.Item2);
            Assert.Equal(LoginState.LoginSuccess, signedIn.LoginStatus);
            // The API knows the session by its cookies Q and T.
            Assert.Equal(0, salt.Errno);
            Assert.Equal(fixture.Server.Passport.Session(signedIn.Q, signedIn.T).Salt, salt.Data);
            // The passport's qid is the account LoginByDianjingUser reads the details of.
            Assert.Equal(0, detail.Errno);
        }

        [Fact]
        public void AccountDetailAndConsumptionComeInTheShapesTheirCallersIndex()
        {
            var account = CrmAccount();
            var service = new DianjingService { Account = account };
            // Adding two days makes the range cover three days, so the per-day reply is expected
            // to list start, the day after and end, with both ends included.
            var start = new DateTime(2026, 3, 1);
            var end = start.AddDays(2);

            var detail = service.GetAccountDetail(account).Result as ResultData;
            // The fourth argument picks per-day rows (true) or one summed row (false), as the
            // asserts below read them.
            var byDay = service.GetAccountConsum(account, start, end, true, 0).Result as ResultData;
            var total = service.GetAccountConsum(account, start, end, false, 0).Result as ResultData;
            var keywords = service.GetKeyWordsConsumeReport(account.UserId, start, end, new long[] { 11, 12 }, ReportDeviceType.PC).Result as ResultData;

            Assert.Equal(0, detail.Errno);
            var json = detail.Data as IDictionary<string, object>;
            Assert.Equal("crm_demo_a", Convert.ToString(json["user_name"]));
            Assert.Equal(100m, Convert.ToDecimal(json["quota_dianjing"]));
            // ips comes back as the text of an empty JSON array, not as a list.
            Assert.Equal("[]", Convert.ToString(json["ips"]));

            var days = (byDay.Data as IEnumerable<object>).Cast<IDictionary<string, object>>().ToList();
            Assert.Equal(new[] { start, start.AddDays(1), end }, days.Select(d => DateTime.Parse(d["create_date"].ToString())));
            var sum = (total.Data as IEnumerable<object>).FirstOrDefault() as IDictionary<string, object>;
            // The summed row must equal the per-day rows added up, for costs and for clicks alike.
            Assert.Equal(days.Sum(d => Convert.ToDecimal(d["costs"])), Convert.ToDecimal(sum["costs"]));
            Assert.Equal(days.Sum(d => Convert.ToInt64(d["clicks"])), Convert.ToInt64(sum["clicks"]));

            // The keyword report's Data enumerates as key/value pairs keyed by keyword id as text,
            // in the order the ids were asked for; each value is a dictionary holding
            // ad_keyword_id.
            var rows = (keywords.Data as IEnumerable).Cast<KeyValuePair<string, object>>().ToList();
            Assert.Equal(new[] { "11", "12" }, rows.Select(b => b.Key));
            Assert.Equal(12L, Convert.ToInt64((rows[1].Value as IDictionary<string, object>)["ad_keyword_id"]));
        }

        [Fact]
        public void PvBatchIsHeldByTheStandIn()
        {
            DomainTestContext.Ensure();
            var pv = new PVModel(PVType.Install, 1, "a&b");

            var result = new DianjingService().BatchSavePV(new List<PVModel> { pv }, 5000);

            Assert.Equal(0, result.Errno);
            // Last() takes the record the server stored most recently, which is this batch's only
            // PV.
            var held = fixture.Server.Api.Pvs.Last();
            Assert.Equal((int)PVType.Install, (int)held["pv_type"]);
            // The ampersand in the remark does not survive, so the server holds "ab", while
            // make_time arrives exactly as pv holds it.
            Assert.Equal("ab", (string)held["remark"]);
            Assert.Equal(pv.make_time, (string)held["make_time"]);
        }

        [Fact]
        public void VersionCheckGivesTheFiveFieldsTheUpgradeReads()
        {
            // The announced version is shared server state, and UpgradeCheckTests overwrites it
            // too, so each test sets all five fields before checking.
            fixture.Server.Api.Version = new JObject
            {
                { "version_num", "9.1.0.0" }, { "md5_sign", "0123" }, { "url", "http://127.0.0.1/setup.exe" }, { "intro", "新版本" }, { "enable_skip", 2 }
            };

            var result = new DianjingService().CheckClientVersion().Result as ResultData<object>;

            Assert.Equal(0, result.Errno);
            var data = result.Data as IDictionary<string, object>;
            Assert.Equal("9.1.0.0", data["version_num"].ToString());
            Assert.Equal("0123", data["md5_sign"].ToString());
            Assert.Equal("http://127.0.0.1/setup.exe", data["url"].ToString());
            Assert.Equal("新版本", data["intro"].ToString());
            Assert.Equal(2, Convert.ToInt32(data["enable_skip"]));
        }

        [Fact]
        public void NothingListeningEndsInErrnoMinusOneAndAMessage()
        {
            // Binding port 0 lets the system pick a free loopback port; stopping the listener
            // right away leaves nothing accepting there, so the download cannot connect.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var path = Path.GetTempFileName();

            var result = new BookReportService().DownloadFile($"http://127.0.0.1:{port}/report.csv", path).Result;

            // A failed connection is expected to surface as errno -1 with an error message
            // containing the given text, not as an exception.
            Assert.Equal(-1, result.Errno);
            Assert.Contains("网络", result.GetErrorMsg());
            File.Delete(path);
        }
    }
}
