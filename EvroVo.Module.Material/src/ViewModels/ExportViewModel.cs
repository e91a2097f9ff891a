/*
 * Lets the user pick promotion plans and groups from a tree and export them, with their keywords
 * and creatives, to a CSV file. The constructor loads the tree through OnSearch, which rebuilds
 * TreeDatas as one user root with plan and group nodes below it. OnConfirm reads the check state
 * of that tree into a map from plan local ID to group local IDs, asks for a file path and runs
 * WriteCsv behind a progress dialog. WriteCsv writes a header from GetCsvTitles, then a plan row,
 * group rows and, except in the Base layout, keyword and creative rows under each group. The four
 * repositories are disposed after an export or on cancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Models;
using Prism.Commands;
using EvroVo.Controls;
using System.Windows.Forms;
using EvroVo.Common.Utils;
using System.IO;
using NewLife;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// View model for the export dialog; the window to close is passed in as the command parameter
    /// of ConfirmCmd and CancleCmd and must be a Window.
    /// </summary>
    public class ExportViewModel : BaseViewModel
    {
        /// <summary>
        /// All is the default layout and exports every column.
        /// </summary>
        private ExportType _ExportType = ExportType.All;
        public ExportType ExportType
        {
            get { return _ExportType; }
            set
            {
                _ExportType = value;
            }
        }

        private string _FilePath;
        public string FilePath
        {
            get { return _FilePath; }
            set
            {
                _FilePath = value;
                // Raises the change by name so the bound path display updates once the save dialog
                // returns.
                RaisePropertyChanged("FilePath");
            }
        }

        /// <summary>
        /// Always holds a single root node after OnSearch; OnConfirm only reads
        /// TreeDatas[0].Children as the plan list.
        /// </summary>
        private List<Node> _TreeDatas;
        public List<Node> TreeDatas
        {
            get { return _TreeDatas; }
            private set { SetProperty(ref _TreeDatas, value); }
        }

        private string _SearchKey;
        public string SearchKey
        {
            get { return _SearchKey; }
            set
            {
                // The key is normalised by CommonHelper.TrimNull before it is stored and passed to
                // the group query.
                value = CommonHelper.TrimNull(value);
                SetProperty(ref _SearchKey, value);
            }
        }

        /// <summary>
        /// These repositories are created once per view model and disposed in OnConfirm after an
        /// export or in OnCancle.
        /// </summary>
        private IAdPlanRepository AdPlanRepository { get; set; }
        private IAdGroupRepository AdGroupRepository { get; set; }
        private IAdSearchKeywordsRepository AdSearchKeywordsRepository { get; set; }
        private IAdAdvertRepository AdAdvertRepository { get; set; }

        /// <summary>
        /// Repositories are fetched before the commands are built because BindData runs OnSearch at
        /// once and queries AdGroupRepository.
        /// </summary>
        public ExportViewModel()
        {
            AdPlanRepository = DBContext.GetRepository<IAdPlanRepository>();
            AdGroupRepository = DBContext.GetRepository<IAdGroupRepository>();
            AdSearchKeywordsRepository = DBContext.GetRepository<IAdSearchKeywordsRepository>();
            AdAdvertRepository = DBContext.GetRepository<IAdAdvertRepository>();

            SearchCmd = new DelegateCommand(OnSearch);
            ConfirmCmd = new DelegateCommand<object>(OnConfirm);
            CancleCmd = new DelegateCommand<object>(OnCancle);
            BindData();
        }

        public DelegateCommand SearchCmd { get; private set; }
        private void OnSearch()
        {
            // The root uses ID -1 and the user name; it is never written to the CSV, only its
            // children are read.
            var root = new Node { ID = -1, Name = Global.CurrentUser.UserName };
            // Each returned row pairs a plan with one of its groups; a plan without groups comes
            // back with AdGroupLocalID 0.
            var plans = AdGroupRepository.FindItems(Global.CurrentUser.UserId, SearchKey);

            if (plans != null && plans.Count() > 0)
            {
                var rootChildren = root.Children;
                foreach (var item in plans)
                {
                    // Rows are merged by plan local ID, so rows (5, 11) and (5, 12) give one plan
                    // node 5 with groups 11 and 12.
                    var node = rootChildren.FirstOrDefault(p => p.ID == item.AdPlanLocalID);
                    if (node == null)
                    {
                        node = new Node { ID = item.AdPlanLocalID, Name = item.AdPlanTitle };
                        rootChildren.Add(node);
                    }
                    // A row with AdGroupLocalID 0 only ensures the plan node exists and adds no
                    // group child.
                    if (item.AdGroupLocalID != 0)
                    {
                        node.Children.Add(new Node { ID = item.AdGroupLocalID, Name = item.AdGroupTitle });
                    }
                }
            }

            // Initialize is called after all children are added and before the tree is published.
            root.Initialize();
            // A new list is assigned each time so SetProperty sees a changed reference and the
            // bound tree refreshes.
            TreeDatas = new List<Node> { root };
        }

        public DelegateCommand<object> ConfirmCmd { get; private set; }
        /// <summary>
        /// Builds the map of selected plans from check state, asks for a file, exports, then closes
        /// the window unless the user chose to continue.
        /// </summary>
        private void OnConfirm(object win)
        {
            // Key is the plan local ID; value is the list of group local IDs to export, or null
            // when the whole plan has no groups.
            Dictionary<long, List<long>> dic = new Dictionary<long, List<long>>();
            if (TreeDatas != null && TreeDatas.Count > 0)
            {
                var plans = TreeDatas.ElementAt(0).Children;
                if (plans != null && plans.Count > 0)
                {
                    foreach (var plan in plans)
                    {
                        // A fully checked plan takes all of its groups; IsChecked is compared with
                        // true, so an unset or partial state falls to the else branch.
                        if (plan.IsChecked == true)
                        {
                            List<long> groupIds = new List<long>();
                            if (plan.Children != null && plan.Children.Count > 0)
                            {
                                foreach (var groupNode in plan.Children)
                                {
                                    groupIds.Add(groupNode.ID);
                                }
                                dic.Add(plan.ID, groupIds);
                            }
                            else
                            {
                                // A checked plan with no groups is stored with null, which
                                // WriteCsv treats as a query by plan ID alone.
                                dic.Add(plan.ID, null);
                            }
                        }
                        else
                        {
                            // For a plan that is not fully checked, each checked group is added
                            // under its plan's key, creating the entry on the first one; a plan
                            // with no checked groups gets no entry.
                            var groupNodes = plan.Children;
                            if (groupNodes != null && groupNodes.Count > 0)
                            {
                                foreach (var groupNode in groupNodes)
                                {
                                    if (groupNode.IsChecked == true)
                                    {
                                        List<long> groupIds;
                                        if (dic.ContainsKey(plan.ID))
                                        {
                                            groupIds = dic[plan.ID];
                                        }
                                        else
                                        {
                                            groupIds = new List<long>();
                                            dic.Add(plan.ID, groupIds);
                                        }
                                        groupIds.Add(groupNode.ID);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // An empty map means nothing was checked, so only a message is shown and no file
            // dialog opens.
            if (dic.Count == 0)
            {
                DialogMessageBox.Show("请选择要导出的推广计划和推广组！");
            }
            else
            {
                // The suggested file name starts with the user name and an underscore; the filter
                // only offers .csv.
                var sf = CommonHelper.SaveFileDialog(Global.CurrentUser.UserName + "_" + CommonHelper.GetRamCode(), null, "csv文件(*.csv)| *.csv");
                if (sf.ShowDialog() == DialogResult.OK)
                {
                    FilePath = sf.FileName;
                    // Yes is the default so that a cancelled or closed progress run keeps the
                    // dialog open.
                    var result = MessageBoxResult.Yes;
                    // The bar's maximum is the number of plans, matching one planStep call per map
                    // entry in WriteCsv.
                    var progressBar = new CommonProgressBar(dic.Count, false, "正在导出物料中...");
                    progressBar.BeginProcess(() =>
                    {
                        try
                        {
                            // Any exception from the export is logged and reported, and the user's
                            // Yes or No in either dialog decides whether the window stays open.
                            WriteCsv(dic, () => progressBar.Value++);
                            result = DialogMessageBox.Show("操作完成，是否继续？", "导出", MessageBoxButton.YesNo);
                        }
                        catch (System.Exception ex)
                        {
                            CommonHelper.Logger.LogException(ex);
                            result = DialogMessageBox.Show($"导出错误：{ex.Message}  是否继续？", "导出", MessageBoxButton.YesNo);
                        }
                    });
                    progressBar.ShowDialog();
                    // The repositories are disposed once the progress dialog returns, after an
                    // export whether or not it succeeded.
                    AdPlanRepository.Dispose();
                    AdGroupRepository.Dispose();
                    AdSearchKeywordsRepository.Dispose();
                    AdAdvertRepository.Dispose();
                    // Answering No, or anything other than Yes, closes the window passed as the
                    // command parameter.
                    if (result != MessageBoxResult.Yes)
                    {
                        ((Window)win).Close();
                    }
                }
            }
        }

        /// <summary>
        /// Writes the chosen plans (plan local ID to its checked group local IDs, null for the whole
        /// plan) to FilePath in the layout of ExportType; planStep runs once per plan.
        /// </summary>
        public void WriteCsv(Dictionary<long, List<long>> dic, Action planStep)
        {
            // Tag IDs are mapped to titles once per export so keyword tag lists can be written as
            // names; ToDictionary needs distinct IDs.
            Dictionary<string, string> tagMap;
            using (var tagRepos = DBContext.GetRepository<ITagRepository>())
            {
                var tags = tagRepos.FindItems();
                tagMap = tags != null && tags.Count() > 0 ?
                    tags.ToDictionary(t => t.ID.ToString(), t => t.Title) : new Dictionary<string, string>();
            }
            // The file at FilePath is overwritten, not appended, and written in the platform
            // default encoding.
            using (StreamWriter sw = new StreamWriter(FilePath, false, Encoding.Default))
            {
                // The same title list drives the header and every data row, so each row has one
                // cell per header column.
                List<string> titles = GetCsvTitles();
                sw.WriteLine(titles.Join(","));
                // Each map entry produces one plan row followed by its group, keyword and creative
                // rows.
                foreach (var plan in dic)
                {
                    // The progress step is taken before the plan is queried, so the bar advances
                    // even if the plan yields no rows.
                    planStep();
                    long? adPlanLocalID = plan.Key;
                    List<long> adGroupLocalIDs = plan.Value;
                    // With group IDs present the plan ID is cleared, so the query runs by group
                    // IDs alone; e.g. {5: [11, 12]} queries groups 11 and 12, while {7: null}
                    // queries all of plan 7.
                    if (adGroupLocalIDs != null && adGroupLocalIDs.Count > 0)
                    {
                        adPlanLocalID = null;
                    }
                    // A plan whose query returns no rows writes nothing, not even its plan row.
                    var exportEntities = AdGroupRepository.FindItemsForExport(adPlanLocalID, adGroupLocalIDs).ToList();
                    if (exportEntities != null && exportEntities.Count > 0)
                    {
                        // The plan row takes its values from the first returned entity, since all
                        // entities of one entry belong to the same plan.
                        var firstItem = exportEntities[0];
                        var planMapping = firstItem.GetCsvMapping(Global.CurrentUser);

                        // Each cell is appended with a trailing comma and the last comma is cut
                        // off after the loop; e.g. cells "推广计划", "123", "acct" give
                        // "推广计划,123,acct".
                        string planCsv = string.Empty;
                        foreach (var title in titles)
                        {
                            if (title == "物料类型")
                            {
                                planCsv = planCsv + "推广计划" + ",";
                            }
                            else if (title == "ID")
                            {
                                planCsv = planCsv + firstItem.AdPlanID.ToString() + ",";
                            }
                            else if (title.Contains("推广账户") || title.Contains("推广计划") ||
                                    title == "移动优质流量时段投放" || title == "移动优质流量时段溢价系数")
                            {
                                // The plan row fills account columns, every column naming the plan
                                // (including region, schedule and negative keywords) and the two
                                // mobile time-slot columns; group, keyword and creative columns
                                // stay empty.
                                planCsv = planCsv + planMapping[title].FormatCsvValue() + ",";
                            }
                            else
                            {
                                planCsv = planCsv + ",";
                            }
                        }
                        sw.WriteLine(planCsv.Substring(0, planCsv.Length - 1));
                        // A single entity with group local ID 0 is a plan without groups, so after
                        // its plan row nothing more is written for it.
                        if (exportEntities.Count == 1 && firstItem.AdGroupLocalID == 0)
                        {
                            continue;
                        }

                        // Keywords and creatives are bucketed by group local ID so each group row
                        // can be followed by its own items.
                        Dictionary<long, List<AdModel>> mappingAdWords = new Dictionary<long, List<AdModel>>();
                        Dictionary<long, List<AdModel>> mappingAdAdverts = new Dictionary<long, List<AdModel>>();

                        // The Base layout only has account, plan and group
                        // name columns. Keywords and creatives are neither loaded
                        // nor written for it.
                        if (ExportType != ExportType.Base)
                        {
                            // Keywords and creatives are loaded for the whole plan in one query
                            // each, even when only some of its groups were chosen; items of
                            // unchosen groups are never written.
                            var adWords = AdPlanRepository.FindWordsForExport(firstItem.AdPlanLocalID);
                            foreach (var word in adWords)
                            {
                                if (mappingAdWords.ContainsKey(word.AdGroupLocalID))
                                {
                                    mappingAdWords[word.AdGroupLocalID].Add(word);
                                }
                                else
                                {
                                    List<AdModel> csvModels = new List<AdModel>();
                                    csvModels.Add(word);
                                    mappingAdWords.Add(word.AdGroupLocalID, csvModels);
                                }
                            }

                            var adAdverts = AdPlanRepository.FindAdvertsForExport(firstItem.AdPlanLocalID);
                            foreach (var advert in adAdverts)
                            {
                                if (mappingAdAdverts.ContainsKey(advert.AdGroupLocalID))
                                {
                                    mappingAdAdverts[advert.AdGroupLocalID].Add(advert);
                                }
                                else
                                {
                                    List<AdModel> csvModels = new List<AdModel>();
                                    csvModels.Add(advert);
                                    mappingAdAdverts.Add(advert.AdGroupLocalID, csvModels);
                                }
                            }
                        }

                        // One group row is written per entity, in query order, each followed by
                        // that group's keywords and then its creatives.
                        foreach (var entity in exportEntities)
                        {
                            var mapping = entity.GetCsvMapping(Global.CurrentUser);
                            string csvString = string.Empty;
                            // Group rows fill account columns, the plan ID and name, and every
                            // column naming the group; other plan-level columns are left blank
                            // here.
                            foreach (var title in titles)
                            {
                                if (title == "物料类型")
                                {
                                    csvString = csvString + "推广组" + ",";
                                }
                                else if (title == "ID")
                                {
                                    // The ID cell uses AdGroupID, not the local ID that keys the
                                    // tree and the query.
                                    csvString = csvString + entity.AdGroupID.ToString() + ",";
                                }
                                else if (title.Contains("推广账户") || title == "推广计划ID" || title == "推广计划名称" || title.Contains("推广组"))
                                {
                                    csvString = csvString + mapping[title].FormatCsvValue() + ",";
                                }
                                else
                                {
                                    csvString = csvString + ",";
                                }
                            }
                            sw.WriteLine(csvString.Substring(0, csvString.Length - 1));

                            // In the Base layout only plan and group rows are written, because the
                            // keyword and creative maps were not filled.
                            if (ExportType != ExportType.Base)
                            {
                                if (mappingAdWords.ContainsKey(entity.AdGroupLocalID))
                                {
                                    foreach (var word in mappingAdWords[entity.AdGroupLocalID])
                                    {
                                        var wordMapping = word.GetCsvMapping(Global.CurrentUser);
                                        string wordString = string.Empty;
                                        foreach (var title in titles)
                                        {
                                            if (title == "物料类型")
                                            {
                                                wordString = wordString + "关键词" + ",";
                                            }
                                            else if (title == "ID")
                                            {
                                                wordString = wordString + word.AdSearchKeywordsID.ToString() + ",";
                                            }
                                            else
                                            {
                                                // The tag column holds comma-separated tag IDs; e.g.
                                                // "3,5,9" with tags 3 and 9 known as A and B becomes
                                                // "A;B", and unknown IDs are dropped.
                                                if (title == "关键词标签")
                                                {
                                                    var tagStr = wordMapping[title];
                                                    if (!string.IsNullOrEmpty(tagStr))
                                                    {
                                                        tagStr = tagStr.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries)
                                                            .Select(t => tagMap.ContainsKey(t) == false ? null : tagMap[t])
                                                            .Where(t => !string.IsNullOrEmpty(t))
                                                            .Join(";");
                                                        wordString = wordString + tagStr.FormatCsvValue() + ",";
                                                        // Continue skips the general branch so the tag cell
                                                        // is not written twice; an empty tag value falls
                                                        // through and is copied as is.
                                                        continue;
                                                    }
                                                }
                                                // Keyword rows fill account, plan and group ID and
                                                // name columns and every keyword column except
                                                // negative-keyword ones, which stay blank.
                                                if (title.Contains("推广账户") || title == "推广计划ID" || title == "推广计划名称" ||
                                                    title == "推广组ID" || title == "推广组名称" || (title.Contains("关键词") && !title.Contains("否定关键词")))
                                                {
                                                    wordString = wordString + wordMapping[title].FormatCsvValue() + ",";
                                                }
                                                else
                                                {
                                                    wordString = wordString + ",";
                                                }
                                            }
                                        }
                                        sw.WriteLine(wordString.Substring(0, wordString.Length - 1));
                                    }
                                }

                                // Creative rows come after all keyword rows of the same group.
                                if (mappingAdAdverts.ContainsKey(entity.AdGroupLocalID))
                                {
                                    foreach (var advert in mappingAdAdverts[entity.AdGroupLocalID])
                                    {
                                        var wordMapping = advert.GetCsvMapping(Global.CurrentUser);
                                        string advertString = string.Empty;
                                        // Creative rows fill account, plan and group ID and name
                                        // columns and every column naming a creative; the ID cell
                                        // holds AdAdvertID.
                                        foreach (var word in titles)
                                        {
                                            if (word == "物料类型")
                                            {
                                                advertString = advertString + "创意" + ",";
                                            }
                                            else if (word == "ID")
                                            {
                                                advertString = advertString + advert.AdAdvertID.ToString() + ",";
                                            }
                                            else if (word.Contains("推广账户") || word == "推广计划ID" || word == "推广计划名称" ||
                                                word == "推广组ID" || word == "推广组名称" || (word.Contains("创意")))
                                            {
                                                advertString = advertString + wordMapping[word].FormatCsvValue() + ",";
                                            }
                                            else
                                            {
                                                advertString = advertString + ",";
                                            }
                                        }
                                        sw.WriteLine(advertString.Substring(0, advertString.Length - 1));
                                    }
                                }
                            }


                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the column list for the chosen export type. Only drops ID columns and the region,
        /// schedule and negative-keyword columns. All keeps every column from the mapping. Both
        /// put the type and ID columns first. Any other ExportType value yields null.
        /// </summary>
        private List<string> GetCsvTitles()
        {
            // The result stays null for an ExportType outside the three cases, which WriteCsv
            // would then fail on.
            List<string> titles = null;
            // A blank model is used only to read the column keys of its CSV mapping for the
            // current user.
            AdModel entity = new AdModel();
            switch (ExportType)
            {
                case ExportType.Base:
                    // The Base list has no type or ID columns, so the type and ID branches in
                    // WriteCsv never fire for it.
                    titles = new List<string>() { "推广账户", "推广计划名称", "推广组名称" };
                    break;
                case ExportType.Only:
                    titles = entity.GetCsvMapping(Global.CurrentUser).Keys.ToList();
                    // Remove ignores names that are missing, so a mapping without one of these
                    // keys still works.
                    titles.Remove("推广计划ID");
                    titles.Remove("推广计划推广地域");
                    titles.Remove("推广计划推广时段");
                    titles.Remove("推广计划否定关键词");
                    titles.Remove("推广计划精确否定关键词");

                    titles.Remove("推广组ID");
                    titles.Remove("推广组否定关键词");
                    titles.Remove("推广组精确否定关键词");

                    titles.Remove("关键词ID");

                    titles.Remove("创意ID");
                    // The type and ID columns are placed first, ahead of all mapping columns, to
                    // match the first two cells of every data row.
                    titles.InsertRange(0, new string[] { "物料类型", "ID" });
                    break;
                case ExportType.All:
                    titles = entity.GetCsvMapping(Global.CurrentUser).Keys.ToList();
                    titles.InsertRange(0, new string[] { "物料类型", "ID" });
                    break;
            }
            return titles;
        }

        /// <summary>
        /// Writes a group row the same way the group loop in WriteCsv does, but only the first time
        /// a group local ID is seen, recording it in hasAdGroups.
        /// </summary>
        private void EnsureExportAdGroup(List<string> titles,
            Dictionary<string, string> mapping, AdModel entity, List<long> hasAdGroups, StreamWriter sw)
        {
            // hasAdGroups is the caller's list of already written groups; a repeated group local
            // ID writes nothing.
            if (!hasAdGroups.Contains(entity.AdGroupLocalID))
            {
                hasAdGroups.Add(entity.AdGroupLocalID);

                string csvString = string.Empty;
                foreach (var title in titles)
                {
                    if (title == "物料类型")
                    {
                        csvString = csvString + "推广组" + ",";
                    }
                    else if (title == "ID")
                    {
                        csvString = csvString + entity.AdGroupID.ToString() + ",";
                    }
                    else if (title.Contains("推广账户") || title == "推广计划ID" || title == "推广计划名称" || title.Contains("推广组"))
                    {
                        csvString = csvString + mapping[title].FormatCsvValue() + ",";
                    }
                    else
                    {
                        csvString = csvString + ",";
                    }
                }
                sw.WriteLine(csvString.Substring(0, csvString.Length - 1));
            }
        }


        /// <summary>
        /// Cancel closes the window passed as the parameter, after disposing the repositories.
        /// </summary>
        public DelegateCommand<object> CancleCmd { get; set; }
        private void OnCancle(object win)
        {
            // Disposal happens before closing, the same four repositories that OnConfirm disposes
            // after an export.
            AdPlanRepository.Dispose();
            AdGroupRepository.Dispose();
            AdSearchKeywordsRepository.Dispose();
            AdAdvertRepository.Dispose();
            ((Window)win).Close();
        }

        /// <summary>
        /// Initial load runs the same search as SearchCmd, using the current SearchKey, which is
        /// null on construction.
        /// </summary>
        private void BindData()
        {
            OnSearch();
        }
    }
}
