/*
 * Builds a pick list of numbered sub-categories followed by an "all" entry. Build wraps the
 * private constructor, and ToItems then emits one CommonItem per sub-category, with ids 0 to count
 * minus 1 and names formed from the caption plus an incrementing suffix, then one entry with id
 * -1.
 */
using System;
using System.Collections.Generic;
using EvroVo.Domain;

namespace EvroVo.Module.Material.ViewModels
{
    public class ZenmeNiaBatchEditTargetCategory
    {
        public readonly string CategoryCaption;
        public char CategoryBeginSuffix { set; get; }
        public int CategoryCount { set; get; }
        /// <summary>
        /// Real entries take ids from 0 upward, so -1 cannot clash with them.
        /// </summary>
        public const int AllCategoryCount = -1;//全部子分类的Code
        /// <param name="categoryCaption">分类的名称</param>
        /// <param name="beginSuffix">如果是1，则分类编号会按照1，2，3自动递增。如果是A，则分类编号会按照A，B，C
        /// 自动递增</param>
        /// <param name="count">子目录的个数</param>
        private ZenmeNiaBatchEditTargetCategory(string categoryCaption, char beginSuffix, int count)
        {
            this.CategoryCaption = categoryCaption;
            this.CategoryBeginSuffix = beginSuffix;
            this.CategoryCount = count;
        }
        /// <param name="categoryCaption">分类的名称</param>
        /// <param name="beginSuffix">如果是1，则分类编号会按照1，2，3自动递增。如果是A，则分类编号会按照A，B，C
        /// 自动递增</param>
        /// <param name="count">子目录的个数</param>
        public static ZenmeNiaBatchEditTargetCategory Build(string categoryCaption, char beginSuffix, int count)
        {
            return new ZenmeNiaBatchEditTargetCategory(categoryCaption, beginSuffix, count);
        }
        public List<CommonItem> ToItems()
        {
            List<CommonItem> ret = new List<CommonItem>();
            int i;
            char s;
            s = this.CategoryBeginSuffix;
            for (i = 0; i < this.CategoryCount; i++)
            {
                // Only exactly '1' counts numerically; any other char steps by code point, e.g.
                // caption "Box", suffix 'A', count 3 gives BoxA, BoxB, BoxC.
                if (this.CategoryBeginSuffix == '1')
                {
                    ret.Add(new CommonItem(i, this.CategoryCaption + Convert.ToString(i + 1)));
                }
                else
                {
                    ret.Add(new CommonItem(i, this.CategoryCaption + Convert.ToString(s++)));
                }
            }
            // Added even when the count is zero or negative, so the list is never empty.
            ret.Add(new CommonItem(AllCategoryCount, "全部" + this.CategoryCaption));
            return ret;
        }

    }
}
