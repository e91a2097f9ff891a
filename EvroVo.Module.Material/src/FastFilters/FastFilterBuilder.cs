/*
 * Builds quick-filter definitions for material lists. Each definition holds one filter entry per
 * material type. A static table maps each registered FastFilterType to a builder method, and
 * CreateFastFilter looks up that builder and runs it, so every call returns a new FastFilter.
 * Every builder passes its settings to CommonBuild. CommonBuild sets the Id and display name from
 * the enum value, then adds one DelegateFilter per material type, keyed by the type's integer
 * value. Each entry can carry a SQL condition, a target field prefix, an in-memory predicate over
 * a dynamic model and an action run beforehand that switches MaterialTabView to the matching tab.
 */
using EvroVo.Common.Utils;
using NewLife;
using EvroVo.Controls.SearchFilter;
using EvroVo.Domain.Models;
using System;
using System.Collections.Generic;

namespace EvroVo.Module.Material.FastFilters
{
    public static class FastFilterBuilder
    {
        /// <summary>
        /// Filled only by the static constructor and read only by CreateFastFilter. The values are
        /// factories rather than built filters, so callers never share or change a cached
        /// FastFilter.
        /// </summary>
        static Dictionary<FastFilterType, Func<FastFilter>> ConvenientFilterBulders = new Dictionary<FastFilterType, Func<FastFilter>>();
        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so registering one FastFilterType twice makes
        /// type initialization fail, and every later use of this class fails with it.
        /// </summary>
        static FastFilterBuilder()
        {
            // Only the types registered here can be created. Any other FastFilterType makes
            // CreateFastFilter return null. The delivery page's filter tree offers the local-change
            // and error filters, so their builders are registered too.
            ConvenientFilterBulders.Add(FastFilterType.KeyWordLowerThanLeft3Price, BuildFilterKeyWordLowerThanLeft3Price);
            ConvenientFilterBulders.Add(FastFilterType.KeyWordLowerThanLeftPrice, BuildFilterKeyWordLowerThanLeftPrice);
            ConvenientFilterBulders.Add(FastFilterType.KeyWordLowerThanMinPrice, BuildFilterKeyWordLowerThanMinPrice);
            ConvenientFilterBulders.Add(FastFilterType.KeyWordRepeated, BuildFilterKeyWordRepeated);
            ConvenientFilterBulders.Add(FastFilterType.IdeaRepeated, BuildFilterIdeaRepeated);
            ConvenientFilterBulders.Add(FastFilterType.IdeaNotContainWildcard, BuildFilterIdeaNotContainWildcard);
            ConvenientFilterBulders.Add(FastFilterType.GroupHasNoKeyword, BuildFilterGroupHasNoKeyword);
            ConvenientFilterBulders.Add(FastFilterType.GroupHasNoIdea, BuildFilterGroupHasNoIdea);
            ConvenientFilterBulders.Add(FastFilterType.GroupHasNoValidIdea, BuildFilterGroupHasNoValidIdea);
            ConvenientFilterBulders.Add(FastFilterType.MaterialLocalAdd, BuildFilterMaterialLocalAdd);
            ConvenientFilterBulders.Add(FastFilterType.MaterialLocalModify, BuildFilterMaterialLocalModify);
            ConvenientFilterBulders.Add(FastFilterType.MaterialLocalDelete, BuildFilterMaterialLocalDelete);
            ConvenientFilterBulders.Add(FastFilterType.MaterialHasError, BuildFilteMaterialHasError);
        }

        #region 构建各个快捷筛选

