/*
 * Validates typed ZenmeNia ad models in two layers. Each item first runs its own ValidateAll. Then
 * whole-model checks run, found by the closed type ZenmeNiaModel<T> in a static map that the
 * static constructor fills once. Each check returns null on success or a message, and the
 * duplicate and consistency checks also write field errors onto the offending items through
 * ErrorsContainer. Validate(AdZenmeNia) picks T from AdType, copies the ad into a typed model,
 * runs Validate<T> and writes the outcome back onto the ad. Validate<T> can also ask a repository
 * whether a matching style already exists.
 */
using System.Collections.Generic;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Practices.ObjectBuilder2;
using EvroVo.Common.Utils;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Ad.ZenmeNia;
using EvroVo.Domain.Data;
using NewLife;

namespace EvroVo.Domain.Validation
{
    /// <summary>
    /// 整体校验类
    /// </summary>
    public class ZenmeNiaValidator
    {
        /// <summary>
        /// 校验对应关系
        /// </summary>
        private static Dictionary<Type,List<Func<object, string>>> _ValidateMap;

        /// <summary>
        /// Maps a model type to its checks. Each check returns null on success or an error message,
        /// and may also set errors on individual items. Whole-model entries are keyed by
        /// ZenmeNiaModel&lt;T&gt;; item-level entries are keyed by the item type itself.
        /// </summary>
        static ZenmeNiaValidator()
        {
            // Filled only here, before any static member is first used, and only read afterwards.
            // Dictionary.Add throws on a repeated key, so each type can be registered once. The
            // order of delegates in each list is the order in which Validate<T> runs them.
            _ValidateMap = new Dictionary<Type,List<Func<object, string>>>();
            // 凤舞橱窗
            _ValidateMap.Add(typeof(ZenmeNiaModel<ZenmeNiaWindowItemModel>), new List<Func<object, string>>()
            {
                t => ValidateZenmeNiaWindowTagNameRepeat(t as ZenmeNiaModel<ZenmeNiaWindowItemModel>),
                t => ValidateZenmeNiaWindowItemcCount(t as ZenmeNiaModel<ZenmeNiaWindowItemModel>),
                t => ValidateZenmeNiaWindowDescption(t as ZenmeNiaModel<ZenmeNiaWindowItemModel>),
                t => ValidateZenmeNiaWindowPictureRepeat(t as ZenmeNiaModel<ZenmeNiaWindowItemModel>),
            });

            // 凤舞导航
            _ValidateMap.Add(typeof(ZenmeNiaModel<ZenmeNiaGuideItemModel>), new List<Func<object, string>>()
            {
                t => ValidateZenmeNiaGuideTagNameRepeat(t as ZenmeNiaModel<ZenmeNiaGuideItemModel>),
                t => ValidateZenmeNiaGuideItemTitleRepeat(t as ZenmeNiaModel<ZenmeNiaGuideItemModel>),
            });
            // Item-level checks are found through GetValidators(typeof(item)); Validate<T> here
            // only looks up the ZenmeNiaModel<T> key.
            _ValidateMap.Add(typeof(ZenmeNiaGuideItemModel),
                new List<Func<object, string>>() {
                    t => ValidateZenmeNiaGuideItemTotalBytesCount(t as ZenmeNiaGuideItemModel),
                });

            // 凤舞短导航
            _ValidateMap.Add(typeof(ZenmeNiaModel<ZenmeNiaShortGuideItemModel>), new List<Func<object, string>>()
            {
                t => ValidateZenmeNiaShortGuideTagNameRepeat(t as ZenmeNiaModel<ZenmeNiaShortGuideItemModel>),
                t => ValidateZenmeNiaShortGuideItemTitleRepeat(t as ZenmeNiaModel<ZenmeNiaShortGuideItemModel>),
            });
            _ValidateMap.Add(typeof(ZenmeNiaShortGuideItemModel),
                new List<Func<object, string>>() {
                    t => ValidateZenmeNiaShortGuideItemTotalBytesCount(t as ZenmeNiaShortGuideItemModel),
                });

             
            // 凤舞列表
            _ValidateMap.Add(typeof(ZenmeNiaListItemModel),
                new List<Func<object, string>>()
                {
                    t => ValidateZenmeNiaListItemTotalBytesCount(t as ZenmeNiaListItemModel)
                });
            _ValidateMap.Add(typeof(ZenmeNiaModel<ZenmeNiaListItemModel>),
                new List<Func<object, string>>()
                {
                    t => ValidateZenmeNiaListProductDesc(t as ZenmeNiaModel<ZenmeNiaListItemModel>)
                });

            // 凤舞链接组合
            _ValidateMap.Add(typeof(ZenmeNiaModel<ZenmeNiaSubLinkItemModel>),
                new List<Func<object, string>>()
                {
                    t => ValidateZenmeNiaSubLinkTotalBytesCount(t as ZenmeNiaModel<ZenmeNiaSubLinkItemModel>),
                    // 链接文字不能重复
                    t => ValidateZenmeNiaSubLinkTitleRepeat(t as ZenmeNiaModel<ZenmeNiaSubLinkItemModel>),
                });
        }
        #region 凤舞短导航
        /// <summary>
        /// 凤舞短导航各个标签名字重复验证
        /// </summary>
        /// <param name="zenmeNiaShortGuideModel"></param>
        /// <returns></returns>
        public static string ValidateZenmeNiaShortGuideTagNameRepeat(ZenmeNiaModel<ZenmeNiaShortGuideItemModel> zenmeNiaShortGuideModel)
        {
            // A null model, a null list or an empty list passes, since there is nothing to
            // compare.
            if (zenmeNiaShortGuideModel == null || zenmeNiaShortGuideModel.List == null || zenmeNiaShortGuideModel.List.Count == 0)
            {
                return null;
            }
            // dic keeps the first item seen for each tag name, and titleRepeatSet collects every
            // item whose name occurs more than once, the first occurrence included. Example: names
            // A, B, A, A mark items 1, 3 and 4 and leave B alone.
            Dictionary<string, ZenmeNiaShortGuideItemModel> dic = new Dictionary<string, ZenmeNiaShortGuideItemModel>();
            HashSet<ZenmeNiaShortGuideItemModel> titleRepeatSet = new HashSet<ZenmeNiaShortGuideItemModel>();
            foreach (var item in zenmeNiaShortGuideModel.List)
            {
                //跳过空name的验证
                if (!string.IsNullOrWhiteSpace(item.TagName))
                {
                    // Keys use the default ordinal, case-sensitive string comparer and are not
                    // trimmed, so "A", "a" and "A " are three different names.
                    if (dic.ContainsKey(item.TagName))
                    {
                        titleRepeatSet.Add(item);
                        if (!titleRepeatSet.Contains(dic[item.TagName]))
                        {
                            titleRepeatSet.Add(dic[item.TagName]);
                        }
                    }
                    else
                    {
                        dic.Add(item.TagName, item);
                    }
                }
            }
            if (titleRepeatSet.Count == 0)
            {
                return null;
            }
            string error = "标签名不能重复";
            // Marks every member of a duplicate group on its TagName field and returns one message
            // for the whole model, however many groups there are.
            foreach (var item in titleRepeatSet)
            {
                item.ErrorsContainer.SetErrors("TagName", new List<ValidationResult>() { new ValidationResult(error) });
            }
            return error;
        }
        /// <summary>
        ///  凤舞短导航每个标签下面不能出现重名文字
        /// </summary>
        /// <param name="zenmeNiaShortGuideItemModel"></param>
        /// <returns></returns>
        public static string ValidateZenmeNiaShortGuideItemTitleRepeat(ZenmeNiaModel<ZenmeNiaShortGuideItemModel> zenmeNiaShortGuideItemModel)
        {
            // Unlike the tag-name check, an empty list gets no early return; the loop simply finds
            // nothing and null comes back.
            if (zenmeNiaShortGuideItemModel == null || zenmeNiaShortGuideItemModel.List == null)
            {
                return null;
            }
            Dictionary<string, ZenmeNiaShortGuideItemModel.ZenmeNiaShortGuideSubLinkItem> dic = new Dictionary<string, ZenmeNiaShortGuideItemModel.ZenmeNiaShortGuideSubLinkItem>();
            HashSet<ZenmeNiaShortGuideItemModel.ZenmeNiaShortGuideSubLinkItem> titleRepeatSet = new HashSet<ZenmeNiaShortGuideItemModel.ZenmeNiaShortGuideSubLinkItem>();
            foreach (var zenmeNiaShortGuideItem in zenmeNiaShortGuideItemModel.List)
            {
                // dic is cleared for each short-guide item, so titles are compared only among one
                // item's sub-links and the same title under two items passes. titleRepeatSet is
                // not cleared, so offenders from every item are marked together at the end.
                dic.Clear();
                //所有所有的子链接
                if (zenmeNiaShortGuideItem != null && zenmeNiaShortGuideItem.SubLinkItems != null)
                {
                    foreach (ZenmeNiaShortGuideItemModel.ZenmeNiaShortGuideSubLinkItem item in zenmeNiaShortGuideItem.SubLinkItems)
                    {
                        // Blank or whitespace-only titles are never counted as duplicates.
                        if (!string.IsNullOrWhiteSpace(item.Title))
                        {
                            if (dic.ContainsKey(item.Title))
                            {
                                titleRepeatSet.Add(item);
                                if (!titleRepeatSet.Contains(dic[item.Title]))
                                {
                                    titleRepeatSet.Add(dic[item.Title]);
                                }
                            }
                            else
                            {
                                dic.Add(item.Title, item);
                            }
                        }
                    }
                }
            }
            if (titleRepeatSet.Count == 0)
            {
                return null;
            }
            string error = "一条短导航下的链接文字不能重复";
            foreach (var item in titleRepeatSet)
            {
                item.ErrorsContainer.SetErrors("Title", new List<ValidationResult>() { new ValidationResult(error) });
            }
            return error;
        }
        /// <summary>
        /// 凤舞短导航每个标签下面文字字节数要满足要求
        /// </summary>
        /// <returns></returns>
        public static string ValidateZenmeNiaShortGuideItemTotalBytesCount(ZenmeNiaShortGuideItemModel zenmeNiaShortGuideItemModel)
        {
            // Only a null SubLinkItems returns early. An empty list goes on and, on PC, sums to
            // zero, which is within any limit.
            if (zenmeNiaShortGuideItemModel.SubLinkItems == null)//没有子项
            {
                return null;
            }

            // Only PC models are limited; every other device returns null.
            if (zenmeNiaShortGuideItemModel.Device == ZenmeNiaDeviceType.PC)
            {
                int count = 0;
                // The allowed total depends on the number of sub-links: 2, 3 and 4 links allow 21,
                // 19 and 17. Any other count, including 0, 1 and 5 or more, falls to 23. Example:
                // three links of lengths 7, 6 and 7 sum to 20, which is over 19 and fails.
                switch (zenmeNiaShortGuideItemModel.SubLinkItems.Count)
                {
                    case 2:
                        count = 21;
                        break;
                    case 3:
                        count = 19;
                        break;
                    case 4:
                        count = 17;
                        break;
                    default:
                        count = 23;
                        break;
                }

                // Lengths come from CommonHelper.GetUnicodeLength rather than string.Length, and a
                // total equal to the limit still passes.
                if (zenmeNiaShortGuideItemModel.SubLinkItems.Sum(b => Common.Utils.CommonHelper.GetUnicodeLength(b.Title)) > count)
                {
                    // The message carries the limit chosen above, so it states the bound that
                    // actually applied.
                    return $"一个导航标签下，链接文字总和不超过{count}个字符";
                }
            }
            return null;
        }
        #endregion


