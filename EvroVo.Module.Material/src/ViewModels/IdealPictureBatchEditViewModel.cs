/*
 * Drives a dialog that edits the pictures bound to ad groups in bulk. It can replace one picture
 * with new ones, unbind one picture, or unbind all pictures, either for the given groups or for
 * all groups of the current user. New pictures come from a nested picture-add dialog opened by the
 * gallery or local-file commands, whose view model and clipped pictures are kept for later upload.
 * Confirm makes Close validate the chosen mode and inputs, then await ProcessCore. ProcessCore
 * rewrites each group's picture JSON on a background task, writes the changed groups through one
 * bulk updater and one commit, and publishes a change event. Busy, message and progress properties
 * are set from that task for binding, and the dialog stays open when validation or processing
 * reports a message.
 */
using Prism.Commands;
using Prism.Mvvm;
using Newtonsoft.Json;
using EvroVo.Common.Commands;
using EvroVo.Common.Interfaces;
using EvroVo.Common.Utils;
using EvroVo.Controls;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Events;
using EvroVo.Domain.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using AutoMapper;
using System.Windows.Controls;
using System.ComponentModel.DataAnnotations;

namespace EvroVo.Module.Material.ViewModels
{
    public class IdealPictureBatchEditViewModel : BindableBase
    {
        private long? _SourcePicId;
        private IdealPictureAddViewModel _IdealPictureAddVM;
        /// <summary>
        /// Group IDs the edit is limited to when IsApplyOnLimitedGroup is true; they are also
        /// passed, trimmed to 100, to the picture-add dialog.
        /// </summary>
        private List<long> targertGroupIds;

        private bool isApplyOnLimitedGroup = true;
        public bool IsApplyOnLimitedGroup
        {
            get => isApplyOnLimitedGroup;
            set
            {
                // The three description texts depend on this flag, so their change notifications
                // are raised too; without them, bound descriptions would keep showing the old
                // scope.
                SetProperty(ref isApplyOnLimitedGroup, value);
                RaisePropertyChanged(nameof(ReplaceTargertTypeDesc));
                RaisePropertyChanged(nameof(UnBindTargertTypeDesc));
                RaisePropertyChanged(nameof(UnBindAllTypeDesc));
            }
        }

        /// <summary>
        /// Stays None until the user picks a mode, and Close rejects confirmation in that state.
        /// </summary>
        private PicBatchEditType editType = PicBatchEditType.None;

        public PicBatchEditType EditType
        {
            get { return editType; }
            set { SetProperty(ref editType, value); }
        }

        private IEnumerable<AdCorpPictureModel> targertPictures;

        public IEnumerable<AdCorpPictureModel> TargertPictures
        {
            get { return targertPictures; }
            set { SetProperty(ref targertPictures, value); }
        }

        public string ReplaceTargertTypeDesc => IsApplyOnLimitedGroup ? "在创意配图中选中需要操作的一张图片，使用新图片替换选定推广组的该图片" : "在创意配图中选中需要操作的一张图片，使用新图片替换全部推广组的该图片";
        public string UnBindTargertTypeDesc => IsApplyOnLimitedGroup ? "在创意配图中选中需要操作的一张图片，对选定推广组解绑该图片" : "在创意配图中选中需要操作的一张图片，对全部推广组解绑该图片";
        public string UnBindAllTypeDesc => IsApplyOnLimitedGroup ? "对选定推广组解绑全部图片" : "对全部推广组解绑全部图片";
        /// <summary>
        /// Set by Close just before the window is closed: Confirm after a confirmed run that
        /// returned no error message, Cancel for cancel.
        /// </summary>
        public DialogExitMode ExitMode = DialogExitMode.Cancel;

        private bool isBusy = false;
        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }

        private string busyIndicateMsg;
        public string BusyIndicateMsg
        {
            get { return busyIndicateMsg; }
            set { SetProperty(ref busyIndicateMsg, value); }
        }

        /// <summary>
        /// Fraction of groups already handled, set once per group during processing; see the worked
        /// values in the loop.
        /// </summary>
        private double indicateProgressValue;
        public double IndicateProgressValue
        {
            get { return indicateProgressValue; }
            set { SetProperty(ref indicateProgressValue, value); }
        }

