/*
 * Imports ad creatives of one selected type from a CSV file into the local database and writes a
 * copy of the file with a result column added to each row. A row is matched against the current
 * user's existing items by plan title, group title and device: when a matching item already has
 * data, that item is updated; otherwise, when the plan and group exist, a new item is inserted
 * under that group; any other row fails. It works in two background passes, each behind a modal
 * progress dialog: the first counts the file's rows and the second parses, validates and saves
 * them. After saving, the commands publish one change event listing every inserted or modified
 * item and show a summary with the counts and the result file path.
 */
using NewLife;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Prism.Commands;
using Prism.Events;
using EvroVo.Common.Validation;
using EvroVo.Domain.Models;
using EvroVo.Common.Utils;
using System.IO;
using EvroVo.Domain.Data;
using Microsoft.VisualBasic.FileIO;
using EvroVo.Controls;
using System.Windows;
using EvroVo.Module.Material.Views;
using EvroVo.Domain.Events;
using EvroVo.Domain.Models.Ad.ZenmeNia;
using Newtonsoft.Json;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// 凤舞批量导入视图模型
    /// </summary>
    public class ZenmeNiaImportViewModel : ValidatableBindableBase
    {
        /// <summary>
        /// Used only after a successful import, to publish the list of changed items to other
        /// views.
        /// </summary>
        private IEventAggregator _ea;

        /// <summary>
        /// Defaults to Guide; it chooses both the template resource to download and which existing
        /// items are loaded for matching during import.
        /// </summary>
        private ZenmeNiaType _SelectZenmeNiaType = ZenmeNiaType.Guide;
        public ZenmeNiaType SelectZenmeNiaType
        {
            get { return _SelectZenmeNiaType; }
            set
            {
                _SelectZenmeNiaType = value;
                // Only TemplateName is re-raised, because that label is derived from the selected
                // type.
                RaisePropertyChanged("TemplateName");
            }
        }

        private string _FilePath;
        public string FilePath
        {
            get { return _FilePath; }
            set { _FilePath = value; RaisePropertyChanged("FilePath"); }
        }

        public string TemplateName
        {
            // The selected type's description text followed by a fixed suffix, so it updates
            // whenever SelectZenmeNiaType changes.
            get { return SelectZenmeNiaType.GetDescription() + "模板"; }
        }

        public DelegateCommand SelectFileCmd { get; private set; }
        public DelegateCommand DownloadTemplateCmd { get; private set; }
        public DelegateCommand<object> ConfirmCmd { get; private set; }
        public DelegateCommand<object> CancleCmd { get; set; }

        /// <summary>
        /// Builds the four commands; ConfirmCmd and CancleCmd take the hosting window as their
        /// parameter and cast it to Window.
        /// </summary>
        public ZenmeNiaImportViewModel(IEventAggregator ea)
        {
            _ea = ea;
            SelectFileCmd = new DelegateCommand(OnSelectFile);
            DownloadTemplateCmd = new DelegateCommand(OnDownloadTemplate);
            ConfirmCmd = new DelegateCommand<object>(OnConfirm);
            CancleCmd = new DelegateCommand<object>(OnCancle);
        }

        /// <summary>
        /// 选择文件
        /// </summary>
        private void OnSelectFile()
        {
            // Sets FilePath to whatever the file dialog returns, limited to .csv files; OnConfirm
            // checks the path again before using it.
            this.FilePath = CommonHelper.OpenFileDialog(null, "csv文件(*.csv)| *.csv");
        }

        /// <summary>
        /// 下载模板
        /// </summary>
        private void OnDownloadTemplate()
        {
            // The template name follows the enum member name, and it must match an embedded
            // resource under EvroVo.Shell.Template.ZenmeNia in the entry assembly.
            var fileName = "batch_" + SelectZenmeNiaType.ToString() + "_tmp";
            // For example, with the Guide type this produces the resource name
            // EvroVo.Shell.Template.ZenmeNia.batch_Guide_tmp.csv.
            var path = string.Format("EvroVo.Shell.Template.ZenmeNia.{0}.csv", fileName);
            var dialog = CommonHelper.SaveFileDialog(fileName, null, "csv文件(*.csv)| *.csv");
            // Any result other than OK, such as cancelling, leaves the disk untouched.
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            var fullName = dialog.FileName;
            try
            {
                // GetManifestResourceStream returns null when the entry assembly has no resource
                // with that exact name, which the next check reports to the user.
                var stream = System.Reflection.Assembly.GetEntryAssembly().GetManifestResourceStream(path);
                if (stream == null)
                {
                    DialogMessageBox.Show("模板文件不存在或被删除！");
                    return;
                }
                var buffer = stream.ReadBytes(-1);
                // WriteAllBytes creates the chosen file or overwrites it if it already exists.
                File.WriteAllBytes(fullName, buffer);
            }
            catch (Exception ex)
            {
                // Failures while reading or writing are logged and shown, never rethrown, so the
                // command always returns normally.
                CommonHelper.Logger.LogException(ex);
                DialogMessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 导入
        /// </summary>
        private void OnConfirm(object win)
        {
            // The extension check is case-insensitive, so "data.CSV" is accepted, while a path
            // ending in ".txt" or pointing to a missing file is rejected.
            if (string.IsNullOrEmpty(FilePath) || Path.GetExtension(FilePath).ToLower() != ".csv" || !File.Exists(FilePath))
            {
                DialogMessageBox.Show("非法的文件路径！");
                return;
            }
            var info = new FileInfo(FilePath);
            // Integer division truncates to whole megabytes: a 400.9 MB file gives 400 and is
            // accepted, while 401 MB or more is rejected.
            if (info != null && info.Length / 1024 / 1024 > 400)
            {
                DialogMessageBox.Show("文件超过400M了！");
                return;
            }
            // These counters are captured by the background lambdas and read afterwards for the
            // summary, so they are only meaningful once both dialogs have closed.
            int fileRowCount = 0;
            int successCount = 0;
            int errorCount = 0;

            // Result files go in an ImportResult folder under the application base directory, and
            // the folder is created on first use.
            var directory = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory) + "/ImportResult";
            // The value from GetRamCode is put into the file name so that each import writes its
            // own result file.
            var resultFilePath = directory + "/导入数据_" + CommonHelper.GetRamCode() + ".csv";
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            #region 统计总数
            var workerBar = new IndeterminateProgressBar("正在读取中...");
            var isException = false;
            // First pass: only counts rows, so the second pass can size its progress bar; a
            // failure here shows the message and sets the flag.
            workerBar.BeginProcess(() =>
            {
                try
                {
                    fileRowCount = CommonHelper.GetFileRowCount(FilePath);
                }
                catch (Exception ex)
                {
                    DialogMessageBox.Show(ex.Message);
                    isException = true;
                }
            }, true);
            workerBar.ShowDialog();
            // Checked after ShowDialog returns; a failed count stops the import before any data is
            // read or written.
            if (isException)
            {
                return;
            }
            #endregion

            // The progress maximum is the counted row total, and the second pass adds one for each
            // data row it reads.
            var progressBar = new CommonProgressBar(fileRowCount, true, "正在导入中...");
            progressBar.BeginProcess(() =>
            {
                // Read once and used both to load existing items and to stamp the owner of every
                // newly inserted item.
                var userId = Global.CurrentUser.UserId;
                // Collects one notification per saved row, and the list is published only after
                // the unit of work commits.
                var modifyList = new List<MaterialUpdateModel>();
                // Both the writer and the parser use Encoding.Default, so the result file is
                // written in the same encoding the source file was read with.
                using (StreamWriter sw = new StreamWriter(resultFilePath, false, Encoding.Default))
                {
                    try
                    {
                        using (TextFieldParser parser = new TextFieldParser(FilePath, Encoding.Default))
                        {
                            parser.HasFieldsEnclosedInQuotes = true;//允许有半角双引号
                            parser.SetDelimiters(new string[] { "," });
                            // The first record is the header; null means the file has no records,
                            // and the import then ends with an empty result file and zero counts.
                            var titles = parser.ReadFields();
                            if (titles == null)
                            {
                                return;
                            }
                            var resultTitles = titles.ToList();
                            // The result column is added only when missing, so a result file from
                            // an earlier run can be imported again without getting a second result
                            // column.
                            if(!resultTitles.Contains("导入结果"))
                            {
                                resultTitles.Add("导入结果");
                            }
                            //修改并保存格式
                            var titleLine = resultTitles.Join(",");
                            sw.WriteLine(titleLine);
                            // All inserts and updates go through this unit of work and are
                            // persisted only when Commit is reached; an exception earlier in the
                            // loop skips it.
                            using (var unitOfWork = DBContext.CreateUnitOfWork(false))
                            {                                                                
                                var repository = unitOfWork.GetRepository<IAdZenmeNiaRepository>();
                                List<ZenmeNiaModel> allfindItemList = null;
                                    // Loads every existing item of the selected type for the
                                    // current user once, so each row is matched in memory instead
                                    // of by a separate query.
                                    allfindItemList = repository.FindItemsForImport(userId, SelectZenmeNiaType);
                                // Keyed by plan and group title, for example "P1_G1"; the first
                                // item seen for a group supplies the plan and group IDs when a row
                                // creates a new item.
                                var allItemDictionary = new Dictionary<string, ZenmeNiaModel>();//计划_组------》操作的类型为创建
                                // Keyed by plan, group and device, for example "P1_G1_" followed
                                // by the device value; only items that already have Data are
                                // entered, and only these can be updated.
                                var existDictionary = new Dictionary<string, ZenmeNiaModel>();//计划_组_设备--------》操作的类型为修改
                                if (allfindItemList != null && allfindItemList.Count > 0)
                                {
                                    foreach (var item in allfindItemList)
                                    {
                                        var key = item.AdPlanTitle + "_" + item.AdGroupTitle;
                                        var key1 = string.Format("{0}_{1}", key, item.Device);
                                        // When several items share a key, the first one loaded is
                                        // kept and later ones are ignored for matching.
                                        if (!allItemDictionary.ContainsKey(key))
                                        {
                                            allItemDictionary.Add(key, item);
                                        }
                                        if (!string.IsNullOrEmpty(item.Data)
                                            && !existDictionary.ContainsKey(key1))
                                        {
                                            existDictionary.Add(key1, item);
                                        }
                                    }
                                }

                                var bulkInsert = repository.GetBulkInsertBylocal();
                                // The update only writes these six columns, so other fields of a
                                // matched item keep their stored values.
                                var updateBulk = repository.GetBulkUpdate(new[] { "Data", "Status", "LocalStatus", "IsError", "Errors", "LocalUpdateTime" }, null);
                                while (!parser.EndOfData)
                                {
                                    // Incremented before each record is read, including blank and
                                    // failed rows, so progress follows records read rather than
                                    // records saved.
                                    progressBar.Value++;
                                    var readFields = parser.ReadFields();
                                    // Rows whose fields, joined with commas, are empty or
                                    // whitespace are skipped silently and count as neither success
                                    // nor error.
                                    if (readFields != null && readFields.Length > 0 && !string.IsNullOrWhiteSpace(readFields.Join(",")))
                                    {

                                        // Item1 is the parsed model, or null when the row is
                                        // invalid, and Item2 is the message written into that
                                        // row's result column.
                                        var model = ZenmeNiaImportModel.FromCsvRow(titles, readFields, SelectZenmeNiaType);
                                        if (model.Item1 == null)
                                        {
                                            sw.WriteLine(CommonHelper.FormatResult(resultTitles,readFields,model.Item2));
                                            errorCount++;
                                            continue;
                                        }
                                        var planTitle = model.Item1.AdPlanTitle;
                                        var groupTitle = model.Item1.AdGroupTitle;
                                        var key2 = planTitle + "_" + groupTitle;
                                        var key3 = string.Format("{0}_{1}", key2, model.Item1.Device);
                                        // The update branch is checked first: a row that matches
                                        // an existing item for the same device never reaches the
                                        // create branch, even though its group key also matches.
                                        if (existDictionary.ContainsKey(key3))
                                        {
                                            var firstItem = existDictionary[key3];
                                            //保留同组同类型同设备的验证结果，其余验证状态重置
                                            if (!string.IsNullOrEmpty(firstItem.Errors) && firstItem.Errors.Contains("同一推广组下不能出现两条同类型同设备高级样式"))
                                            {
                                                firstItem.IsError = true;
                                                firstItem.Errors = "同一推广组下不能出现两条同类型同设备高级样式";
                                            }
                                            else
                                            {
                                                firstItem.IsError = false;
                                                firstItem.Errors = "";
                                            }

                                            //商品推荐
                                            if (firstItem.AdType == ZenmeNiaTypeWithoutAll.LaimgSublinks)
                                            {
                                                if (!string.IsNullOrEmpty(firstItem.Data))
                                                {
                                                    var storedItems =
                                                        JsonConvert
                                                            .DeserializeObject
                                                            <ObservableCollection
                                                                <ZenmeNiaLaimgSublinksItemModel>>
                                                                (firstItem.Data);
                                                    var m = model.Item1 as ZenmeNiaModel<ZenmeNiaLaimgSublinksItemModel>;

                                                    // Copies pictures by position up to the shorter
                                                    // list: for example, with 3 stored items and 5
                                                    // imported items, items 0 to 2 take the stored
                                                    // pictures and items 3 and 4 keep what the row gave.
                                                    for (int i = 0, length = storedItems.Count > m.List.Count ? m.List.Count : storedItems.Count; i < length; i++)
                                                    {
                                                        m.List[i].Picture = storedItems[i].Picture;
                                                    }
                                                    firstItem.Data = JsonConvert.SerializeObject(m.List);
                                                    foreach (var item in m.List)
                                                    {
                                                        // The first item without a picture marks the whole
                                                        // item as in error and adds the message once,
                                                        // however many pictures are missing.
                                                        if (string.IsNullOrEmpty(item.Picture))
                                                        {
                                                            firstItem.IsError = true;
                                                            firstItem.Errors = string.IsNullOrEmpty(firstItem.Errors) ? "商品图片不能为空" : firstItem.Errors + ";商品图片不能为空";
                                                            break;
                                                        }
                                                    }


                                                }
                                                else
                                                {
                                                    // When nothing was stored before, the imported data
                                                    // is used as is and no picture check is made.
                                                    firstItem.Data = model.Item1.Data;
                                                }
                                            }
                                            //橱窗推荐
                                            else if (firstItem.AdType == ZenmeNiaTypeWithoutAll.Window)
                                            {
                                                if (!string.IsNullOrEmpty(firstItem.Data))
                                                {
                                                    var storedItems =
                                                        JsonConvert
                                                            .DeserializeObject
                                                            <ObservableCollection
                                                                <ZenmeNiaWindowItemModel>>
                                                                (firstItem.Data);
                                                    var m = model.Item1 as ZenmeNiaModel<ZenmeNiaWindowItemModel>;

                                                    for (int i = 0, length = storedItems.Count > m.List.Count ? m.List.Count : storedItems.Count; i < length; i++)
                                                    {
                                                        m.List[i].Picture = storedItems[i].Picture;
                                                    }
                                                    firstItem.Data = JsonConvert.SerializeObject(m.List);
                                                    foreach (var item in m.List)
                                                    {
                                                        if (string.IsNullOrEmpty(item.Picture))
                                                        {
                                                            firstItem.IsError = true;
                                                            firstItem.Errors = string.IsNullOrEmpty(firstItem.Errors) ? "商品图片不能为空" : firstItem.Errors + ";商品图片不能为空";
                                                            break;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    firstItem.Data = model.Item1.Data;

                                                }
                                            }
                                            else
                                            {
                                                // Other types carry no pictures, so the imported
                                                // data fully replaces the stored data.
                                                firstItem.Data = model.Item1.Data;
                                            }
                                          
                                            firstItem.Status = model.Item1.Status;
                                            firstItem.LocalUpdateTime = model.Item1.LocalUpdateTime;
                                            // Status and update time are copied first, because the
                                            // local status is recomputed from the updated item
                                            // before it is turned into an entity.
                                            firstItem.UpdateLocalStatus();
                                            var entity = firstItem.ToEntity();
                                            updateBulk.Update(entity);
                                            successCount++;
                                            sw.WriteLine(CommonHelper.FormatResult(resultTitles, readFields, "导入成功！"));
                                            // Records the update so other views can refresh this
                                            // item under its group and plan.
                                            modifyList.Add(new MaterialUpdateModel { MaterialType = MaterialNotifyType.ZenmeNia, MaterialID = entity.ID, DirectParentID = entity.AdGroupLocalID, UpperParentID = entity.AdPlanLocalID, MaterialOperate = MaterialOperateType.Modify });
                                        }
                                        else if (allItemDictionary.ContainsKey(key2))
                                        {
                                            var groupItem = allItemDictionary[key2];
                                            // A new item under a plan limited to mobile devices
                                            // must itself target mobile devices, otherwise the row
                                            // fails.
                                            if (groupItem.AdPlanDevice == ReleaseDeviceType.Mobile
                                               && model.Item1.Device != ZenmeNiaDeviceType.Mobile)
                                            {
                                                sw.WriteLine(CommonHelper.FormatResult(resultTitles, readFields, "导入失败！移动计划下仅可创建移动凤舞！"));
                                                errorCount++;
                                                continue;
                                            }
                                            else if (groupItem.AdPlanType == PlanType.DynamicGoodsPlan)
                                            {
                                                sw.WriteLine(CommonHelper.FormatResult(resultTitles, readFields, "导入失败！商品计划只能添加动态凤舞创意！"));
                                                errorCount++;
                                                continue;
                                            }
                                            // The new item takes its group and plan IDs, both
                                            // local and remote, from the existing item found for
                                            // the same plan and group titles.
                                            model.Item1.AdGroupLocalID = groupItem.AdGroupLocalID;
                                            model.Item1.AdGroupID = groupItem.AdGroupID;
                                            model.Item1.AdPlanLocalID = groupItem.AdPlanLocalID;
                                            model.Item1.AdPlanID = groupItem.AdPlanID;
                                            model.Item1.AdUserID = userId;
                                            // Asks the repository whether a matching item already
                                            // exists before inserting; if so, the row fails with
                                            // the duplicate-style message.
                                            var findItem = repository.FindExist(model.Item1);
                                            if (findItem != null)
                                            {
                                                sw.WriteLine(CommonHelper.FormatResult(resultTitles, readFields, "导入失败！同一推广组下不能出现两条同类型同设备高级样式！"));
                                                errorCount++;
                                                continue;
                                            }
                                            //新增商品图片不能为空验证
                                            var entity = model.Item1.ToEntity();
                                            // New window and product items are always saved marked
                                            // as in error with the missing-picture message,
                                            // whatever the row contains, so pictures must be added
                                            // later.
                                            if (model.Item1.AdType == ZenmeNiaTypeWithoutAll.Window || model.Item1.AdType == ZenmeNiaTypeWithoutAll.LaimgSublinks)
                                            {
                                                entity.IsError = true;
                                                entity.Errors = "商品图片不能为空";
                                               
                                            }
                                            bulkInsert.Insert(entity);
                                            successCount++;
                                            sw.WriteLine(CommonHelper.FormatResult(resultTitles, readFields, "导入成功！"));
                                            // Uses the ID of the entity built for the insert, so
                                            // other views can add the new item under its group and
                                            // plan.
                                            modifyList.Add(new MaterialUpdateModel { MaterialType = MaterialNotifyType.ZenmeNia, MaterialID = entity.ID, DirectParentID = entity.AdGroupLocalID, UpperParentID = entity.AdPlanLocalID, MaterialOperate = MaterialOperateType.Insert });
                                        }
                                        else
                                        {
                                            // The plan and group titles in the row match no
                                            // existing item of the selected type for this user.
                                            errorCount++;
                                            sw.WriteLine(CommonHelper.FormatResult(resultTitles, readFields, "导入失败！推广组不存在！"));
                                            continue;
                                        }
                                    }
                                }
                                // Commits all queued inserts and updates together, after every row
                                // has been processed.
                                unitOfWork.Commit();
                                repository.Dispose();
                            }
                            // The change event is sent only when at least one row was saved, as a
                            // single list.
                            if (modifyList.Count > 0)
                            {
                                _ea.GetEvent<MaterialItemsSourceChangedEvent>().Publish(new MaterialItemsSourceChangedParameter(MaterialNotifyType.ZenmeNia, modifyList, false));
                            }
                        }
                    }
                    catch (MalformedLineException ex)
                    {

                        successCount = errorCount = 0;
                        CommonHelper.Logger.LogException(ex);
                        DialogMessageBox.Show(string.Format("导入失败！第{0}行只有半角双引号开头没有半角双引号结尾。这是错误的csv格式，请重新编辑或导出后再上传。", progressBar.Value + 1), "提示信息");
                    }
                    catch (Exception ex)
                    {
                        // Any other failure also resets the counts; the message is shown and
                        // processing stops without reaching Commit.
                        successCount = errorCount = 0;
                        CommonHelper.Logger.LogException(ex);
                        DialogMessageBox.Show("导入失败：" + ex.Message, "提示信息");
                    }
                    finally
                    {
                        //关闭文件
                        sw.Close();
                    }
                }
            }, true);
            //打开导入结果窗口
            ((Window)win).Close();
            // The import window is closed before the progress dialog opens, and the summary is
            // shown only after that dialog returns.
            progressBar.ShowDialog();
            // Shows the counted row total, the success and error counts and the path of the result
            // file.
            ImportResult.Show(fileRowCount, successCount, errorCount, resultFilePath);
        }

        /// <summary>
        /// 取消
        /// </summary>
        private void OnCancle(object win)
        {
            ((Window)win).Close();
        }
    }
}