        #region 凤舞导航
        /// <summary>
        /// 凤舞导航各个标签名字重复验证
        /// </summary>
        /// <param name="zenmeNiaGuideModel"></param>
        /// <returns></returns>
        public static string ValidateZenmeNiaGuideTagNameRepeat(ZenmeNiaModel<ZenmeNiaGuideItemModel> zenmeNiaGuideModel)
        {
            // Same early return as the short-guide tag check: a null model, null list or empty
            // list passes.
            if (zenmeNiaGuideModel == null || zenmeNiaGuideModel.List == null || zenmeNiaGuideModel.List.Count == 0)
            {
                return null;
            }
            // Same first-occurrence dictionary and duplicate set as the short-guide tag check;
            // items whose TagName is blank are skipped.
            Dictionary<string, ZenmeNiaGuideItemModel> dic = new Dictionary<string, ZenmeNiaGuideItemModel>();
            HashSet<ZenmeNiaGuideItemModel> titleRepeatSet = new HashSet<ZenmeNiaGuideItemModel>();
            foreach (var item in zenmeNiaGuideModel.List)
            {
                //跳过空name的验证
                if (!string.IsNullOrWhiteSpace(item.TagName))
                {
                    if (dic.ContainsKey(item.TagName))
                    {
                        titleRepeatSet.Add(item);
                        if (!titleRepeatSet.Contains(dic[item.TagName]))
                        {
                            titleRepeatSet.Add(dic[item.TagName]);
                        }
                    }
                    else
                    {
                        dic.Add(item.TagName, item);
                    }
                }
            }
            if (titleRepeatSet.Count == 0)
            {
                return null;
            }
            string error = "标签名不能重复";
            foreach (var item in titleRepeatSet)
            {
                item.ErrorsContainer.SetErrors("TagName", new List<ValidationResult>() { new ValidationResult(error) });
            }
            return error;
        }
        /// <summary>
        /// 凤舞导航每个标签下文字字节数要满足要求
        /// </summary>
        /// <param name="zenmeNiaGuideItemModel"></param>
        /// <returns></returns>
        public static string ValidateZenmeNiaGuideItemTotalBytesCount(ZenmeNiaGuideItemModel zenmeNiaGuideItemModel)
        {
            // Only a null SubLinkItems skips the check; an empty list on PC is measured by the tag
            // name alone.
            if (zenmeNiaGuideItemModel.SubLinkItems == null)//没有子项
            {
                return null;
            }

            if (zenmeNiaGuideItemModel.Device == ZenmeNiaDeviceType.PC)
            {
                // On PC the sub-link title lengths plus the tag name length must lie between 16
                // and 59 inclusive. The upper bound is tested first, so only one of the two
                // messages can come back. Example: a tag of 4 with titles of 5 and 5 totals 14 and
                // fails the lower bound. A tag of 10 with titles totalling 50 gives 60 and fails
                // the upper bound.
                if (zenmeNiaGuideItemModel.SubLinkItems.Sum(b => Common.Utils.CommonHelper.GetUnicodeLength(b.Title)) + CommonHelper.GetUnicodeLength(zenmeNiaGuideItemModel.TagName) > 59)
                {
                    return "一个导航标签下，导航标签+链接文字总字符数不超过59个。";
                }
                if (zenmeNiaGuideItemModel.SubLinkItems.Sum(b => Common.Utils.CommonHelper.GetUnicodeLength(b.Title)) + CommonHelper.GetUnicodeLength(zenmeNiaGuideItemModel.TagName) < 16)
                {
                    return "一个导航标签下，导航标签+链接文字总和不得少于16个字符。";
                }
            }
            return null;
        }