        public IAsyncCommand ConfirmCmd { get; set; }
        public ICommand CancelCmd { get; set; }
        public ICommand LoadLocalPicturesCmd { get; set; }
        public ICommand ScanGalleryCmd { get; set; }

        public IdealPictureBatchEditViewModel(long? pictureId, List<long> targertGroupIds)
        {
            _SourcePicId = pictureId;
            this.targertGroupIds = targertGroupIds;
            // Confirm and Cancel both route to Close with the command parameter, which is closed
            // if it is a Window; only confirm validates and processes.
            ConfirmCmd = AsyncCommand.Create<object>((taoken, o) => Close(o, true));
            CancelCmd = new DelegateCommand<object>((o) => Close(o));
            ScanGalleryCmd = new DelegateCommand(ScanGallery);
            LoadLocalPicturesCmd = new DelegateCommand(LoadLocalPictures);
        }

        /// <summary>
        /// Returns null for null or empty input. Otherwise it asks the group repository for the
        /// online IDs of at most the first 100 local IDs; for example, with 250 IDs only positions
        /// 0 to 99 are looked up.
        /// </summary>
        private IEnumerable<long> GetGroupOnlineIds(List<long> localGids)
        {
            IEnumerable<long> groups = null;
            if (localGids != null && localGids.Count > 0)
            {
                var locals = localGids.GetRange(0, localGids.Count > 100 ? 100 : localGids.Count);
                groups = DBContext.GetRepository<IAdGroupRepository>().FindOnlineIds(locals);
            }
            return groups;
        }