        /// <summary>
        /// Example: the template " {#MATERIALTABLE#}.LocalStatus=1 " becomes " k.LocalStatus=1 "
        /// for Keyword and " AdPlan.LocalStatus=1 " for AdPlan. A null sqlFilter stays null through
        /// the ?. calls. Listing one material type twice throws from FiltersSource.Add. Every entry
        /// shares the same description, target field, predicate and before-action.
        /// </summary>
        private static FastFilter CommonBuild(FastFilterType fastFilterType, MaterialType[] appliedMaterialTypes, string description, string targertFiled = null, string sqlFilter = null, Action beforeAction = null, Func<dynamic, bool> coreFilterLogicFunc = null)
        {
            var res = new FastFilter()
            {
                Id = (int)fastFilterType,
                DisplayName = fastFilterType.GetDescription(),
                FiltersSource = new Dictionary<int, DelegateFilter>(),
            };
            // Starts as the raw template. Each matching case below overwrites it with the text for
            // the current material type.
            var materialSqlFilter = sqlFilter;
            foreach (var materialType in appliedMaterialTypes)
            {
                // Groups and keywords get the short aliases g and k. The keyword price builders
                // write g.Price and k.Price directly against those aliases. The other types get
                // full table names.
                switch (materialType)
                {
                    case MaterialType.AdPlan:
                        materialSqlFilter = sqlFilter?.Replace("{#MATERIALTABLE#}", "AdPlan");
                        break;
                    case MaterialType.AdGroup:
                        materialSqlFilter = sqlFilter?.Replace("{#MATERIALTABLE#}", "g");
                        break;
                    case MaterialType.Keyword:
                        materialSqlFilter = sqlFilter?.Replace("{#MATERIALTABLE#}", "k");
                        break;
                    case MaterialType.Creativity:
                        materialSqlFilter = sqlFilter?.Replace("{#MATERIALTABLE#}", "AdAdvert");
                        break;
                    case MaterialType.Zenmenia:
                        materialSqlFilter = sqlFilter?.Replace("{#MATERIALTABLE#}", "AdZenmeNia");
                        break;
                }
                // Each material type gets its own DelegateFilter instance, but the predicate and
                // the before-action delegates are the same objects in all of them.
                res.FiltersSource.Add((int)materialType, new DelegateFilter(coreFilterLogicFunc, beforeAction)
                {
                    FilterDescription = description,
                    TargertFiled = targertFiled,
                    SqlFilter = materialSqlFilter
                });
            }
            return res;
        }