        /// <summary>
        ///  凤舞导航每个标签下面不能出现重名文字
        /// </summary>
        /// <param name="zenmeNiaGuideModel"></param>
        /// <returns></returns>
        public static string ValidateZenmeNiaGuideItemTitleRepeat(ZenmeNiaModel<ZenmeNiaGuideItemModel> zenmeNiaGuideModel)
        {
            // A null model or list passes; an empty list just finds no duplicates.
            if (zenmeNiaGuideModel == null || zenmeNiaGuideModel.List == null)
            {
                return null;
            }
            Dictionary<string, ZenmeNiaGuideSubLinkItem> dic = new Dictionary<string, ZenmeNiaGuideSubLinkItem>();
            HashSet<ZenmeNiaGuideSubLinkItem> titleRepeatSet = new HashSet<ZenmeNiaGuideSubLinkItem>();
            foreach (var zenmeNiaGuideItem in zenmeNiaGuideModel.List)
            {
                // Clearing per guide item limits the comparison to one item's sub-links. The same
                // title under two different guide items is allowed, while the shared set gathers
                // offenders across all items.
                dic.Clear();
                //所有所有的子链接
                if (zenmeNiaGuideItem != null && zenmeNiaGuideItem.SubLinkItems != null)
                {
                    foreach (ZenmeNiaGuideSubLinkItem item in zenmeNiaGuideItem.SubLinkItems)
                    {
                        // Whitespace-only titles are left out of the comparison.
                        if (!string.IsNullOrWhiteSpace(item.Title))
                        {
                            if (dic.ContainsKey(item.Title))
                            {
                                titleRepeatSet.Add(item);
                                if (!titleRepeatSet.Contains(dic[item.Title]))
                                {
                                    titleRepeatSet.Add(dic[item.Title]);
                                }
                            }
                            else
                            {
                                dic.Add(item.Title, item);
                            }
                        }
                    }
                }
            }
            if (titleRepeatSet.Count == 0)
            {
                return null;
            }
            string error = "一条导航下的链接文字不能重复";
            foreach (var item in titleRepeatSet)
            {
                item.ErrorsContainer.SetErrors("Title", new List<ValidationResult>() { new ValidationResult(error) });
            }
            return error;
        }
        #endregion

