using EvroVo.Common.Utils;
using EvroVo.Domain.Models;
using EvroVo.Module.Material.ViewModels;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace EvroVo.Module.Material.Helpers
{
    /// <summary>
    /// What the plans and groups tabs share: the batch rename, a group's copy under another plan
    /// and the report file.
    /// </summary>
    internal static class PlansGroupsHelper
    {
        /// <summary>
        /// The batch text edit of a plan or group name: a find-and-replace of TargetContent, or
        /// ModifyContent put before or after the name.
        /// </summary>
        internal static string GetEditText(string origin, BatchTextEditViewModel viewModel)
        {
            origin = origin ?? string.Empty;
            var modify = viewModel.ModifyContent ?? string.Empty;
            switch (viewModel.SelectEditType)
            {
                case IdeaEditType.Replace:
                    return string.IsNullOrEmpty(viewModel.TargetContent) ? origin : origin.Replace(viewModel.TargetContent, modify);
                case IdeaEditType.AllReplace:
                    return modify;
                default:
                    return viewModel.AppendType == BatchEditAppendType.Start ? modify + origin : origin + modify;
            }
        }

        /// <summary>
        /// A group copied under another plan: no online ID or backups, so the uploader adds it.
        /// </summary>
        internal static AdGroup CopyAsNewGroup(AdGroup source, AdPlan plan)
        {
            return new AdGroup()
            {
                AdUserID = plan.AdUserID,
                AdPlanLocalID = plan.ID,
                AdPlanID = plan.AdPlanID,
                Title = source.Title,
                Price = source.Price,
                Negativewords = source.Negativewords,
                ExactNegativewords = source.ExactNegativewords,
                IndustryTags = source.IndustryTags,
                Status = source.Status,
                LocalStatus = (int)LocalOperateState.New,
            };
        }

        /// <summary>
        /// One CSV line per report row of the ad platform (idKey names the row's material ID),
        /// named by the material's title. The rows come as a list (one per day) or, summed, keyed
        /// by the material ID.
        /// </summary>
        internal static void WriteReport(TextWriter writer, IEnumerable rows, IDictionary<long, string> titles, bool isBySummary, string idKey, string materialName)
        {
            var header = materialName + ",展示次数,点击次数,点击率,平均点击价格,总费用";
            writer.WriteLine(isBySummary ? header : "日期," + header);
            if (rows == null)
            {
                return;
            }
            foreach (var row in rows)
            {
                var d = (row is KeyValuePair<string, object> item ? item.Value : row) as IDictionary<string, object>;
                if (d == null || !d.ContainsKey(idKey))
                {
                    continue;
                }
                string title;
                titles.TryGetValue(Convert.ToInt64(d[idKey]), out title);
                var line = string.Join(",", new[]
                {
                    CommonHelper.FormatCsvValue(title),
                    Convert.ToString(d.ContainsKey("views") ? d["views"] : 0),
                    Convert.ToString(d.ContainsKey("clicks") ? d["clicks"] : 0),
                    Convert.ToString(d.ContainsKey("click_rate") ? d["click_rate"] : 0),
                    Convert.ToString(d.ContainsKey("avg_cost") ? d["avg_cost"] : 0),
                    Convert.ToString(d.ContainsKey("costs") ? d["costs"] : 0),
                });
                writer.WriteLine(isBySummary ? line : Convert.ToString(d.ContainsKey("create_date") ? d["create_date"] : null) + "," + line);
            }
        }
    }
}
