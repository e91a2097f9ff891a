/*
 * Calls DianjingService against the in-process server of the class fixture, after signing in
 * through SignedIn. One test checks parsed title recommendations. The other uploads a tiny PNG,
 * adds it to the gallery twice, retags it, lists by the new tag and tries a picture that was never
 * uploaded. SignedIn prepares the shared test context, so the class sits in the "Global"
 * collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using EvroVo.Common.Utils;
using EvroVo.Domain.Models;
using EvroVo.Domain.Services;
using EvroVo.Service.Services;
using EvroVo.Tests.Domain;
using EvroVo.Tests.Service;
using Xunit;

namespace EvroVo.Tests.Material
{
    /// <summary>
    /// The creative and picture calls of the creatives tab (recommendations, picture upload and
    /// gallery) through DianjingService against the in-process stand-in.
    /// </summary>
    [Collection("Global")]
    public class IdeasStandInTests : IClassFixture<StandInFixture>
    {
        /// <summary>
        /// Logs in with the MD5 of the password and takes the first entry of the returned data. It
        /// then builds a fresh service whose Account carries that entry's id, token and salt code;
        /// every later call goes through it.
        /// </summary>
        internal static DianjingService SignedIn()
        {
            DomainTestContext.Ensure();
            var result = new DianjingService().LoginCustomer("crm_demo", CommonHelper.GetMd5Hash("123456")).Result;
            dynamic item = (result.Data as IEnumerable<object>).First();
            return new DianjingService { Account = new Account { UserId = Convert.ToInt64(item["id"]), Token = item["token"], SaltCode = item["saltCode"] } };
        }

        [Fact]
        public void TitleRecommendationsComeParsedWithTheQueryFirstAndNoDescriptions()
        {
            // Title recommendations for "绿植" with one ID. The first result is the expected title,
            // and every description comes back empty.
            var result = SignedIn().GetRecommendCreative(CreativeRecommendType.Title, "绿植", null, new long[] { 7 }).Result;

            Assert.Equal(0, result.Errno);
            Assert.Equal("企业绿植租摆 一站式服务", result.Data.First().Title);
            Assert.All(result.Data, r => Assert.Equal("", r.Desc1));
        }

        /// <summary>
        /// Carries only what the gallery calls read from an uploaded picture.
        /// </summary>
        private class Upload : IAdPictureUploadModel
        {
            public long Width { get; set; }
            public long Height { get; set; }
            public string PicUrl { get; set; }
            public string OriginPicUrl { get; set; }
            public string OriginPicMd5 { get; set; }
            public int InnerSource { get; set; }
            public long? Fid { get; set; }
            public IEnumerable<string> Tags { get; set; }
            public string Md5Key { get; set; }
        }

        [Fact]
        public void UploadedPictureIsServedAddedToTheGalleryOnceAndRetagged()
        {
            var service = SignedIn();
            var userId = service.Account.UserId;
            // A 3x2 PNG header is enough for the host to read its size.
            var png = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, 3, 0, 0, 0, 2, 8, 2, 0, 0, 0 };

            // The upload's data gives the served URL, the md5 key and the size read from the PNG
            // header.
            var uploaded = service.UploadPicToPicasso(png, true).Result as ResultData;
            var data = uploaded.Data as IDictionary;
            var picture = new Upload { PicUrl = (string)data["url"], Md5Key = (string)data["md5_key"], Width = Convert.ToInt64(data["width"]), Height = Convert.ToInt64(data["height"]), Tags = new[] { "鲜花" } };
            // Adding the same picture twice must return the same picid, so the gallery keeps it
            // once.
            var first = service.AddToPichouse(userId, PicSearchOptionSource.Idea, new[] { picture }).Result as ResultData;
            var again = service.AddToPichouse(userId, PicSearchOptionSource.Idea, new[] { picture }).Result as ResultData;
            var picId = Convert.ToInt64(((first.Data as IList)[0] as IDictionary)["picid"]);
            var retagged = service.UpdatePicTags(userId, picId, new[] { "婚礼" }).Result as ResultData;
            // Page 1 of 10, newest first, filtered by the new tag; exactly one match shows the
            // picture now carries it.
            var list = service.GetPichouseList(userId, PicSearchOptionOrder.FromNewToOld, PicSearchOptionSource.Idea, 1, 10, tag: "婚礼").Result as ResultData;
            // An md5 key that was never uploaded is refused with a nonzero Errno.
            var notUploaded = service.AddToPichouse(userId, PicSearchOptionSource.Idea, new[] { new Upload { Md5Key = "0123" } }).Result as ResultData;

            Assert.Equal(new[] { 3L, 2L }, new[] { picture.Width, picture.Height });
            // The served URL returns exactly the uploaded bytes.
            Assert.Equal(png, new WebClient().DownloadData(picture.PicUrl));
            Assert.Equal(picId, Convert.ToInt64(((again.Data as IList)[0] as IDictionary)["picid"]));
            Assert.Equal(0, retagged.Errno);
            var page = list.Data as IDictionary;
            Assert.Equal(1L, Convert.ToInt64(page["count"]));
            Assert.Equal(picId, Convert.ToInt64(((page["list"] as IList)[0] as IDictionary)["picid"]));
            Assert.NotEqual(0, notUploaded.Errno);
        }
    }
}