        #region 凤舞橱窗
        /// <summary>
        /// 凤舞橱窗标签名字重复验证
        /// </summary>
        /// <param name="zenmeNiaWindowModel"></param>
        /// <returns></returns>
        public static string ValidateZenmeNiaWindowTagNameRepeat(ZenmeNiaModel<ZenmeNiaWindowItemModel> zenmeNiaWindowModel)
        {
            // Window items are compared by Title, not TagName, and the errors land on the Title
            // field.
            if (zenmeNiaWindowModel == null || zenmeNiaWindowModel.List == null || zenmeNiaWindowModel.List.Count == 0)
            {
                return null;
            }
            Dictionary<string, ZenmeNiaWindowItemModel> dic = new Dictionary<string, ZenmeNiaWindowItemModel>();
            HashSet<ZenmeNiaWindowItemModel> titleRepeatSet = new HashSet<ZenmeNiaWindowItemModel>();
            foreach (var item in zenmeNiaWindowModel.List)
            {
                //跳过空title的验证
                if (!string.IsNullOrWhiteSpace(item.Title))
                {
                    // Same ordinal, untrimmed key comparison as the other duplicate checks; every
                    // copy, the first included, ends up in titleRepeatSet.
                    if (dic.ContainsKey(item.Title))
                    {
                        titleRepeatSet.Add(item);
                        if (!titleRepeatSet.Contains(dic[item.Title]))
                        {
                            titleRepeatSet.Add(dic[item.Title]);
                        }
                    }
                    else
                    {
                        dic.Add(item.Title, item);
                    }
                }
            }
            if (titleRepeatSet.Count == 0)
            {
                return null;
            }
            string error = "商品名称不能重复";
            foreach (var item in titleRepeatSet)
            {
                item.ErrorsContainer.SetErrors("Title", new List<ValidationResult>() { new ValidationResult(error) });
            }
            return error;
        }
        /// <summary>
        /// 验证凤舞橱窗个数
        /// </summary>
        /// <param name="zenmeNiaWindowModel"></param>
        /// <returns></returns>
        public static string ValidateZenmeNiaWindowItemcCount(ZenmeNiaModel<ZenmeNiaWindowItemModel> zenmeNiaWindowModel)
        {
            string result = null;
            // PC requires exactly 4 items and Mobile between 3 and 8 inclusive; any other Device
            // value is not checked. An empty list returns early, so it is never reported as too
            // few. Example: 9 mobile items, or 3 PC items, produce a message.
            if (zenmeNiaWindowModel == null || zenmeNiaWindowModel.List == null || zenmeNiaWindowModel.List.Count == 0)
            {
                return null;
            }
            // PC下强制4个
            if (zenmeNiaWindowModel.Device == ZenmeNiaDeviceType.PC &&
                zenmeNiaWindowModel.List.Count != 4)
            {
                result = "须填写4个商品";
            }
            // 移动下范围3-8个
            else if (zenmeNiaWindowModel.Device == ZenmeNiaDeviceType.Mobile &&
                (zenmeNiaWindowModel.List.Count < 3 || zenmeNiaWindowModel.List.Count > 8))
            {
                result = "须填写3-8个商品";
            }
            return result;
        }

