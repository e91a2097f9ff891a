/*
 * Covers the advanced styles from three sides: the question-style edit model, the CSV import and
 * export, and the tab that navigates a region to a style type's page. The data tests run in a
 * DataDomain, with a current user set by hand and rows inserted directly. The CSV tests parse each
 * row, build a model with FromCsvRow and export it again, expecting the input text back. The
 * navigation test records requests in Regions and counts reload marks in Page.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.VisualBasic.FileIO;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Ad.ZenmeNia;
using EvroVo.Module.Material.ViewModels;
using EvroVo.Tests.Data;
using EvroVo.Tests.Domain;
using Prism.Regions;
using Unity;
using Xunit;

namespace EvroVo.Tests.Material
{
    /// <summary>
    /// The advanced styles: the tab's navigation to the page of a style type; the edit pane (ZenmeNiaEditModel) edits a copy of the selected style,
    /// or blank items of the page's count, and validates them; the CSV rows the import reads and
    /// the export writes. Each test runs in a DataDomain of its own, signed in as one account.
    /// </summary>
    public class ZenmeNiaTests
    {
        private const long User = 41;
        private const string Data = "[{\"question\":\"围巾怎样洗才不会缩水\",\"answer\":\"羊绒围巾请用三十度以下的温水加中性洗涤剂轻轻按压清洗不要拧干平铺在阴凉处晾干即可\"}]";

        /// <summary>
        /// Inserts a PC question style under the given plan and group, then returns a model copied
        /// from that entity.
        /// </summary>
        private static ZenmeNiaModel<ZenmeNiaQuestionItemModel> Store(long planId, long groupId, string data = Data)
        {
            var entity = new AdZenmeNia { AdUserID = User, AdPlanLocalID = planId, AdGroupLocalID = groupId, AdType = (int)ZenmeNiaType.Question, Device = (int)ZenmeNiaDeviceType.PC, Data = data, Status = 1, LocalStatus = 0 };
            DBContext.GetRepository<IAdZenmeNiaRepository>().Insert(entity);
            return ZenmeNiaModel<ZenmeNiaQuestionItemModel>.CopyFromAdZenmeNia(entity);
        }

        [Fact]
        public void QuestionStyleIsEditedOnACopyAndValidatedOnGoodAndBadInput()
        {
            using (var world = new DataDomain())
            {
                var r = (object[])world.Run(() =>
                {
                    DomainTestContext.Ensure();
                    Global.CurrentUser = new Account { UserId = User, UserName = "user", Website = "shop.example" };
                    var plan = new AdPlan { AdUserID = User, Title = "plan", Status = 1, LocalStatus = 0 };
                    DBContext.GetRepository<IAdPlanRepository>().InsertAsync(plan).Wait();
                    var groups = DBContext.GetRepository<IAdGroupRepository>();
                    var alone = new AdGroup { AdUserID = User, AdPlanLocalID = plan.ID, Title = "alone", Status = 1, LocalStatus = 0 };
                    groups.Insert(alone);
                    var style = Store(plan.ID, alone.ID);

                    // The trailing arguments are the item count and the device.
                    var edit = new ZenmeNiaQuestionEditModel(new[] { style }, 1, ZenmeNiaDeviceType.PC);
                    edit.ValidateAll();
                    var validAsStored = !edit.HasError;
                    // Shortening the edit model's question must give exactly one length message.
                    // The stored model's question stays as it was, which shows that the edit works
                    // on a copy.
                    edit.List[0].Question = "怎样洗";
                    edit.ValidateAll();
                    var tooShort = edit.ErrorMessages.ToArray();
                    var rowUntouched = style.List[0].Question;

                    // With no styles, the model makes one blank item for the count of 1, and the
                    // empty question must be reported.
                    var blank = new ZenmeNiaQuestionEditModel(null, 1, ZenmeNiaDeviceType.PC);
                    blank.ValidateAll();

                    // Several rows show their common content, or blank items when it differs.
                    var same = new ZenmeNiaQuestionEditModel(new[] { style, Store(plan.ID, alone.ID) }, 1, ZenmeNiaDeviceType.PC);
                    // Replacing one word in the second row's JSON makes the questions differ, so
                    // the shown question is null.
                    var differing = new ZenmeNiaQuestionEditModel(new[] { style, Store(plan.ID, alone.ID, Data.Replace("围巾", "手套")) }, 1, ZenmeNiaDeviceType.PC);
                    return new object[] { validAsStored, tooShort, rowUntouched, blank.List.Count, blank.HasError, blank.ErrorMessages.ToArray(),
                        same.List[0].Question, differing.List[0].Question };
                });

                Assert.True((bool)r[0]);
                Assert.Equal(new[] { "问题至少12字节" }, (string[])r[1]);
                Assert.Equal("围巾怎样洗才不会缩水", r[2]);
                Assert.Equal(1, r[3]);
                Assert.True((bool)r[4]);
                Assert.Contains("问题不能为空", (string[])r[5]);
                Assert.Equal("围巾怎样洗才不会缩水", r[6]);
                Assert.Null(r[7]);
            }
        }

        [Fact]
        public void TwoStylesImportedFromCsvExportBackToTheSameRows()
        {
            using (var world = new DataDomain())
            {
                var r = (string[][])world.Run(() =>
                {
                    DomainTestContext.Ensure();
                    Global.CurrentUser = new Account { UserId = 9301, Website = "shop.example" };
                    return Run(ZenmeNiaType.SubLink,
                        "凤舞短子链,计算机,冬装组,冬装计划,启用,,,围巾,http://www.shop.example/1,手套,http://www.shop.example/2,帽子,http://www.shop.example/3,袜子,http://www.shop.example/4",
                        "凤舞短子链,移动,春装组,\"春装,计划\",暂停,,,修身风衣,http://www.shop.example/5,纯棉衬衫,http://www.shop.example/6");
                });
                Assert.Equal(r[0], r[1]);
            }
        }

        [Fact]
        public void ShortGuideAndThreeTabBrandPromotionExportBackToTheSameRows()
        {
            using (var world = new DataDomain())
            {
                var r = (string[][][])world.Run(() =>
                {
                    DomainTestContext.Ensure();
                    Global.CurrentUser = new Account { UserId = 9301, Website = "shop.example" };
                    // One tab is a title and link followed by four items of name, link and
                    // description, 14 fields in all.
                    System.Func<int, string> tab = t => $"冬季新款{t},http://www.shop.example/t{t}," + string.Join(",", Enumerable.Range(1, 4).Select(s => $"羊绒围巾{s},http://www.shop.example/{t}{s},柔软保暖羊绒"));
                    // In the short-guide row, each group is a name and four name/link pairs, of
                    // which the last two are empty. In the brand row, the 29 commas after the
                    // third tab leave 28 empty fields, twice a tab's 14, before the five button
                    // pairs.
                    return new[]
                    {
                        Run(ZenmeNiaType.ShortGuide, "凤舞短导航,计算机,冬装组,冬装计划,启用,,,冬装,围巾,http://www.shop.example/1,手套,http://www.shop.example/2,,,,,春装,帽子,http://www.shop.example/3,袜子,http://www.shop.example/4,,,,"),
                        Run(ZenmeNiaType.BrandPromotion, "品牌活动,计算机,冬装组,冬装计划,启用,,," + tab(1) + "," + tab(2) + "," + tab(3) + new string(',', 29)
                            + string.Join(",", Enumerable.Range(1, 5).Select(b => $"立即购买{b},http://www.shop.example/b{b}")))
                    };
                });
                Assert.Equal(r[0][0], r[0][1]);
                Assert.Equal(r[1][0], r[1][1]);
            }
        }

        private static string[][] Run(ZenmeNiaType type, params string[] rows)
        {
            // The export header gives the column titles that FromCsvRow matches the fields
            // against.
            var titles = ZenmeNiaImportModel.ExportHeader(type).Split(',');

            var exported = rows.Select(row =>
            {
                string[] fields;
                // Quoted fields are honoured, so "春装,计划" stays one plan name.
                using (var parser = new TextFieldParser(new StringReader(row)) { HasFieldsEnclosedInQuotes = true })
                {
                    parser.SetDelimiters(",");
                    fields = parser.ReadFields();
                }
                var result = ZenmeNiaImportModel.FromCsvRow(titles, fields, type);
                // When FromCsvRow returns no model, its second item takes the row's place, so the
                // comparison fails and shows it.
                return result.Item1 == null ? result.Item2 : ZenmeNiaImportModel.Export(result.Item1);
            }).ToArray();
            return new[] { rows, exported };
        }

        /// <summary>
        /// Records each navigation as region, view and the three parameters. The one-argument
        /// overload passes null, which the indexer would throw on, so every expected request must
        /// carry parameters.
        /// </summary>
        private class Regions : IRegionManager
        {
            public readonly List<string> Requests = new List<string>();

            public void RequestNavigate(string regionName, string source)
            {
                RequestNavigate(regionName, source, null);
            }

            public void RequestNavigate(string regionName, string source, NavigationParameters p)
            {
                Requests.Add($"{regionName} {source} {p["PlanLocalId"]} {p["GroupLocalId"]} {p["Device"]}");
            }
        }

        private class Page : TZenmeNiaManageBaseViewModel
        {
            public int Marks;
            public override ZenmeNiaDeviceType? CurrentDevice { get; set; }
            public override void MarkNeedReloadData() { Marks++; }
            public override void ReleaseZenmeniaData() { }
            public override void ClearAllFilters() { }
        }

        [Fact]
        public void TabNavigatesItsRegionToTheChosenTypesPageWithPlanGroupAndDevice()
        {
            var regions = new Regions();
            var container = new UnityContainer();
            var page = new Page();
            // Views are registered only for Link and Video, and the page instance is registered
            // under the name Link.
            container.RegisterType<object, Page>("ZenmeNiaLinkManage");
            container.RegisterType<object, Page>("ZenmeNiaVideoManage");
            container.RegisterInstance<TZenmeNiaManageBaseViewModel>("Link", page);
            var tab = new ZenmeNiaManageViewModel(regions, container);

            // Setting the plan alone, or the Link type, before loading sends no request. The first
            // request comes from LoadedCmd, with an empty group and PC.
            tab.UpdateDataSource(7);
            tab.CurrentZenmeNiaType = ZenmeNiaType.Link;
            tab.LoadedCmd.Execute(null);
            // Each later change of group, device or type navigates again with the current values.
            // Choosing Window adds no request, so four requests are expected.
            tab.UpdateDataSource(7, 9);
            tab.CurrentDevice = ZenmeNiaDeviceType.Mobile;
            tab.CurrentZenmeNiaType = ZenmeNiaType.Window;
            tab.CurrentZenmeNiaType = ZenmeNiaType.Video;
            tab.MarkNeedReloadData();

            Assert.Equal(new[]
            {
                "ZenmeNiaRegion ZenmeNiaLinkManage 7  PC", "ZenmeNiaRegion ZenmeNiaLinkManage 7 9 PC",
                "ZenmeNiaRegion ZenmeNiaLinkManage 7 9 Mobile", "ZenmeNiaRegion ZenmeNiaVideoManage 7 9 Mobile"
            }, regions.Requests);
            // The tab's reload mark reaches the registered page exactly once.
            Assert.Equal(1, page.Marks);
        }
    }
}