        /// <summary>
        /// Lets the user pick local files. If any were picked and Global.Auth() passes, it opens
        /// the picture-add dialog modally, preloaded with them. The dialog's view model is stored
        /// so ProcessCore can later upload its pictures, and TargertPictures is replaced only when
        /// that dialog exits with Confirm.
        /// </summary>
        private void LoadLocalPictures()
        {
            var selectedFiles = PicAddViewModel.LoadLocalPictures(ClipScaleOptions.PCAndMobileClipScale, 10, true);
            if (selectedFiles != null && selectedFiles.Count > 0 && Global.Auth())
            {
                var onlineGids = GetGroupOnlineIds(targertGroupIds);
                _IdealPictureAddVM = new IdealPictureAddViewModel(null, null, onlineGids, true, selectedFiles);

                ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.IdeaPictureAdd, _IdealPictureAddVM);

                if (_IdealPictureAddVM.ExitMode == DialogExitMode.Confirm)
                {
                    TargertPictures = _IdealPictureAddVM.ClipedPictures;
                }
            }
        }

        /// <summary>
        /// Same flow as LoadLocalPictures, but without preselected files and with the add dialog
        /// opened on tab index 2.
        /// </summary>
        private void ScanGallery()
        {
            if (Global.Auth())
            {
                var onlineGids = GetGroupOnlineIds(targertGroupIds);
                _IdealPictureAddVM = new IdealPictureAddViewModel(null, null, onlineGids, true, null);

                _IdealPictureAddVM.SelectedTabIndex = 2;//图库
                ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.IdeaPictureAdd, _IdealPictureAddVM);

                if (_IdealPictureAddVM.ExitMode == DialogExitMode.Confirm)
                {
                    TargertPictures = _IdealPictureAddVM.ClipedPictures;
                }
            }
        }

        /// <summary>
        /// Runs the whole edit in a task started by Task.Factory.StartNew and returns (success,
        /// error message). Success is set only when the body reaches its end. An exception inside
        /// the handled block is logged, published as a PV exception event on the UI dispatcher, and
        /// returned as the message.
        /// </summary>
        private Task<Tuple<bool, string>> ProcessCore()
        {
            return Task.Factory.StartNew<Tuple<bool, string>>(() =>
            {
                bool isOperateSuccess = false;
                string errorMsg = null;

                var pictureRepo = DBContext.GetRepository<IPictureRepository>();
                // Loaded before the error-handled block, because its Md5Key is needed to find
                // every matching picture ID.
                Picture sourcePicture = _SourcePicId.HasValue ? pictureRepo.GetItemByKey(new Picture { ID = _SourcePicId.Value }) : null;

                AspectF.Define.ErrorHandle(error =>
                {
                    IsBusy = false;
                    CommonHelper.Logger.LogException(error);
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Global.EventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.Exception, 1, error));
                    });
                    errorMsg = error.Message;
                }).Do(() =>
                {
                    // Replacing requires Global.Auth(). When it fails, the body returns before any
                    // change, leaving success false and no error message.
                    if (EditType == PicBatchEditType.ReplaceTargert && !Global.Auth())
                    {
                        return;
                    }

                    IsBusy = true;
                    BusyIndicateMsg = "正在处理...";


                    // Uploads and tag-processes the pictures chosen in the last add dialog before
                    // they are bound to groups; nothing happens here when no add dialog was
                    // opened.
                    _IdealPictureAddVM?.ProcessTagEditAndUploadPicture(TargertPictures);

                    var notifyEvents = new List<MaterialUpdateModel>();
                    // Matching by MD5 gathers every picture ID with the same content as the
                    // source, so copies stored under other IDs are replaced or unbound too. The
                    // value is null without a source picture, which Close only allows for
                    // UnBindAll, the one mode that never reads it.
                    var sourceIds = _SourcePicId.HasValue ? pictureRepo.GetPicIDsByMd5(sourcePicture.Md5Key) : null;
                    using (var unitOfWork = DBContext.CreateUnitOfWork())
                    using (var adGroupRepo = unitOfWork.GetRepository<IAdGroupRepository>())
                    {
                        // Only these columns are written for each group handed to the updater, and
                        // nothing is committed until Commit after the loop.
                        using (var bulkUpdater = adGroupRepo.GetBulkUpdater(new[] { "Picture", nameof(AdGroup.PictureStatus), nameof(AdGroup.PicAmount), nameof(AdGroup.PicStatusCode), nameof(AdGroup.IsError), nameof(AdGroup.Errors), nameof(AdGroup.LocalUpdateTime) }))
                        {
                            IEnumerable<AdGroupModel> groupDSModels;
                            // Unlimited scope loads every group of the current user; limited scope
                            // loads only the selected IDs.
                            if (!IsApplyOnLimitedGroup)
                            {
                                groupDSModels = adGroupRepo.FindItems(new AdModel { AdUserID = Global.CurrentUser.UserId }, System.Threading.CancellationToken.None);
                            }
                            else
                            {
                                groupDSModels = adGroupRepo.FindItemsByIds(targertGroupIds, false, false);
                            }

                            bool hasUpdateCreativeWithPcAdapter = TargertPictures != null && TargertPictures.Any(b => b.Type == PicType.PC);
                            double progressCounter = 0.0;
                            bool isReplaceMarkFuncGroup = false;
                            int tagertAmount = groupDSModels.Count();
                            foreach (var group in groupDSModels)
                            {
                                isReplaceMarkFuncGroup = false;
                                // Post-increment makes the value the share of groups done before
                                // this one: with 4 groups it goes 0, 0.25, 0.5, 0.75 and never
                                // reaches 1. With no groups the loop body never runs, so there is
                                // no division by zero.
                                IndicateProgressValue = progressCounter++ / tagertAmount;

                                // When replacing with at least one PC picture, groups whose plan
                                // targets mobile devices are skipped entirely and keep their
                                // pictures.
                                if (!(EditType == PicBatchEditType.ReplaceTargert && hasUpdateCreativeWithPcAdapter && group.AdPlanDevice == ReleaseDeviceType.Mobile))
                                {
                                    // An empty Picture value starts from an empty binding list
                                    // instead of being deserialized.
                                    var picGroupModel = string.IsNullOrEmpty(group.Picture) ? new AdPictureGroupBindDataSourceModel() : JsonConvert.DeserializeObject<AdPictureGroupBindDataSourceModel>(group.Picture);
                                    if (EditType == PicBatchEditType.ReplaceTargert || EditType == PicBatchEditType.UnBindTargert)
                                    {
                                        var sourceImgItems = picGroupModel.Where(b => sourceIds.Contains(b.PicID));
                                        if (sourceImgItems != null)
                                        {
                                            // Replacing later adds new pictures only to groups
                                            // that actually held the source picture.
                                            isReplaceMarkFuncGroup = sourceImgItems.Count() > 0;
                                            // The Where query is lazy and is re-evaluated by Count
                                            // and ElementAt, so walking from the end keeps index i
                                            // valid after Remove shrinks the filtered set. Locally
                                            // created items (NewCreate) are dropped outright,
                                            // Valid ones are marked Delete, and other states are
                                            // left as they are.
                                            for (int i = sourceImgItems.Count() - 1; i >= 0; i--)
                                            {
                                                var sourceImg = sourceImgItems.ElementAt(i);
                                                if (sourceImg.Status == PicState.NewCreate)
                                                {
                                                    picGroupModel.Remove(sourceImg);
                                                }
                                                else if (sourceImg.Status == PicState.Valid)
                                                {
                                                    sourceImg.Status = PicState.Delete;
                                                }
                                            }
                                        }
                                    }
                                    else if (EditType == PicBatchEditType.UnBindAll)
                                    {
                                        // Same rule as above applied to every bound picture,
                                        // iterating backward because RemoveAt shifts the later
                                        // indexes.
                                        for (int i = picGroupModel.Count - 1; i >= 0; i--)
                                        {
                                            if (picGroupModel[i].Status == PicState.NewCreate)
                                            {
                                                picGroupModel.RemoveAt(i);
                                            }
                                            else if (picGroupModel[i].Status == PicState.Valid)
                                            {
                                                picGroupModel[i].Status = PicState.Delete;
                                            }
                                        }
                                    }

                                    if (EditType == PicBatchEditType.ReplaceTargert && isReplaceMarkFuncGroup && TargertPictures != null)
                                    {
                                        foreach (var toAddPicture in TargertPictures)
                                        {
                                            // A new picture already bound to the group gets its
                                            // tags refreshed and, if just marked Delete, is
                                            // revived instead of added twice. SingleOrDefault
                                            // throws when the list holds that ID more than once,
                                            // and the error handler returns that as the message.
                                            var sourceImg = picGroupModel.SingleOrDefault(b => b.PicID == toAddPicture.PicID);
                                            if (sourceImg != null)
                                            {
                                                sourceImg.Tags = toAddPicture.Tags;
                                                if (sourceImg.Status == PicState.Delete)
                                                {
                                                    sourceImg.Status = PicState.Valid;
                                                }
                                            }
                                            else
                                            {
                                                // PC pictures are never added to groups whose plan
                                                // targets mobile devices.
                                                if (!(group.AdPlanDevice == ReleaseDeviceType.Mobile && toAddPicture.Type == PicType.PC))
                                                {
                                                    picGroupModel.Add(toAddPicture);
                                                }
                                            }
                                        }
                                    }

                                    var newPicGroup = AdPictureModel.SerializeToGroupBindJson(picGroupModel);
                                    // Groups whose serialized JSON is unchanged are neither
                                    // written nor reported.
                                    if (group.Picture != newPicGroup)
                                    {
                                        group.Picture = newPicGroup;
                                        // The status goes back to Default when the new JSON
                                        // matches PictureBackup under CompareJsonArray, and is
                                        // Modify otherwise.
                                        group.PictureStatus = CommonHelper.CompareJsonArray(group.Picture, group.PictureBackup) ? PictureStatus.Default : PictureStatus.Modify;
                                        // Packs the counts of non-deleted pictures into one number
                                        // as total*10000 + PC*100 + mobile. For example, 3 active
                                        // pictures with 2 PC and 1 mobile give 30000 + 200 + 1 =
                                        // 30201. The fields only stay apart while the PC and
                                        // mobile counts are each below 100.
                                        group.PicAmount = picGroupModel.Count(b => b.Status != PicState.Delete) * 10000 + picGroupModel.Count(b => b.Type == PicType.PC && b.Status != PicState.Delete) * 100 + picGroupModel.Count(b => b.Type == PicType.Mobile && b.Status != PicState.Delete);
                                        group.PicStatusCode = AdPictureGroupBindDataSourceModel.GetPicStatuesCode(picGroupModel);
                                        // The view model is mapped to the AdGroup entity and
                                        // passed through ValidateGroup before it is queued in the
                                        // bulk updater.
                                        var dbModel = Mapper.Map<AdGroup>(group);
                                        AdModel.ValidateGroup(dbModel, group.AdPlanExpAmt, false);
                                        bulkUpdater.Update(dbModel);
                                        notifyEvents.Add(new MaterialUpdateModel { MaterialType = MaterialNotifyType.Group, MaterialOperate = MaterialOperateType.Modify, MaterialID = group.ID });
                                    }
                                }
                            }

                            // One commit covers every queued group; an exception anywhere in the
                            // loop skips it.
                            unitOfWork.Commit();
                        }
                    }

                    if (notifyEvents.Count > 0)
                    {
                        // A single event carries all changed groups so views can refresh. It is
                        // published from the background task, not through the dispatcher.
                        Global.EventAggregator.GetEvent<MaterialItemsSourceChangedEvent>().Publish(new MaterialItemsSourceChangedParameter(MaterialNotifyType.Group, notifyEvents, false));
                    }

                    IsBusy = false;
                    isOperateSuccess = true;
                });
                return new Tuple<bool, string>(isOperateSuccess, errorMsg);
            });
        }

        /// <summary>
        /// On cancel, everything is skipped down to the closing steps. On confirm, the checks run
        /// in order: a mode is chosen; every mode other than UnBindAll has a source picture;
        /// limited scope has groups; and replacing has new pictures, none with the source MD5. The
        /// first failing check shows its message and keeps the dialog open.
        /// </summary>
        private async Task Close(object o, bool isConfirm = false)
        {
            if (isConfirm)
            {
                string message = null;

                if (EditType == PicBatchEditType.None)
                {
                    message = "请选择修改方式";
                }
                else if (EditType != PicBatchEditType.UnBindAll && _SourcePicId == null)
                {
                    message = "请在创意配图中，选中需要操作的一张图片。";
                }
                else
                {
                    if (IsApplyOnLimitedGroup && (targertGroupIds == null || targertGroupIds.Count == 0))
                    {
                        message = "未选定推广组，修改不成功";
                    }
                    else if (EditType == PicBatchEditType.ReplaceTargert)
                    {
                        var sourcePicture = new Picture();
                        if (_SourcePicId != null)
                        {
                            var pictureRepo = DBContext.GetRepository<IPictureRepository>();
                            sourcePicture = pictureRepo.GetItemByKey(new Picture { ID = _SourcePicId.Value });
                        }
                        if (TargertPictures == null || TargertPictures.Count() == 0)
                        {
                            message = "请上传新图片";
                        }
                        else if (TargertPictures.Any(b => b.Md5Key == sourcePicture.Md5Key))
                        {
                            message = "新图片不能与原图片重复";
                        }
                    }
                }
                if (!string.IsNullOrEmpty(message))
                {
                    DialogMessageBox.Show(message, "提示信息", MessageBoxButton.OK, 300);
                    return;
                }
                else
                {
                    if (EditType == PicBatchEditType.UnBindAll)
                    {
                        // UnBindAll asks for confirmation worded by scope, and stops unless the
                        // returned result equals MessageBoxResult.OK.
                        if (DialogMessageBox.Show(IsApplyOnLimitedGroup ? "该操作会解绑选定推广组的全部图片，是否继续？" : "该操作会解绑全部推广组的全部图片，是否继续？", "提示信息", MessageBoxButton.YesNo, 320) != MessageBoxResult.OK)
                        {
                            return;
                        }
                    }
                    // Awaiting keeps the UI thread free while the task runs; a returned error
                    // message is shown and the dialog stays open.
                    var result = await ProcessCore();
                    if (!string.IsNullOrEmpty(result.Item2))
                    {
                        DialogMessageBox.Show(result.Item2, "提示信息", MessageBoxButton.OK, 300);
                        return;
                    }
                }
            }
            // After a cancel or a finished run, forces a garbage collection, records the exit
            // mode, and closes the parameter if it is a Window.
            GC.Collect();
            ExitMode = isConfirm ? DialogExitMode.Confirm : DialogExitMode.Cancel;
            if (o is Window)
            {
                (o as Window).Close();
            }
        }
    }
}