        /// <summary>
        /// 校验凤舞橱窗图片是否重复
        /// </summary>
        /// <param name="zenmeNiaWindowModel">凤舞橱窗模型</param>
        /// <returns>重复返回错误信息，不重复返回Null</returns>
        public static string ValidateZenmeNiaWindowPictureRepeat(ZenmeNiaModel<ZenmeNiaWindowItemModel> zenmeNiaWindowModel)
        {
            if (zenmeNiaWindowModel == null || zenmeNiaWindowModel.List == null || zenmeNiaWindowModel.List.Count == 0)
            {
                return null;
            }
            // dic keeps the first item for each normalized picture key, and set collects every
            // item sharing a key with another, the first included.
            HashSet<ZenmeNiaWindowItemModel> set = new HashSet<ZenmeNiaWindowItemModel>();
            Dictionary<string, ZenmeNiaWindowItemModel> dic = new Dictionary<string, ZenmeNiaWindowItemModel>();
            foreach (ZenmeNiaWindowItemModel item in zenmeNiaWindowModel.List)
            {
                // Null items and null or empty Picture values are skipped, but a whitespace-only
                // Picture is still compared.
                if (item != null && !string.IsNullOrEmpty(item.Picture))
                {
                    // At the start of the address only, the regex removes an http or https scheme
                    // with "://", the following run of letters and digits, and one more character,
                    // because '.' in the pattern matches any character. Addresses that differ only
                    // in scheme or in that first host label therefore count as the same picture.
                    // Addresses without a scheme are compared unchanged.
                    string temp = Regex.Replace(item.Picture, @"^https?://[a-zA-Z0-9]*.", String.Empty);
                    if (dic.ContainsKey(temp))
                    {
                        set.Add(item);
                        if (!set.Contains(dic[temp]))
                        {
                            set.Add(dic[temp]);
                        }
                    }
                    else
                    {
                        dic.Add(temp, item);
                    }
                }
            }
            // Field errors are set before the count is checked; an empty set leaves every item
            // untouched and null is returned.
            foreach (ZenmeNiaWindowItemModel item in set)
            {
                item.ErrorsContainer.SetErrors("Picture", new List<ValidationResult>() { new ValidationResult("图片不能重复") });

            }
            if (set.Count > 0)
            {
                return "图片不能重复";
            }
            return null;
        }

        /// <summary>
        /// 校验凤舞橱窗商品描述填写状况是否一致
        /// </summary>
        /// <param name="zenmeNiaWindowModel">凤舞橱窗模型</param>
        /// <returns>错误信息或者Null</returns>
        public static string ValidateZenmeNiaWindowDescption(ZenmeNiaModel<ZenmeNiaWindowItemModel> zenmeNiaWindowModel)
        {
            string result = null;
            if (zenmeNiaWindowModel == null || zenmeNiaWindowModel.List == null || zenmeNiaWindowModel.List.Count == 0)
            {
                return null;
            }
            // Only Mobile models are checked. IsNullOrEmpty is used, so a whitespace-only
            // description counts as filled here, unlike in the list check below. No item field is
            // marked; only the message is returned.
            if (zenmeNiaWindowModel.Device == ZenmeNiaDeviceType.Mobile)
            {
                // The first All passes when every description is empty. Otherwise the second
                // passes only when every description is filled, so a mix gives the message.
                // Example: four items with two descriptions fail.
                if (!zenmeNiaWindowModel.List.All(b => string.IsNullOrEmpty(b.ProductDesc)))
                {
                    if (!zenmeNiaWindowModel.List.All(b => !string.IsNullOrEmpty(b.ProductDesc)))
                    {
                        result = "商品描述填写状况不一致";
                    }
                }
            }
            return result;
        }
        #endregion