        private static FastFilter BuildFilterMaterialWaitToUpload()
        {
            return CommonBuild(FastFilterType.MaterialWaitToUpload, new[] { MaterialType.AdPlan, MaterialType.AdGroup, MaterialType.Creativity, MaterialType.Keyword }, "本地未发布的物料：全部", null
                , " {#MATERIALTABLE#}.LocalStatus!=0 ", null, model => model.LocalStatus != null && model.LocalStatus != LocalOperateState.Default);
        }
        /// <summary>
        /// The SQL code compared with LocalStatus and the LocalOperateState member in the predicate
        /// describe the same state, one for the database query and one for loaded models. Changing
        /// one without the other makes the two paths disagree.
        /// </summary>
        private static FastFilter BuildFilterMaterialLocalAdd()
        {
            return CommonBuild(FastFilterType.MaterialLocalAdd, new[] { MaterialType.AdPlan, MaterialType.AdGroup, MaterialType.Creativity, MaterialType.Keyword }, "本地未发布的物料：新增", null
                , " {#MATERIALTABLE#}.LocalStatus=1 ", null, model => model.LocalStatus != null && model.LocalStatus == LocalOperateState.New);
        }
        private static FastFilter BuildFilterMaterialLocalModify()
        {
            return CommonBuild(FastFilterType.MaterialLocalModify, new[] { MaterialType.AdPlan, MaterialType.AdGroup, MaterialType.Creativity, MaterialType.Keyword }, "本地未发布的物料：修改", null
                , " {#MATERIALTABLE#}.LocalStatus=2 ", null, model => model.LocalStatus != null && model.LocalStatus == LocalOperateState.Modify);
        }
        private static FastFilter BuildFilterMaterialLocalDelete()
        {
            return CommonBuild(FastFilterType.MaterialLocalDelete, new[] { MaterialType.AdPlan, MaterialType.AdGroup, MaterialType.Creativity, MaterialType.Keyword }, "本地未发布的物料：删除", null
                , " {#MATERIALTABLE#}.LocalStatus=-1 ", null, model => model.LocalStatus != null && model.LocalStatus == LocalOperateState.Delete);
        }
        /// <summary>
        /// The SQL tests IsError=1, while the predicate reads IsError through dynamic as a boolean.
        /// </summary>
        private static FastFilter BuildFilteMaterialHasError()
        {
            return CommonBuild(FastFilterType.MaterialHasError, new[] { MaterialType.AdPlan, MaterialType.AdGroup, MaterialType.Creativity, MaterialType.Keyword }, "有错误的物料", null
                , " {#MATERIALTABLE#}.IsError=1 ", null, model => model.IsError != null && model.IsError);
        }
        /// <summary>
        /// The CASE uses the group price when a keyword's own price is 0. Example: k.Price=0,
        /// g.Price=1.5, k.Left3Price=2 gives 1.5&lt;2, a match. k.Price=3 gives 3&lt;2, no match.
        /// The before-action opens the keyword tab first.
        /// </summary>
        private static FastFilter BuildFilterKeyWordLowerThanLeft3Price()
        {
            return CommonBuild(FastFilterType.KeyWordLowerThanLeft3Price, new[] { MaterialType.Keyword }, FastFilterType.KeyWordLowerThanLeft3Price.GetDescription(), "g.", "case when k.Price=0 then g.Price<k.Left3Price else k.Price<k.Left3Price end"
                , () =>
                {
                    TabNavigateHelper.RequestNavigate("MaterialTabView", (int)MaterialType.Keyword);
                }, model =>
                {
                    // If the model is not an AdSearchKeywordsModel, as yields null and the
                    // comparison throws. This predicate therefore expects keyword rows only.
                    // SortPrice and DisplayLeft3Price are the in-memory counterparts of the SQL
                    // comparison.
                    var keyword = model as AdSearchKeywordsModel;
                    return keyword.SortPrice < keyword.DisplayLeft3Price;
                });
        }
        /// <summary>
        /// Same shape as the Left3 filter, comparing against LeftPrice, with the same fallback to
        /// the group price when the keyword price is 0.
        /// </summary>
        private static FastFilter BuildFilterKeyWordLowerThanLeftPrice()
        {
            return CommonBuild(FastFilterType.KeyWordLowerThanLeftPrice, new[] { MaterialType.Keyword }, FastFilterType.KeyWordLowerThanLeftPrice.GetDescription(), "g.", "case when k.Price=0 then g.Price<k.LeftPrice else k.Price<k.LeftPrice end"
                , () =>
                {
                    TabNavigateHelper.RequestNavigate("MaterialTabView", (int)MaterialType.Keyword);
                }, model =>
                {
                    var keyword = model as AdSearchKeywordsModel;
                    return keyword.SortPrice < keyword.DisplayLeftPrice;
                });
        }
        /// <summary>
        /// Same shape again, comparing against MinPrice. A keyword priced at 0 is judged by its
        /// group's price.
        /// </summary>
        private static FastFilter BuildFilterKeyWordLowerThanMinPrice()
        {
            return CommonBuild(FastFilterType.KeyWordLowerThanMinPrice, new[] { MaterialType.Keyword }, FastFilterType.KeyWordLowerThanMinPrice.GetDescription(), "g.", "case when k.Price=0 then g.Price<k.MinPrice else k.Price<k.MinPrice end"
                , () =>
                {
                    TabNavigateHelper.RequestNavigate("MaterialTabView", (int)MaterialType.Keyword);
                }, model =>
                {
                    var keyword = model as AdSearchKeywordsModel;
                    return keyword.SortPrice < keyword.DisplayMinPrice;
                });
        }
        /// <summary>
        /// Passes no SQL and no predicate, so each DelegateFilter gets a null predicate. Only the
        /// target field prefix RepeatIdeaByGroup. and the switch to the creative tab carry this
        /// filter.
        /// </summary>
        private static FastFilter BuildFilterIdeaRepeated()
        {
            return CommonBuild(FastFilterType.IdeaRepeated, new[] { MaterialType.Creativity }, FastFilterType.IdeaRepeated.GetDescription(), "RepeatIdeaByGroup."
                , null
                , () =>
                {
                    TabNavigateHelper.RequestNavigate("MaterialTabView", (int)MaterialType.Creativity);
                });

        }
        /// <summary>
        /// Like the repeated-idea filter, it relies only on the target field prefix Rp. and the
        /// switch to the keyword tab.
        /// </summary>
        private static FastFilter BuildFilterKeyWordRepeated()
        {
            return CommonBuild(FastFilterType.KeyWordRepeated, new[] { MaterialType.Keyword }, FastFilterType.KeyWordRepeated.GetDescription(), "Rp."
                , null
                , () =>
                {
                    TabNavigateHelper.RequestNavigate("MaterialTabView", (int)MaterialType.Keyword);
                });
        }
        /// <summary>
        /// Matches creatives whose caption and first description both lack a brace pair, and whose
        /// second description is null or also lacks one. Example: a caption "Buy {shoes} now" fits
        /// '%{%}%' and is excluded. The null test keeps creatives without a second description from
        /// dropping out.
        /// </summary>
        private static FastFilter BuildFilterIdeaNotContainWildcard()
        {
            return CommonBuild(FastFilterType.IdeaNotContainWildcard, new[] { MaterialType.Creativity }, FastFilterType.IdeaNotContainWildcard.GetDescription(), null
                , " AdAdvert.Caption not like '%{%}%' and AdAdvert.Description1 not like '%{%}%' and (AdAdvert.Description2 ISNULL Or AdAdvert.Description2 not like '%{%}%') "
                , () =>
                {
                    TabNavigateHelper.RequestNavigate("MaterialTabView", (int)MaterialType.Creativity);
                });
        }
        /// <summary>
        /// The group-level checks rely only on a target field prefix (NoneKeyword. here) and a
        /// switch to the group tab. They have no SQL or predicate.
        /// </summary>
        private static FastFilter BuildFilterGroupHasNoKeyword()
        {
            return CommonBuild(FastFilterType.GroupHasNoKeyword, new[] { MaterialType.AdGroup }, FastFilterType.GroupHasNoKeyword.GetDescription(), "NoneKeyword."
                , null
                , () =>
                {
                    TabNavigateHelper.RequestNavigate("MaterialTabView", (int)MaterialType.AdGroup);
                });
        }
        /// <summary>
        /// Same as the no-keyword filter, but with the NoneIdea. prefix.
        /// </summary>
        private static FastFilter BuildFilterGroupHasNoIdea()
        {
            return CommonBuild(FastFilterType.GroupHasNoIdea, new[] { MaterialType.AdGroup }, FastFilterType.GroupHasNoIdea.GetDescription(), "NoneIdea."
                , null
                , () =>
                {
                    TabNavigateHelper.RequestNavigate("MaterialTabView", (int)MaterialType.AdGroup);
                });
        }
        /// <summary>
        /// Same pattern with the ValidIdeas. prefix, again opening the group tab.
        /// </summary>
        private static FastFilter BuildFilterGroupHasNoValidIdea()
        {
            return CommonBuild(FastFilterType.GroupHasNoValidIdea, new[] { MaterialType.AdGroup }, FastFilterType.GroupHasNoValidIdea.GetDescription(), "ValidIdeas."
                , null
                , () =>
                {
                    TabNavigateHelper.RequestNavigate("MaterialTabView", (int)MaterialType.AdGroup);
                });
        }
        #endregion


        /// <summary>
        /// Returns null for any type without a registered builder, so callers must check the
        /// result. Each successful call builds a new FastFilter and new DelegateFilter entries.
        /// </summary>
        public static FastFilter CreateFastFilter(FastFilterType fastFilterType)
        {
            if (ConvenientFilterBulders.ContainsKey(fastFilterType))
            {
                return ConvenientFilterBulders[fastFilterType]();
            }
            return null;
        }


    }
}
