/*
 * Converts CSV rows into advanced-style ad models of ten kinds, and turns those models back into
 * CSV header and data rows. FromCsvRow maps each header text to its cell and checks the shared
 * columns: type, device, group, plan and status. It then hands the dictionary to one per-type
 * builder, which fills numbered item slots, keeps optional slots only when they hold data,
 * validates, and stores the item list as JSON in Data with a local timestamp. Validate numbers
 * item messages using the nested Matchs prefix arrays, runs model-level validators and asks the
 * repository whether a matching record already exists. The nested constant classes hold the exact
 * header texts the builders look up, while ExportHeader writes the same headers as literals and
 * Export writes cells in the same order, so import and export must change together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using EvroVo.Common.Utils;
using EvroVo.Common.Validation;
using EvroVo.Domain.Data;
using EvroVo.Domain.Models.Ad.ZenmeNia;
using EvroVo.Domain.Validation;
using NewLife;

namespace EvroVo.Domain.Models
{
    /// <summary>
    /// 凤舞导入模型
    /// </summary>
    public class ZenmeNiaImportModel
    {
        /// <summary>
        /// 从csv文件一行解析创建模型
        /// </summary>
        /// <param name="titles">csv文件头</param>
        /// <param name="fields">csv文件数据行</param>
        /// <param name="zenmeNiaType">导入凤舞类型</param>
        /// <returns>返回格式为Item1为结果，Item2为错误。</returns>
        public static Tuple<ZenmeNiaModel, string> FromCsvRow(string[] titles, string[] fields, ZenmeNiaType zenmeNiaType)
        {
            // Maps each header text to the cell in the same column. A blank header is skipped, and
            // a repeated header keeps its first column because the ContainsKey test stops a second
            // Add, which would throw ArgumentException. Every later lookup is an exact,
            // case-sensitive match against the constants in the nested classes, so header text
            // must match them character for character.
            var dic = new Dictionary<string, string>();
            var count = titles.Length;
            for (var i = 0; i < count; i++)
            {
                if (!string.IsNullOrWhiteSpace(titles[i]) && !dic.ContainsKey(titles[i]))
                {
                    // A row shorter than the header still gets an entry, set to null, so a missing
                    // trailing cell reads the same as an absent column. Example: with 10 headers
                    // and 8 fields, the last two header keys map to null.
                    if (fields.Length > i)
                        dic.Add(titles[i], CommonHelper.TrimNull(fields[i]));
                    else
                        dic.Add(titles[i], null);
                }
            }
            //验证凤舞类型
            if (!dic.ContainsKey(_.ZenmeNiaType) || dic[_.ZenmeNiaType] != zenmeNiaType.GetDescription())
            {
                // The type cell must equal the description text of the type the caller asked for,
                // as returned by GetDescription. A sheet exported for one type therefore cannot be
                // imported as another. A missing type column fails the same way.
                return new Tuple<ZenmeNiaModel, string>(null, "导入失败！创意类型未填写或填写错误！");
            }

            // Group and plan are read here but are written onto the model only after the type
            // builder has succeeded.
            string adPlan = dic.ContainsKey(_.AdPlanTitle) ? dic[_.AdPlanTitle] : null;
            string adGroup = dic.ContainsKey(_.AdGroupTitle) ? dic[_.AdGroupTitle] : null;
            // Status is nullable: a missing column gives null, and null becomes Enable at the end.
            // A present column is converted by AdModel.ConvertToStatus.
            EnableState? status = dic.ContainsKey(_.Status) ? (EnableState?)AdModel.ConvertToStatus(dic[_.Status]) : null;
            // Starts at the enum default, which is zero. Any cell text other than the two cases
            // below leaves it at zero, and the check that follows then fails.
            ZenmeNiaDeviceType device = default(ZenmeNiaDeviceType);
            if (dic.ContainsKey(_.DeviceType))
            {
                switch (dic[_.DeviceType])
                {
                    // Matching is exact, so extra spaces or any other wording leave device at zero
                    // and the row is rejected.
                    case "计算机":
                        device = ZenmeNiaDeviceType.PC;
                        break;
                    case "移动":
                        device = ZenmeNiaDeviceType.Mobile;
                        break;
                }
            }
            //验证设备类型
            if (device == 0)
            {
                // Reached when the device column is missing or its text is not one of the two
                // recognised values.
                return new Tuple<ZenmeNiaModel, string>(null, "导入失败！设备类型未填写或填写错误！");
            }
            //验证推广计划
            if (string.IsNullOrEmpty(adGroup))
            {
                // Group is checked before plan, so a row that lacks both reports only the group
                // error.
                return new Tuple<ZenmeNiaModel, string>(null, "导入失败！推广组不能为空！");
            }
            if (string.IsNullOrEmpty(adPlan))
            {
                return new Tuple<ZenmeNiaModel, string>(null, "导入失败！推广计划不能为空！");
            }

            // Each builder returns either a model with a null message, or null with a message that
            // starts with 导入失败！.
            Tuple<ZenmeNiaModel, string> result = null;
            // Dispatches on the requested type. Four of the ten types (List, ShortGuide,
            // BrandPromotion and BrandProduct) accept only PC and return an error for Mobile
            // before any builder runs.
            switch (zenmeNiaType)
            {
                case ZenmeNiaType.Guide:
                    // Guide accepts both devices. The builder reads a different number of guides
                    // for each: three on PC and up to six on Mobile.
                    result = FromGuide(dic, device);
                    break;
                case ZenmeNiaType.Window:
                    result = FromWindow(dic, device);
                    break;
                case ZenmeNiaType.List:
                    if (device == ZenmeNiaDeviceType.Mobile)
                    {
                        return new Tuple<ZenmeNiaModel, string>(null, "导入失败！凤舞列表只支持计算机设备类型！");
                    }
                    result = FromList(dic, device);
                    break;
                case ZenmeNiaType.Link:
                    result = FromLink(dic, device);
                    break;
                case ZenmeNiaType.SubLink:
                    result = FromSubLink(dic, device);
                    break;
                case ZenmeNiaType.LaimgSublinks:
                    result = FromLaimgSublinks(dic, device);
                    break;
                case ZenmeNiaType.Question:
                    result = FromQuestion(dic, device);
                    break;
                case ZenmeNiaType.ShortGuide:
                    if (device == ZenmeNiaDeviceType.Mobile)
                    {
                        return new Tuple<ZenmeNiaModel, string>(null, "导入失败！短导航只支持计算机设备类型！");
                    }
                    result = FromShortGuide(dic, device);
                    break;
                case ZenmeNiaType.BrandPromotion:
                    if (device == ZenmeNiaDeviceType.Mobile)
                    {
                        return new Tuple<ZenmeNiaModel, string>(null, "导入失败！品牌活动只支持计算机设备类型！");
                    }
                    result = FromBrandPromotion(dic, device);
                    break;
                case ZenmeNiaType.BrandProduct:
                    if (device == ZenmeNiaDeviceType.Mobile)
                    {
                        return new Tuple<ZenmeNiaModel, string>(null, "导入失败！品牌商品只支持计算机设备类型！");
                    }
                    result = FromBrandProduct(dic, device);
                    break;
            }

            // A failed builder's tuple is passed back unchanged so its message reaches the caller.
            if (result.Item1 == null)
                return result;

            // Shared fields are copied onto the built model only at this point, so the builders
            // and the Validate calls inside them run before group and plan are assigned.
            result.Item1.AdPlanTitle = adPlan;
            result.Item1.AdGroupTitle = adGroup;
            // An absent status column becomes Enable. Any value ConvertToStatus returned is kept
            // as it is.
            result.Item1.Status = status.HasValue ? status : EnableState.Enable;
            // A new tuple is built with Item2 set to null, which signals success to the caller.
            return new Tuple<ZenmeNiaModel, string>(result.Item1, null);
        }

        #region 凤舞列表

        // 从导入数据生成凤舞列表的等价模型类
        private static Tuple<ZenmeNiaModel, string> FromList(Dictionary<string, string> dic, ZenmeNiaDeviceType deviceType)
        {
            // Builds a list creative from six numbered groups of five cells. Items 1 to 4 are
            // always added, even when empty, so the item validation inside Validate runs on them.
            // Items 5 and 6 are added only when at least one of their five cells has text, so a
            // row yields 4 to 6 items.
            var model = new ZenmeNiaModel<ZenmeNiaListItemModel>();
            model.Device = deviceType;
            model.AdType = ZenmeNiaTypeWithoutAll.List;

            model.List = new System.Collections.ObjectModel.ObservableCollection<ZenmeNiaListItemModel>();
            // 第1项
            var item1 = new ZenmeNiaListItemModel();
            // Each item copies the model's device, as in every builder in this class, so item and
            // model agree on device.
            item1.Device = model.Device;
            // The ContainsKey guard makes a missing column read as null instead of throwing
            // KeyNotFoundException. Every cell read in the builders uses the same pattern.
            item1.Title = dic.ContainsKey(_List.Title1) ? dic[_List.Title1] : null;
            item1.ProductDesc = dic.ContainsKey(_List.ProductDesc1) ? dic[_List.ProductDesc1] : null;
            item1.Desc = dic.ContainsKey(_List.Desc1) ? dic[_List.Desc1] : null;
            item1.Tag = dic.ContainsKey(_List.Tag1) ? dic[_List.Tag1] : null;
            item1.Url = dic.ContainsKey(_List.Url1) ? dic[_List.Url1] : null;
            model.List.Add(item1);
            // 第2项
            var item2 = new ZenmeNiaListItemModel();
            item2.Device = model.Device;
            item2.Title = dic.ContainsKey(_List.Title2) ? dic[_List.Title2] : null;
            item2.ProductDesc = dic.ContainsKey(_List.ProductDesc2) ? dic[_List.ProductDesc2] : null;
            item2.Desc = dic.ContainsKey(_List.Desc2) ? dic[_List.Desc2] : null;
            item2.Tag = dic.ContainsKey(_List.Tag2) ? dic[_List.Tag2] : null;
            item2.Url = dic.ContainsKey(_List.Url2) ? dic[_List.Url2] : null;
            // Every item must share item 1's click tag. String != compares values, so two nulls
            // count as equal, while null against "" is a mismatch. Example: "A" and "A" pass; "A"
            // and "B" return this error before item 2 is added.
            if (item1.Tag != item2.Tag)
            {
                return new Tuple<ZenmeNiaModel, string>(null, "导入失败！同一凤舞列表，点击标签需填写一致！");
            }
            model.List.Add(item2);
            // 第3项
            var item3 = new ZenmeNiaListItemModel();
            item3.Device = model.Device;
            item3.Title = dic.ContainsKey(_List.Title3) ? dic[_List.Title3] : null;
            item3.ProductDesc = dic.ContainsKey(_List.ProductDesc3) ? dic[_List.ProductDesc3] : null;
            item3.Desc = dic.ContainsKey(_List.Desc3) ? dic[_List.Desc3] : null;
            item3.Tag = dic.ContainsKey(_List.Tag3) ? dic[_List.Tag3] : null;
            item3.Url = dic.ContainsKey(_List.Url3) ? dic[_List.Url3] : null;
            // Item 3 is compared with item 1, not item 2. Because item 2 already passed its own
            // check, the mandatory items end up all equal.
            if (item1.Tag != item3.Tag)
            {
                return new Tuple<ZenmeNiaModel, string>(null, "导入失败！同一凤舞列表，点击标签需填写一致！");
            }
            model.List.Add(item3);
            // 第4项
            var item4 = new ZenmeNiaListItemModel();
            item4.Device = model.Device;
            item4.Title = dic.ContainsKey(_List.Title4) ? dic[_List.Title4] : null;
            item4.ProductDesc = dic.ContainsKey(_List.ProductDesc4) ? dic[_List.ProductDesc4] : null;
            item4.Desc = dic.ContainsKey(_List.Desc4) ? dic[_List.Desc4] : null;
            item4.Tag = dic.ContainsKey(_List.Tag4) ? dic[_List.Tag4] : null;
            item4.Url = dic.ContainsKey(_List.Url4) ? dic[_List.Url4] : null;
            if (item1.Tag != item4.Tag)
            {
                return new Tuple<ZenmeNiaModel, string>(null, "导入失败！同一凤舞列表，点击标签需填写一致！");
            }
            model.List.Add(item4);
            // 第5项
            var item5 = new ZenmeNiaListItemModel();
            item5.Device = model.Device;
            item5.Title = dic.ContainsKey(_List.Title5) ? dic[_List.Title5] : null;
            item5.ProductDesc = dic.ContainsKey(_List.ProductDesc5) ? dic[_List.ProductDesc5] : null;
            item5.Desc = dic.ContainsKey(_List.Desc5) ? dic[_List.Desc5] : null;
            item5.Tag = dic.ContainsKey(_List.Tag5) ? dic[_List.Tag5] : null;
            item5.Url = dic.ContainsKey(_List.Url5) ? dic[_List.Url5] : null;
            // An optional slot is skipped entirely when all five of its cells are empty.
            if (!string.IsNullOrEmpty(item5.Title) || !string.IsNullOrEmpty(item5.ProductDesc) || !string.IsNullOrEmpty(item5.Desc) ||
                !string.IsNullOrEmpty(item5.Tag) || !string.IsNullOrEmpty(item5.Url))
            {
                // An optional item with an empty tag is accepted without comparison; only a
                // non-empty tag must equal item 1's. Example: item 1 has tag "A" and item 5 has a
                // title but no tag, so item 5 is kept.
                if (!string.IsNullOrEmpty(item5.Tag) && item1.Tag != item5.Tag)
                {
                    return new Tuple<ZenmeNiaModel, string>(null, "导入失败！同一凤舞列表，点击标签需填写一致！");
                }
                model.List.Add(item5);
            }
            // 第6项
            var item6 = new ZenmeNiaListItemModel();
            item6.Device = model.Device;
            item6.Title = dic.ContainsKey(_List.Title6) ? dic[_List.Title6] : null;
            item6.ProductDesc = dic.ContainsKey(_List.ProductDesc6) ? dic[_List.ProductDesc6] : null;
            item6.Desc = dic.ContainsKey(_List.Desc6) ? dic[_List.Desc6] : null;
            item6.Tag = dic.ContainsKey(_List.Tag6) ? dic[_List.Tag6] : null;
            item6.Url = dic.ContainsKey(_List.Url6) ? dic[_List.Url6] : null;
            if (!string.IsNullOrEmpty(item6.Title) || !string.IsNullOrEmpty(item6.ProductDesc) || !string.IsNullOrEmpty(item6.Desc) ||
                !string.IsNullOrEmpty(item6.Tag) || !string.IsNullOrEmpty(item6.Url))
            {
                if (!string.IsNullOrEmpty(item6.Tag) && item1.Tag != item6.Tag)
                {
                    return new Tuple<ZenmeNiaModel, string>(null, "导入失败！同一凤舞列表，点击标签需填写一致！");
                }
                model.List.Add(item6);
            }

            //验证
            var errorsMsg = Validate(model);
            // Validate numbers each item's messages, runs the model validators and checks the
            // repository. Any message fails the row. Messages are joined with ';' after the 导入失败！
            // prefix, so two messages a and b give 导入失败！a;b.
            if (!errorsMsg.Item1)
                return new Tuple<ZenmeNiaModel, string>(null, "导入失败！" + errorsMsg.Item2?.Join(";"));

            // On success the item list is serialised with Json.NET into Data, and LocalUpdateTime
            // records the moment of import in local time. Every builder ends the same way.
            model.Data = JsonConvert.SerializeObject(model.List);
            model.LocalUpdateTime = DateTime.Now;

            return new Tuple<ZenmeNiaModel, string>(model, null);
        }

        #endregion

        #region 凤舞链接

        // 从导入数据生成凤舞链接的等价模型类
        private static Tuple<ZenmeNiaModel, string> FromLink(Dictionary<string, string> dic, ZenmeNiaDeviceType deviceType)
        {
            // Builds a link creative from ten slots of tag, text and URL. Slots 1 and 2 are always
            // kept. Slot 3 is always kept on Mobile, but on PC only when filled. Slots 4 to 10 are
            // kept only when filled. A PC row therefore yields 2 to 10 items and a Mobile row 3 to
            // 10.
            var model = new ZenmeNiaModel<ZenmeNiaLinkItemModel>();
            model.Device = deviceType;
            model.AdType = ZenmeNiaTypeWithoutAll.Link;

            model.List = new System.Collections.ObjectModel.ObservableCollection<ZenmeNiaLinkItemModel>();
            // 第1项
            var item1 = new ZenmeNiaLinkItemModel();
            item1.Device = model.Device;
            // Desc is read from the 子链标签 columns, Title from 链接文字 and Url from 链接网址. ExportLink
            // writes them back in that order.
            item1.Desc = dic.ContainsKey(_Link.Desc1) ? dic[_Link.Desc1] : null;
            item1.Title = dic.ContainsKey(_Link.Title1) ? dic[_Link.Title1] : null;
            item1.Url = dic.ContainsKey(_Link.Url1) ? dic[_Link.Url1] : null;
            model.List.Add(item1);
            // 第2项
            var item2 = new ZenmeNiaLinkItemModel();
            item2.Device = model.Device;
            item2.Desc = dic.ContainsKey(_Link.Desc2) ? dic[_Link.Desc2] : null;
            item2.Title = dic.ContainsKey(_Link.Title2) ? dic[_Link.Title2] : null;
            item2.Url = dic.ContainsKey(_Link.Url2) ? dic[_Link.Url2] : null;
            model.List.Add(item2);
            // 第3项
            var item3 = new ZenmeNiaLinkItemModel();
            item3.Device = model.Device;
            item3.Desc = dic.ContainsKey(_Link.Desc3) ? dic[_Link.Desc3] : null;
            item3.Title = dic.ContainsKey(_Link.Title3) ? dic[_Link.Title3] : null;
            item3.Url = dic.ContainsKey(_Link.Url3) ? dic[_Link.Url3] : null;
            // Mobile keeps slot 3 even when it is empty, so it is validated like slots 1 and 2. PC
            // keeps it only when at least one of its three cells has text.
            if (deviceType == ZenmeNiaDeviceType.Mobile || !string.IsNullOrEmpty(item3.Desc) || !string.IsNullOrEmpty(item3.Title) || !string.IsNullOrEmpty(item3.Url))
            {
                model.List.Add(item3);
            }
            // 第4项
            var item4 = new ZenmeNiaLinkItemModel();
            item4.Device = model.Device;
            item4.Desc = dic.ContainsKey(_Link.Desc4) ? dic[_Link.Desc4] : null;
            item4.Title = dic.ContainsKey(_Link.Title4) ? dic[_Link.Title4] : null;
            item4.Url = dic.ContainsKey(_Link.Url4) ? dic[_Link.Url4] : null;
            // Slots 4 to 10 share one rule: a slot is skipped when all three cells are empty. Gaps
            // are allowed. Example: slot 4 empty and slot 5 filled on PC gives items 1, 2 and 5,
            // and Validate numbers slot 5's messages as 3 because it uses list position.
            if (!string.IsNullOrEmpty(item4.Desc) || !string.IsNullOrEmpty(item4.Title) || !string.IsNullOrEmpty(item4.Url))
            {
                model.List.Add(item4);
            }
            // 第5项
            var item5 = new ZenmeNiaLinkItemModel();
            item5.Device = model.Device;
            item5.Desc = dic.ContainsKey(_Link.Desc5) ? dic[_Link.Desc5] : null;
            item5.Title = dic.ContainsKey(_Link.Title5) ? dic[_Link.Title5] : null;
            item5.Url = dic.ContainsKey(_Link.Url5) ? dic[_Link.Url5] : null;
            if (!string.IsNullOrEmpty(item5.Desc) || !string.IsNullOrEmpty(item5.Title) || !string.IsNullOrEmpty(item5.Url))
            {
                model.List.Add(item5);
            }
            // 第6项
            var item6 = new ZenmeNiaLinkItemModel();
            item6.Device = model.Device;
            item6.Desc = dic.ContainsKey(_Link.Desc6) ? dic[_Link.Desc6] : null;
            item6.Title = dic.ContainsKey(_Link.Title6) ? dic[_Link.Title6] : null;
            item6.Url = dic.ContainsKey(_Link.Url6) ? dic[_Link.Url6] : null;
            if (!string.IsNullOrEmpty(item6.Desc) || !string.IsNullOrEmpty(item6.Title) || !string.IsNullOrEmpty(item6.Url))
            {
                model.List.Add(item6);
            }
            // 第7项
            var item7 = new ZenmeNiaLinkItemModel();
            item7.Device = model.Device;
            item7.Desc = dic.ContainsKey(_Link.Desc7) ? dic[_Link.Desc7] : null;
            item7.Title = dic.ContainsKey(_Link.Title7) ? dic[_Link.Title7] : null;
            item7.Url = dic.ContainsKey(_Link.Url7) ? dic[_Link.Url7] : null;
            if (!string.IsNullOrEmpty(item7.Desc) || !string.IsNullOrEmpty(item7.Title) || !string.IsNullOrEmpty(item7.Url))
            {
                model.List.Add(item7);
            }
            // 第8项
            var item8 = new ZenmeNiaLinkItemModel();
            item8.Device = model.Device;
            item8.Desc = dic.ContainsKey(_Link.Desc8) ? dic[_Link.Desc8] : null;
            item8.Title = dic.ContainsKey(_Link.Title8) ? dic[_Link.Title8] : null;
            item8.Url = dic.ContainsKey(_Link.Url8) ? dic[_Link.Url8] : null;
            if (!string.IsNullOrEmpty(item8.Desc) || !string.IsNullOrEmpty(item8.Title) || !string.IsNullOrEmpty(item8.Url))
            {
                model.List.Add(item8);
            }
            // 第9项
            var item9 = new ZenmeNiaLinkItemModel();
            item9.Device = model.Device;
            item9.Desc = dic.ContainsKey(_Link.Desc9) ? dic[_Link.Desc9] : null;
            item9.Title = dic.ContainsKey(_Link.Title9) ? dic[_Link.Title9] : null;
            item9.Url = dic.ContainsKey(_Link.Url9) ? dic[_Link.Url9] : null;
            if (!string.IsNullOrEmpty(item9.Desc) || !string.IsNullOrEmpty(item9.Title) || !string.IsNullOrEmpty(item9.Url))
            {
                model.List.Add(item9);
            }
            // 第10项
            var item10 = new ZenmeNiaLinkItemModel();
            item10.Device = model.Device;
            item10.Desc = dic.ContainsKey(_Link.Desc10) ? dic[_Link.Desc10] : null;
            item10.Title = dic.ContainsKey(_Link.Title10) ? dic[_Link.Title10] : null;
            item10.Url = dic.ContainsKey(_Link.Url10) ? dic[_Link.Url10] : null;
            if (!string.IsNullOrEmpty(item10.Desc) || !string.IsNullOrEmpty(item10.Title) || !string.IsNullOrEmpty(item10.Url))
            {
                model.List.Add(item10);
            }

            //验证
            var errorsMsg = Validate(model);
            // Same failure format as the other builders that call Validate: 导入失败！ followed by the
            // messages joined with ';'.
            if (!errorsMsg.Item1)
                return new Tuple<ZenmeNiaModel, string>(null, "导入失败！" + errorsMsg.Item2?.Join(";"));

            model.Data = JsonConvert.SerializeObject(model.List);
            model.LocalUpdateTime = DateTime.Now;

            return new Tuple<ZenmeNiaModel, string>(model, null);
        }

        #endregion

        #region 凤舞子链

        // 从导入数据生成凤舞子链的等价模型类
        private static Tuple<ZenmeNiaModel, string> FromSubLink(Dictionary<string, string> dic, ZenmeNiaDeviceType deviceType)
        {
            // Builds a sub-link creative from ten text and URL slots. Slots 1 and 2 are always
            // kept. Slots 3 and 4 are always kept on PC, but on Mobile only when filled. Slots 5
            // to 10 are kept only when filled. A PC row yields 4 to 10 items and a Mobile row 2 to
            // 10.
            var model = new ZenmeNiaModel<ZenmeNiaSubLinkItemModel>();
            model.Device = deviceType;
            model.AdType = ZenmeNiaTypeWithoutAll.SubLink;

            model.List = new System.Collections.ObjectModel.ObservableCollection<ZenmeNiaSubLinkItemModel>();
            // 第1项
            var item1 = new ZenmeNiaSubLinkItemModel();
            item1.Device = model.Device;
            item1.Title = dic.ContainsKey(_SubLink.Title1) ? dic[_SubLink.Title1] : null;
            item1.Url = dic.ContainsKey(_SubLink.Url1) ? dic[_SubLink.Url1] : null;
            model.List.Add(item1);
            // 第2项
            var item2 = new ZenmeNiaSubLinkItemModel();
            item2.Device = model.Device;
            item2.Title = dic.ContainsKey(_SubLink.Title2) ? dic[_SubLink.Title2] : null;
            item2.Url = dic.ContainsKey(_SubLink.Url2) ? dic[_SubLink.Url2] : null;
            model.List.Add(item2);
            // 第3项
            var item3 = new ZenmeNiaSubLinkItemModel();
            item3.Device = model.Device;
            item3.Title = dic.ContainsKey(_SubLink.Title3) ? dic[_SubLink.Title3] : null;
            item3.Url = dic.ContainsKey(_SubLink.Url3) ? dic[_SubLink.Url3] : null;
            // The device rule is the reverse of the link builder's: here PC, not Mobile, forces
            // the extra slots into the list.
            if (deviceType == ZenmeNiaDeviceType.PC || !string.IsNullOrEmpty(item3.Title) || !string.IsNullOrEmpty(item3.Url))
            {
                model.List.Add(item3);
            }
            // 第4项
            var item4 = new ZenmeNiaSubLinkItemModel();
            item4.Device = model.Device;
            item4.Title = dic.ContainsKey(_SubLink.Title4) ? dic[_SubLink.Title4] : null;
            item4.Url = dic.ContainsKey(_SubLink.Url4) ? dic[_SubLink.Url4] : null;
            if (deviceType == ZenmeNiaDeviceType.PC || !string.IsNullOrEmpty(item4.Title) || !string.IsNullOrEmpty(item4.Url))
            {
                model.List.Add(item4);
            }
            // 第5项
            var item5 = new ZenmeNiaSubLinkItemModel();
            item5.Device = model.Device;
            item5.Title = dic.ContainsKey(_SubLink.Title5) ? dic[_SubLink.Title5] : null;
            item5.Url = dic.ContainsKey(_SubLink.Url5) ? dic[_SubLink.Url5] : null;
            // From slot 5 on, both devices keep a slot only when its text or URL is present.
            if (!string.IsNullOrEmpty(item5.Title) || !string.IsNullOrEmpty(item5.Url))
            {
                model.List.Add(item5);
            }
            // 第6项
            var item6 = new ZenmeNiaSubLinkItemModel();
            item6.Device = model.Device;
            item6.Title = dic.ContainsKey(_SubLink.Title6) ? dic[_SubLink.Title6] : null;
            item6.Url = dic.ContainsKey(_SubLink.Url6) ? dic[_SubLink.Url6] : null;
            if (!string.IsNullOrEmpty(item6.Title) || !string.IsNullOrEmpty(item6.Url))
            {
                model.List.Add(item6);
            }
            // 第7项
            var item7 = new ZenmeNiaSubLinkItemModel();
            item7.Device = model.Device;
            item7.Title = dic.ContainsKey(_SubLink.Title7) ? dic[_SubLink.Title7] : null;
            item7.Url = dic.ContainsKey(_SubLink.Url7) ? dic[_SubLink.Url7] : null;
            if (!string.IsNullOrEmpty(item7.Title) || !string.IsNullOrEmpty(item7.Url))
            {
                model.List.Add(item7);
            }
            // 第8项
            var item8 = new ZenmeNiaSubLinkItemModel();
            item8.Device = model.Device;
            item8.Title = dic.ContainsKey(_SubLink.Title8) ? dic[_SubLink.Title8] : null;
            item8.Url = dic.ContainsKey(_SubLink.Url8) ? dic[_SubLink.Url8] : null;
            if (!string.IsNullOrEmpty(item8.Title) || !string.IsNullOrEmpty(item8.Url))
            {
                model.List.Add(item8);
            }
            // 第9项
            var item9 = new ZenmeNiaSubLinkItemModel();
            item9.Device = model.Device;
            item9.Title = dic.ContainsKey(_SubLink.Title9) ? dic[_SubLink.Title9] : null;
            item9.Url = dic.ContainsKey(_SubLink.Url9) ? dic[_SubLink.Url9] : null;
            if (!string.IsNullOrEmpty(item9.Title) || !string.IsNullOrEmpty(item9.Url))
            {
                model.List.Add(item9);
            }
            // 第10项
            var item10 = new ZenmeNiaSubLinkItemModel();
            item10.Device = model.Device;
            item10.Title = dic.ContainsKey(_SubLink.Title10) ? dic[_SubLink.Title10] : null;
            item10.Url = dic.ContainsKey(_SubLink.Url10) ? dic[_SubLink.Url10] : null;
            if (!string.IsNullOrEmpty(item10.Title) || !string.IsNullOrEmpty(item10.Url))
            {
                model.List.Add(item10);
            }

            //验证
            var errorsMsg = Validate(model);
            // Messages starting with 链接文字 or 链接网址 come back numbered by list position, so a
            // skipped slot shifts the numbers of the slots after it.
            if (!errorsMsg.Item1)
                return new Tuple<ZenmeNiaModel, string>(null, "导入失败！" + errorsMsg.Item2?.Join(";"));

            model.Data = JsonConvert.SerializeObject(model.List);
            model.LocalUpdateTime = DateTime.Now;

            return new Tuple<ZenmeNiaModel, string>(model, null);
        }

        #endregion

        #region 凤舞短导航

        // 从导入数据生成凤舞短导航的等价模型类
        private static Tuple<ZenmeNiaModel, string> FromShortGuide(Dictionary<string, string> dic, ZenmeNiaDeviceType deviceType)
        {
            // Builds a short guide creative of up to four guides, each with a tag name and
            // sub-links. FromCsvRow lets only PC reach this builder, yet the builder still tests
            // the device: guides 3 and 4 are read only on PC. On Mobile only guides 1 and 2 would
            // exist, and their sub-link lists would be empty.
            var model = new ZenmeNiaModel<ZenmeNiaShortGuideItemModel>();
            model.Device = deviceType;
            model.AdType = ZenmeNiaTypeWithoutAll.ShortGuide;

            model.List = new System.Collections.ObjectModel.ObservableCollection<ZenmeNiaShortGuideItemModel>();
            // 第1项
            var item1 = new ZenmeNiaShortGuideItemModel();
            item1.Device = model.Device;
            item1.TagName = dic.ContainsKey(_ShortGuide.Guide1 + _ShortGuide.TagName) ? dic[_ShortGuide.Guide1 + _ShortGuide.TagName] : null;
            // Guides 1 and 2 pass isDefaultCol as true, so on PC they always get sub-links 1 and
            // 2, even when those are empty.
            item1.SubLinkItems = FromShortGuideSubLink(dic, 1, deviceType, true);
            model.List.Add(item1);
            // 第2项
            var item2 = new ZenmeNiaShortGuideItemModel();
            item2.Device = model.Device;
            item2.TagName = dic.ContainsKey(_ShortGuide.Guide2 + _ShortGuide.TagName) ? dic[_ShortGuide.Guide2 + _ShortGuide.TagName] : null;
            item2.SubLinkItems = FromShortGuideSubLink(dic, 2, deviceType, true);
            model.List.Add(item2);
            // 第3项
            var item3 = new ZenmeNiaShortGuideItemModel();
            item3.Device = model.Device;
            item3.TagName = dic.ContainsKey(_ShortGuide.Guide3 + _ShortGuide.TagName) ? dic[_ShortGuide.Guide3 + _ShortGuide.TagName] : null;
            if (deviceType == ZenmeNiaDeviceType.PC)
            {
                // Optional guides pass isDefaultCol as false. Their sub-links 1 and 2 are then
                // added as a pair, and only when at least one of their four cells has text.
                item3.SubLinkItems = FromShortGuideSubLink(dic, 3, deviceType, false);
                // An optional guide is kept when it has a tag name or at least two sub-links.
                // Example: only 短导航3子链3链接文字 filled gives one sub-link and no tag, so guide 3 is
                // dropped; filling sub-link 1 instead adds the 1–2 pair and keeps it.
                if (!string.IsNullOrEmpty(item3.TagName) || item3.SubLinkItems.Count >= 2)
                {
                    model.List.Add(item3);
                }
            }

            // 第4项
            var item4 = new ZenmeNiaShortGuideItemModel();
            item4.Device = model.Device;
            item4.TagName = dic.ContainsKey(_ShortGuide.Guide4 + _ShortGuide.TagName) ? dic[_ShortGuide.Guide4 + _ShortGuide.TagName] : null;
            if (deviceType == ZenmeNiaDeviceType.PC)
            {
                item4.SubLinkItems = FromShortGuideSubLink(dic, 4, deviceType, false);
                if (!string.IsNullOrEmpty(item4.TagName) || item4.SubLinkItems.Count >= 2)
                {
                    model.List.Add(item4);
                }
            }

            //验证
            var errors = new HashSet<string>();
            // Guides must come in pairs. Two or four guides are accepted; three fails here, before
            // any field validation. Example: guide 3 filled and guide 4 empty gives three items
            // and this message.
            if (model.List.Count == 3)
                return new Tuple<ZenmeNiaModel, string>(null, "导入失败！短导航必须是2个或者4个成对出现");
            for (var i = 0; i < model.List.Count; i++)
            {
                // Labels use 导航 and the list position, not 短导航. Only two or four guides get this
                // far, and a dropped optional guide would leave three, so positions here always
                // equal the column numbers.
                var tag = string.Format("导航{0}", i + 1);
                var item = model.List[i];
                // The guide item is checked with Validate, and its sub-links with ValidateAll
                // below. Errors is read right after each call.
                item.Validate();
                var err = item.Errors.ToList();
                if (err != null && err.Count > 0)
                {
                    foreach (var m in err)
                    {
                        // errors is a HashSet, so a message produced twice appears only once in
                        // the final text.
                        errors.Add(tag + m);
                    }
                }
                for (var idx = 0; idx < item.SubLinkItems.Count; idx++)
                {
                    var data = item.SubLinkItems[idx];
                    data.ValidateAll();
                    err = data.Errors.ToList();
                    if (err != null && err.Count > 0)
                    {
                        foreach (var mx in err)
                        {
                            // A sub-link message that starts with 链接文字 or 链接网址 (four characters
                            // each) gets the 1-based sub-link number inserted at index 4. Example:
                            // for the second sub-link of guide 1, a message starting 链接文字 becomes
                            // one starting 导航1链接文字2.
                            if (mx.StartsWith("链接文字") || mx.StartsWith("链接网址"))
                            {
                                errors.Add(tag + mx.Insert(4, (idx + 1).ToString()));
                            }
                            else
                            {
                                errors.Add(tag + mx);
                            }
                        }
                    }
                }
            }
            //验证通用信息
            ZenmeNiaValidator.GetValidators(model.GetType())?.ForEach(validate =>
            {
                // Model-level validators are looked up by the runtime type of the model. The
                // null-conditional call skips this step when the lookup returns null. Their
                // messages are added without a guide label.
                var message = validate(model);
                if (!string.IsNullOrEmpty(message))
                {
                    errors.Add(message);
                }
            });

            // Any collected message fails the row. The builder numbers its own messages instead of
            // calling Validate, so no Matchs array applies here.
            if (errors.Count > 0)
                return new Tuple<ZenmeNiaModel, string>(null, "导入失败！" + errors.Join(";"));

            model.Data = JsonConvert.SerializeObject(model.List);
            model.LocalUpdateTime = DateTime.Now;

            return new Tuple<ZenmeNiaModel, string>(model, null);
        }

        /// <summary>
        /// Reads up to four sub-links for short guide number index. Columns are named "短导航{index}"
        /// followed by "子链n链接文字" or "子链n链接网址". Sub-links are returned only for PC; any other device
        /// gets an empty list.
        /// </summary>
        private static System.Collections.ObjectModel.ObservableCollection<ZenmeNiaShortGuideItemModel.ZenmeNiaShortGuideSubLinkItem> FromShortGuideSubLink(
            Dictionary<string, string> dic, int index, ZenmeNiaDeviceType deviceType, bool isDefaultCol)
        {
            // 增加子链项
            var subLinkList = new System.Collections.ObjectModel.ObservableCollection<ZenmeNiaShortGuideItemModel.ZenmeNiaShortGuideSubLinkItem>();
            // The guide number is part of every column name. For example, guide 2's first sub-link
            // text comes from "短导航2子链1链接文字".
            var tagName = "短导航" + index;
            // 子链第1项
            var subLink1 = new ZenmeNiaShortGuideItemModel.ZenmeNiaShortGuideSubLinkItem(deviceType);
            // All four sub-links are read on every device. The device test below decides which of
            // them are kept.
            subLink1.Title = dic.ContainsKey(tagName + _ShortGuide.Title1) ? dic[tagName + _ShortGuide.Title1] : null;
            subLink1.Url = dic.ContainsKey(tagName + _ShortGuide.Url1) ? dic[tagName + _ShortGuide.Url1] : null;
            // 子链第2项
            var subLink2 = new ZenmeNiaShortGuideItemModel.ZenmeNiaShortGuideSubLinkItem(deviceType);
            subLink2.Title = dic.ContainsKey(tagName + _ShortGuide.Title2) ? dic[tagName + _ShortGuide.Title2] : null;
            subLink2.Url = dic.ContainsKey(tagName + _ShortGuide.Url2) ? dic[tagName + _ShortGuide.Url2] : null;
            // 子链第3项
            var subLink3 = new ZenmeNiaShortGuideItemModel.ZenmeNiaShortGuideSubLinkItem(deviceType);
            subLink3.Title = dic.ContainsKey(tagName + _ShortGuide.Title3) ? dic[tagName + _ShortGuide.Title3] : null;
            subLink3.Url = dic.ContainsKey(tagName + _ShortGuide.Url3) ? dic[tagName + _ShortGuide.Url3] : null;
            // 子链第4项
            var subLink4 = new ZenmeNiaShortGuideItemModel.ZenmeNiaShortGuideSubLinkItem(deviceType);
            subLink4.Title = dic.ContainsKey(tagName + _ShortGuide.Title4) ? dic[tagName + _ShortGuide.Title4] : null;
            subLink4.Url = dic.ContainsKey(tagName + _ShortGuide.Url4) ? dic[tagName + _ShortGuide.Url4] : null;
            // On PC, slots 1 and 2 go in as a pair, either forced by isDefaultCol or kept when any
            // of their four cells is filled. Slots 3 and 4 are kept one by one. Example: with
            // isDefaultCol false and only sub-link 2's URL filled, both 1 and 2 are added, so an
            // empty sub-link 1 is in the list.
            if (deviceType == ZenmeNiaDeviceType.PC)
            {
                if (isDefaultCol)
                {
                    subLinkList.Add(subLink1);
                    subLinkList.Add(subLink2);
                }
                else
                {
                    if (!string.IsNullOrEmpty(subLink1.Title) || !string.IsNullOrEmpty(subLink1.Url) ||
                        !string.IsNullOrEmpty(subLink2.Title) || !string.IsNullOrEmpty(subLink2.Url))
                    {
                        subLinkList.Add(subLink1);
                        subLinkList.Add(subLink2);
                    }
                }

                // Slot 3 can be kept while the pair is skipped, so a list may hold one sub-link.
                // FromShortGuide then drops the guide unless it has a tag name.
                if (!string.IsNullOrEmpty(subLink3.Title) || !string.IsNullOrEmpty(subLink3.Url))
                {
                    subLinkList.Add(subLink3);
                }
                if (!string.IsNullOrEmpty(subLink4.Title) || !string.IsNullOrEmpty(subLink4.Url))
                {
                    subLinkList.Add(subLink4);
                }
            }

            return subLinkList;
        }

        #endregion

        #region 凤舞导航

        // 从导入数据生成凤舞导航的等价模型类
        private static Tuple<ZenmeNiaModel, string> FromGuide(Dictionary<string, string> dic, ZenmeNiaDeviceType deviceType)
        {
            // Builds a guide creative from up to six guides. On PC exactly three guides are
            // produced and columns for guides 4 to 6 are not read. On Mobile, guides 1 and 2 are
            // always kept, and guides 3 to 6 are kept only when FromGuideSubLink returns at least
            // one sub-link for them.
            var model = new ZenmeNiaModel<ZenmeNiaGuideItemModel>();
            model.Device = deviceType;
            model.AdType = ZenmeNiaTypeWithoutAll.Guide;

            model.List = new System.Collections.ObjectModel.ObservableCollection<ZenmeNiaGuideItemModel>();
            // 第1项
            var item1 = new ZenmeNiaGuideItemModel();
            item1.Device = model.Device;
            item1.TagName = dic.ContainsKey(_Guide.Guide1 + _Guide.TagName) ? dic[_Guide.Guide1 + _Guide.TagName] : null;
            // The guide number passed in selects the column prefix; for example, 2 reads the 导航2
            // columns.
            item1.SubLinkItems = FromGuideSubLink(dic, 1, deviceType);
            model.List.Add(item1);
            // 第2项
            var item2 = new ZenmeNiaGuideItemModel();
            item2.Device = model.Device;
            item2.TagName = dic.ContainsKey(_Guide.Guide2 + _Guide.TagName) ? dic[_Guide.Guide2 + _Guide.TagName] : null;
            item2.SubLinkItems = FromGuideSubLink(dic, 2, deviceType);
            model.List.Add(item2);
            // 第3项
            var item3 = new ZenmeNiaGuideItemModel();
            item3.Device = model.Device;
            item3.TagName = dic.ContainsKey(_Guide.Guide3 + _Guide.TagName) ? dic[_Guide.Guide3 + _Guide.TagName] : null;
            item3.SubLinkItems = FromGuideSubLink(dic, 3, deviceType);
            // PC keeps guide 3 unconditionally. FromGuideSubLink always gives a PC guide at least
            // three sub-links.
            if (deviceType == ZenmeNiaDeviceType.PC)
            {
                model.List.Add(item3);
            }
            else
            {
                // On Mobile a guide with a tag name but no filled sub-link cells is dropped,
                // because only the sub-link count decides.
                if (item3.SubLinkItems.Count > 0)
                {
                    model.List.Add(item3);
                }
                // 第4项
                var item4 = new ZenmeNiaGuideItemModel();
                item4.Device = model.Device;
                item4.TagName = dic.ContainsKey(_Guide.Guide4 + _Guide.TagName) ? dic[_Guide.Guide4 + _Guide.TagName] : null;
                item4.SubLinkItems = FromGuideSubLink(dic, 4, deviceType);
                if (item4.SubLinkItems.Count > 0)
                {
                    model.List.Add(item4);
                }
                // 第5项
                var item5 = new ZenmeNiaGuideItemModel();
                item5.Device = model.Device;
                item5.TagName = dic.ContainsKey(_Guide.Guide5 + _Guide.TagName) ? dic[_Guide.Guide5 + _Guide.TagName] : null;
                item5.SubLinkItems = FromGuideSubLink(dic, 5, deviceType);
                if (item5.SubLinkItems.Count > 0)
                {
                    model.List.Add(item5);
                }
                // 第6项
                var item6 = new ZenmeNiaGuideItemModel();
                item6.Device = model.Device;
                item6.TagName = dic.ContainsKey(_Guide.Guide6 + _Guide.TagName) ? dic[_Guide.Guide6 + _Guide.TagName] : null;
                item6.SubLinkItems = FromGuideSubLink(dic, 6, deviceType);
                if (item6.SubLinkItems.Count > 0)
                {
                    model.List.Add(item6);
                }
            }

            //验证
            var errors = new HashSet<string>();
            // Labels use 导航 and the list position. On Mobile a dropped guide shifts the ones after
            // it: with guide 3 empty and guide 4 filled, guide 4's messages are labelled 导航3.
            for (var i = 0; i < model.List.Count; i++)
            {
                var tag = string.Format("导航{0}", i + 1);
                var item = model.List[i];
                item.Validate();
                var err = item.Errors.ToList();
                if (err != null && err.Count > 0)
                {
                    foreach (var mx in err)
                    {
                        errors.Add(tag + mx);
                    }
                }
                for (var idx = 0; idx < item.SubLinkItems.Count; idx++)
                {
                    var data = item.SubLinkItems[idx];
                    // Each sub-link is validated on its own. A message starting with 链接文字 or 链接网址
                    // gets the sub-link's 1-based position inserted after those four characters,
                    // as in the short guide builder.
                    data.ValidateAll();
                    err = data.Errors.ToList();
                    if (err != null && err.Count > 0)
                    {
                        foreach (var mx in err)
                        {
                            if (mx.StartsWith("链接文字") || mx.StartsWith("链接网址"))
                            {
                                errors.Add(tag + mx.Insert(4, (idx + 1).ToString()));
                            }
                            else
                            {
                                errors.Add(tag + mx);
                            }
                        }
                    }
                }
            }
            //验证通用信息
            ZenmeNiaValidator.GetValidators(model.GetType())?.ForEach(validate =>
            {
                // Validators are chosen by the runtime type ZenmeNiaModel<ZenmeNiaGuideItemModel>,
                // and their messages carry no guide label.
                var message = validate(model);
                if (!string.IsNullOrEmpty(message))
                {
                    errors.Add(message);
                }
            });

            // A non-empty error set fails the row. This builder, like the short guide builder,
            // does not call Validate.
            if (errors.Count > 0)
                return new Tuple<ZenmeNiaModel, string>(null, "导入失败！" + errors.Join(";"));

            model.Data = JsonConvert.SerializeObject(model.List);
            model.LocalUpdateTime = DateTime.Now;

            return new Tuple<ZenmeNiaModel, string>(model, null);
        }

        /// <summary>
        /// Reads ten text and URL pairs for guide number index. On PC, slots 1 to 3 are always kept
        /// and slots 4 to 10 only when filled, so a PC guide has 3 to 10 sub-links. On Mobile,
        /// guides 1 and 2 always keep slots 1 and 2; every other slot is kept only when filled, so
        /// a Mobile guide 3 to 6 may come back empty.
        /// </summary>
        private static System.Collections.ObjectModel.ObservableCollection<ZenmeNiaGuideSubLinkItem> FromGuideSubLink(Dictionary<string, string> dic, int index, ZenmeNiaDeviceType deviceType)
        {
            // 增加子链项
            var subLinkList = new System.Collections.ObjectModel.ObservableCollection<ZenmeNiaGuideSubLinkItem>();
            // The prefix is built from index rather than taken from the _Guide.GuideN constants,
            // but the text is the same. For example, index 4 gives column keys such as 导航4链接文字1.
            var tagName = "导航" + index;
            // 子链第1项
            var subLink1 = new ZenmeNiaGuideSubLinkItem(deviceType);
            subLink1.Title = dic.ContainsKey(tagName + _Guide.Title1) ? dic[tagName + _Guide.Title1] : null;
            subLink1.Url = dic.ContainsKey(tagName + _Guide.Url1) ? dic[tagName + _Guide.Url1] : null;
            // 子链第2项
            var subLink2 = new ZenmeNiaGuideSubLinkItem(deviceType);
            subLink2.Title = dic.ContainsKey(tagName + _Guide.Title2) ? dic[tagName + _Guide.Title2] : null;
            subLink2.Url = dic.ContainsKey(tagName + _Guide.Url2) ? dic[tagName + _Guide.Url2] : null;
            // 子链第3项
            var subLink3 = new ZenmeNiaGuideSubLinkItem(deviceType);
            subLink3.Title = dic.ContainsKey(tagName + _Guide.Title3) ? dic[tagName + _Guide.Title3] : null;
            subLink3.Url = dic.ContainsKey(tagName + _Guide.Url3) ? dic[tagName + _Guide.Url3] : null;
            // 子链第4项
            var subLink4 = new ZenmeNiaGuideSubLinkItem(deviceType);
            subLink4.Title = dic.ContainsKey(tagName + _Guide.Title4) ? dic[tagName + _Guide.Title4] : null;
            subLink4.Url = dic.ContainsKey(tagName + _Guide.Url4) ? dic[tagName + _Guide.Url4] : null;
            // 子链第5项
            var subLink5 = new ZenmeNiaGuideSubLinkItem(deviceType);
            subLink5.Title = dic.ContainsKey(tagName + _Guide.Title5) ? dic[tagName + _Guide.Title5] : null;
            subLink5.Url = dic.ContainsKey(tagName + _Guide.Url5) ? dic[tagName + _Guide.Url5] : null;
            // 子链第6项
            var subLink6 = new ZenmeNiaGuideSubLinkItem(deviceType);
            subLink6.Title = dic.ContainsKey(tagName + _Guide.Title6) ? dic[tagName + _Guide.Title6] : null;
            subLink6.Url = dic.ContainsKey(tagName + _Guide.Url6) ? dic[tagName + _Guide.Url6] : null;
            // 子链第7项
            var subLink7 = new ZenmeNiaGuideSubLinkItem(deviceType);
            subLink7.Title = dic.ContainsKey(tagName + _Guide.Title7) ? dic[tagName + _Guide.Title7] : null;
            subLink7.Url = dic.ContainsKey(tagName + _Guide.Url7) ? dic[tagName + _Guide.Url7] : null;
            // 子链第8项
            var subLink8 = new ZenmeNiaGuideSubLinkItem(deviceType);
            subLink8.Title = dic.ContainsKey(tagName + _Guide.Title8) ? dic[tagName + _Guide.Title8] : null;
            subLink8.Url = dic.ContainsKey(tagName + _Guide.Url8) ? dic[tagName + _Guide.Url8] : null;
            // 子链第9项
            var subLink9 = new ZenmeNiaGuideSubLinkItem(deviceType);
            subLink9.Title = dic.ContainsKey(tagName + _Guide.Title9) ? dic[tagName + _Guide.Title9] : null;
            subLink9.Url = dic.ContainsKey(tagName + _Guide.Url9) ? dic[tagName + _Guide.Url9] : null;
            // 子链第10项
            var subLink10 = new ZenmeNiaGuideSubLinkItem(deviceType);
            subLink10.Title = dic.ContainsKey(tagName + _Guide.Title10) ? dic[tagName + _Guide.Title10] : null;
            subLink10.Url = dic.ContainsKey(tagName + _Guide.Url10) ? dic[tagName + _Guide.Url10] : null;

            // PC keeps the first three slots even when empty, so every PC guide exports at least
            // three pairs.
            if (deviceType == ZenmeNiaDeviceType.PC)
            {
                subLinkList.Add(subLink1);
                subLinkList.Add(subLink2);
                subLinkList.Add(subLink3);
                if (!string.IsNullOrEmpty(subLink4.Title) || !string.IsNullOrEmpty(subLink4.Url))
                {
                    subLinkList.Add(subLink4);
                }
                if (!string.IsNullOrEmpty(subLink5.Title) || !string.IsNullOrEmpty(subLink5.Url))
                {
                    subLinkList.Add(subLink5);
                }
                if (!string.IsNullOrEmpty(subLink6.Title) || !string.IsNullOrEmpty(subLink6.Url))
                {
                    subLinkList.Add(subLink6);
                }
                if (!string.IsNullOrEmpty(subLink7.Title) || !string.IsNullOrEmpty(subLink7.Url))
                {
                    subLinkList.Add(subLink7);
                }
                if (!string.IsNullOrEmpty(subLink8.Title) || !string.IsNullOrEmpty(subLink8.Url))
                {
                    subLinkList.Add(subLink8);
                }
                if (!string.IsNullOrEmpty(subLink9.Title) || !string.IsNullOrEmpty(subLink9.Url))
                {
                    subLinkList.Add(subLink9);
                }
                if (!string.IsNullOrEmpty(subLink10.Title) || !string.IsNullOrEmpty(subLink10.Url))
                {
                    subLinkList.Add(subLink10);
                }
            }
            else
            {
                // On Mobile, guides 1 and 2 get slots 1 and 2 even when empty, so those two guides
                // always have at least two sub-links.
                if (index == 1 || index == 2)
                {
                    subLinkList.Add(subLink1);
                    subLinkList.Add(subLink2);
                }
                else
                {
                    // For guides 3 to 6, slots 1 and 2 are each kept on their own when filled,
                    // unlike the paired rule in FromShortGuideSubLink.
                    if (!string.IsNullOrEmpty(subLink1.Title) || !string.IsNullOrEmpty(subLink1.Url))
                    {
                        subLinkList.Add(subLink1);
                    }
                    if (!string.IsNullOrEmpty(subLink2.Title) || !string.IsNullOrEmpty(subLink2.Url))
                    {
                        subLinkList.Add(subLink2);
                    }
                }
                if (!string.IsNullOrEmpty(subLink3.Title) || !string.IsNullOrEmpty(subLink3.Url))
                {
                    subLinkList.Add(subLink3);
                }
                if (!string.IsNullOrEmpty(subLink4.Title) || !string.IsNullOrEmpty(subLink4.Url))
                {
                    subLinkList.Add(subLink4);
                }
                if (!string.IsNullOrEmpty(subLink5.Title) || !string.IsNullOrEmpty(subLink5.Url))
                {
                    subLinkList.Add(subLink5);
                }
                if (!string.IsNullOrEmpty(subLink6.Title) || !string.IsNullOrEmpty(subLink6.Url))
                {
                    subLinkList.Add(subLink6);
                }
                if (!string.IsNullOrEmpty(subLink7.Title) || !string.IsNullOrEmpty(subLink7.Url))
                {
                    subLinkList.Add(subLink7);
                }
                if (!string.IsNullOrEmpty(subLink8.Title) || !string.IsNullOrEmpty(subLink8.Url))
                {
                    subLinkList.Add(subLink8);
                }
                if (!string.IsNullOrEmpty(subLink9.Title) || !string.IsNullOrEmpty(subLink9.Url))
                {
                    subLinkList.Add(subLink9);
                }
                if (!string.IsNullOrEmpty(subLink10.Title) || !string.IsNullOrEmpty(subLink10.Url))
                {
                    subLinkList.Add(subLink10);
                }
            }

            return subLinkList;
        }

        #endregion

        #region 凤舞窗

        // 从导入数据生成凤舞窗的等价模型类
        private static Tuple<ZenmeNiaModel, string> FromWindow(Dictionary<string, string> dic, ZenmeNiaDeviceType deviceType)
        {
            // Builds a window creative. Items 1 to 3 are always kept. On PC, item 4 is also always
            // kept and slots 5 to 8 are not read, which gives exactly four items. On Mobile, slots
            // 4 to 8 are kept only when filled, which gives 3 to 8 items.
            var model = new ZenmeNiaModel<ZenmeNiaWindowItemModel>();
            model.Device = deviceType;
            model.AdType = ZenmeNiaTypeWithoutAll.Window;

            model.List = new System.Collections.ObjectModel.ObservableCollection<ZenmeNiaWindowItemModel>();

            //第1项
            var item1 = new ZenmeNiaWindowItemModel();
            item1.Device = model.Device;
            item1.Title = dic.ContainsKey(_Window.Title1) ? dic[_Window.Title1] : null;
            item1.Url = dic.ContainsKey(_Window.Url1) ? dic[_Window.Url1] : null;
            item1.ProductDesc = dic.ContainsKey(_Window.ProductDesc1) ? dic[_Window.ProductDesc1] : null;
            model.List.Add(item1);

            //第2项
            var item2 = new ZenmeNiaWindowItemModel();
            item2.Device = model.Device;
            item2.Title = dic.ContainsKey(_Window.Title2) ? dic[_Window.Title2] : null;
            item2.Url = dic.ContainsKey(_Window.Url2) ? dic[_Window.Url2] : null;
            item2.ProductDesc = dic.ContainsKey(_Window.ProductDesc2) ? dic[_Window.ProductDesc2] : null;
            model.List.Add(item2);

            //第3项
            var item3 = new ZenmeNiaWindowItemModel();
            item3.Device = model.Device;
            item3.Title = dic.ContainsKey(_Window.Title3) ? dic[_Window.Title3] : null;
            item3.Url = dic.ContainsKey(_Window.Url3) ? dic[_Window.Url3] : null;
            item3.ProductDesc = dic.ContainsKey(_Window.ProductDesc3) ? dic[_Window.ProductDesc3] : null;
            model.List.Add(item3);

            // Item 4 is read on both devices, but only the device test below decides whether it is
            // kept.
            var item4 = new ZenmeNiaWindowItemModel();
            item4.Device = model.Device;
            item4.Title = dic.ContainsKey(_Window.Title4) ? dic[_Window.Title4] : null;
            item4.Url = dic.ContainsKey(_Window.Url4) ? dic[_Window.Url4] : null;
            item4.ProductDesc = dic.ContainsKey(_Window.ProductDesc4) ? dic[_Window.ProductDesc4] : null;

            if (deviceType == ZenmeNiaDeviceType.PC)
            {
                model.List.Add(item4);
            }
            else
            {
                // A Mobile slot from 4 to 7 is kept when at least one of title, URL or product
                // description is filled.
                if (!string.IsNullOrEmpty(item4.Title) || !string.IsNullOrEmpty(item4.Url) ||
                    !string.IsNullOrEmpty(item4.ProductDesc))
                {
                    model.List.Add(item4);
                }

                //第5项
                var item5 = new ZenmeNiaWindowItemModel();
                item5.Device = model.Device;
                item5.Title = dic.ContainsKey(_Window.Title5) ? dic[_Window.Title5] : null;
                item5.Url = dic.ContainsKey(_Window.Url5) ? dic[_Window.Url5] : null;
                item5.ProductDesc = dic.ContainsKey(_Window.ProductDesc5) ? dic[_Window.ProductDesc5] : null;
                if (!string.IsNullOrEmpty(item5.Title) || !string.IsNullOrEmpty(item5.Url) ||
                    !string.IsNullOrEmpty(item5.ProductDesc))
                {
                    model.List.Add(item5);
                }

                //第6项
                var item6 = new ZenmeNiaWindowItemModel();
                item6.Device = model.Device;
                item6.Title = dic.ContainsKey(_Window.Title6) ? dic[_Window.Title6] : null;
                item6.Url = dic.ContainsKey(_Window.Url6) ? dic[_Window.Url6] : null;
                item6.ProductDesc = dic.ContainsKey(_Window.ProductDesc6) ? dic[_Window.ProductDesc6] : null;
                if (!string.IsNullOrEmpty(item6.Title) || !string.IsNullOrEmpty(item6.Url) ||
                    !string.IsNullOrEmpty(item6.ProductDesc))
                {
                    model.List.Add(item6);
                }

                //第7项
                var item7 = new ZenmeNiaWindowItemModel();
                item7.Device = model.Device;
                item7.Title = dic.ContainsKey(_Window.Title7) ? dic[_Window.Title7] : null;
                item7.Url = dic.ContainsKey(_Window.Url7) ? dic[_Window.Url7] : null;
                item7.ProductDesc = dic.ContainsKey(_Window.ProductDesc7) ? dic[_Window.ProductDesc7] : null;
                if (!string.IsNullOrEmpty(item7.Title) || !string.IsNullOrEmpty(item7.Url) ||
                    !string.IsNullOrEmpty(item7.ProductDesc))
                {
                    model.List.Add(item7);
                }

                //第8项
                var item8 = new ZenmeNiaWindowItemModel();
                item8.Device = model.Device;
                item8.Title = dic.ContainsKey(_Window.Title8) ? dic[_Window.Title8] : null;
                item8.Url = dic.ContainsKey(_Window.Url8) ? dic[_Window.Url8] : null;
                item8.ProductDesc = dic.ContainsKey(_Window.ProductDesc8) ? dic[_Window.ProductDesc8] : null;
                // Slot 8 is tested on title and URL only, so a product description alone leaves it
                // out.
                if (!string.IsNullOrEmpty(item8.Title) || !string.IsNullOrEmpty(item8.Url))
                {
                    model.List.Add(item8);
                }
            }
            //验证
            var errorsMsg = Validate(model);
            if (!errorsMsg.Item1)
            {
                // Item2 is the HashSet from Validate, so the image message occurs at most once and
                // one Remove clears it. The columns this type reads and writes contain no image,
                // so that message alone does not fail the import.
                var message = errorsMsg.Item2.ToList();
                if (message.Contains("商品图片不能为空"))
                {
                    message.Remove("商品图片不能为空");
                }
                // When the image message was the only one, the row passes and the model is saved
                // below. Any other message, including the repository duplicate message, still
                // fails it.
                if (message.Count > 0)
                {
                    return new Tuple<ZenmeNiaModel, string>(null,"导入失败！" + message.Join(";"));
                }
            }
 
            model.Data = JsonConvert.SerializeObject(model.List);
            model.LocalUpdateTime = DateTime.Now;

            return new Tuple<ZenmeNiaModel, string>(model, null);
        }
        
        #endregion
        
        #region 凤舞连出图子链

        // 从导入数据生成凤舞连出图子链的等价模型类
        private static Tuple<ZenmeNiaModel, string> FromLaimgSublinks(Dictionary<string, string> dic, ZenmeNiaDeviceType deviceType)
        {
            // Builds an image-with-sub-links creative as one container item whose SubLinkItems
            // hold the rows. Three sub-links are always added, and the fourth only on PC. The list
            // therefore has four entries on PC and three on Mobile, whichever cells are filled.
            var model = new ZenmeNiaModel<ZenmeNiaLaimgSublinksItemModel>();
            model.Device = deviceType;
            model.AdType = ZenmeNiaTypeWithoutAll.LaimgSublinks;

            model.List = new System.Collections.ObjectModel.ObservableCollection<ZenmeNiaLaimgSublinksItemModel>();

            // The container is added to List first. Validate later validates it and then numbers
            // its sub-links instead of the container.
            var item1 = new ZenmeNiaLaimgSublinksItemModel { Device = deviceType, SubLinkItems = new System.Collections.ObjectModel.ObservableCollection<LaimgSublinkItem>() };
            model.List.Add(item1);

            //第1项
            var item2 = new LaimgSublinkItem(model.Device);
            item2.Title = dic.ContainsKey(_LaimgSublinks.Title1) ? dic[_LaimgSublinks.Title1] : null;
            item2.Url = dic.ContainsKey(_LaimgSublinks.Url1) ? dic[_LaimgSublinks.Url1] : null;
            // Desc comes from the 子链描述n columns, which the ProductDescN constants name.
            item2.Desc = dic.ContainsKey(_LaimgSublinks.ProductDesc1) ? dic[_LaimgSublinks.ProductDesc1] : null;
            item1.SubLinkItems.Add(item2);

            //第2项
            var item3 = new LaimgSublinkItem(model.Device);
            item3.Title = dic.ContainsKey(_LaimgSublinks.Title2) ? dic[_LaimgSublinks.Title2] : null;
            item3.Url = dic.ContainsKey(_LaimgSublinks.Url2) ? dic[_LaimgSublinks.Url2] : null;
            item3.Desc = dic.ContainsKey(_LaimgSublinks.ProductDesc2) ? dic[_LaimgSublinks.ProductDesc2] : null;
            item1.SubLinkItems.Add(item3);

            //第3项
            var item4 = new LaimgSublinkItem(model.Device);
            item4.Title = dic.ContainsKey(_LaimgSublinks.Title3) ? dic[_LaimgSublinks.Title3] : null;
            item4.Url = dic.ContainsKey(_LaimgSublinks.Url3) ? dic[_LaimgSublinks.Url3] : null;
            item4.Desc = dic.ContainsKey(_LaimgSublinks.ProductDesc3) ? dic[_LaimgSublinks.ProductDesc3] : null;
            item1.SubLinkItems.Add(item4);

            var item5 = new LaimgSublinkItem(model.Device);
            item5.Title = dic.ContainsKey(_LaimgSublinks.Title4) ? dic[_LaimgSublinks.Title4] : null;
            item5.Url = dic.ContainsKey(_LaimgSublinks.Url4) ? dic[_LaimgSublinks.Url4] : null;
            item5.Desc = dic.ContainsKey(_LaimgSublinks.ProductDesc4) ? dic[_LaimgSublinks.ProductDesc4] : null;
            // The fourth sub-link is read on both devices but kept only on PC, so Mobile rows
            // silently ignore its columns.
            if (deviceType == ZenmeNiaDeviceType.PC)
            {
                item1.SubLinkItems.Add(item5);
            }

            //验证
            var errorsMsg = Validate(model);
            if (!errorsMsg.Item1)
            {
                // Same removal of the image message as in the window builder, for the same reason:
                // the columns carry no image.
                var message = errorsMsg.Item2.ToList();
                if (message.Contains("商品图片不能为空"))
                {
                    message.Remove("商品图片不能为空");
                }
                if (message.Count > 0)
                {
                    return new Tuple<ZenmeNiaModel, string>(null, "导入失败！" + message.Join(";"));
                }
            }

            model.Data = JsonConvert.SerializeObject(model.List);
            model.LocalUpdateTime = DateTime.Now;

            return new Tuple<ZenmeNiaModel, string>(model, null);
        }

        #endregion
        
        #region 凤舞问答

        // 从导入数据生成凤舞问答的等价模型类
        private static Tuple<ZenmeNiaModel, string> FromQuestion(Dictionary<string, string> dic, ZenmeNiaDeviceType deviceType)
        {
            // Builds a question-and-answer creative with exactly one item, filled from the 问题 and
            // 答案 columns.
            var model = new ZenmeNiaModel<ZenmeNiaQuestionItemModel>();
            model.Device = deviceType;
            model.AdType = ZenmeNiaTypeWithoutAll.Question;

            model.List = new System.Collections.ObjectModel.ObservableCollection<ZenmeNiaQuestionItemModel>();

            //第1项
            var item1 = new ZenmeNiaQuestionItemModel { Device = deviceType };
            // The item is added before its fields are set. The list holds the same object, so
            // Validate sees the values assigned below.
            model.List.Add(item1);
            item1.Question = dic.ContainsKey(_Question.Question) ? dic[_Question.Question] : null;
            item1.Answer = dic.ContainsKey(_Question.Answer) ? dic[_Question.Answer] : null;

            //验证
            var errorsMsg = Validate(model);
            // _Question.Matchs is empty, so messages come back without item numbers.
            if (!errorsMsg.Item1)
                return new Tuple<ZenmeNiaModel, string>(null, "导入失败！" + errorsMsg.Item2?.Join(";"));

            model.Data = JsonConvert.SerializeObject(model.List);
            model.LocalUpdateTime = DateTime.Now;

            return new Tuple<ZenmeNiaModel, string>(model, null);
        }

        #endregion

        #region 品牌活动

        // 从导入数据生成凤舞品牌活动的等价模型类
        private static Tuple<ZenmeNiaModel, string> FromBrandPromotion(Dictionary<string, string> dic, ZenmeNiaDeviceType deviceType)
        {
            // Builds a brand promotion creative: one item holding tabs and five bottom buttons.
            // Tabs 1 to 3 are always added with four sub-links each. Tabs 4 and 5 are added only
            // when at least one of their 14 cells has text. All five buttons are added even when
            // empty. Messages are numbered here rather than through Validate.
            var model = new ZenmeNiaModel<ZenmeNiaBrandPromotionItemModel>();
            model.Device = deviceType;
            model.AdType = ZenmeNiaTypeWithoutAll.BrandPromotion;

            model.List = new System.Collections.ObjectModel.ObservableCollection<ZenmeNiaBrandPromotionItemModel>();

            // Both collections are created up front so the tab and button Add calls below have a
            // target.
            var item = new ZenmeNiaBrandPromotionItemModel()
            {
                PromotionTabLinks = new System.Collections.ObjectModel.ObservableCollection<PromotionTabLink>(),
                BottomUrl = new System.Collections.ObjectModel.ObservableCollection<PromotionBottomUrl>()
            };
            model.List.Add(item);

            // 标签页1
            var tab1 = new PromotionTabLink()
            {
                SubLinkItems = new System.Collections.ObjectModel.ObservableCollection<PromotionSublinkItem>()
            };
            // Tab 1's name and link are read first; its four sub-links follow, each with text,
            // link and description.
            tab1.TabName = dic.ContainsKey(_BrandPromotion.Tab1Title) ? dic[_BrandPromotion.Tab1Title] : null;
            tab1.TabUrl = dic.ContainsKey(_BrandPromotion.Tab1Link) ? dic[_BrandPromotion.Tab1Link] : null;
            var tab1sublink1 = new PromotionSublinkItem();
            tab1sublink1.Title = dic.ContainsKey(_BrandPromotion.Tab1SubLink1Title) ? dic[_BrandPromotion.Tab1SubLink1Title] : null;
            tab1sublink1.Url = dic.ContainsKey(_BrandPromotion.Tab1SubLink1Url) ? dic[_BrandPromotion.Tab1SubLink1Url] : null;
            tab1sublink1.Desc = dic.ContainsKey(_BrandPromotion.Tab1SubLink1Desc) ? dic[_BrandPromotion.Tab1SubLink1Desc] : null;
            // Sub-links of a mandatory tab are added even when empty, so every kept tab has
            // exactly four.
            tab1.SubLinkItems.Add(tab1sublink1);

            var tab1sublink2 = new PromotionSublinkItem();
            tab1sublink2.Title = dic.ContainsKey(_BrandPromotion.Tab1SubLink2Title) ? dic[_BrandPromotion.Tab1SubLink2Title] : null;
            tab1sublink2.Url = dic.ContainsKey(_BrandPromotion.Tab1SubLink2Url) ? dic[_BrandPromotion.Tab1SubLink2Url] : null;
            tab1sublink2.Desc = dic.ContainsKey(_BrandPromotion.Tab1SubLink2Desc) ? dic[_BrandPromotion.Tab1SubLink2Desc] : null;
            tab1.SubLinkItems.Add(tab1sublink2);

            var tab1sublink3 = new PromotionSublinkItem();
            tab1sublink3.Title = dic.ContainsKey(_BrandPromotion.Tab1SubLink3Title) ? dic[_BrandPromotion.Tab1SubLink3Title] : null;
            tab1sublink3.Url = dic.ContainsKey(_BrandPromotion.Tab1SubLink3Url) ? dic[_BrandPromotion.Tab1SubLink3Url] : null;
            tab1sublink3.Desc = dic.ContainsKey(_BrandPromotion.Tab1SubLink3Desc) ? dic[_BrandPromotion.Tab1SubLink3Desc] : null;
            tab1.SubLinkItems.Add(tab1sublink3);

            var tab1sublink4 = new PromotionSublinkItem();
            tab1sublink4.Title = dic.ContainsKey(_BrandPromotion.Tab1SubLink4Title) ? dic[_BrandPromotion.Tab1SubLink4Title] : null;
            tab1sublink4.Url = dic.ContainsKey(_BrandPromotion.Tab1SubLink4Url) ? dic[_BrandPromotion.Tab1SubLink4Url] : null;
            tab1sublink4.Desc = dic.ContainsKey(_BrandPromotion.Tab1SubLink4Desc) ? dic[_BrandPromotion.Tab1SubLink4Desc] : null;
            tab1.SubLinkItems.Add(tab1sublink4);

            item.PromotionTabLinks.Add(tab1);

            // 标签页2
            var tab2 = new PromotionTabLink()
            {
                SubLinkItems = new System.Collections.ObjectModel.ObservableCollection<PromotionSublinkItem>()
            };
            tab2.TabName = dic.ContainsKey(_BrandPromotion.Tab2Title) ? dic[_BrandPromotion.Tab2Title] : null;
            tab2.TabUrl = dic.ContainsKey(_BrandPromotion.Tab2Link) ? dic[_BrandPromotion.Tab2Link] : null;
            var tab2sublink1 = new PromotionSublinkItem();
            tab2sublink1.Title = dic.ContainsKey(_BrandPromotion.Tab2SubLink1Title) ? dic[_BrandPromotion.Tab2SubLink1Title] : null;
            tab2sublink1.Url = dic.ContainsKey(_BrandPromotion.Tab2SubLink1Url) ? dic[_BrandPromotion.Tab2SubLink1Url] : null;
            tab2sublink1.Desc = dic.ContainsKey(_BrandPromotion.Tab2SubLink1Desc) ? dic[_BrandPromotion.Tab2SubLink1Desc] : null;
            tab2.SubLinkItems.Add(tab2sublink1);

            var tab2sublink2 = new PromotionSublinkItem();
            tab2sublink2.Title = dic.ContainsKey(_BrandPromotion.Tab2SubLink2Title) ? dic[_BrandPromotion.Tab2SubLink2Title] : null;
            tab2sublink2.Url = dic.ContainsKey(_BrandPromotion.Tab2SubLink2Url) ? dic[_BrandPromotion.Tab2SubLink2Url] : null;
            tab2sublink2.Desc = dic.ContainsKey(_BrandPromotion.Tab2SubLink2Desc) ? dic[_BrandPromotion.Tab2SubLink2Desc] : null;
            tab2.SubLinkItems.Add(tab2sublink2);

            var tab2sublink3 = new PromotionSublinkItem();
            tab2sublink3.Title = dic.ContainsKey(_BrandPromotion.Tab2SubLink3Title) ? dic[_BrandPromotion.Tab2SubLink3Title] : null;
            tab2sublink3.Url = dic.ContainsKey(_BrandPromotion.Tab2SubLink3Url) ? dic[_BrandPromotion.Tab2SubLink3Url] : null;
            tab2sublink3.Desc = dic.ContainsKey(_BrandPromotion.Tab2SubLink3Desc) ? dic[_BrandPromotion.Tab2SubLink3Desc] : null;
            tab2.SubLinkItems.Add(tab2sublink3);

            var tab2sublink4 = new PromotionSublinkItem();
            tab2sublink4.Title = dic.ContainsKey(_BrandPromotion.Tab2SubLink4Title) ? dic[_BrandPromotion.Tab2SubLink4Title] : null;
            tab2sublink4.Url = dic.ContainsKey(_BrandPromotion.Tab2SubLink4Url) ? dic[_BrandPromotion.Tab2SubLink4Url] : null;
            tab2sublink4.Desc = dic.ContainsKey(_BrandPromotion.Tab2SubLink4Desc) ? dic[_BrandPromotion.Tab2SubLink4Desc] : null;
            tab2.SubLinkItems.Add(tab2sublink4);

            item.PromotionTabLinks.Add(tab2);

            // 标签页3
            var tab3 = new PromotionTabLink()
            {
                SubLinkItems = new System.Collections.ObjectModel.ObservableCollection<PromotionSublinkItem>()
            };
            tab3.TabName = dic.ContainsKey(_BrandPromotion.Tab3Title) ? dic[_BrandPromotion.Tab3Title] : null;
            tab3.TabUrl = dic.ContainsKey(_BrandPromotion.Tab3Link) ? dic[_BrandPromotion.Tab3Link] : null;
            var tab3sublink1 = new PromotionSublinkItem();
            tab3sublink1.Title = dic.ContainsKey(_BrandPromotion.Tab3SubLink1Title) ? dic[_BrandPromotion.Tab3SubLink1Title] : null;
            tab3sublink1.Url = dic.ContainsKey(_BrandPromotion.Tab3SubLink1Url) ? dic[_BrandPromotion.Tab3SubLink1Url] : null;
            tab3sublink1.Desc = dic.ContainsKey(_BrandPromotion.Tab3SubLink1Desc) ? dic[_BrandPromotion.Tab3SubLink1Desc] : null;
            tab3.SubLinkItems.Add(tab3sublink1);

            var tab3sublink2 = new PromotionSublinkItem();
            tab3sublink2.Title = dic.ContainsKey(_BrandPromotion.Tab3SubLink2Title) ? dic[_BrandPromotion.Tab3SubLink2Title] : null;
            tab3sublink2.Url = dic.ContainsKey(_BrandPromotion.Tab3SubLink2Url) ? dic[_BrandPromotion.Tab3SubLink2Url] : null;
            tab3sublink2.Desc = dic.ContainsKey(_BrandPromotion.Tab3SubLink2Desc) ? dic[_BrandPromotion.Tab3SubLink2Desc] : null;
            tab3.SubLinkItems.Add(tab3sublink2);

            var tab3sublink3 = new PromotionSublinkItem();
            tab3sublink3.Title = dic.ContainsKey(_BrandPromotion.Tab3SubLink3Title) ? dic[_BrandPromotion.Tab3SubLink3Title] : null;
            tab3sublink3.Url = dic.ContainsKey(_BrandPromotion.Tab3SubLink3Url) ? dic[_BrandPromotion.Tab3SubLink3Url] : null;
            tab3sublink3.Desc = dic.ContainsKey(_BrandPromotion.Tab3SubLink3Desc) ? dic[_BrandPromotion.Tab3SubLink3Desc] : null;
            tab3.SubLinkItems.Add(tab3sublink3);

            var tab3sublink4 = new PromotionSublinkItem();
            tab3sublink4.Title = dic.ContainsKey(_BrandPromotion.Tab3SubLink4Title) ? dic[_BrandPromotion.Tab3SubLink4Title] : null;
            tab3sublink4.Url = dic.ContainsKey(_BrandPromotion.Tab3SubLink4Url) ? dic[_BrandPromotion.Tab3SubLink4Url] : null;
            tab3sublink4.Desc = dic.ContainsKey(_BrandPromotion.Tab3SubLink4Desc) ? dic[_BrandPromotion.Tab3SubLink4Desc] : null;
            tab3.SubLinkItems.Add(tab3sublink4);

            item.PromotionTabLinks.Add(tab3);

            // 标签页4
            var tab4 = new PromotionTabLink()
            {
                SubLinkItems = new System.Collections.ObjectModel.ObservableCollection<PromotionSublinkItem>()
            };
            tab4.TabName = dic.ContainsKey(_BrandPromotion.Tab4Title) ? dic[_BrandPromotion.Tab4Title] : null;
            tab4.TabUrl = dic.ContainsKey(_BrandPromotion.Tab4Link) ? dic[_BrandPromotion.Tab4Link] : null;

            var tab4sublink1 = new PromotionSublinkItem();
            tab4sublink1.Title = dic.ContainsKey(_BrandPromotion.Tab4SubLink1Title) ? dic[_BrandPromotion.Tab4SubLink1Title] : null;
            tab4sublink1.Url = dic.ContainsKey(_BrandPromotion.Tab4SubLink1Url) ? dic[_BrandPromotion.Tab4SubLink1Url] : null;
            tab4sublink1.Desc = dic.ContainsKey(_BrandPromotion.Tab4SubLink1Desc) ? dic[_BrandPromotion.Tab4SubLink1Desc] : null;
            tab4.SubLinkItems.Add(tab4sublink1);

            var tab4sublink2 = new PromotionSublinkItem();
            tab4sublink2.Title = dic.ContainsKey(_BrandPromotion.Tab4SubLink2Title) ? dic[_BrandPromotion.Tab4SubLink2Title] : null;
            tab4sublink2.Url = dic.ContainsKey(_BrandPromotion.Tab4SubLink2Url) ? dic[_BrandPromotion.Tab4SubLink2Url] : null;
            tab4sublink2.Desc = dic.ContainsKey(_BrandPromotion.Tab4SubLink2Desc) ? dic[_BrandPromotion.Tab4SubLink2Desc] : null;
            tab4.SubLinkItems.Add(tab4sublink2);

            var tab4sublink3 = new PromotionSublinkItem();
            tab4sublink3.Title = dic.ContainsKey(_BrandPromotion.Tab4SubLink3Title) ? dic[_BrandPromotion.Tab4SubLink3Title] : null;
            tab4sublink3.Url = dic.ContainsKey(_BrandPromotion.Tab4SubLink3Url) ? dic[_BrandPromotion.Tab4SubLink3Url] : null;
            tab4sublink3.Desc = dic.ContainsKey(_BrandPromotion.Tab4SubLink3Desc) ? dic[_BrandPromotion.Tab4SubLink3Desc] : null;
            tab4.SubLinkItems.Add(tab4sublink3);

            var tab4sublink4 = new PromotionSublinkItem();
            tab4sublink4.Title = dic.ContainsKey(_BrandPromotion.Tab4SubLink4Title) ? dic[_BrandPromotion.Tab4SubLink4Title] : null;
            tab4sublink4.Url = dic.ContainsKey(_BrandPromotion.Tab4SubLink4Url) ? dic[_BrandPromotion.Tab4SubLink4Url] : null;
            tab4sublink4.Desc = dic.ContainsKey(_BrandPromotion.Tab4SubLink4Desc) ? dic[_BrandPromotion.Tab4SubLink4Desc] : null;
            tab4.SubLinkItems.Add(tab4sublink4);

            // The 14 cells are the tab name, the tab URL, and the title, URL and description of
            // four sub-links; the tab is kept when any is non-empty. Tab 5 is tested on its own,
            // so tab 5 can be kept while tab 4 is dropped, and tab 5 then sits in position 4.
            if (!string.IsNullOrEmpty(tab4.TabName) || !string.IsNullOrEmpty(tab4.TabUrl) ||
                !string.IsNullOrEmpty(tab4sublink1.Title) || !string.IsNullOrEmpty(tab4sublink1.Url) || !string.IsNullOrEmpty(tab4sublink1.Desc) ||
                !string.IsNullOrEmpty(tab4sublink2.Title) || !string.IsNullOrEmpty(tab4sublink2.Url) || !string.IsNullOrEmpty(tab4sublink2.Desc) ||
                !string.IsNullOrEmpty(tab4sublink3.Title) || !string.IsNullOrEmpty(tab4sublink3.Url) || !string.IsNullOrEmpty(tab4sublink3.Desc) ||
                !string.IsNullOrEmpty(tab4sublink4.Title) || !string.IsNullOrEmpty(tab4sublink4.Url) || !string.IsNullOrEmpty(tab4sublink4.Desc))
            {
                item.PromotionTabLinks.Add(tab4);
            }

            // 标签页5
            var tab5 = new PromotionTabLink()
            {
                SubLinkItems = new System.Collections.ObjectModel.ObservableCollection<PromotionSublinkItem>()
            };
            tab5.TabName = dic.ContainsKey(_BrandPromotion.Tab5Title) ? dic[_BrandPromotion.Tab5Title] : null;
            tab5.TabUrl = dic.ContainsKey(_BrandPromotion.Tab5Link) ? dic[_BrandPromotion.Tab5Link] : null;

            var tab5sublink1 = new PromotionSublinkItem();
            tab5sublink1.Title = dic.ContainsKey(_BrandPromotion.Tab5SubLink1Title) ? dic[_BrandPromotion.Tab5SubLink1Title] : null;
            tab5sublink1.Url = dic.ContainsKey(_BrandPromotion.Tab5SubLink1Url) ? dic[_BrandPromotion.Tab5SubLink1Url] : null;
            tab5sublink1.Desc = dic.ContainsKey(_BrandPromotion.Tab5SubLink1Desc) ? dic[_BrandPromotion.Tab5SubLink1Desc] : null;
            tab5.SubLinkItems.Add(tab5sublink1);

            var tab5sublink2 = new PromotionSublinkItem();
            tab5sublink2.Title = dic.ContainsKey(_BrandPromotion.Tab5SubLink2Title) ? dic[_BrandPromotion.Tab5SubLink2Title] : null;
            tab5sublink2.Url = dic.ContainsKey(_BrandPromotion.Tab5SubLink2Url) ? dic[_BrandPromotion.Tab5SubLink2Url] : null;
            tab5sublink2.Desc = dic.ContainsKey(_BrandPromotion.Tab5SubLink2Desc) ? dic[_BrandPromotion.Tab5SubLink2Desc] : null;
            tab5.SubLinkItems.Add(tab5sublink2);

            var tab5sublink3 = new PromotionSublinkItem();
            tab5sublink3.Title = dic.ContainsKey(_BrandPromotion.Tab5SubLink3Title) ? dic[_BrandPromotion.Tab5SubLink3Title] : null;
            tab5sublink3.Url = dic.ContainsKey(_BrandPromotion.Tab5SubLink3Url) ? dic[_BrandPromotion.Tab5SubLink3Url] : null;
            tab5sublink3.Desc = dic.ContainsKey(_BrandPromotion.Tab5SubLink3Desc) ? dic[_BrandPromotion.Tab5SubLink3Desc] : null;
            tab5.SubLinkItems.Add(tab5sublink3);

            var tab5sublink4 = new PromotionSublinkItem();
            tab5sublink4.Title = dic.ContainsKey(_BrandPromotion.Tab5SubLink4Title) ? dic[_BrandPromotion.Tab5SubLink4Title] : null;
            tab5sublink4.Url = dic.ContainsKey(_BrandPromotion.Tab5SubLink4Url) ? dic[_BrandPromotion.Tab5SubLink4Url] : null;
            tab5sublink4.Desc = dic.ContainsKey(_BrandPromotion.Tab5SubLink4Desc) ? dic[_BrandPromotion.Tab5SubLink4Desc] : null;
            tab5.SubLinkItems.Add(tab5sublink4);

            if (!string.IsNullOrEmpty(tab5.TabName) || !string.IsNullOrEmpty(tab5.TabUrl) ||
                !string.IsNullOrEmpty(tab5sublink1.Title) || !string.IsNullOrEmpty(tab5sublink1.Url) || !string.IsNullOrEmpty(tab5sublink1.Desc) ||
                !string.IsNullOrEmpty(tab5sublink2.Title) || !string.IsNullOrEmpty(tab5sublink2.Url) || !string.IsNullOrEmpty(tab5sublink2.Desc) ||
                !string.IsNullOrEmpty(tab5sublink3.Title) || !string.IsNullOrEmpty(tab5sublink3.Url) || !string.IsNullOrEmpty(tab5sublink3.Desc) ||
                !string.IsNullOrEmpty(tab5sublink4.Title) || !string.IsNullOrEmpty(tab5sublink4.Url) || !string.IsNullOrEmpty(tab5sublink4.Desc))
            {
                item.PromotionTabLinks.Add(tab5);
            }

            // Button text and link come from the buttonN columns. The button's list position
            // supplies the number later inserted into its messages.
            var bottomUrl = new PromotionBottomUrl();
            bottomUrl.BottomName = dic.ContainsKey(_BrandPromotion.Button1Title) ? dic[_BrandPromotion.Button1Title] : null;
            bottomUrl.BottomUrl = dic.ContainsKey(_BrandPromotion.Button1Url) ? dic[_BrandPromotion.Button1Url] : null;

            var bottomUrl2 = new PromotionBottomUrl();
            bottomUrl2.BottomName = dic.ContainsKey(_BrandPromotion.Button2Title) ? dic[_BrandPromotion.Button2Title] : null;
            bottomUrl2.BottomUrl = dic.ContainsKey(_BrandPromotion.Button2Url) ? dic[_BrandPromotion.Button2Url] : null;

            var bottomUrl3 = new PromotionBottomUrl();
            bottomUrl3.BottomName = dic.ContainsKey(_BrandPromotion.Button3Title) ? dic[_BrandPromotion.Button3Title] : null;
            bottomUrl3.BottomUrl = dic.ContainsKey(_BrandPromotion.Button3Url) ? dic[_BrandPromotion.Button3Url] : null;

            var bottomUrl4 = new PromotionBottomUrl();
            bottomUrl4.BottomName = dic.ContainsKey(_BrandPromotion.Button4Title) ? dic[_BrandPromotion.Button4Title] : null;
            bottomUrl4.BottomUrl = dic.ContainsKey(_BrandPromotion.Button4Url) ? dic[_BrandPromotion.Button4Url] : null;

            var bottomUrl5 = new PromotionBottomUrl();
            bottomUrl5.BottomName = dic.ContainsKey(_BrandPromotion.Button5Title) ? dic[_BrandPromotion.Button5Title] : null;
            bottomUrl5.BottomUrl = dic.ContainsKey(_BrandPromotion.Button5Url) ? dic[_BrandPromotion.Button5Url] : null;

            // Buttons are added in column order 1 to 5.
            item.BottomUrl.Add(bottomUrl);
            item.BottomUrl.Add(bottomUrl2);
            item.BottomUrl.Add(bottomUrl3);
            item.BottomUrl.Add(bottomUrl4);
            item.BottomUrl.Add(bottomUrl5);

            //验证
            var err = new HashSet<string>();

            // FirstOrDefault returns the single item added above, and the tabs and buttons are
            // read back through it.
            var tabLinks = model.List.FirstOrDefault().PromotionTabLinks;
            var buttomUrls = model.List.FirstOrDefault().BottomUrl;

            for (var j = 0; j < tabLinks.Count; j++)
            {
                tabLinks[j].ValidateAll();
                // A tab message is kept only when it is non-empty, does not contain 图片 and starts
                // with 标签; any other tab message is dropped. The tab's 1-based position is
                // inserted after those two characters, so for the second tab a message starting
                // 标签名称 becomes 标签2名称, the same text as the column header.
                foreach (var m in tabLinks[j].Errors)
                {
                    if (!string.IsNullOrEmpty(m) && !m.Contains("图片") && m.StartsWith("标签"))
                    {
                        err.Add(m.Insert("标签".Length, (j + 1).ToString()));
                    }
                }

                // A sub-link message starting with 子链 gets the tab prefix and the sub-link number.
                // Example: on tab 1, sub-link 3, a message starting 子链文字 becomes 标签1-子链3文字,
                // matching the column name.
                var prefix = "标签" + (j + 1) + "-";
                var items = tabLinks[j].SubLinkItems;
                for (var i = 0; i < items.Count; i++)
                {
                    items[i].ValidateAll();
                    foreach (var m in items[i].Errors)
                    {
                        if (!string.IsNullOrEmpty(m)
                            && m.StartsWith("子链"))
                        {
                            err.Add(prefix + m.Insert("子链".Length, (i + 1).ToString()));
                        }
                    }
                }
            }

            for (var i = 0; i < buttomUrls.Count; ++i)
            {
                buttomUrls[i].ValidateAll();
                foreach (var m in buttomUrls[i].Errors)
                {
                    // A button message starting with button gets the button number after those six
                    // letters; for the second button, button文字 becomes button2文字. Other button
                    // messages are dropped.
                    if (!string.IsNullOrEmpty(m) && m.StartsWith("button"))
                    {
                        err.Add(m.Insert("button".Length, (i + 1).ToString()));
                    }
                }
            }

            // A non-empty error set fails the row, with the messages joined by ';'.
            if (err.Count > 0)
                return new Tuple<ZenmeNiaModel, string>(null, "导入失败！" + err.Join(";"));

            model.Data = JsonConvert.SerializeObject(model.List);
            model.LocalUpdateTime = DateTime.Now;

            return new Tuple<ZenmeNiaModel, string>(model, null);
        }

        #endregion

        #region 品牌商品

        // 从导入数据生成凤舞品牌商品的等价模型类
        private static Tuple<ZenmeNiaModel, string> FromBrandProduct(Dictionary<string, string> dic, ZenmeNiaDeviceType deviceType)
        {
            // Builds a brand product creative: one item with tabs of two groups each, plus five
            // bottom buttons. Tabs 1 to 3 are always added, tabs 4 and 5 only when at least one of
            // ten checked values is non-empty, and all five buttons are always added. Messages are
            // numbered here, as in the brand promotion builder.
            var model = new ZenmeNiaModel<ZenmeNiaBrandProductItemModel>();
            model.Device = deviceType;
            model.AdType = ZenmeNiaTypeWithoutAll.BrandProduct;

            model.List = new System.Collections.ObjectModel.ObservableCollection<ZenmeNiaBrandProductItemModel>();

            var item = new ZenmeNiaBrandProductItemModel()
            {
                ProductTabLinks = new System.Collections.ObjectModel.ObservableCollection<ProductTabLink>(),
                BottomUrl = new System.Collections.ObjectModel.ObservableCollection<ProductBottomUrl>()
            };
            model.List.Add(item);

            // 标签1
            var tab1 = new ProductTabLink()
            {
                Link_str1 = new System.Collections.ObjectModel.ObservableCollection<string>(Enumerable.Repeat(string.Empty, 2)),
                Link_str2 = new System.Collections.ObjectModel.ObservableCollection<string>(Enumerable.Repeat(string.Empty, 2)),
            };
            // Link_str1 and Link_str2 are created with two empty strings each so that indexes 0
            // and 1 can be assigned below; assigning into an empty collection would throw
            // ArgumentOutOfRangeException. A missing column then replaces the empty string with
            // null.
            tab1.TabName = dic.ContainsKey(_BrandProduct.Tab1Title) ? dic[_BrandProduct.Tab1Title] : null;
            tab1.TabUrl = dic.ContainsKey(_BrandProduct.Tab1Link) ? dic[_BrandProduct.Tab1Link] : null;
            tab1.Desc1 = dic.ContainsKey(_BrandProduct.Tab1Group1Title) ? dic[_BrandProduct.Tab1Group1Title] : null;
            tab1.Link_str1[0] = dic.ContainsKey(_BrandProduct.Tab1Group1SubLink1Title) ? dic[_BrandProduct.Tab1Group1SubLink1Title] : null;
            tab1.Link_str1[1] = dic.ContainsKey(_BrandProduct.Tab1Group1SubLink2Title) ? dic[_BrandProduct.Tab1Group1SubLink2Title] : null;
            // Each group has two link texts but a single URL column.
            tab1.Url1 = dic.ContainsKey(_BrandProduct.Tab1Group1SubLinkUrl) ? dic[_BrandProduct.Tab1Group1SubLinkUrl] : null;
            tab1.Desc2 = dic.ContainsKey(_BrandProduct.Tab1Group2Title) ? dic[_BrandProduct.Tab1Group2Title] : null;
            tab1.Link_str2[0] = dic.ContainsKey(_BrandProduct.Tab1Group2SubLink1Title) ? dic[_BrandProduct.Tab1Group2SubLink1Title] : null;
            tab1.Link_str2[1] = dic.ContainsKey(_BrandProduct.Tab1Group2SubLink2Title) ? dic[_BrandProduct.Tab1Group2SubLink2Title] : null;
            tab1.Url2 = dic.ContainsKey(_BrandProduct.Tab1Group2SubLinkUrl) ? dic[_BrandProduct.Tab1Group2SubLinkUrl] : null;

            // Tabs 1 to 3 are added without any test, so each appears in the list and in the
            // export even when all its cells are empty.
            item.ProductTabLinks.Add(tab1);

            // 标签2
            var tab2 = new ProductTabLink()
            {
                Link_str1 = new System.Collections.ObjectModel.ObservableCollection<string>(Enumerable.Repeat(string.Empty, 2)),
                Link_str2 = new System.Collections.ObjectModel.ObservableCollection<string>(Enumerable.Repeat(string.Empty, 2)),
            };
            tab2.TabName = dic.ContainsKey(_BrandProduct.Tab2Title) ? dic[_BrandProduct.Tab2Title] : null;
            tab2.TabUrl = dic.ContainsKey(_BrandProduct.Tab2Link) ? dic[_BrandProduct.Tab2Link] : null;
            tab2.Desc1 = dic.ContainsKey(_BrandProduct.Tab2Group1Title) ? dic[_BrandProduct.Tab2Group1Title] : null;
            tab2.Link_str1[0] = dic.ContainsKey(_BrandProduct.Tab2Group1SubLink1Title) ? dic[_BrandProduct.Tab2Group1SubLink1Title] : null;
            tab2.Link_str1[1] = dic.ContainsKey(_BrandProduct.Tab2Group1SubLink2Title) ? dic[_BrandProduct.Tab2Group1SubLink2Title] : null;
            tab2.Url1 = dic.ContainsKey(_BrandProduct.Tab2Group1SubLinkUrl) ? dic[_BrandProduct.Tab2Group1SubLinkUrl] : null;
            tab2.Desc2 = dic.ContainsKey(_BrandProduct.Tab2Group2Title) ? dic[_BrandProduct.Tab2Group2Title] : null;
            tab2.Link_str2[0] = dic.ContainsKey(_BrandProduct.Tab2Group2SubLink1Title) ? dic[_BrandProduct.Tab2Group2SubLink1Title] : null;
            tab2.Link_str2[1] = dic.ContainsKey(_BrandProduct.Tab2Group2SubLink2Title) ? dic[_BrandProduct.Tab2Group2SubLink2Title] : null;
            tab2.Url2 = dic.ContainsKey(_BrandProduct.Tab2Group2SubLinkUrl) ? dic[_BrandProduct.Tab2Group2SubLinkUrl] : null;

            item.ProductTabLinks.Add(tab2);

            // 标签3
            var tab3 = new ProductTabLink()
            {
                Link_str1 = new System.Collections.ObjectModel.ObservableCollection<string>(Enumerable.Repeat(string.Empty, 2)),
                Link_str2 = new System.Collections.ObjectModel.ObservableCollection<string>(Enumerable.Repeat(string.Empty, 2)),
            };
            tab3.TabName = dic.ContainsKey(_BrandProduct.Tab3Title) ? dic[_BrandProduct.Tab3Title] : null;
            tab3.TabUrl = dic.ContainsKey(_BrandProduct.Tab3Link) ? dic[_BrandProduct.Tab3Link] : null;
            tab3.Desc1 = dic.ContainsKey(_BrandProduct.Tab3Group1Title) ? dic[_BrandProduct.Tab3Group1Title] : null;
            tab3.Link_str1[0] = dic.ContainsKey(_BrandProduct.Tab3Group1SubLink1Title) ? dic[_BrandProduct.Tab3Group1SubLink1Title] : null;
            tab3.Link_str1[1] = dic.ContainsKey(_BrandProduct.Tab3Group1SubLink2Title) ? dic[_BrandProduct.Tab3Group1SubLink2Title] : null;
            tab3.Url1 = dic.ContainsKey(_BrandProduct.Tab3Group1SubLinkUrl) ? dic[_BrandProduct.Tab3Group1SubLinkUrl] : null;
            tab3.Desc2 = dic.ContainsKey(_BrandProduct.Tab3Group2Title) ? dic[_BrandProduct.Tab3Group2Title] : null;
            tab3.Link_str2[0] = dic.ContainsKey(_BrandProduct.Tab3Group2SubLink1Title) ? dic[_BrandProduct.Tab3Group2SubLink1Title] : null;
            tab3.Link_str2[1] = dic.ContainsKey(_BrandProduct.Tab3Group2SubLink2Title) ? dic[_BrandProduct.Tab3Group2SubLink2Title] : null;
            tab3.Url2 = dic.ContainsKey(_BrandProduct.Tab3Group2SubLinkUrl) ? dic[_BrandProduct.Tab3Group2SubLinkUrl] : null;

            item.ProductTabLinks.Add(tab3);

            // 标签4
            var tab4 = new ProductTabLink()
            {
                Link_str1 = new System.Collections.ObjectModel.ObservableCollection<string>(Enumerable.Repeat(string.Empty, 2)),
                Link_str2 = new System.Collections.ObjectModel.ObservableCollection<string>(Enumerable.Repeat(string.Empty, 2)),
            };
            tab4.TabName = dic.ContainsKey(_BrandProduct.Tab4Title) ? dic[_BrandProduct.Tab4Title] : null;
            tab4.TabUrl = dic.ContainsKey(_BrandProduct.Tab4Link) ? dic[_BrandProduct.Tab4Link] : null;
            tab4.Desc1 = dic.ContainsKey(_BrandProduct.Tab4Group1Title) ? dic[_BrandProduct.Tab4Group1Title] : null;
            tab4.Link_str1[0] = dic.ContainsKey(_BrandProduct.Tab4Group1SubLink1Title) ? dic[_BrandProduct.Tab4Group1SubLink1Title] : null;
            tab4.Link_str1[1] = dic.ContainsKey(_BrandProduct.Tab4Group1SubLink2Title) ? dic[_BrandProduct.Tab4Group1SubLink2Title] : null;
            tab4.Url1 = dic.ContainsKey(_BrandProduct.Tab4Group1SubLinkUrl) ? dic[_BrandProduct.Tab4Group1SubLinkUrl] : null;
            tab4.Desc2 = dic.ContainsKey(_BrandProduct.Tab4Group2Title) ? dic[_BrandProduct.Tab4Group2Title] : null;
            tab4.Link_str2[0] = dic.ContainsKey(_BrandProduct.Tab4Group2SubLink1Title) ? dic[_BrandProduct.Tab4Group2SubLink1Title] : null;
            tab4.Link_str2[1] = dic.ContainsKey(_BrandProduct.Tab4Group2SubLink2Title) ? dic[_BrandProduct.Tab4Group2SubLink2Title] : null;
            tab4.Url2 = dic.ContainsKey(_BrandProduct.Tab4Group2SubLinkUrl) ? dic[_BrandProduct.Tab4Group2SubLinkUrl] : null;

            // Tab 4 is kept when any of the ten values tested here is non-empty. Tab 5 is tested
            // on its own and can end up in position 4, which then changes the number in its
            // messages.
            if (!string.IsNullOrEmpty(tab4.TabName) || !string.IsNullOrEmpty(tab4.TabUrl) ||
                !string.IsNullOrEmpty(tab4.Desc1) || !string.IsNullOrEmpty(tab4.Link1Title1) || !string.IsNullOrEmpty(tab4.Link1Title2) ||
                !string.IsNullOrEmpty(tab4.Url1) || !string.IsNullOrEmpty(tab4.Desc2) || !string.IsNullOrEmpty(tab4.Link2Title1) ||
                !string.IsNullOrEmpty(tab4.Link2Title2) || !string.IsNullOrEmpty(tab4.Url2))
            {
                item.ProductTabLinks.Add(tab4);
            }

            // 标签5
            var tab5 = new ProductTabLink()
            {
                Link_str1 = new System.Collections.ObjectModel.ObservableCollection<string>(Enumerable.Repeat(string.Empty, 2)),
                Link_str2 = new System.Collections.ObjectModel.ObservableCollection<string>(Enumerable.Repeat(string.Empty, 2)),
            };
            tab5.TabName = dic.ContainsKey(_BrandProduct.Tab5Title) ? dic[_BrandProduct.Tab5Title] : null;
            tab5.TabUrl = dic.ContainsKey(_BrandProduct.Tab5Link) ? dic[_BrandProduct.Tab5Link] : null;
            tab5.Desc1 = dic.ContainsKey(_BrandProduct.Tab5Group1Title) ? dic[_BrandProduct.Tab5Group1Title] : null;
            tab5.Link_str1[0] = dic.ContainsKey(_BrandProduct.Tab5Group1SubLink1Title) ? dic[_BrandProduct.Tab5Group1SubLink1Title] : null;
            tab5.Link_str1[1] = dic.ContainsKey(_BrandProduct.Tab5Group1SubLink2Title) ? dic[_BrandProduct.Tab5Group1SubLink2Title] : null;
            tab5.Url1 = dic.ContainsKey(_BrandProduct.Tab5Group1SubLinkUrl) ? dic[_BrandProduct.Tab5Group1SubLinkUrl] : null;
            tab5.Desc2 = dic.ContainsKey(_BrandProduct.Tab5Group2Title) ? dic[_BrandProduct.Tab5Group2Title] : null;
            tab5.Link_str2[0] = dic.ContainsKey(_BrandProduct.Tab5Group2SubLink1Title) ? dic[_BrandProduct.Tab5Group2SubLink1Title] : null;
            tab5.Link_str2[1] = dic.ContainsKey(_BrandProduct.Tab5Group2SubLink2Title) ? dic[_BrandProduct.Tab5Group2SubLink2Title] : null;
            tab5.Url2 = dic.ContainsKey(_BrandProduct.Tab5Group2SubLinkUrl) ? dic[_BrandProduct.Tab5Group2SubLinkUrl] : null;

            if (!string.IsNullOrEmpty(tab5.TabName) || !string.IsNullOrEmpty(tab5.TabUrl) ||
                !string.IsNullOrEmpty(tab5.Desc1) || !string.IsNullOrEmpty(tab5.Link1Title1) || !string.IsNullOrEmpty(tab5.Link1Title2) ||
                !string.IsNullOrEmpty(tab5.Url1) || !string.IsNullOrEmpty(tab5.Desc2) || !string.IsNullOrEmpty(tab5.Link2Title1) ||
                !string.IsNullOrEmpty(tab5.Link2Title2) || !string.IsNullOrEmpty(tab5.Url2))
            {
                item.ProductTabLinks.Add(tab5);
            }

            var bottomUrl = new ProductBottomUrl();
            bottomUrl.BottomName = dic.ContainsKey(_BrandProduct.Button1Title) ? dic[_BrandProduct.Button1Title] : null;
            bottomUrl.BottomUrl = dic.ContainsKey(_BrandProduct.Button1Url) ? dic[_BrandProduct.Button1Url] : null;

            var bottomUrl2 = new ProductBottomUrl();
            bottomUrl2.BottomName = dic.ContainsKey(_BrandProduct.Button2Title) ? dic[_BrandProduct.Button2Title] : null;
            bottomUrl2.BottomUrl = dic.ContainsKey(_BrandProduct.Button2Url) ? dic[_BrandProduct.Button2Url] : null;

            var bottomUrl3 = new ProductBottomUrl();
            bottomUrl3.BottomName = dic.ContainsKey(_BrandProduct.Button3Title) ? dic[_BrandProduct.Button3Title] : null;
            bottomUrl3.BottomUrl = dic.ContainsKey(_BrandProduct.Button3Url) ? dic[_BrandProduct.Button3Url] : null;

            var bottomUrl4 = new ProductBottomUrl();
            bottomUrl4.BottomName = dic.ContainsKey(_BrandProduct.Button4Title) ? dic[_BrandProduct.Button4Title] : null;
            bottomUrl4.BottomUrl = dic.ContainsKey(_BrandProduct.Button4Url) ? dic[_BrandProduct.Button4Url] : null;

            var bottomUrl5 = new ProductBottomUrl();
            bottomUrl5.BottomName = dic.ContainsKey(_BrandProduct.Button5Title) ? dic[_BrandProduct.Button5Title] : null;
            bottomUrl5.BottomUrl = dic.ContainsKey(_BrandProduct.Button5Url) ? dic[_BrandProduct.Button5Url] : null;

            // All five buttons are added even when empty, so the export always writes ten button
            // cells.
            item.BottomUrl.Add(bottomUrl);
            item.BottomUrl.Add(bottomUrl2);
            item.BottomUrl.Add(bottomUrl3);
            item.BottomUrl.Add(bottomUrl4);
            item.BottomUrl.Add(bottomUrl5);

            //验证
            var err = new HashSet<string>();

            var tab1Links = model.List.FirstOrDefault().ProductTabLinks;
            var buttomUrls = model.List.FirstOrDefault().BottomUrl;
            // Each tab is validated once. Messages that contain 图片 are dropped. A message starting
            // with 标签 gets the tab number after those two characters, and one starting with 组 gets
            // the prefix 标签n-; for the third tab, 组1描述 becomes 标签3-组1描述, matching the column
            // header.
            for (var j = 0; j < tab1Links.Count; j++)
            {
                tab1Links[j].ValidateAll();
                var prefix = "标签" + (j + 1) + "-";
                foreach (var m in tab1Links[j].Errors)
                {
                    if (!string.IsNullOrEmpty(m) && !m.Contains("图片") && m.StartsWith("标签"))
                    {
                        err.Add(m.Insert("标签".Length, (j + 1).ToString()));
                    }

                    if (!string.IsNullOrEmpty(m) && !m.Contains("图片") && m.StartsWith("组"))
                    {
                        err.Add(prefix + m);
                    }
                }
            }

            // Buttons use the same numbering as in the brand promotion builder.
            for (var i = 0; i < buttomUrls.Count; ++i)
            {
                buttomUrls[i].ValidateAll();
                foreach (var m in buttomUrls[i].Errors)
                {
                    if (!string.IsNullOrEmpty(m) && m.StartsWith("button"))
                    {
                        err.Add(m.Insert("button".Length, (i + 1).ToString()));
                    }
                }
            }

            // Any kept message fails the row. Tab messages that start with neither 标签 nor 组 are
            // discarded and do not block the import.
            if (err.Count > 0)
                return new Tuple<ZenmeNiaModel, string>(null, "导入失败！" + err.Join(";"));

            model.Data = JsonConvert.SerializeObject(model.List);
            model.LocalUpdateTime = DateTime.Now;

            return new Tuple<ZenmeNiaModel, string>(model, null);
        }

        #endregion

        /// <summary>
        /// 验证通用字段
        /// </summary>
        /// <returns>success为true表示无错误，false反之。errors为错误列表</returns>
        public static Tuple<bool, IEnumerable<string>> Validate<TZenmeNiaItemModel>(ZenmeNiaModel<TZenmeNiaItemModel> zenmeNiaModel)
            where TZenmeNiaItemModel : ZenmeNiaItemModel
        {
            // errors is a HashSet, so identical messages are reported only once.
            HashSet<string> errors = new HashSet<string>();

            #region 特有的通用字段
            string[] matchs = null;
            // Picks the message prefixes for the six types whose builders in this class call
            // Validate; the other four number their messages themselves.
            switch (zenmeNiaModel.AdType)
            {
                case ZenmeNiaTypeWithoutAll.Window:
                    matchs = _Window.Matchs;
                    break;
                case ZenmeNiaTypeWithoutAll.List:
                    matchs = _List.Matchs;
                    break;
                case ZenmeNiaTypeWithoutAll.Link:
                    matchs = _Link.Matchs;
                    break;
                case ZenmeNiaTypeWithoutAll.SubLink:
                    matchs = _SubLink.Matchs;
                    break;
                case ZenmeNiaTypeWithoutAll.LaimgSublinks:
                    matchs = _LaimgSublinks.Matchs;
                    break;
                case ZenmeNiaTypeWithoutAll.Question:
                    matchs = _Question.Matchs;
                    break;
            }

            // Treats the items as their common validatable base type so that one loop serves every
            // item type.
            var list = (IEnumerable<ValidatableBindableBase>)zenmeNiaModel.List;
            // For the image-with-sub-links type, the container item is validated first and the
            // loop then moves to its sub-links. Messages are numbered by sub-link position, and
            // only the sub-links' messages are collected.
            if (zenmeNiaModel.AdType == ZenmeNiaTypeWithoutAll.LaimgSublinks)
            {
                //连出图的特殊处理
                (zenmeNiaModel.List.FirstOrDefault() as ZenmeNiaLaimgSublinksItemModel).ValidateAll();
                list = (zenmeNiaModel.List.FirstOrDefault() as ZenmeNiaLaimgSublinksItemModel).SubLinkItems;
            }

            var count = list.Count();
            // Each message gets the item's 1-based position inserted right after the first prefix
            // it starts with. A message that matches no prefix is kept as it is. Example: for the
            // list type, item 3's message starting 商品名称 becomes 商品名称3, the same text as its column
            // header.
            for (var i = 0; i < count; i++)
            {
                list.ElementAt(i).ValidateAll();
                foreach (var k in list.ElementAt(i).Errors)
                {
                    var errorMessage = k;
                    foreach (var prefix in matchs)
                    {
                        if (k.StartsWith(prefix))
                        {
                            errorMessage = k.Insert(prefix.Length, (i + 1).ToString());
                            break;
                        }
                    }
                    errors.Add(errorMessage);
                }
            }
            #endregion

            #region 验证通用字段
            // Model-level validators are looked up by the closed generic model type; the ?. skips
            // them when the lookup returns null.
            ZenmeNiaValidator.GetValidators(typeof(ZenmeNiaModel<TZenmeNiaItemModel>))?.ForEach(validate =>
            {
                var message = validate(zenmeNiaModel);
                if (!string.IsNullOrEmpty(message))
                {
                    errors.Add(message);
                }
            });
            #endregion

            #region 验证是否存在
            // A repository is opened for this call and disposed by the using block. A non-null
            // FindExist result adds the message that one group may not hold two styles of the same
            // type and device, and that message fails the import like a field error.
            using (var repository = DBContext.GetRepository<IAdZenmeNiaRepository>())
            {
                if (repository.FindExist(zenmeNiaModel) != null)
                {
                    errors.Add("同一推广组下不能出现两条同类型同设备高级样式");
                }
            }
            #endregion
            // Item1 is true only when no message was collected. Item2 is the HashSet itself, which
            // callers read as a list.
            return new Tuple<bool, IEnumerable<string>>(errors.Count == 0, errors);
        }

        /// <summary>
        /// 导入导出使用的字段
        /// </summary>
        private class _
        {
            /// <summary>
            /// Header texts of the seven columns every type shares, in the order ExportHeader
            /// writes them. FromCsvRow reads the first five; 状态 and 审核拒绝理由 are written by Export
            /// but not read on import.
            /// </summary>
            public const string ZenmeNiaType = "创意类型";
            public const string DeviceType = "设备类型";
            public const string AdGroupTitle = "推广组";
            public const string AdPlanTitle = "推广计划";
            public const string Status = "启用/暂停";
            public const string DisplayStatus = "状态";
            public const string RejectCause = "审核拒绝理由";
        }

        /// <summary>
        /// Column names for the list type: five cells per item, numbered 1 to 6. They must match
        /// the header text exactly because the builder looks them up by exact dictionary key.
        /// </summary>
        private class _List
        {
            public const string Title1 = "商品名称1";
            public const string ProductDesc1 = "商品描述1";
            public const string Desc1 = "描述1";
            public const string Tag1 = "点击标签1";
            public const string Url1 = "链接网址1";
            public const string Title2 = "商品名称2";
            public const string ProductDesc2 = "商品描述2";
            public const string Desc2 = "描述2";
            public const string Tag2 = "点击标签2";
            public const string Url2 = "链接网址2";
            public const string Title3 = "商品名称3";
            public const string ProductDesc3 = "商品描述3";
            public const string Desc3 = "描述3";
            public const string Tag3 = "点击标签3";
            public const string Url3 = "链接网址3";
            public const string Title4 = "商品名称4";
            public const string ProductDesc4 = "商品描述4";
            public const string Desc4 = "描述4";
            public const string Tag4 = "点击标签4";
            public const string Url4 = "链接网址4";
            public const string Title5 = "商品名称5";
            public const string ProductDesc5 = "商品描述5";
            public const string Desc5 = "描述5";
            public const string Tag5 = "点击标签5";
            public const string Url5 = "链接网址5";
            public const string Title6 = "商品名称6";
            public const string ProductDesc6 = "商品描述6";
            public const string Desc6 = "描述6";
            public const string Tag6 = "点击标签6";
            public const string Url6 = "链接网址6";

            /// <summary>
            /// Prefixes Validate uses to place an item number in messages. Each is a column name
            /// without its digit, so a numbered message names its column. Because StartsWith is
            /// used, 描述 does not match a message starting with 商品描述.
            /// </summary>
            public static string[] Matchs = new string[] { "商品名称", "商品描述", "描述", "点击标签", "链接网址" };
        }

        /// <summary>
        /// Link type columns for ten slots: the Desc constants name the 子链标签 columns, the Title
        /// constants the 链接文字 columns and the Url constants the 链接网址 columns.
        /// </summary>
        private class _Link
        {
            public const string Desc1 = "子链标签1";
            public const string Title1 = "链接文字1";
            public const string Url1 = "链接网址1";
            public const string Desc2 = "子链标签2";
            public const string Title2 = "链接文字2";
            public const string Url2 = "链接网址2";
            public const string Desc3 = "子链标签3";
            public const string Title3 = "链接文字3";
            public const string Url3 = "链接网址3";
            public const string Desc4 = "子链标签4";
            public const string Title4 = "链接文字4";
            public const string Url4 = "链接网址4";
            public const string Desc5 = "子链标签5";
            public const string Title5 = "链接文字5";
            public const string Url5 = "链接网址5";
            public const string Desc6 = "子链标签6";
            public const string Title6 = "链接文字6";
            public const string Url6 = "链接网址6";
            public const string Desc7 = "子链标签7";
            public const string Title7 = "链接文字7";
            public const string Url7 = "链接网址7";
            public const string Desc8 = "子链标签8";
            public const string Title8 = "链接文字8";
            public const string Url8 = "链接网址8";
            public const string Desc9 = "子链标签9";
            public const string Title9 = "链接文字9";
            public const string Url9 = "链接网址9";
            public const string Desc10 = "子链标签10";
            public const string Title10 = "链接文字10";
            public const string Url10 = "链接网址10";

            /// <summary>
            /// Numbering prefixes for link messages, in the same form as the link column names.
            /// </summary>
            public static string[] Matchs = new string[] { "子链标签", "链接文字", "链接网址" };
        }

        /// <summary>
        /// Sub-link type columns: text and URL for ten slots, with the same texts as the link
        /// type's Title and Url constants.
        /// </summary>
        private class _SubLink
        {
            public const string Title1 = "链接文字1";
            public const string Url1 = "链接网址1";
            public const string Title2 = "链接文字2";
            public const string Url2 = "链接网址2";
            public const string Title3 = "链接文字3";
            public const string Url3 = "链接网址3";
            public const string Title4 = "链接文字4";
            public const string Url4 = "链接网址4";
            public const string Title5 = "链接文字5";
            public const string Url5 = "链接网址5";
            public const string Title6 = "链接文字6";
            public const string Url6 = "链接网址6";
            public const string Title7 = "链接文字7";
            public const string Url7 = "链接网址7";
            public const string Title8 = "链接文字8";
            public const string Url8 = "链接网址8";
            public const string Title9 = "链接文字9";
            public const string Url9 = "链接网址9";
            public const string Title10 = "链接文字10";
            public const string Url10 = "链接网址10";

            /// <summary>
            /// Only text and URL messages are numbered for sub-links; any other message keeps its
            /// text.
            /// </summary>
            public static string[] Matchs = new string[] { "链接文字", "链接网址" };
        }

        /// <summary>
        /// Guide column parts. A prefix 导航1 to 导航6 is joined to 标签名 or to a sub-link suffix, for
        /// example 导航2 plus 链接文字7. The guide builder numbers its messages itself, so no Matchs
        /// array is defined here.
        /// </summary>
        private class _Guide
        {
            public const string Guide1 = "导航1";
            public const string Guide2 = "导航2";
            public const string Guide3 = "导航3";
            public const string Guide4 = "导航4";
            public const string Guide5 = "导航5";
            public const string Guide6 = "导航6";

            /// <summary>
            /// Joined after a guide prefix; 导航1 plus this gives 导航1标签名, the column ExportHeader
            /// writes first for each guide.
            /// </summary>
            public const string TagName = "标签名";

            public const string Title1 = "链接文字1";
            public const string Url1 = "链接网址1";
            public const string Title2 = "链接文字2";
            public const string Url2 = "链接网址2";
            public const string Title3 = "链接文字3";
            public const string Url3 = "链接网址3";
            public const string Title4 = "链接文字4";
            public const string Url4 = "链接网址4";
            public const string Title5 = "链接文字5";
            public const string Url5 = "链接网址5";
            public const string Title6 = "链接文字6";
            public const string Url6 = "链接网址6";
            public const string Title7 = "链接文字7";
            public const string Url7 = "链接网址7";
            public const string Title8 = "链接文字8";
            public const string Url8 = "链接网址8";
            public const string Title9 = "链接文字9";
            public const string Url9 = "链接网址9";
            public const string Title10 = "链接文字10";
            public const string Url10 = "链接网址10";
        }

        /// <summary>
        /// Window type columns: product name, URL and product description for eight slots. PC reads
        /// only slots 1 to 4.
        /// </summary>
        private class _Window
        {
            public const string Title1 = "商品名称1";
            public const string Url1 = "链接网址1";
            public const string ProductDesc1 = "商品描述1";
            public const string Title2 = "商品名称2";
            public const string Url2 = "链接网址2";
            public const string ProductDesc2 = "商品描述2";
            public const string Title3 = "商品名称3";
            public const string Url3 = "链接网址3";
            public const string ProductDesc3 = "商品描述3";
            public const string Title4 = "商品名称4";
            public const string Url4 = "链接网址4";
            public const string ProductDesc4 = "商品描述4";
            public const string Title5 = "商品名称5";
            public const string Url5 = "链接网址5";
            public const string ProductDesc5 = "商品描述5";
            public const string Title6 = "商品名称6";
            public const string Url6 = "链接网址6";
            public const string ProductDesc6 = "商品描述6";
            public const string Title7 = "商品名称7";
            public const string Url7 = "链接网址7";
            public const string ProductDesc7 = "商品描述7";
            public const string Title8 = "商品名称8";
            public const string Url8 = "链接网址8";
            public const string ProductDesc8 = "商品描述8";

            /// <summary>
            /// Numbering prefixes for window messages. An image message is removed by the builder
            /// before these numbers matter.
            /// </summary>
            public static string[] Matchs = new string[] { "商品名称", "商品描述", "链接网址" };
        }

        /// <summary>
        /// Image-with-sub-links columns for four slots. The ProductDesc constants name the 子链描述
        /// columns.
        /// </summary>
        private class _LaimgSublinks
        {
            public const string Title1 = "子链文字1";
            public const string Url1 = "链接网址1";
            public const string ProductDesc1 = "子链描述1";
            public const string Title2 = "子链文字2";
            public const string Url2 = "链接网址2";
            public const string ProductDesc2 = "子链描述2";
            public const string Title3 = "子链文字3";
            public const string Url3 = "链接网址3";
            public const string ProductDesc3 = "子链描述3";
            public const string Title4 = "子链文字4";
            public const string Url4 = "链接网址4";
            public const string ProductDesc4 = "子链描述4";

            public static string[] Matchs = new string[] { "子链文字", "子链描述", "链接网址" };
        }

        /// <summary>
        /// Question columns: one question and one answer, with no slot numbers.
        /// </summary>
        private class _Question
        {
            public const string Question = "问题";
            public const string Answer = "答案";

            /// <summary>
            /// Empty, so Validate leaves question messages unnumbered.
            /// </summary>
            public static string[] Matchs = new string[0];
        }

        /// <summary>
        /// Short guide column parts. FromShortGuideSubLink builds the 短导航n prefix itself, and
        /// FromShortGuide uses the GuideN constants with TagName.
        /// </summary>
        private class _ShortGuide
        {
            /// <summary>
            /// Short guide column names are composed from "短导航n" and a field name, for example "短导航1"
            /// + "子链2链接网址".
            /// </summary>
            public const string Guide1 = "短导航1";
            public const string Guide2 = "短导航2";
            public const string Guide3 = "短导航3";
            public const string Guide4 = "短导航4";
            /// <summary>
            /// Same text as the guide type's tag constant, so short guide tag columns read 短导航n标签名.
            /// </summary>
            public const string TagName = "标签名";
            public const string Title1 = "子链1链接文字";
            public const string Url1 = "子链1链接网址";
            public const string Title2 = "子链2链接文字";
            public const string Url2 = "子链2链接网址";
            public const string Title3 = "子链3链接文字";
            public const string Url3 = "子链3链接网址";
            public const string Title4 = "子链4链接文字";
            public const string Url4 = "子链4链接网址";
        }
        
        /// <summary>
        /// Brand promotion columns: for each of five tabs a name, a link and four sub-links of
        /// text, link and description, followed by five buttons of text and link. The builder's
        /// message numbering reproduces these names, such as 标签1-子链3文字.
        /// </summary>
        private class _BrandPromotion
        {
            public const string Tab1Title = "标签1名称";
            public const string Tab1Link = "标签1链接";
            public const string Tab1SubLink1Title = "标签1-子链1文字";
            public const string Tab1SubLink1Url = "标签1-子链1链接";
            public const string Tab1SubLink1Desc = "标签1-子链1描述";
            public const string Tab1SubLink2Title = "标签1-子链2文字";
            public const string Tab1SubLink2Url = "标签1-子链2链接";
            public const string Tab1SubLink2Desc = "标签1-子链2描述";
            public const string Tab1SubLink3Title = "标签1-子链3文字";
            public const string Tab1SubLink3Url = "标签1-子链3链接";
            public const string Tab1SubLink3Desc = "标签1-子链3描述";
            public const string Tab1SubLink4Title = "标签1-子链4文字";
            public const string Tab1SubLink4Url = "标签1-子链4链接";
            public const string Tab1SubLink4Desc = "标签1-子链4描述";
            public const string Tab2Title = "标签2名称";
            public const string Tab2Link = "标签2链接";
            public const string Tab2SubLink1Title = "标签2-子链1文字";
            public const string Tab2SubLink1Url = "标签2-子链1链接";
            public const string Tab2SubLink1Desc = "标签2-子链1描述";
            public const string Tab2SubLink2Title = "标签2-子链2文字";
            public const string Tab2SubLink2Url = "标签2-子链2链接";
            public const string Tab2SubLink2Desc = "标签2-子链2描述";
            public const string Tab2SubLink3Title = "标签2-子链3文字";
            public const string Tab2SubLink3Url = "标签2-子链3链接";
            public const string Tab2SubLink3Desc = "标签2-子链3描述";
            public const string Tab2SubLink4Title = "标签2-子链4文字";
            public const string Tab2SubLink4Url = "标签2-子链4链接";
            public const string Tab2SubLink4Desc = "标签2-子链4描述";
            public const string Tab3Title = "标签3名称";
            public const string Tab3Link = "标签3链接";
            public const string Tab3SubLink1Title = "标签3-子链1文字";
            public const string Tab3SubLink1Url = "标签3-子链1链接";
            public const string Tab3SubLink1Desc = "标签3-子链1描述";
            public const string Tab3SubLink2Title = "标签3-子链2文字";
            public const string Tab3SubLink2Url = "标签3-子链2链接";
            public const string Tab3SubLink2Desc = "标签3-子链2描述";
            public const string Tab3SubLink3Title = "标签3-子链3文字";
            public const string Tab3SubLink3Url = "标签3-子链3链接";
            public const string Tab3SubLink3Desc = "标签3-子链3描述";
            public const string Tab3SubLink4Title = "标签3-子链4文字";
            public const string Tab3SubLink4Url = "标签3-子链4链接";
            public const string Tab3SubLink4Desc = "标签3-子链4描述";
            public const string Tab4Title = "标签4名称";
            public const string Tab4Link = "标签4链接";
            public const string Tab4SubLink1Title = "标签4-子链1文字";
            public const string Tab4SubLink1Url = "标签4-子链1链接";
            public const string Tab4SubLink1Desc = "标签4-子链1描述";
            public const string Tab4SubLink2Title = "标签4-子链2文字";
            public const string Tab4SubLink2Url = "标签4-子链2链接";
            public const string Tab4SubLink2Desc = "标签4-子链2描述";
            public const string Tab4SubLink3Title = "标签4-子链3文字";
            public const string Tab4SubLink3Url = "标签4-子链3链接";
            public const string Tab4SubLink3Desc = "标签4-子链3描述";
            public const string Tab4SubLink4Title = "标签4-子链4文字";
            public const string Tab4SubLink4Url = "标签4-子链4链接";
            public const string Tab4SubLink4Desc = "标签4-子链4描述";
            public const string Tab5Title = "标签5名称";
            public const string Tab5Link = "标签5链接";
            public const string Tab5SubLink1Title = "标签5-子链1文字";
            public const string Tab5SubLink1Url = "标签5-子链1链接";
            public const string Tab5SubLink1Desc = "标签5-子链1描述";
            public const string Tab5SubLink2Title = "标签5-子链2文字";
            public const string Tab5SubLink2Url = "标签5-子链2链接";
            public const string Tab5SubLink2Desc = "标签5-子链2描述";
            public const string Tab5SubLink3Title = "标签5-子链3文字";
            public const string Tab5SubLink3Url = "标签5-子链3链接";
            public const string Tab5SubLink3Desc = "标签5-子链3描述";
            public const string Tab5SubLink4Title = "标签5-子链4文字";
            public const string Tab5SubLink4Url = "标签5-子链4链接";
            public const string Tab5SubLink4Desc = "标签5-子链4描述";
            public const string Button1Title = "button1文字";
            public const string Button2Title = "button2文字";
            public const string Button3Title = "button3文字";
            public const string Button4Title = "button4文字";
            public const string Button5Title = "button5文字";
            public const string Button1Url = "button1链接";
            public const string Button2Url = "button2链接";
            public const string Button3Url = "button3链接";
            public const string Button4Url = "button4链接";
            public const string Button5Url = "button5链接";

            public static string[] Matchs = new string[] { "标签名称", "标签链接", "标签-子链文字", "标签-子链描述", "标签-子链链接", "button文字", "button链接" };
        }
        
        /// <summary>
        /// Brand product columns: for each of five tabs a name, a link and two groups, each group
        /// with a description, two link texts and one link, followed by five buttons.
        /// </summary>
        private class _BrandProduct
        {
            public const string Tab1Title = "标签1名称";
            public const string Tab1Link = "标签1链接";
            public const string Tab1Group1Title = "标签1-组1描述";
            public const string Tab1Group1SubLink1Title = "标签1-组1-子链1文字";
            public const string Tab1Group1SubLink2Title = "标签1-组1-子链2文字";
            public const string Tab1Group1SubLinkUrl = "标签1-组1链接";
            public const string Tab1Group2Title = "标签1-组2描述";
            public const string Tab1Group2SubLink1Title = "标签1-组2-子链1文字";
            public const string Tab1Group2SubLink2Title = "标签1-组2-子链2文字";
            public const string Tab1Group2SubLinkUrl = "标签1-组2链接";
            public const string Tab2Title = "标签2名称";
            public const string Tab2Link = "标签2链接";
            public const string Tab2Group1Title = "标签2-组1描述";
            public const string Tab2Group1SubLink1Title = "标签2-组1-子链1文字";
            public const string Tab2Group1SubLink2Title = "标签2-组1-子链2文字";
            public const string Tab2Group1SubLinkUrl = "标签2-组1链接";
            public const string Tab2Group2Title = "标签2-组2描述";
            public const string Tab2Group2SubLink1Title = "标签2-组2-子链1文字";
            public const string Tab2Group2SubLink2Title = "标签2-组2-子链2文字";
            public const string Tab2Group2SubLinkUrl = "标签2-组2链接";
            public const string Tab3Title = "标签3名称";
            public const string Tab3Link = "标签3链接";
            public const string Tab3Group1Title = "标签3-组1描述";
            public const string Tab3Group1SubLink1Title = "标签3-组1-子链1文字";
            public const string Tab3Group1SubLink2Title = "标签3-组1-子链2文字";
            public const string Tab3Group1SubLinkUrl = "标签3-组1链接";
            public const string Tab3Group2Title = "标签3-组2描述";
            public const string Tab3Group2SubLink1Title = "标签3-组2-子链1文字";
            public const string Tab3Group2SubLink2Title = "标签3-组2-子链2文字";
            public const string Tab3Group2SubLinkUrl = "标签3-组2链接";
            public const string Tab4Title = "标签4名称";
            public const string Tab4Link = "标签4链接";
            public const string Tab4Group1Title = "标签4-组1描述";
            public const string Tab4Group1SubLink1Title = "标签4-组1-子链1文字";
            public const string Tab4Group1SubLink2Title = "标签4-组1-子链2文字";
            public const string Tab4Group1SubLinkUrl = "标签4-组1链接";
            public const string Tab4Group2Title = "标签4-组2描述";
            public const string Tab4Group2SubLink1Title = "标签4-组2-子链1文字";
            public const string Tab4Group2SubLink2Title = "标签4-组2-子链2文字";
            public const string Tab4Group2SubLinkUrl = "标签4-组2链接";
            public const string Tab5Title = "标签5名称";
            public const string Tab5Link = "标签5链接";
            public const string Tab5Group1Title = "标签5-组1描述";
            public const string Tab5Group1SubLink1Title = "标签5-组1-子链1文字";
            public const string Tab5Group1SubLink2Title = "标签5-组1-子链2文字";
            public const string Tab5Group1SubLinkUrl = "标签5-组1链接";
            public const string Tab5Group2Title = "标签5-组2描述";
            public const string Tab5Group2SubLink1Title = "标签5-组2-子链1文字";
            public const string Tab5Group2SubLink2Title = "标签5-组2-子链2文字";
            public const string Tab5Group2SubLinkUrl = "标签5-组2链接";
            public const string Button1Title = "button1文字";
            public const string Button2Title = "button2文字";
            public const string Button3Title = "button3文字";
            public const string Button4Title = "button4文字";
            public const string Button5Title = "button5文字";
            public const string Button1Url = "button1链接";
            public const string Button2Url = "button2链接";
            public const string Button3Url = "button3链接";
            public const string Button4Url = "button4链接";
            public const string Button5Url = "button5链接";

            public static string[] Matchs = new string[] { "标签名称", "标签链接", "标签-组描述", "标签-组-子链文字", "标签-组链接", "标签-组描述", "button文字", "button链接" };
        }

        /// <summary>
        /// 导出
        /// </summary>
        public static string ExportHeader(ZenmeNiaType zenmeNiaType)
        {
            // Every header starts with the seven shared columns, each followed by a comma, so the
            // type-specific part is appended directly.
            var sb = new StringBuilder("创意类型,设备类型,推广组,推广计划,启用/暂停,状态,审核拒绝理由,");
            switch (zenmeNiaType)
            {
                // Six guides of 21 columns each (tag name plus ten text and URL pairs), 126
                // columns in all. Each is written with a trailing comma, so the header ends with a
                // comma.
                case ZenmeNiaType.Guide:
                    //导航1
                    for (var i = 1; i <= 6; i++)
                    {
                        var tag = "导航" + i;
                        sb.Append(tag + "标签名,");
                        sb.Append(tag + "链接文字1," + tag + "链接网址1,");
                        sb.Append(tag + "链接文字2," + tag + "链接网址2,");
                        sb.Append(tag + "链接文字3," + tag + "链接网址3,");
                        sb.Append(tag + "链接文字4," + tag + "链接网址4,");
                        sb.Append(tag + "链接文字5," + tag + "链接网址5,");
                        sb.Append(tag + "链接文字6," + tag + "链接网址6,");
                        sb.Append(tag + "链接文字7," + tag + "链接网址7,");
                        sb.Append(tag + "链接文字8," + tag + "链接网址8,");
                        sb.Append(tag + "链接文字9," + tag + "链接网址9,");
                        sb.Append(tag + "链接文字10," + tag + "链接网址10,");
                    }
                    break;
                case ZenmeNiaType.Window:
                    // Per item the order is name, description, URL, matching ExportWindow. The
                    // last group has no trailing comma.
                    sb.Append("商品名称1,商品描述1,链接网址1,");
                    sb.Append("商品名称2,商品描述2,链接网址2,");
                    sb.Append("商品名称3,商品描述3,链接网址3,");
                    sb.Append("商品名称4,商品描述4,链接网址4,");
                    sb.Append("商品名称5,商品描述5,链接网址5,");
                    sb.Append("商品名称6,商品描述6,链接网址6,");
                    sb.Append("商品名称7,商品描述7,链接网址7,");
                    sb.Append("商品名称8,商品描述8,链接网址8");
                    break;
                case ZenmeNiaType.List:
                    // Five columns per item for six items, 30 in all, in the order ExportList
                    // writes them.
                    sb.Append("商品名称1,商品描述1,描述1,点击标签1,链接网址1,");
                    sb.Append("商品名称2,商品描述2,描述2,点击标签2,链接网址2,");
                    sb.Append("商品名称3,商品描述3,描述3,点击标签3,链接网址3,");
                    sb.Append("商品名称4,商品描述4,描述4,点击标签4,链接网址4,");
                    sb.Append("商品名称5,商品描述5,描述5,点击标签5,链接网址5,");
                    sb.Append("商品名称6,商品描述6,描述6,点击标签6,链接网址6");
                    break;
                case ZenmeNiaType.Link:
                    // Tag, text and URL per slot for ten slots, in the same order as ExportLink's
                    // Desc, Title and Url.
                    sb.Append("子链标签1,链接文字1,链接网址1,");
                    sb.Append("子链标签2,链接文字2,链接网址2,");
                    sb.Append("子链标签3,链接文字3,链接网址3,");
                    sb.Append("子链标签4,链接文字4,链接网址4,");
                    sb.Append("子链标签5,链接文字5,链接网址5,");
                    sb.Append("子链标签6,链接文字6,链接网址6,");
                    sb.Append("子链标签7,链接文字7,链接网址7,");
                    sb.Append("子链标签8,链接文字8,链接网址8,");
                    sb.Append("子链标签9,链接文字9,链接网址9,");
                    sb.Append("子链标签10,链接文字10,链接网址10");
                    break;
                case ZenmeNiaType.SubLink:
                    // Ten text and URL pairs, 20 columns, the layout ExportSubLink writes.
                    sb.Append("链接文字1,链接网址1,");
                    sb.Append("链接文字2,链接网址2,");
                    sb.Append("链接文字3,链接网址3,");
                    sb.Append("链接文字4,链接网址4,");
                    sb.Append("链接文字5,链接网址5,");
                    sb.Append("链接文字6,链接网址6,");
                    sb.Append("链接文字7,链接网址7,");
                    sb.Append("链接文字8,链接网址8,");
                    sb.Append("链接文字9,链接网址9,");
                    sb.Append("链接文字10,链接网址10");
                    break;
                case ZenmeNiaType.LaimgSublinks:
                    // Text, URL and description for four slots, the order ExportLaimgSublinks
                    // uses. The header ends with a comma.
                    sb.Append("子链文字1,链接网址1,子链描述1,");
                    sb.Append("子链文字2,链接网址2,子链描述2,");
                    sb.Append("子链文字3,链接网址3,子链描述3,");
                    sb.Append("子链文字4,链接网址4,子链描述4,");
                    break;
                case ZenmeNiaType.Question:
                    // Two columns that FromQuestion reads through the _Question constants.
                    sb.Append("问题,答案");
                    break;
                case ZenmeNiaType.ShortGuide:
                    //短导航1
                    for (var i = 1; i <= 4; i++)
                    {
                        // Four guides of nine columns each (tag name and four text and URL pairs),
                        // 36 in all, ending with a comma.
                        var tag = "短导航" + i;
                        sb.Append(tag + "标签名,");
                        sb.Append(tag + "子链1链接文字," + tag + "子链1链接网址,");
                        sb.Append(tag + "子链2链接文字," + tag + "子链2链接网址,");
                        sb.Append(tag + "子链3链接文字," + tag + "子链3链接网址,");
                        sb.Append(tag + "子链4链接文字," + tag + "子链4链接网址,");
                    }
                    break;
                case ZenmeNiaType.BrandPromotion:

                    // Five tabs of 14 columns each (name, link, and four sub-links of three
                    // cells), then ten button columns, 80 in all. ExportBrandPromotion pads
                    // missing tabs with 14 empty cells so its cells line up with these headers.
                    sb.Append("标签1名称,标签1链接,");
                    sb.Append("标签1-子链1文字,标签1-子链1链接,标签1-子链1描述,");
                    sb.Append("标签1-子链2文字,标签1-子链2链接,标签1-子链2描述,");
                    sb.Append("标签1-子链3文字,标签1-子链3链接,标签1-子链3描述,");
                    sb.Append("标签1-子链4文字,标签1-子链4链接,标签1-子链4描述,");

                    sb.Append("标签2名称,标签2链接,");
                    sb.Append("标签2-子链1文字,标签2-子链1链接,标签2-子链1描述,");
                    sb.Append("标签2-子链2文字,标签2-子链2链接,标签2-子链2描述,");
                    sb.Append("标签2-子链3文字,标签2-子链3链接,标签2-子链3描述,");
                    sb.Append("标签2-子链4文字,标签2-子链4链接,标签2-子链4描述,");

                    sb.Append("标签3名称,标签3链接,");
                    sb.Append("标签3-子链1文字,标签3-子链1链接,标签3-子链1描述,");
                    sb.Append("标签3-子链2文字,标签3-子链2链接,标签3-子链2描述,");
                    sb.Append("标签3-子链3文字,标签3-子链3链接,标签3-子链3描述,");
                    sb.Append("标签3-子链4文字,标签3-子链4链接,标签3-子链4描述,");

                    sb.Append("标签4名称,标签4链接,");
                    sb.Append("标签4-子链1文字,标签4-子链1链接,标签4-子链1描述,");
                    sb.Append("标签4-子链2文字,标签4-子链2链接,标签4-子链2描述,");
                    sb.Append("标签4-子链3文字,标签4-子链3链接,标签4-子链3描述,");
                    sb.Append("标签4-子链4文字,标签4-子链4链接,标签4-子链4描述,");

                    sb.Append("标签5名称,标签5链接,");
                    sb.Append("标签5-子链1文字,标签5-子链1链接,标签5-子链1描述,");
                    sb.Append("标签5-子链2文字,标签5-子链2链接,标签5-子链2描述,");
                    sb.Append("标签5-子链3文字,标签5-子链3链接,标签5-子链3描述,");
                    sb.Append("标签5-子链4文字,标签5-子链4链接,标签5-子链4描述,");

                    sb.Append("button1文字,button1链接,");
                    sb.Append("button2文字,button2链接,");
                    sb.Append("button3文字,button3链接,");
                    sb.Append("button4文字,button4链接,");
                    sb.Append("button5文字,button5链接");

                    break;
                case ZenmeNiaType.BrandProduct:
                    // Five tabs of 10 columns each (name, link, and two groups of description, two
                    // texts and link), then ten button columns, 60 in all.
                    sb.Append("标签1名称,标签1链接,");
                    sb.Append("标签1-组1描述,标签1-组1-子链1文字,标签1-组1-子链2文字,标签1-组1链接,");
                    sb.Append("标签1-组2描述,标签1-组2-子链1文字,标签1-组2-子链2文字,标签1-组2链接,");

                    sb.Append("标签2名称,标签2链接,");
                    sb.Append("标签2-组1描述,标签2-组1-子链1文字,标签2-组1-子链2文字,标签2-组1链接,");
                    sb.Append("标签2-组2描述,标签2-组2-子链1文字,标签2-组2-子链2文字,标签2-组2链接,");

                    sb.Append("标签3名称,标签3链接,");
                    sb.Append("标签3-组1描述,标签3-组1-子链1文字,标签3-组1-子链2文字,标签3-组1链接,");
                    sb.Append("标签3-组2描述,标签3-组2-子链1文字,标签3-组2-子链2文字,标签3-组2链接,");

                    sb.Append("标签4名称,标签4链接,");
                    sb.Append("标签4-组1描述,标签4-组1-子链1文字,标签4-组1-子链2文字,标签4-组1链接,");
                    sb.Append("标签4-组2描述,标签4-组2-子链1文字,标签4-组2-子链2文字,标签4-组2链接,");

                    sb.Append("标签5名称,标签5链接,");
                    sb.Append("标签5-组1描述,标签5-组1-子链1文字,标签5-组1-子链2文字,标签5-组1链接,");
                    sb.Append("标签5-组2描述,标签5-组2-子链1文字,标签5-组2-子链2文字,标签5-组2链接,");

                    sb.Append("button1文字,button1链接,");
                    sb.Append("button2文字,button2链接,");
                    sb.Append("button3文字,button3链接,");
                    sb.Append("button4文字,button4链接,");
                    sb.Append("button5文字,button5链接");
                    break;
            }
            // An unlisted type leaves only the seven shared columns.
            return sb.ToString();
        }

        public static string Export(ZenmeNiaModel model)
        {
            // Writes the seven shared cells in header order. Type, device, status and display
            // status use GetDescription, group and plan go through FormatCsvValue, and the
            // rejection cause is appended as it is. The type-specific part follows the trailing
            // comma.
            var result = model.AdType.GetDescription() + "," + model.Device.GetDescription() + "," + model.AdGroupTitle.FormatCsvValue() + "," +
                   model.AdPlanTitle.FormatCsvValue() + "," + model.Status.GetDescription() + "," + model.DisplayStatus.GetDescription() + "," + model.RejectCause + ",";
            // Each case casts to the generic model that matches AdType, as the import builders
            // create it. If the runtime type does not match, the explicit cast throws
            // InvalidCastException.
            switch (model.AdType)
            {
                case ZenmeNiaTypeWithoutAll.Guide:
                    result += ExportGuide((ZenmeNiaModel<ZenmeNiaGuideItemModel>)model);
                    break;
                case ZenmeNiaTypeWithoutAll.Window:
                    result += ExportWindow((ZenmeNiaModel<ZenmeNiaWindowItemModel>)model);
                    break;
                case ZenmeNiaTypeWithoutAll.List:
                    result += ExportList((ZenmeNiaModel<ZenmeNiaListItemModel>)model);
                    break;
                case ZenmeNiaTypeWithoutAll.Link:
                    result += ExportLink((ZenmeNiaModel<ZenmeNiaLinkItemModel>)model);
                    break;
                case ZenmeNiaTypeWithoutAll.SubLink:
                    result += ExportSubLink((ZenmeNiaModel<ZenmeNiaSubLinkItemModel>)model);
                    break;
                case ZenmeNiaTypeWithoutAll.LaimgSublinks:
                    result += ExportLaimgSublinks((ZenmeNiaModel<ZenmeNiaLaimgSublinksItemModel>)model);
                    break;
                case ZenmeNiaTypeWithoutAll.Question:
                    result += ExportQuestion((ZenmeNiaModel<ZenmeNiaQuestionItemModel>)model);
                    break;
                case ZenmeNiaTypeWithoutAll.ShortGuide:
                    result += ExportShortGuide((ZenmeNiaModel<ZenmeNiaShortGuideItemModel>)model);
                    break;
                case ZenmeNiaTypeWithoutAll.BrandPromotion:
                    result += ExportBrandPromotion((ZenmeNiaModel<ZenmeNiaBrandPromotionItemModel>)model);
                    break;
                case ZenmeNiaTypeWithoutAll.BrandProduct:
                    result += ExportBrandProduct((ZenmeNiaModel<ZenmeNiaBrandProductItemModel>)model);
                    break;
            }
            return result;
        }

        /// <summary>
        /// 导出凤舞列表数据
        /// </summary>
        public static string ExportList(ZenmeNiaModel<ZenmeNiaListItemModel> model)
        {
            // Writes five cells per item in header order, each followed by a comma, then drops the
            // final comma. Only the items in the list are written, so a four-item list gives a row
            // shorter than the 30-column header.
            var sb = new StringBuilder();
            foreach (var item in model.List)
            {
                sb.Append(item.Title.FormatCsvValue() + "," + item.ProductDesc.FormatCsvValue() + "," + item.Desc.FormatCsvValue() + "," + item.Tag + "," + item.Url.FormatCsvValue() + ",");
            }
            if (sb.Length > 0)
            {
                // Removes the one trailing comma left by the last item. An empty list gives an
                // empty string.
                sb.Remove(sb.Length - 1, 1);
            }
            return sb.ToString();
        }

        /// <summary>
        /// 导出凤舞链接数据
        /// </summary>
        public static string ExportLink(ZenmeNiaModel<ZenmeNiaLinkItemModel> model)
        {
            // Three cells per item in tag, text, URL order. Items skipped on import leave the row
            // short rather than padded.
            var sb = new StringBuilder();
            foreach (var item in model.List)
            {
                sb.Append(item.Desc.FormatCsvValue() + "," + item.Title.FormatCsvValue() + "," + item.Url.FormatCsvValue() + ",");
            }
            if (sb.Length > 0)
            {
                sb.Remove(sb.Length - 1, 1);
            }
            return sb.ToString();
        }

        /// <summary>
        /// 导出凤舞子链数据
        /// </summary>
        public static string ExportSubLink(ZenmeNiaModel<ZenmeNiaSubLinkItemModel> model)
        {
            // Two cells per item. A PC model built by FromSubLink has at least four items, so at
            // least eight cells.
            var sb = new StringBuilder();
            foreach (var item in model.List)
            {
                sb.Append(item.Title.FormatCsvValue() + "," + item.Url.FormatCsvValue() + ",");
            }
            if (sb.Length > 0)
            {
                sb.Remove(sb.Length - 1, 1);
            }

            return sb.ToString();
        }

        /// <summary>
        /// 导出凤舞导航数据
        /// </summary>
        public static string ExportGuide(ZenmeNiaModel<ZenmeNiaGuideItemModel> model)
        {
            // Writes each guide's tag name and its sub-links, then pads to ten pairs with ",," for
            // each missing pair. Example: three sub-links give three pairs plus seven ",," blocks,
            // 14 empty cells, so the next guide starts under its own headers. A guide with no
            // sub-links gets only its tag cell, and guides absent from the list are not padded.
            var sb = new StringBuilder();
            foreach (var item in model.List)
            {
                sb.Append(item.TagName.FormatCsvValue() + ",");
                if (item.SubLinkItems != null && item.SubLinkItems.Count > 0)
                {
                    foreach (var data in item.SubLinkItems)
                    {
                        sb.Append(data.Title.FormatCsvValue() + "," + data.Url.FormatCsvValue() + ",");
                    }
                    // The padding runs only below ten pairs. A list longer than ten would push
                    // later guides to the right, but import builds at most ten.
                    if (item.SubLinkItems.Count < 10)
                    {
                        for (var i = 0; i < 10 - item.SubLinkItems.Count; i++)
                        {
                            sb.Append(",,");
                        }
                    }
                }
            }
            if (sb.Length > 0)
            {
                sb.Remove(sb.Length - 1, 1);
            }

            return sb.ToString();
        }

        /// <summary>
        /// 导出凤舞短导航数据
        /// </summary>
        public static string ExportShortGuide(ZenmeNiaModel<ZenmeNiaShortGuideItemModel> model)
        {
            // Same layout as the guide export with four pairs per guide. Example: two sub-links
            // give two ",," blocks, four empty cells.
            var sb = new StringBuilder();
            foreach (var item in model.List)
            {
                sb.Append(item.TagName.FormatCsvValue() + ",");
                if (item.SubLinkItems != null && item.SubLinkItems.Count > 0)
                {
                    foreach (var data in item.SubLinkItems)
                    {
                        sb.Append(data.Title.FormatCsvValue() + "," + data.Url.FormatCsvValue() + ",");
                    }
                    if (item.SubLinkItems.Count < 4)
                    {
                        for (var i = 0; i < 4 - item.SubLinkItems.Count; i++)
                        {
                            sb.Append(",,");
                        }
                    }
                }
            }
            if (sb.Length > 0)
            {
                sb.Remove(sb.Length - 1, 1);
            }

            return sb.ToString();
        }

        /// <summary>
        /// 导出凤舞窗数据
        /// </summary>
        public static string ExportWindow(ZenmeNiaModel<ZenmeNiaWindowItemModel> model)
        {
            // Three cells per item in name, description, URL order. On Mobile, skipped slots leave
            // the row shorter than the header.
            var sb = new StringBuilder();
            foreach (var item in model.List)
            {
                sb.Append(item.Title.FormatCsvValue() + "," + item.ProductDesc.FormatCsvValue() + "," + item.Url.FormatCsvValue() + ",");
            }
            if (sb.Length > 0)
            {
                sb.Remove(sb.Length - 1, 1);
            }

            return sb.ToString();
        }

        /// <summary>
        /// 导出凤舞连出图+子链数据
        /// </summary>
        public static string ExportLaimgSublinks(ZenmeNiaModel<ZenmeNiaLaimgSublinksItemModel> model)
        {
            // Only the first item's sub-links are written, three cells each. A null or empty List
            // gives an empty string.
            var sb = new StringBuilder();
            if (model.List != null && model.List.Count > 0)
            {
                foreach (var item in model.List[0].SubLinkItems)
                {
                    sb.Append(item.Title.FormatCsvValue() + "," + item.Url.FormatCsvValue() + "," + item.Desc.FormatCsvValue() + ",");
                }
            }
            if (sb.Length > 0)
            {
                sb.Remove(sb.Length - 1, 1);
            }

            return sb.ToString();
        }

        /// <summary>
        /// 导出凤舞问答数据
        /// </summary>
        public static string ExportQuestion(ZenmeNiaModel<ZenmeNiaQuestionItemModel> model)
        {
            // Writes the single question and answer. The trailing comma added here is removed
            // below, leaving two cells.
            var sb = new StringBuilder();
            if (model.List != null && model.List.Count > 0)
            {
                var item = model.List[0];
                sb.Append(item.Question.FormatCsvValue() + "," + item.Answer.FormatCsvValue() + ",");
            }
            if (sb.Length > 0)
            {
                sb.Remove(sb.Length - 1, 1);
            }

            return sb.ToString();
        }

        /// <summary>
        /// 导出凤舞品牌活动数据
        /// </summary>
        public static string ExportBrandPromotion(ZenmeNiaModel<ZenmeNiaBrandPromotionItemModel> model)
        {
            // Tabs are written first: two cells per tab plus three per sub-link, so a tab with
            // four sub-links fills its 14 header columns.
            var sb = new StringBuilder();
            if (model.List != null && model.List.Count > 0)
            {
                var item = model.List[0];
                foreach (var tab in item.PromotionTabLinks)
                {
                    sb.Append(tab.TabName.FormatCsvValue() + "," + tab.TabUrl.FormatCsvValue() + ",");
                    foreach (var subLink in tab.SubLinkItems)
                    {
                        sb.Append(subLink.Title.FormatCsvValue() + "," + subLink.Url.FormatCsvValue() + "," + subLink.Desc.FormatCsvValue() + ",");
                    }
                }

                // The buttons follow the tabs. If fewer than five tabs exist, empty cells pad the
                // missing tabs so the button cells stay under the button headers.
                for (var i = item.PromotionTabLinks.Count; i < 5; i++)
                {
                    // Fourteen commas make fourteen empty cells: name, link and four sub-links of
                    // three. Example: three tabs leave two blocks, 28 empty cells.
                    sb.Append(new string(',', 14));
                }
                // Buttons come after the padding, two cells each. With five buttons this fills the
                // ten button columns.
                foreach (var url in item.BottomUrl)
                {
                    sb.Append(url.BottomName.FormatCsvValue() + "," + url.BottomUrl.FormatCsvValue() + ",");
                }
            }
            if (sb.Length > 0)
            {
                sb.Remove(sb.Length - 1, 1);
            }

            return sb.ToString();
        }

        /// <summary>
        /// 导出凤舞品牌商品数据
        /// </summary>
        public static string ExportBrandProduct(ZenmeNiaModel<ZenmeNiaBrandProductItemModel> model)
        {
            // Tabs are written first, ten cells each: name and link, then two groups of
            // description, two link texts and link.
            var sb = new StringBuilder();
            if (model.List != null && model.List.Count > 0)
            {
                var item = model.List[0];
                foreach (var tab in item.ProductTabLinks)
                {
                    sb.Append(tab.TabName.FormatCsvValue() + "," + tab.TabUrl.FormatCsvValue() + ",");

                    // Link_str1 and Link_str2 are read at indexes 0 and 1, so each tab needs two
                    // entries in each, as the import builder creates them.
                    sb.Append(tab.Desc1.FormatCsvValue() + "," + tab.Link_str1[0].FormatCsvValue() + "," + tab.Link_str1[1].FormatCsvValue() + "," + tab.Url1.FormatCsvValue() + ",");
                    sb.Append(tab.Desc2.FormatCsvValue() + "," + tab.Link_str2[0].FormatCsvValue() + "," + tab.Link_str2[1].FormatCsvValue() + "," + tab.Url2.FormatCsvValue() + ",");
                }

                // The buttons are written after all tabs as name and URL pairs. Missing tabs are
                // padded with empty cells so the buttons stay under the button headers.
                for (var i = item.ProductTabLinks.Count; i < 5; i++)
                {
                    // Ten commas make ten empty cells: name, link and two groups of four. Example:
                    // four tabs leave one block of ten.
                    sb.Append(new string(',', 10));
                }
                foreach (var url in item.BottomUrl)
                {
                    // Button cells follow the padding in name, link order, matching the last ten
                    // header columns.
                    sb.Append(url.BottomName.FormatCsvValue() + "," + url.BottomUrl.FormatCsvValue() + ",");
                }
            }
            if (sb.Length > 0)
            {
                sb.Remove(sb.Length - 1, 1);
            }


            return sb.ToString();
        }
    }
}