        #region 凤舞列表
        public static string ValidateZenmeNiaListProductDesc(ZenmeNiaModel<ZenmeNiaListItemModel> model)
        {
            // A null or empty list passes.
            if (model.List == null || model.List.Count == 0)
            {
                return null;
            }

            // Whitespace-only descriptions count as missing. Example: 5 items with 2 blank give
            // empty = 2, which is neither 0 nor 5, so the two blank items are marked and the
            // message is returned.
            int empty = model.List.Count(p => string.IsNullOrWhiteSpace(p.ProductDesc));
            if (empty == 0 || empty == model.List.Count)// 全部填写或全部未填写
            {
                return null;
            }

            // 有的填写 有的没有
            foreach (var item in model.List)
            {
                // Only the blank items get a ProductDesc error; the filled ones are left unmarked.
                if (string.IsNullOrWhiteSpace(item.ProductDesc))
                {
                    item.ErrorsContainer.SetErrors("ProductDesc", new List<ValidationResult>() { new ValidationResult("商品描述不能为空") });
                }
            }

            return "凤舞列表商品描述填写状况必须保持一致（如果填写就必须都填，否则都不填）";
        }

        public static string ValidateZenmeNiaListItemTotalBytesCount(ZenmeNiaListItemModel itemModel)
        {
            // The four lengths from GetUnicodeLength must total at least 20, and there is no upper
            // bound. Example: a title of 8, a product description of 2, a description of 6 and a
            // tag of 3 give 19 and fail; one more character anywhere passes.
            if (CommonHelper.GetUnicodeLength(itemModel.Title)
                + CommonHelper.GetUnicodeLength(itemModel.ProductDesc)
                + CommonHelper.GetUnicodeLength(itemModel.Desc)
                + CommonHelper.GetUnicodeLength(itemModel.Tag) < 20)
            {
                return "同一个商品下的名称、商品描述（选填）、描述、点击标签长度总和不能小于20个字符。";
            }
            return null;
        }
        #endregion

        #region 凤舞链接组合
        /// <summary>
        /// 一个标题（一个模型）下所有链接的文字总长度不超过56个字符
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static string ValidateZenmeNiaSubLinkTotalBytesCount(ZenmeNiaModel<ZenmeNiaSubLinkItemModel> model)
        {
            // Applies to every device except Mobile, so PC and any other value are limited; a null
            // list passes.
            if (model.Device != ZenmeNiaDeviceType.Mobile && model.List != null)
            {
                // Aggregate seeds the sum at 0 and adds each title's GetUnicodeLength. The result
                // selector then turns the total into a bool that is true when it is 56 or less.
                // Example: titles of 30 and 27 give 57, so b is false and the message is returned,
                // while 30 and 26 pass.
                bool b = model.List.Aggregate(0, (sum, item) =>
                {
                    return sum += CommonHelper.GetUnicodeLength(item.Title);
                }, sum => sum <= 56);
                if (!b)
                {
                    return "所有链接文字总和不能超过56个字符";
                }
            }
            return null;
        }

        /// <summary>
        /// 凤舞链接组合验证子项是否重名
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static string ValidateZenmeNiaSubLinkTitleRepeat(ZenmeNiaModel<ZenmeNiaSubLinkItemModel> model)
        {
            if (model.List == null || model.List.Count == 0)
            {
                return null;
            }
            // Unlike the guide title checks, duplicates are sought across the whole list, because
            // each entry is itself one link. Blank titles are skipped, and every copy gets a Title
            // error.
            Dictionary<string, ZenmeNiaSubLinkItemModel> dic = new Dictionary<string, ZenmeNiaSubLinkItemModel>();
            HashSet<ZenmeNiaSubLinkItemModel> titleRepeatSet = new HashSet<ZenmeNiaSubLinkItemModel>();
            foreach (var item in model.List)
            {
                //跳过空title的验证
                if (!string.IsNullOrWhiteSpace(item.Title))
                {
                    if (dic.ContainsKey(item.Title))
                    {
                        titleRepeatSet.Add(item);
                        ZenmeNiaSubLinkItemModel model1 = dic[item.Title];
                        if (!titleRepeatSet.Contains(model1))
                        {
                            titleRepeatSet.Add(model1);
                        }
                    }
                    else
                    {
                        dic.Add(item.Title, item);
                    }
                }
            }
            if (titleRepeatSet.Count == 0)
            {
                return null;
            }
            string error = "链接文字不能重复";
            foreach (var item in titleRepeatSet)
            {
                item.ErrorsContainer.SetErrors("Title", new List<ValidationResult>() { new ValidationResult(error) });
            }
            return error;
        }
        #endregion

        /// <summary>
        /// 获取类型对应的验证函数
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static List<Func<object, string>> GetValidators(Type type)
        {
            // Returns the list stored in the map itself, so adding to or removing from it would
            // change every later validation of that type. A type with no entry gives null, which
            // Validate<T> replaces with an empty list.
            if (!_ValidateMap.ContainsKey(type))
            {
                return null;
            }
            return _ValidateMap[type];
        }

