/*
 * Imports a CSV of material rows into the current user's plans, groups, keywords and creatives,
 * then reports the outcome of each row. OnConfirm checks the file, counts its lines and runs
 * Import inside a modal progress bar. Import parses the GBK text with TextFieldParser and turns
 * each row into an AdModel, through FromTemplateRow or BaiduImportModel.FromCsvRow. It hands each
 * model to one RowSaver, which inserts or updates within a single unit of work, and echoes every
 * row to a result file. SelectImportType is read while importing, so it chooses the parser and
 * whether rows are inserted or updated. After the commit, the saver's recorded changes are
 * published as a MaterialItemsSourceChangedEvent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using EvroVo.Common.Utils;
using EvroVo.Controls;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Events;
using EvroVo.Domain.Models;
using EvroVo.Module.Material.Views;
using Microsoft.VisualBasic.FileIO;
using NewLife;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// 物料批量导入视图模型: a CSV in the client's template (new material, or changes by ID) or a
    /// Baidu export, row by row into the current account's plans, groups, keywords and creatives;
    /// each row's outcome goes to a result file that ImportResult shows.
    /// </summary>
    public class ImportViewModel : BindableBase
    {
        /// <summary>
        /// Used only to publish the change event once an import has committed.
        /// </summary>
        private IEventAggregator _ea;

        private ImportType _SelectImportType = ImportType.Add;
        public ImportType SelectImportType
        {
            get { return _SelectImportType; }
            set
            {
                SetProperty(ref _SelectImportType, value);
                // DownloadTemplateCmd can run only when the mode is not Baidu, so each mode change
                // must re-query it to enable or disable the download button.
                DownloadTemplateCmd.RaiseCanExecuteChanged();
            }
        }

        private string _FilePath;
        public string FilePath
        {
            get { return _FilePath; }
            set { SetProperty(ref _FilePath, value); }
        }

        public DelegateCommand SelectFileCmd { get; private set; }
        /// <summary>
        /// The template of the chosen mode; a Baidu import reads Baidu's own export, so it has none.
        /// </summary>
        public DelegateCommand DownloadTemplateCmd { get; private set; }
        public DelegateCommand<object> ConfirmCmd { get; private set; }
        public DelegateCommand<object> CancleCmd { get; private set; }

        public ImportViewModel(IEventAggregator ea)
        {
            _ea = ea;
            // The chosen path is not trusted as it stands; OnConfirm checks the extension and
            // existence again before importing, since FilePath can also be set through binding.
            SelectFileCmd = new DelegateCommand(() => FilePath = CommonHelper.OpenFileDialog(null, "csv文件(*.csv)| *.csv"));
            DownloadTemplateCmd = new DelegateCommand(OnDownloadTemplate, () => SelectImportType != ImportType.Baidu);
            ConfirmCmd = new DelegateCommand<object>(OnConfirm);
            // Both ConfirmCmd and CancleCmd cast their parameter to Window, so the view must pass
            // its own window as CommandParameter.
            CancleCmd = new DelegateCommand<object>((win) => ((Window)win).Close());
        }

        private void OnDownloadTemplate()
        {
            // Update mode gets the update template and every other mode gets the add template; the
            // Baidu mode cannot reach here because CanExecute blocks it.
            var isForUpdate = SelectImportType == ImportType.Update;
            var dialog = CommonHelper.SaveFileDialog(isForUpdate ? "batch_update_tmp" : "batch_add_tmp", null, "csv文件(*.csv)| *.csv");
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            try
            {
                // Any failure while writing the template is logged and shown to the user instead
                // of escaping the command.
                ImportTemplateBuilder.WritTemplateFile(dialog.FileName, isForUpdate, Global.CurrentUser);
            }
            catch (Exception ex)
            {
                CommonHelper.Logger.LogException(ex);
                DialogMessageBox.Show(ex.Message);
            }
        }

        private void OnConfirm(object win)
        {
            // The extension is lowered before comparing, so "DATA.CSV" passes; an empty path, any
            // other extension or a missing file stops here.
            if (string.IsNullOrEmpty(FilePath) || Path.GetExtension(FilePath).ToLower() != ".csv" || !File.Exists(FilePath))
            {
                DialogMessageBox.Show("非法的文件路径！");
                return;
            }
            // Integer division measures whole megabytes, so a fraction is dropped: 420,000,000
            // bytes gives 410156 KB and then 400 MB, which passes, while 401 × 1,048,576 bytes
            // gives 401 and is refused.
            if (new FileInfo(FilePath).Length / 1024 / 1024 > 400)
            {
                DialogMessageBox.Show("文件超过400M了！");
                return;
            }
            // GetDirectoryName strips BaseDirectory's trailing separator, so the results go in an
            // ImportResult folder beside the executable.
            var directory = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory) + "/ImportResult";
            var resultFilePath = directory + "/导入数据_" + CommonHelper.GetRamCode() + ".csv";
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            int fileRowCount;
            try
            {
                // The line count sets the progress bar's maximum; if counting fails, the import
                // stops before the result file is opened.
                fileRowCount = CommonHelper.GetFileRowCount(FilePath);
            }
            catch (Exception ex)
            {
                DialogMessageBox.Show(ex.Message);
                return;
            }
            // These stay 0 when Import throws, so ImportResult then reports no successes and no
            // failures for that run.
            int successCount = 0;
            int errorCount = 0;
            var progressBar = new CommonProgressBar(fileRowCount, true, "正在导入中...");
            progressBar.BeginProcess(() =>
            {
                try
                {
                    // The row callback raises progressBar.Value once per data record read, which
                    // is what the malformed-line message below relies on.
                    var counts = Import(resultFilePath, () => progressBar.Value++);
                    successCount = counts.Item1;
                    errorCount = counts.Item2;
                }
                catch (MalformedLineException ex)
                {
                    CommonHelper.Logger.LogException(ex);
                    DialogMessageBox.Show(string.Format("导入失败！第{0}行只有半角双引号开头没有半角双引号结尾。这是错误的csv格式，请重新编辑或导出后再上传。", progressBar.Value + 1), "提示信息");
                }
                catch (Exception ex)
                {
                    CommonHelper.Logger.LogException(ex);
                    DialogMessageBox.Show("导入失败：" + ex.Message, "提示信息");
                }
            }, true);
            ((Window)win).Close();
            progressBar.ShowDialog();
            ImportResult.Show(fileRowCount, successCount, errorCount, resultFilePath);
        }

        /// <summary>
        /// Reads FilePath (GBK, as the template is written) and saves each row in one unit of work,
        /// committed when every row is read; writes each row with its outcome to resultFilePath.
        /// rowStep runs once per line read. Returns the numbers of rows saved and refused.
        /// </summary>
        public Tuple<int, int> Import(string resultFilePath, Action rowStep)
        {
            int successCount = 0;
            int errorCount = 0;
            // The saver's changes are copied out only after Commit, so the event below is never
            // raised for work that was not committed.
            var modifyList = new List<MaterialUpdateModel>();
            var notifyType = MaterialNotifyType.None;
            // Baidu rows name their regions; BaiduImportModel resolves them against the areas.
            if (SelectImportType == ImportType.Baidu && AdModel.AreaCaches == null)
            {
                using (var areaRepository = DBContext.GetRepository<IAreaRepository>())
                {
                    AdModel.AreaCaches = areaRepository.FindItems().ToList();
                }
            }
            // The result file is overwritten (append is false) and written in GBK, matching the
            // encoding the input is read with.
            using (var sw = new StreamWriter(resultFilePath, false, Encoding.GetEncoding("GBK")))
            using (var parser = new TextFieldParser(FilePath, Encoding.GetEncoding("GBK")))
            {
                // Quoted fields may contain commas; a quote that is opened and never closed makes
                // ReadFields throw MalformedLineException, which OnConfirm reports.
                parser.HasFieldsEnclosedInQuotes = true;
                parser.SetDelimiters(new string[] { "," });
                var titles = parser.ReadFields();
                if (titles == null)
                {
                    // An empty input returns (0, 0) and leaves a result file that was created but
                    // holds nothing.
                    return new Tuple<int, int>(0, 0);
                }
                var resultTitles = titles.ToList();
                // A file that already has the 导入结果 column, such as a re-uploaded result file,
                // keeps that single column instead of gaining a second one.
                if (!resultTitles.Contains("导入结果"))
                {
                    resultTitles.Add("导入结果");
                }
                sw.WriteLine(resultTitles.Join(","));
                // Every row is saved through this one unit of work, so rows saved earlier are
                // visible to the RowSaver lookups made by later rows.
                using (var unitOfWork = DBContext.CreateUnitOfWork(false))
                {
                    var saver = new RowSaver(unitOfWork, Global.CurrentUser.UserId);
                    while (!parser.EndOfData)
                    {
                        // Progress advances before blank rows are skipped, so every record read
                        // counts toward the bar.
                        rowStep();
                        var readFields = parser.ReadFields();
                        // A row is skipped only when its joined text is blank. A single empty
                        // field joins to "" and is skipped without being counted or echoed, while
                        // two empty fields join to "," and go on to be parsed.
                        if (readFields == null || readFields.Length == 0 || string.IsNullOrWhiteSpace(readFields.Join(",")))
                        {
                            continue;
                        }
                        var model = SelectImportType == ImportType.Baidu ? BaiduImportModel.FromCsvRow(titles, readFields) : FromTemplateRow(titles, readFields);
                        // A null model means the type cell was not recognised. The Update mode
                        // routes rows to saver.Update, and both the Add and Baidu modes route them
                        // to saver.Insert.
                        var error = model == null ? "物料类型错误" : SelectImportType == ImportType.Update ? saver.Update(model) : saver.Insert(model);
                        if (error != null)
                        {
                            errorCount++;
                            // A refused row is still echoed with its cells and the error text; it
                            // does not stop the loop or undo the rows already saved.
                            sw.WriteLine(CommonHelper.FormatResult(resultTitles, readFields, "导入失败！" + error));
                            continue;
                        }
                        successCount++;
                        sw.WriteLine(CommonHelper.FormatResult(resultTitles, readFields, "导入成功！"));
                    }
                    // Commit runs once, after the last record; if an exception escapes the loop,
                    // Commit is never reached.
                    unitOfWork.Commit();
                    modifyList = saver.Changes;
                    notifyType = saver.NotifyType;
                }
            }
            if (modifyList.Count > 0)
            {
                // RefreshUI is added to the union of the kinds saved, and the event fires only
                // when at least one item was inserted or updated.
                _ea.GetEvent<MaterialItemsSourceChangedEvent>().Publish(new MaterialItemsSourceChangedParameter(notifyType | MaterialNotifyType.RefreshUI, modifyList));
            }
            return new Tuple<int, int>(successCount, errorCount);
        }

        /// <summary>
        /// One row of the client's template (the columns ImportTemplateBuilder writes, the same
        /// titles the export uses); null when its 物料类型 is none of the four.
        /// </summary>
        private static AdModel FromTemplateRow(string[] titles, string[] fields)
        {
            var mapData = new Dictionary<string, string>();
            for (int i = 0; i < titles.Length; i++)
            {
                // Blank titles are ignored, and for a repeated title the first column wins; a row
                // shorter than the header leaves its missing columns null.
                if (!string.IsNullOrWhiteSpace(titles[i]) && !mapData.ContainsKey(titles[i]))
                {
                    // An empty cell reads as null: nothing given, so an update keeps the stored value.
                    var value = fields.Length > i ? fields[i].TrimNull() : null;
                    mapData.Add(titles[i], value == string.Empty ? null : value);
                }
            }
            // The 物料类型 cell must equal one of these four texts exactly; anything else makes the
            // method return null.
            var types = new Dictionary<string, MaterialType>
            {
                { "推广计划", MaterialType.AdPlan }, { "推广组", MaterialType.AdGroup }, { "关键词", MaterialType.Keyword }, { "创意", MaterialType.Creativity }
            };
            var type = AdModel.ProcessStr(mapData, "物料类型");
            if (type == null || !types.ContainsKey(type))
            {
                return null;
            }
            long id;
            var device = AdModel.ProcessStr(mapData, "推广计划投放设备");
            var matchType = AdModel.ProcessStr(mapData, "关键词匹配方式");
            return new AdModel
            {
                AdType = types[type],
                AdPlanID = types[type] == MaterialType.AdPlan && long.TryParse(AdModel.ProcessStr(mapData, "ID"), out id) ? id : 0,
                AdGroupID = types[type] == MaterialType.AdGroup && long.TryParse(AdModel.ProcessStr(mapData, "ID"), out id) ? id : 0,
                AdSearchKeywordsID = types[type] == MaterialType.Keyword && long.TryParse(AdModel.ProcessStr(mapData, "ID"), out id) ? id : 0,
                AdAdvertID = types[type] == MaterialType.Creativity && long.TryParse(AdModel.ProcessStr(mapData, "ID"), out id) ? id : 0,
                AdPlanTitle = AdModel.ProcessStr(mapData, "推广计划名称").TrimSpace(),
                ExpAmt = ToDecimal(AdModel.ProcessStr(mapData, "推广计划预算")),
                Device = device == null ? (int?)null : device == "移动" ? (int)ReleaseDeviceType.Mobile : (int)ReleaseDeviceType.PCAndMobile,
                AdPlanNegativewords = AdModel.ProcessStr(mapData, "推广计划否定关键词"),
                AdPlanExactNegativewords = AdModel.ProcessStr(mapData, "推广计划精确否定关键词"),
                AdPlanStatus = AdModel.ConvertToStatus(AdModel.ProcessStr(mapData, "推广计划启用/暂停")),
                AdPlanMPercent = ToDecimal(AdModel.ProcessStr(mapData, "推广计划移动搜索出价比例")),
                AdGroupTitle = AdModel.ProcessStr(mapData, "推广组名称").TrimSpace(),
                AdGroupPrice = ToDecimal(AdModel.ProcessStr(mapData, "推广组出价")),
                AdGroupNegativewords = AdModel.ProcessStr(mapData, "推广组否定关键词"),
                AdGroupExactNegativewords = AdModel.ProcessStr(mapData, "推广组精确否定关键词"),
                AdGroupStatus = AdModel.ConvertToStatus(AdModel.ProcessStr(mapData, "推广组启用/暂停")),
                Keyword = AdModel.ProcessStr(mapData, "关键词").TrimSpace(),
                // "精确" and the like are the start of a match type's description.
                MatchType = string.IsNullOrEmpty(matchType) ? (int?)null
                    : Enum.GetValues(typeof(MatchType)).Cast<MatchType>().Where(m => EnumHelper.GetDescription(m).StartsWith(matchType)).Select(m => (int?)m).FirstOrDefault(),
                KeywordPrice = ToDecimal(AdModel.ProcessStr(mapData, "关键词出价")),
                KeywordStatus = AdModel.ConvertToStatus(AdModel.ProcessStr(mapData, "关键词启用/暂停")),
                KeywordUrl = AdModel.ProcessStr(mapData, "关键词链接网址"),
                KeywordMUrl = AdModel.ProcessStr(mapData, "关键词移动链接网址"),
                Caption = AdModel.ProcessStr(mapData, "创意标题").TrimSpace(),
                Description1 = AdModel.ProcessStr(mapData, "创意描述1").TrimSpace(),
                Description2 = AdModel.ProcessStr(mapData, "创意描述2").TrimSpace(),
                AdAdvertStatus = AdModel.ConvertToStatus(AdModel.ProcessStr(mapData, "创意启用/暂停")),
                DisplayUrl = AdModel.ProcessStr(mapData, "创意显示网址"),
                TargetUrl = AdModel.ProcessStr(mapData, "创意链接网址"),
                MDisplayUrl = AdModel.ProcessStr(mapData, "创意移动显示网址"),
                MTargetUrl = AdModel.ProcessStr(mapData, "创意移动链接网址"),
            };
        }

        /// <summary>
        /// Null or unparsable text gives null rather than an error. A budget cell of "abc"
        /// therefore counts as not given, and parsing uses the current culture.
        /// </summary>
        private static decimal? ToDecimal(string text)
        {
            decimal d;
            return decimal.TryParse(text, out d) ? d : (decimal?)null;
        }

        /// <summary>
        /// Saves imported rows through one unit of work: plans found by title, groups by plan and
        /// title (both also among the rows saved before); returns a row's error text, or null.
        /// </summary>
        private class RowSaver
        {
            /// <summary>
            /// Repositories all come from the importer's unit of work, so every insert and update
            /// commits or is dropped together.
            /// </summary>
            private readonly long _userId;
            private readonly IAdPlanRepository _plans;
            private readonly IAdGroupRepository _groups;
            private readonly IAdSearchKeywordsRepository _keywords;
            private readonly IAdAdvertRepository _adverts;

            /// <summary>
            /// Each saved item is recorded with its parent and grandparent local IDs, and
            /// NotifyType accumulates every kind saved.
            /// </summary>
            public List<MaterialUpdateModel> Changes { get; } = new List<MaterialUpdateModel>();
            public MaterialNotifyType NotifyType { get; private set; }

            public RowSaver(IUnitOfWork unitOfWork, long userId)
            {
                _userId = userId;
                _plans = unitOfWork.GetRepository<IAdPlanRepository>();
                _groups = unitOfWork.GetRepository<IAdGroupRepository>();
                _keywords = unitOfWork.GetRepository<IAdSearchKeywordsRepository>();
                _adverts = unitOfWork.GetRepository<IAdAdvertRepository>();
            }

            public string Insert(AdModel model)
            {
                // Every row type needs a plan title, because a group, keyword or creative is
                // placed by looking up its plan first.
                if (string.IsNullOrWhiteSpace(model.AdPlanTitle))
                {
                    return "推广计划名称不能为空";
                }
                // The plan is looked up by user and title; for a plan row, a match means the title
                // is taken.
                var plan = _plans.Find(new AdPlan { AdUserID = _userId, Title = model.AdPlanTitle });
                if (model.AdType == MaterialType.AdPlan)
                {
                    if (plan != null)
                    {
                        return "推广计划已存在";
                    }
                    plan = new AdPlan
                    {
                        AdUserID = _userId, Title = model.AdPlanTitle, ExpAmt = model.ExpAmt, Device = model.Device ?? (int)ReleaseDeviceType.PCAndMobile,
                        MPercent = model.AdPlanMPercent, Negativewords = model.AdPlanNegativewords, ExactNegativewords = model.AdPlanExactNegativewords,
                        Status = (int?)model.AdPlanStatus, Region = model.Region, Schedule = model.Schedule,
                    };
                    // Validation records its outcome on the entity itself; any errors become the
                    // row's message and nothing is inserted.
                    AdModel.ValidatePlan(plan, true);
                    if (plan.IsError == true)
                    {
                        return plan.Errors;
                    }
                    // The insert is awaited synchronously because plan.ID is read immediately
                    // afterwards for the change record.
                    _plans.InsertAsync(plan).Wait();
                    Add(MaterialNotifyType.Plan, plan.ID, 0, 0);
                    return null;
                }
                if (plan == null)
                {
                    return "推广计划不存在";
                }
                if (string.IsNullOrWhiteSpace(model.AdGroupTitle))
                {
                    return "推广组名称不能为空";
                }
                // Groups are matched within the plan's local ID, so two plans may each hold a
                // group with the same title.
                var group = _groups.Find(new AdGroupModel { AdUserID = _userId, AdPlanLocalID = plan.ID, Title = model.AdGroupTitle });
                if (model.AdType == MaterialType.AdGroup)
                {
                    if (group != null)
                    {
                        return "推广组已存在";
                    }
                    var newGroup = new AdGroup
                    {
                        AdUserID = _userId, AdPlanLocalID = plan.ID, AdPlanID = plan.AdPlanID, Title = model.AdGroupTitle, Price = model.AdGroupPrice,
                        Negativewords = model.AdGroupNegativewords, ExactNegativewords = model.AdGroupExactNegativewords, Status = (int?)model.AdGroupStatus,
                    };
                    // The new group is validated against its plan's budget.
                    AdModel.ValidateGroup(newGroup, plan.ExpAmt, true);
                    if (newGroup.IsError == true)
                    {
                        return newGroup.Errors;
                    }
                    _groups.Insert(newGroup);
                    Add(MaterialNotifyType.Group, newGroup.ID, plan.ID, 0);
                    return null;
                }
                if (group == null)
                {
                    return "推广组不存在";
                }
                if (model.AdType == MaterialType.Keyword)
                {
                    var keyword = new AdSearchKeywords
                    {
                        AdUserID = _userId, AdPlanLocalID = plan.ID, AdPlanID = plan.AdPlanID, AdGroupLocalID = group.ID, AdGroupID = group.AdGroupID,
                        Keyword = model.Keyword, MatchType = model.MatchType, Price = model.KeywordPrice, Url = model.KeywordUrl, MUrl = model.KeywordMUrl,
                        Status = (int?)model.KeywordStatus,
                    };
                    // Keywords are checked against both the plan's budget and its device setting.
                    AdModel.ValidateKeywords(keyword, plan.ExpAmt, plan.Device, true);
                    if (keyword.IsError == true)
                    {
                        return keyword.Errors;
                    }
                    _keywords.Insert(keyword);
                    Add(MaterialNotifyType.Keyword, keyword.ID, group.ID, plan.ID);
                    return null;
                }
                // A creative row needs only Description1 here before it is inserted.
                if (string.IsNullOrWhiteSpace(model.Description1))
                {
                    return "创意描述1不能为空";
                }
                var advert = new AdAdvert
                {
                    AdUserID = _userId, AdPlanLocalID = plan.ID, AdPlanID = plan.AdPlanID, AdGroupLocalID = group.ID, AdGroupID = group.AdGroupID,
                    Caption = model.Caption, Description1 = model.Description1, Description2 = model.Description2, DisplayUrl = model.DisplayUrl,
                    TargetUrl = model.TargetUrl, MDisplayUrl = model.MDisplayUrl, MTargetUrl = model.MTargetUrl, Status = (int?)model.AdAdvertStatus,
                };
                _adverts.Insert(advert);
                // For keywords and creatives the parent is the group and the upper parent is the
                // plan; a group records the plan as its parent and 0 as the upper parent.
                Add(MaterialNotifyType.Idea, advert.ID, group.ID, plan.ID);
                return null;
            }

            /// <summary>
            /// Writes a row's filled cells onto the plan, group, keyword or creative with the row's ID
            /// (an empty cell keeps the stored value); a downloaded item becomes modified.
            /// </summary>
            public string Update(AdModel model)
            {
                // FromTemplateRow leaves all four IDs at 0 when the ID cell is blank or not a
                // number, so such a row is refused here.
                if (model.AdPlanID == 0 && model.AdGroupID == 0 && model.AdSearchKeywordsID == 0 && model.AdAdvertID == 0)
                {
                    return "ID不能为空";
                }
                if (model.AdType == MaterialType.AdPlan)
                {
                    // Lookups use the row's ID together with the current user, so an ID belonging
                    // to another account is not found.
                    var plan = _plans.Find(new AdPlan { AdUserID = _userId, AdPlanID = model.AdPlanID });
                    if (plan == null)
                    {
                        return "推广计划不存在";
                    }
                    // Each ?? keeps the stored value for a cell that was empty; the plan is
                    // changed in place and written whole with UpdateAsync.
                    plan.Title = model.AdPlanTitle ?? plan.Title;
                    plan.ExpAmt = model.ExpAmt ?? plan.ExpAmt;
                    plan.MPercent = model.AdPlanMPercent ?? plan.MPercent;
                    plan.Negativewords = model.AdPlanNegativewords ?? plan.Negativewords;
                    plan.ExactNegativewords = model.AdPlanExactNegativewords ?? plan.ExactNegativewords;
                    plan.Status = (int?)model.AdPlanStatus ?? plan.Status;
                    plan.LocalStatus = Modified(plan.LocalStatus);
                    AdModel.ValidatePlan(plan, false);
                    if (plan.IsError == true)
                    {
                        return plan.Errors;
                    }
                    _plans.UpdateAsync(plan).Wait();
                    Add(MaterialNotifyType.Plan, plan.ID, 0, 0, MaterialOperateType.Modify);
                    return null;
                }
                if (model.AdType == MaterialType.AdGroup)
                {
                    var group = _groups.Find(new AdGroupModel { AdUserID = _userId, AdGroupID = model.AdGroupID });
                    if (group == null)
                    {
                        return "推广组不存在";
                    }
                    // A fresh AdGroup carrying the stored IDs and the merged values goes to
                    // UpdatePart, rather than the AdGroupModel that was found.
                    var entity = new AdGroup
                    {
                        ID = group.ID, AdGroupID = group.AdGroupID, AdUserID = _userId, Title = model.AdGroupTitle ?? group.Title, Price = model.AdGroupPrice ?? group.Price,
                        Negativewords = model.AdGroupNegativewords ?? group.Negativewords, ExactNegativewords = model.AdGroupExactNegativewords ?? group.ExactNegativewords,
                        Status = (int?)(model.AdGroupStatus ?? group.Status), LocalStatus = Modified((int?)group.LocalStatus),
                    };
                    // The plan budget comes from the found group model, because the update row
                    // does not name a plan.
                    AdModel.ValidateGroup(entity, group.AdPlanExpAmt, false);
                    if (entity.IsError == true)
                    {
                        return entity.Errors;
                    }
                    _groups.UpdatePart(entity);
                    Add(MaterialNotifyType.Group, entity.ID, group.AdPlanLocalID, 0, MaterialOperateType.Modify);
                    return null;
                }
                if (model.AdType == MaterialType.Keyword)
                {
                    var keyword = _keywords.Find(new AdSearchKeywordsModel { AdUserID = _userId, AdSearchKeywordsID = model.AdSearchKeywordsID });
                    if (keyword == null)
                    {
                        return "关键词不存在";
                    }
                    var entity = new AdSearchKeywords
                    {
                        ID = keyword.ID, AdSearchKeywordsID = keyword.AdSearchKeywordsID, AdUserID = _userId, Keyword = model.Keyword ?? keyword.Keyword,
                        MatchType = model.MatchType ?? (int?)keyword.MatchType, Price = model.KeywordPrice ?? keyword.Price, Url = model.KeywordUrl ?? keyword.Url,
                        MUrl = model.KeywordMUrl ?? keyword.MUrl, Status = (int?)(model.KeywordStatus ?? keyword.Status), LocalStatus = Modified((int?)keyword.LocalStatus),
                    };
                    // The plan budget and device used for validation are read from the found
                    // keyword model.
                    AdModel.ValidateKeywords(entity, keyword.AdPlanExpAmt, (int?)keyword.AdPlanDevice);
                    if (entity.IsError == true)
                    {
                        return entity.Errors;
                    }
                    _keywords.UpdatePart(entity);
                    Add(MaterialNotifyType.Keyword, entity.ID, keyword.AdGroupLocalID, keyword.AdPlanLocalID, MaterialOperateType.Modify);
                    return null;
                }
                var idea = _adverts.Find(new AdIdeaModel { AdUserID = _userId, AdAdvertID = model.AdAdvertID });
                if (idea == null)
                {
                    return "创意不存在";
                }
                var advert = new AdAdvert
                {
                    ID = idea.ID, AdAdvertID = idea.AdAdvertID, AdUserID = _userId, Caption = model.Caption, Description1 = model.Description1,
                    Description2 = model.Description2, DisplayUrl = model.DisplayUrl, TargetUrl = model.TargetUrl, MDisplayUrl = model.MDisplayUrl,
                    MTargetUrl = model.MTargetUrl, Status = (int?)model.AdAdvertStatus, LocalStatus = Modified((int?)idea.LocalStatus),
                };
                _adverts.UpdatePart(advert);
                Add(MaterialNotifyType.Idea, advert.ID, idea.AdGroupLocalID, idea.AdPlanLocalID, MaterialOperateType.Modify);
                return null;
            }

            /// <summary>
            /// A downloaded item (local state default) becomes modified; a new one stays new.
            /// </summary>
            private static int? Modified(int? localStatus)
            {
                // An item whose state is null or Default becomes Modify; any other state, such as
                // one still waiting to be inserted, is returned unchanged.
                return localStatus == null || localStatus == (int)LocalOperateState.Default ? (int)LocalOperateState.Modify : localStatus;
            }

            /// <summary>
            /// Operations default to Insert; Update passes Modify explicitly.
            /// </summary>
            private void Add(MaterialNotifyType type, long id, long parentId, long upperParentId, MaterialOperateType operate = MaterialOperateType.Insert)
            {
                NotifyType |= type;
                Changes.Add(new MaterialUpdateModel { MaterialType = type, MaterialID = id, DirectParentID = parentId, UpperParentID = upperParentId, MaterialOperate = operate });
            }
        }
    }
}