        /// <summary>
        /// 校验
        /// </summary>
        /// <param name="zenmeNiaModel">凤舞模型</param>
        /// <param name="onlyComposed">是否只收集组合错误</param>
        /// <param name="isExist">是否检查已存在同类高级样式</param>
        /// <returns>1：是否验证成功，2：错误列表</returns>
        public static Tuple<bool, IEnumerable<string>> Validate<TZenmeNiaItemModel>(ZenmeNiaModel<TZenmeNiaItemModel> zenmeNiaModel, bool onlyComposed = false, bool isExist = true)
            where TZenmeNiaItemModel : ZenmeNiaItemModel
        {
            // Because errors is a HashSet, a message produced by several items or checks is
            // reported once. It also accepts the null results of passing checks, which are removed
            // at the end.
            HashSet<string> errors = new HashSet<string>();
            // onlyComposed chooses which of each item's messages are collected after its
            // ValidateAll: only the composed errors, or the full Errors list.
            zenmeNiaModel.List.ForEach(t =>
            {
                // 标准单项验证
                t.ValidateAll();
                if (onlyComposed)
                {
                    errors.UnionWith(t.GetComposedErrors());
                }
                else
                {
                    errors.UnionWith(t.Errors);
                }
            });
            // 整体验证
            List<Func<object, string>> validators = GetValidators(typeof(ZenmeNiaModel<TZenmeNiaItemModel>));

            if (validators == null)
            {
                // With no whole-model validators registered for this item type, only the item
                // errors and the existing-style check decide the result.
                validators = new List<Func<object, string>>();
            }
            // Every registered check runs even after one fails, so all messages are gathered in a
            // single pass, and each check may also mark item fields.
            validators.ForEach(validate =>
            {
                errors.Add(validate.Invoke(zenmeNiaModel));
            });

            // 是否已经存在同样的高级推广方式
            if (isExist)
            {
                // The repository is disposed by the using block, and any non-null FindExist result
                // counts as an existing style of the same kind. Passing isExist as false skips
                // this database call.
                using (var repo = DBContext.GetRepository<IAdZenmeNiaRepository>())
                {
                    if (repo.FindExist(zenmeNiaModel) != null)
                    {
                        errors.Add("同一推广组下不能出现两条同类型同设备高级样式");
                    }
                }
            }

            // Drops the nulls from passing checks and any empty strings, so they are not counted
            // as errors.
            errors.Remove(null);
            errors.Remove(string.Empty);
            // Success needs both an empty message set and no item with HasErrors. The HasErrors
            // test runs after the whole-model checks, which may have set field errors on items.
            // The second element is the message set itself.
            return new Tuple<bool, IEnumerable<string>>(errors.Count == 0 && zenmeNiaModel.List.All(t => !t.HasErrors), errors);
        }

        /// <summary>
        /// 根据obj的类型自动验证
        /// </summary>
        /// <param name="zenmeniaModel"></param>
        public static void Validate(AdZenmeNia zenmeniaModel)
        {
            Tuple<bool, IEnumerable<string>> result = null;
            // Each case copies the ad into the typed model for its AdType and calls Validate<T>
            // with the defaults. onlyComposed is therefore false, and the existing-style lookup
            // always runs.
            switch (zenmeniaModel.AdType)
            {
                // 凤舞导航
                case AdTypeConstants.ZENMENIA_NAVIGATION:
                    ZenmeNiaModel<ZenmeNiaGuideItemModel> m1 = ZenmeNiaModel<ZenmeNiaGuideItemModel>.CopyFromAdZenmeNia(zenmeniaModel);
                    // LinkItem类型，需要copy一下SubLink的Device
                    if (m1.List != null && m1.List.Count > 0)
                    {
                        // The copy runs before Validate<T>, so item validation sees each sub-link
                        // carrying the model's Device; a null or empty list is left alone.
                        for (int i = 0; i < m1.List.Count; i++)
                        {
                            var fwl = m1.List[i];
                            if (fwl.SubLinkItems != null)
                            {
                                foreach (var item in fwl.SubLinkItems)
                                {
                                    item.Device = m1.Device;
                                }
                            }
                        }
                    }
                    // The guide model goes through its whole-model checks, the tag-name and
                    // per-item title duplicates, plus each item's ValidateAll.
                    result = ZenmeNiaValidator.Validate<ZenmeNiaGuideItemModel>(m1);
                    break;
                // 凤舞橱窗
                case AdTypeConstants.ZENMENIA_OUTSIDE_WINDOW:
                    ZenmeNiaModel<ZenmeNiaWindowItemModel> m2 = ZenmeNiaModel<ZenmeNiaWindowItemModel>.CopyFromAdZenmeNia(zenmeniaModel);
                    // Window models get the count, description, title and picture duplicate checks
                    // registered in the static constructor.
                    result = ZenmeNiaValidator.Validate<ZenmeNiaWindowItemModel>(m2);
                    break;
                // 凤舞列表
                case AdTypeConstants.ZENMENIA_PRODUCT_LIST:
                    ZenmeNiaModel<ZenmeNiaListItemModel> m3 = ZenmeNiaModel<ZenmeNiaListItemModel>.CopyFromAdZenmeNia(zenmeniaModel);
                    result = ZenmeNiaValidator.Validate<ZenmeNiaListItemModel>(m3);
                    break;
                // 凤舞链接
                case AdTypeConstants.ZENMENIA_LINK:
                    ZenmeNiaModel<ZenmeNiaLinkItemModel> m4 = ZenmeNiaModel<ZenmeNiaLinkItemModel>.CopyFromAdZenmeNia(zenmeniaModel);
                    // No whole-model entry is registered for this item type, so only item errors
                    // and the existing-style lookup decide the result.
                    result = ZenmeNiaValidator.Validate<ZenmeNiaLinkItemModel>(m4);
                    break;
                // 凤舞链接组合
                case AdTypeConstants.ZENMENIA_COMBINATION_LINKS:
                    ZenmeNiaModel<ZenmeNiaSubLinkItemModel> m5 =
                        ZenmeNiaModel<ZenmeNiaSubLinkItemModel>.CopyFromAdZenmeNia(zenmeniaModel);
                    result = ZenmeNiaValidator.Validate<ZenmeNiaSubLinkItemModel>(m5);
                    break;
                // 凤舞橱窗图片
                case AdTypeConstants.ZENMENIA_PICTURE:
                    ZenmeNiaModel<ZenmeNiaLaimgItemModel> m6 =
                        ZenmeNiaModel<ZenmeNiaLaimgItemModel>.CopyFromAdZenmeNia(zenmeniaModel);
                    result = ZenmeNiaValidator.Validate<ZenmeNiaLaimgItemModel>(m6);
                    break;
                // 凤舞橱窗橱窗图片多组链接
                case AdTypeConstants.ZENMENIA_PICTURE_LINKS:
                    ZenmeNiaModel<ZenmeNiaLaimgSublinksItemModel> m7 =
                        ZenmeNiaModel<ZenmeNiaLaimgSublinksItemModel>.CopyFromAdZenmeNia(zenmeniaModel);
                    result = ZenmeNiaValidator.Validate<ZenmeNiaLaimgSublinksItemModel>(m7);
                    break;
                // 凤舞问答
                case AdTypeConstants.ZENMENIA_QUESTION_LIST:
                    ZenmeNiaModel<ZenmeNiaQuestionItemModel> m8 =
                        ZenmeNiaModel<ZenmeNiaQuestionItemModel>.CopyFromAdZenmeNia(zenmeniaModel);
                    result = ZenmeNiaValidator.Validate<ZenmeNiaQuestionItemModel>(m8);
                    break;

                // 凤舞短导航
                case AdTypeConstants.ZENMENIA_SHORT_NAVIGATION:
                    ZenmeNiaModel<ZenmeNiaShortGuideItemModel> m11 = ZenmeNiaModel<ZenmeNiaShortGuideItemModel>.CopyFromAdZenmeNia(zenmeniaModel);
                    // LinkItem类型，需要copy一下SubLink的Device
                    if (m11.List != null && m11.List.Count > 0)
                    {
                        // Same Device copy as in the guide case, done before validation so the
                        // sub-links match the model's device.
                        for (int i = 0; i < m11.List.Count; i++)
                        {
                            var fwl = m11.List[i];
                            if (fwl.SubLinkItems != null)
                            {
                                foreach (var item in fwl.SubLinkItems)
                                {
                                    item.Device = m11.Device;
                                }
                            }
                        }
                    }
                    result = ZenmeNiaValidator.Validate<ZenmeNiaShortGuideItemModel>(m11);
                    break;

                // 凤舞微视
                case AdTypeConstants.ZENMENIA_VIDEO:
                    ZenmeNiaModel<ZenmeniaVideoItemModel> m17 = ZenmeNiaModel<ZenmeniaVideoItemModel>.CopyFromAdZenmeNia(zenmeniaModel);
                    result = ZenmeNiaValidator.Validate<ZenmeniaVideoItemModel>(m17);
                    break;

                // 凤舞品牌推广
                case AdTypeConstants.ZENMENIA_BRAND_PROMOTION:
                    ZenmeNiaModel<ZenmeNiaBrandPromotionItemModel> m30 = ZenmeNiaModel<ZenmeNiaBrandPromotionItemModel>.CopyFromAdZenmeNia(zenmeniaModel);
                    result = ZenmeNiaValidator.Validate<ZenmeNiaBrandPromotionItemModel>(m30);
                    break;

                // 凤舞品牌商品
                case AdTypeConstants.ZENMENIA_BRAND_PRODUCT:
                    ZenmeNiaModel<ZenmeNiaBrandProductItemModel> m31 = ZenmeNiaModel<ZenmeNiaBrandProductItemModel>.CopyFromAdZenmeNia(zenmeniaModel);
                    result = ZenmeNiaValidator.Validate<ZenmeNiaBrandProductItemModel>(m31);
                    break;

                // An AdType not listed throws NotImplementedException before IsError or Errors are
                // written, so the ad keeps its earlier values.
                default:
                    throw new NotImplementedException();
            }
            // IsError is the negation of the success flag. Errors joins the distinct messages with
            // "\r\n", in no guaranteed order because they come from a HashSet.
            zenmeniaModel.IsError = !result.Item1;
            zenmeniaModel.Errors = result.Item2?.Join("\r\n");
        }
    }
}
