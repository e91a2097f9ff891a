/*
 * Backs a Prism grid of ad creatives. The constructor subscribes to account, report and
 * material-source events, builds the list of selectable columns, wires the commands and turns the
 * data provider's fetch events into the busy state. The grid selection arrives as row indices in
 * SelectedIdealIndexs, whose setter refreshes every value that depends on the selection. The
 * recommendation commands map those indices to group ids through DataProvider.GroupLocalIds and
 * open a single-choice picker built from the ids that FindOnlineIds returns. They then either set
 * the edit model's caption or write the chosen texts, and sometimes a picture, to each selected
 * row through a progress dialog. After a successful batch picture edit the picture binding map is
 * reloaded and handed to the data provider.
 */
using Dapper;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using EvroVo.Common.Interfaces;
using EvroVo.Common.Utils;
using EvroVo.Controls;
using EvroVo.Controls.Filters;
using EvroVo.Controls.Presentation;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Events;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Dto.Advert;
using EvroVo.Module.Material.Helpers;
using EvroVo.Module.Material.ViewModels.DeliveryManage.Ideas;
using NewLife;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// 创意管理视图模型
    /// </summary>
    public partial class IdeasManageViewModel : BindableBase,
        INevigate,
        IExport
    {
        //启动新的运行查询任务
        private Task innerOperateTask;
        private RequestedDataReportIdentify requestedDataReportIdentify;
        private MaterialLoadIdentify materialLoadIdentify;
        private IEventAggregator _ea;
        /// <summary>
        /// 维度包含过滤指示器
        /// </summary>
        private FilterIndicator innerFilterIndicator;
        private MaterialReportChangeModel materialReportSelectModel;
        private long materialTotalCount;
        private long loadMaterialCount;
        private bool isActive;
        /// <summary>
        /// Plan and group ids passed to the picture repository by BatchPictureEdit when the binding
        /// map is reloaded; both start as null.
        /// </summary>
        private long? _planId = null;
        private long? _groupId = null;
        /// <summary>
        /// Row source of the grid: its Count backs ItemsCount, its GroupLocalIds list is indexed by
        /// the same row indices as SelectedIdealIndexs, and its fetch events drive the busy
        /// indicator.
        /// </summary>
        public IdealDataSourceProvider DataProvider { get; set; } = new IdealDataSourceProvider();
        private IdeaEditModel editModel = new IdeaEditModel();
        /// <summary>
        /// Supplies BindPictureIds, which the recommendation commands hand out round-robin to
        /// selected rows, and performs the batch picture edit.
        /// </summary>
        private IdeaImageEditModel imageEditModel = new IdeaImageEditModel(-1);
        private bool isBusy;
        private string busyIndicateMsg;
        private double indicateProgressValue;
        /// <summary>
        /// Replaced as a whole by BatchPictureEdit and then assigned to DataProvider.PicBindingMap,
        /// so both refer to the same dictionary.
        /// </summary>
        private Dictionary<long, AdPictureGroupBindDataSourceModel> picBindingMap = new Dictionary<long, AdPictureGroupBindDataSourceModel>();
        CancellationTokenSource innerCancellationTokenSource = new CancellationTokenSource();
        private List<ColumnSelectModel> columnSelectSource;
        /// <summary>
        /// Row indices of the current grid selection; every check in this class treats null and an
        /// empty sequence alike as nothing selected.
        /// </summary>
        private IEnumerable<int> selectedIdealIndexs;
        private DelegateCommand addIdeaCmd;
        private ICommand deleteCmd;
        private ICommand restoreCmd;
        private ICommand batchTextEditCmd;
        private DelegateCommand batchAddCmd;
        private DelegateCommand getTitleRecommandCmd;
        private DelegateCommand getDescRecommandCmd;
        private DelegateCommand getRecommandCmd;

        /// <summary>
        /// 构建视图模型 数据加载器 -->
        /// </summary>
        public IdeasManageViewModel(IEventAggregator ea)
        {
            _ea = ea;
            _ea.GetEvent<CurrentUserAccountInfoChangeEvent>().Subscribe(RaiseMedicalOptionChangeIfAccountInfoChange);
            _ea.GetEvent<MaterialReportShowEvent>().Subscribe(OnMaterialReportShowChange);
            // The third argument true keeps a strong reference, so the handler stays subscribed
            // for as long as the aggregator lives; the filter drops null payloads and payloads
            // whose MaterialType flags lack Idea.
            _ea.GetEvent<MaterialItemsSourceChangedEvent>().Subscribe(OnMaterialSourceShowChange, ThreadOption.PublisherThread, true, filter =>
            {
                return filter != null && filter.MaterialType.Has(MaterialNotifyType.Idea);
            });
            // Same event and same filter as above, so one qualifying publish reaches all three
            // handlers, each on the publisher's thread.
            _ea.GetEvent<MaterialItemsSourceChangedEvent>().Subscribe(OnMaterialSourceGroupShowChange, ThreadOption.PublisherThread, true, filter =>
            {
                return filter != null && filter.MaterialType.Has(MaterialNotifyType.Idea);
            });
            _ea.GetEvent<MaterialItemsSourceChangedEvent>().Subscribe(OnMaterialSourcePlanShowChange, ThreadOption.PublisherThread, true, filter =>
            {
                return filter != null && filter.MaterialType.Has(MaterialNotifyType.Idea);
            });
            // The deep-link and medical columns read IsDeepLink and IsMedicalAccount once, here,
            // so their checked and shown state reflects the user present when the view model is
            // built; the modification-time column and the five statistics columns start unchecked,
            // and the statistics ones also get IsShow false.
            ColumnSelectSource = new List<ColumnSelectModel>
            {
                new ColumnSelectModel() {IsChecked=true,ColumnDisplayTitle="创意描述1",ColumnMemberPath="Description1" },
                new ColumnSelectModel() {IsChecked=true,ColumnDisplayTitle="创意描述2",ColumnMemberPath="Description2" },
                new ColumnSelectModel() {IsChecked=true,ColumnDisplayTitle="配图",ColumnMemberPath="PictureAmount" },
                new ColumnSelectModel() {IsChecked=true,ColumnDisplayTitle="图片状态",ColumnMemberPath="PictureAuditStatus" },
                new ColumnSelectModel() {IsChecked=true,ColumnDisplayTitle="链接网址",ColumnMemberPath="TargetUrl" },
                new ColumnSelectModel() {IsChecked=true,ColumnDisplayTitle="显示网址",ColumnMemberPath="DisplayUrl"},
                new ColumnSelectModel() {IsChecked=true,ColumnDisplayTitle="移动链接网址",ColumnMemberPath="MTargetUrl" },
                new ColumnSelectModel() {IsChecked=true,ColumnDisplayTitle="移动显示网址",ColumnMemberPath="MDisplayUrl"},

                new ColumnSelectModel() {IsChecked=IsDeepLink,ColumnDisplayTitle="应用调起网址",ColumnMemberPath="DeepLinkUrl",IsShow=IsDeepLink },
                 new ColumnSelectModel() {IsChecked=true,ColumnDisplayTitle="推广组",ColumnMemberPath="GroupTitle" },
                new ColumnSelectModel() {IsChecked=true,ColumnDisplayTitle="推广计划",ColumnMemberPath="PlanTitle" },
                new ColumnSelectModel() {IsChecked=true,ColumnDisplayTitle="状态",ColumnMemberPath="DisplayStatus" },
                new ColumnSelectModel() {IsChecked=true,ColumnDisplayTitle="移动状态",ColumnMemberPath="MDisplayStatus" },
                new ColumnSelectModel() {IsChecked=IsMedicalAccount,ColumnDisplayTitle="创意偏好",ColumnMemberPath="Attribute",IsShow=IsMedicalAccount },

                new ColumnSelectModel() {IsChecked=true,ColumnDisplayTitle="启用/暂停",ColumnMemberPath="Status" },
                new ColumnSelectModel() {IsChecked=true,ColumnDisplayTitle="投放设备",ColumnMemberPath="Device" },
                new ColumnSelectModel() {IsChecked=false,ColumnDisplayTitle="修改时间",ColumnMemberPath="LocalUpdateTime" },
                new ColumnSelectModel() {IsChecked=false,ColumnDisplayTitle="展示次数",ColumnMemberPath="Views" ,IsShow=false},
                new ColumnSelectModel() {IsChecked=false,ColumnDisplayTitle="点击次数",ColumnMemberPath="Clicks" ,IsShow=false},
                new ColumnSelectModel() {IsChecked=false,ColumnDisplayTitle="点击率",ColumnMemberPath="Ctr",IsShow=false },
                new ColumnSelectModel() {IsChecked=false,ColumnDisplayTitle="平均点击费用",ColumnMemberPath="CPC",IsShow =false},
                new ColumnSelectModel() {IsChecked=false,ColumnDisplayTitle="总费用",ColumnMemberPath="TotalCost",IsShow=false},
            };
            // Runs after the list is complete, so the helper receives every column; assigning a
            // new ColumnSelectSource later only raises change notification and does not register
            // again.
            MaterialDataGridPVHelper.Instance.RegistColumnVisibilityChangedPVCount(MaterialType.Creativity, ColumnSelectSource);

            UploadCmd = new DelegateCommand(OnUpload);
            ExportCmd = new DelegateCommand(OnExport);
            AddIdeaCmd = new DelegateCommand(AddIdea);
            BatchAddCmd = new DelegateCommand(BatchAddIdeas);
            DeleteCmd = new DelegateCommand(DeleteSelectIdeas);
            DeleteReCreateCmd = new DelegateCommand(DeleteAndReCreate);
            RestoreCmd = new DelegateCommand(RestoreSelectIdeas);
            BatchTextEditCmd = new DelegateCommand(OnBatchTextEdit);
            FilterNotofyCmd = new DelegateCommand<object>(FilterNotify);
            // Paste and cut-paste share Paste and differ only in the boolean second argument.
            PasteCmd = new DelegateCommand<object>((data) => Paste(data, false));
            CutPasteCmd = new DelegateCommand<object>((data) => Paste(data, true));
            BatchPictureEditCmd = new DelegateCommand<object>(BatchPictureEdit);
            GetTitleRecommandCmd = new DelegateCommand(OnGetTitleRecommand);
            GetDescRecommandCmd = new DelegateCommand(OnGetDescRecommand);
            GetRecommandCmd = new DelegateCommand(OnGetRecommand);
            // Copy is enabled only while at least one row index is selected; the
            // SelectedIdealIndexs setter raises CanExecuteChanged so the button follows the
            // selection.
            CopyToExcelCmd = new DelegateCommand(CopyToExcel, () =>
            {
                return SelectedIdealIndexs != null && SelectedIdealIndexs.Count() > 0;
            });

            // The message is set before IsBusy so the overlay already has its text when it
            // appears; completion only clears IsBusy and leaves the message in place.
            DataProvider.FetchingData += (s, e) =>
            {
                BusyIndicateMsg = "正在加载数据...";
                IsBusy = true;
            };
            DataProvider.FetchDataComplete += (s, e) =>
            {
                IsBusy = false;
            };
            // Only the EditModel instance created by the field initializer is hooked; assigning
            // another instance through the EditModel setter does not attach this handler.
            EditModel.PropertyEditEvent += OnEditModelPropertyChanged;
        }
        public bool IsBusy { get { return isBusy; } set { SetProperty(ref isBusy, value); } }
        public string BusyIndicateMsg { get { return busyIndicateMsg; } set { SetProperty(ref busyIndicateMsg, value); } }
        public double IndicateProgressValue { get { return indicateProgressValue; } set { SetProperty(ref indicateProgressValue, value); } }
        public bool IsMedicalAccount
        {
            get
            {
                // Read from Global.CurrentUser on every access; false while no user is present.
                return Global.CurrentUser == null ? false : Global.CurrentUser.IsMedical;
            }
        }
        public bool IsDeepLink
        {
            get
            {
                return Global.CurrentUser == null ? false : Global.CurrentUser.IsDeepLink;
            }
        }

        /// <summary>
        /// 是否显示设备筛选
        /// </summary>
        public bool IsShowDeviceFilterAndSort
        {
            get
            {
                // The device filter shows only when a user is present and its PlanDeviceType
                // equals 3; any other value hides it.
                if (Global.CurrentUser == null)
                {
                    return false;
                }

                if (Global.CurrentUser.PlanDeviceType != 3)
                {
                    return false;
                }
                return true;
            }
        }
        public List<ColumnSelectModel> ColumnSelectSource { get => columnSelectSource; set => SetProperty(ref columnSelectSource, value); }
        public bool IsEditEnable
        {
            get
            {
                // Has no backing field, so the SelectedIdealIndexs setter raises its change
                // notification by hand.
                if (SelectedIdealIndexs == null || SelectedIdealIndexs.Count() == 0)
                {
                    return false;
                }
                return true;
            }
        }

        public IdeaEditModel EditModel { get => editModel; set => SetProperty(ref editModel, value); }
        public IdeaImageEditModel ImageEditModel { get => imageEditModel; set => SetProperty(ref imageEditModel, value); }
        public int ItemsCount
        {
            get { return DataProvider.Count; }
            // The setter ignores its value and only raises change notification, so any assignment
            // makes the view re-read DataProvider.Count.
            set { RaisePropertyChanged("ItemsCount"); }
        }

        /// <summary>
        /// Count() enumerates the selection again on each read.
        /// </summary>
        public int SelectItemsCount => SelectedIdealIndexs == null ? 0 : SelectedIdealIndexs.Count();
        /// <summary>
        /// Order: store the indices, refresh the copy command, notify the two derived properties,
        /// then call UpdateEditMode last, when the derived properties already report the new
        /// selection.
        /// </summary>
        public IEnumerable<int> SelectedIdealIndexs { get => selectedIdealIndexs; set { SetProperty(ref selectedIdealIndexs, value); CopyToExcelCmd.RaiseCanExecuteChanged(); RaisePropertyChanged("IsEditEnable"); RaisePropertyChanged("SelectItemsCount"); UpdateEditMode(); } }

        public DelegateCommand<object> PasteCmd { get; set; }
        public DelegateCommand<object> CutPasteCmd { get; set; }
        /// <summary>
        /// These command properties have no change notification, while the three recommendation
        /// commands below go through SetProperty.
        /// </summary>
        public DelegateCommand AddIdeaCmd { get => addIdeaCmd; set => addIdeaCmd = value; }
        public ICommand DeleteCmd { get => deleteCmd; set => deleteCmd = value; }
        public ICommand DeleteReCreateCmd { get; set; }
        public ICommand RestoreCmd { get => restoreCmd; set => restoreCmd = value; }
        public ICommand BatchTextEditCmd { get => batchTextEditCmd; set => batchTextEditCmd = value; }
        public DelegateCommand BatchAddCmd { get => batchAddCmd; set => batchAddCmd = value; }
        public DelegateCommand<object> FilterNotofyCmd { get; set; }
        public ICommand BatchPictureEditCmd { get; set; }

        public DelegateCommand CopyToExcelCmd { get; set; }
        public DelegateCommand GetTitleRecommandCmd { get => getTitleRecommandCmd; set => SetProperty(ref getTitleRecommandCmd, value); }
        public DelegateCommand GetDescRecommandCmd { get => getDescRecommandCmd; set => SetProperty(ref getDescRecommandCmd, value); }
        public DelegateCommand GetRecommandCmd { get => getRecommandCmd; set => SetProperty(ref getRecommandCmd, value); }

        /// <summary>
        /// With nothing selected it opens the general recommendation window in title mode and
        /// stops; otherwise the chosen recommendation's Title only becomes EditModel.Caption, and
        /// no row is written.
        /// </summary>
        private void OnGetTitleRecommand()
        {
            if (SelectedIdealIndexs == null || SelectedIdealIndexs.Count() == 0)
            {
                ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.IdeaRecommand, CreativeRecommendType.Title);
                return;
            }
            // The page-view event is published before the Auth check, so it is counted even when
            // Auth fails and the command stops.
            Global.EventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.CreativeEditGetRecommandTitle));
            if (!Global.Auth())
            {
                return;
            }
            // The HashSet removes repeats and the loop stops at 100 distinct ids; indices not
            // below GroupLocalIds.Count are skipped. Example: 150 selected rows spread over 120
            // groups send the first 100 distinct group ids in selection order, while 150 rows in 3
            // groups send 3 ids.
            var selectGroupIds = new HashSet<long>();
            var groupIdList = DataProvider.GroupLocalIds;
            foreach (var index in SelectedIdealIndexs)
            {
                if (selectGroupIds.Count >= 100)
                {
                    break;
                }

                if (groupIdList.Count > index)
                {
                    selectGroupIds.Add(groupIdList[index]);
                }
            }
            // The picker is built only with the ids FindOnlineIds returns for the collected
            // groups, in single-selection mode.
            var onlineGroupIds = DBContext.GetRepository<IAdGroupRepository>().FindOnlineIds(selectGroupIds.ToList());
            var viewModel = ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.IdeaRecommandTitle, new IdeaRecommandTitleViewModel(DataGridSelectionMode.Single, onlineGroupIds)) as IdeaRecommandTitleViewModel;
            // Cancel, a null selection and an empty selection all end the command with no change;
            // otherwise only the first selected item is used.
            if (viewModel.ExitMode == DialogExitMode.Cancel || viewModel.SelectedItems == null || viewModel.SelectedItems.Count() == 0)
            {
                return;
            }
            var recommand = viewModel.SelectedItems.First() as AdvertRecommand;
            EditModel.Caption = recommand.Title;
        }

        /// <summary>
        /// Same entry steps as the title command, but the chosen Desc1 and Desc2 are written to
        /// every selected row, with a bound picture set instead when the description qualifies.
        /// </summary>
        private void OnGetDescRecommand()
        {
            if (SelectedIdealIndexs == null || SelectedIdealIndexs.Count() == 0)
            {
                ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.IdeaRecommand, CreativeRecommendType.Desc);
                return;
            }
            Global.EventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.CreativeEditGetRecommandDesc));
            if (!Global.Auth())
            {
                return;
            }
            var selectGroupIds = new HashSet<long>();
            var groupIdList = DataProvider.GroupLocalIds;
            foreach (var index in SelectedIdealIndexs)
            {
                if (selectGroupIds.Count >= 100)
                {
                    break;
                }

                if (groupIdList.Count > index)
                {
                    selectGroupIds.Add(groupIdList[index]);
                }
            }
            var onlineGroupIds = DBContext.GetRepository<IAdGroupRepository>().FindOnlineIds(selectGroupIds.ToList());
            var viewModel = ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.IdeaRecommandDesc, new IdeaRecommandDescViewModel(DataGridSelectionMode.Single, onlineGroupIds)) as IdeaRecommandDescViewModel;
            if (viewModel.ExitMode == DialogExitMode.Cancel || viewModel.SelectedItems == null || viewModel.SelectedItems.Count() == 0)
            {
                return;
            }

            var recommand = viewModel.SelectedItems.First() as AdvertRecommand;

            // The progress total is the number of selected rows; the work runs in the lambda given
            // to BeginProcess, and the dialog is shown after it has been started.
            CommonProgressBar progressBar = new CommonProgressBar(SelectedIdealIndexs.Count(), true, "正在处理中...", 0);
            progressBar.BeginProcess(() =>
            {
                // Picture cursor shared by all rows of this run, so successive rows receive
                // successive pictures.
                var idBuff = 0;
                foreach (var index in SelectedIdealIndexs)
                {
                    var desc1 = recommand.Desc1;
                    var desc2 = recommand.Desc2;

                    // True when desc1 is a substring of the literal also used as the picture
                    // column's title; an empty desc1 qualifies too, because IndexOf of an empty
                    // string returns 0.
                    if ("配图".IndexOf(desc1) >= 0)
                    {
                        // Loads the pictures bound to the row's group and sorts them by position
                        // in BindPictureIds; pictures missing from that list get IndexOf -1 and
                        // sort first.
                        var filter = DataProvider.GroupLocalIds[index];
                        var picIds = ImageEditModel.BindPictureIds;
                        var repository = DBContext.GetRepository<IPictureBindRepository>();
                        var target = repository.GetBindPictures(PictureBindType.Group, filter).ToList();
                        target = target.OrderBy(c => picIds.IndexOf(c.PictureId)).ToList();
                        if (picIds.Count > 0 && target.Count > 0)
                        {
                            // Round-robin: with BindPictureIds [p1, p2, p3] the first row reaching
                            // here gets p1, the second p2, the third p3, the fourth p1 again.
                            // idBuff advances only when both lists are non-empty, so rows that
                            // skip this block take no picture.
                            var pic = picIds[(idBuff++) % picIds.Count];
                            // The picture is written only if the group has it bound; then both
                            // descriptions are blanked, so Description1 is written empty and
                            // Description2 is skipped by the empty check below.
                            if (target.FindIndex(c => c.PictureId == pic) >= 0)
                            {
                                desc1 = string.Empty;
                                desc2 = string.Empty;

                                // Params.pi is given the property name and type before each
                                // UpdateMaterialItemPropertyValue call; on failure the value goes
                                // through Params.SetProperty and the item is marked EditFailed.
                                Params.pi = new PropertyInfo()
                                {
                                    Name = "PictureId",
                                    PropertyType = typeof(long),
                                };
                                var cce = progressBar.UpdateMaterialItemPropertyValue(index, pic, MaterialType.Creativity);
                                // A cancel from the dialog or from the result leaves the foreach
                                // and the remaining rows untouched; a plain failure does not stop
                                // the loop.
                                if (progressBar.IsEditCancel || cce.IsCancel)
                                {
                                    break;
                                }

                                if (!cce.IsSuccess)
                                {
                                    Params.SetProperty(pic);
                                    Params.UpdateStatus = UpdateStatus.EditFailed;
                                    progressBar.UpdateCurrentItemInfo(cce.InfoTip,UIPostion.ProgressTip);
                                    // Blocks this worker for three seconds, so the failure tip
                                    // stays on the progress dialog before the next write starts.
                                    Thread.Sleep(3000);
                                }
                            }
                        }
                    }


                    // Description1 is written for every row that gets here, even when empty after
                    // the picture branch.
                    Params.pi = new PropertyInfo()
                    {
                        Name = "Description1",
                        PropertyType = typeof(string),
                    };
                    var descCCE = progressBar.UpdateMaterialItemPropertyValue(index, desc1, MaterialType.Creativity);
                    if (progressBar.IsEditCancel || descCCE.IsCancel)
                    {
                        break;
                    }
                    if (!descCCE.IsSuccess)
                    {
                        Params.SetProperty(desc1);
                        Params.UpdateStatus = UpdateStatus.EditFailed;
                        progressBar.UpdateCurrentItemInfo(descCCE.InfoTip,UIPostion.ProgressTip);
                        Thread.Sleep(3000);
                    }

                    //如果描述2未设置，则跳过
                    if (string.IsNullOrEmpty(desc2))
                    {
                        continue;
                    }

                    Params.pi = new PropertyInfo()
                    {
                        Name = "Description2",
                        PropertyType = typeof(string),
                    };
                    // Reached only with a non-empty desc2, so Description2 keeps its old value on
                    // rows where it is empty or where a picture was set.
                    var desc2Cce = progressBar.UpdateMaterialItemPropertyValue(index, desc2, MaterialType.Creativity);
                    if (progressBar.IsEditCancel || desc2Cce.IsCancel)
                    {
                        break;
                    }
                    if (!desc2Cce.IsSuccess)
                    {
                        Params.SetProperty(desc2);
                        Params.UpdateStatus = UpdateStatus.EditFailed;
                        progressBar.UpdateCurrentItemInfo(desc2Cce.InfoTip,UIPostion.ProgressTip);
                        Thread.Sleep(3000);
                    }
                }
            }, true);
            progressBar.ShowDialog();


        }

        /// <summary>
        /// Like the description command, but each row also gets Caption from Title; per row the
        /// order is the optional picture, then Caption, Description1, and Description2 only when
        /// non-empty.
        /// </summary>
        private void OnGetRecommand()
        {
            if (SelectedIdealIndexs == null || SelectedIdealIndexs.Count() == 0)
            {
                ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.IdeaRecommand, CreativeRecommendType.TitleAndDesc);
                return;
            }
            Global.EventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.CreativeEditGetRecommand));
            if (!Global.Auth())
            {
                return;
            }
            var selectGroupIds = new HashSet<long>();
            var groupIdList = DataProvider.GroupLocalIds;
            foreach (var index in SelectedIdealIndexs)
            {
                if (selectGroupIds.Count >= 100)
                {
                    break;
                }

                if (groupIdList.Count > index)
                {
                    selectGroupIds.Add(groupIdList[index]);
                }
            }
            var onlineGroupIds = DBContext.GetRepository<IAdGroupRepository>().FindOnlineIds(selectGroupIds.ToList());
            // Uses the combined recommendation window with the online group ids, in
            // single-selection mode, the same window type that opens without a selection in
            // title-and-description mode.
            var viewModel = ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.IdeaRecommand, new IdeaRecommandViewModel(DataGridSelectionMode.Single, onlineGroupIds)) as IdeaRecommandViewModel;
            if (viewModel.ExitMode == DialogExitMode.Cancel || viewModel.SelectedItems == null || viewModel.SelectedItems.Count() == 0)
            {
                return;
            }

            var recommand = viewModel.SelectedItems.First() as AdvertRecommand;

            CommonProgressBar progressBar = new CommonProgressBar(SelectedIdealIndexs.Count(), true, "正在处理中...", 0);
            progressBar.BeginProcess(() =>
            {
                var idBuff = 0;
                foreach (var index in SelectedIdealIndexs)
                {
                    // Declared inside the loop, so blanking by the picture branch affects only the
                    // current row and the next row starts again from the recommendation.
                    var caption = recommand.Title;
                    var desc1 = recommand.Desc1;
                    var desc2 = recommand.Desc2;

                    if ("配图".IndexOf(desc1) >= 0)
                    {
                        var filter = DataProvider.GroupLocalIds[index];
                        var picIds = ImageEditModel.BindPictureIds;
                        var repository = DBContext.GetRepository<IPictureBindRepository>();
                        var target = repository.GetBindPictures(PictureBindType.Group, filter).ToList();
                        target = target.OrderBy(c => picIds.IndexOf(c.PictureId)).ToList();
                        if (picIds.Count > 0 && target.Count > 0)
                        {
                            // Same round-robin as in the description command; the cursor is local
                            // to this run, so each new run starts again at the first picture.
                            var pic = picIds[(idBuff++) % picIds.Count];
                            if (target.FindIndex(c => c.PictureId == pic) >= 0)
                            {
                                desc1 = string.Empty;
                                desc2 = string.Empty;

                                Params.pi = new PropertyInfo()
                                {
                                    Name = "PictureId",
                                    PropertyType = typeof(long),
                                };
                                var cce = progressBar.UpdateMaterialItemPropertyValue(index, pic, MaterialType.Creativity);
                                if (progressBar.IsEditCancel || cce.IsCancel)
                                {
                                    break;
                                }

                                if (!cce.IsSuccess)
                                {
                                    Params.SetProperty(pic);
                                    Params.UpdateStatus = UpdateStatus.EditFailed;
                                    progressBar.UpdateCurrentItemInfo(cce.InfoTip,UIPostion.ProgressTip);
                                    Thread.Sleep(3000);
                                }
                            }
                        }
                    }

                    Params.pi = new PropertyInfo()
                    {
                        Name = "Caption",
                        PropertyType = typeof(string),
                    };
                    // The Caption write does not depend on the picture branch, so a row that
                    // receives a picture still gets the recommended title.
                    var captionCCE = progressBar.UpdateMaterialItemPropertyValue(index, caption, MaterialType.Creativity);
                    if (progressBar.IsEditCancel || captionCCE.IsCancel)
                    {
                        break;
                    }
                    if (!captionCCE.IsSuccess)
                    {
                        Params.SetProperty(caption);
                        Params.UpdateStatus = UpdateStatus.EditFailed;
                        progressBar.UpdateCurrentItemInfo(captionCCE.InfoTip,UIPostion.ProgressTip);
                        Thread.Sleep(3000);
                    }
                    Params.pi = new PropertyInfo()
                    {
                        Name = "Description1",
                        PropertyType = typeof(string),
                    };
                    // A cancel here leaves this row with its caption already written and its
                    // descriptions unchanged.
                    var descCCE = progressBar.UpdateMaterialItemPropertyValue(index, desc1, MaterialType.Creativity);
                    if (progressBar.IsEditCancel || descCCE.IsCancel)
                    {
                        break;
                    }
                    if (!descCCE.IsSuccess)
                    {
                        Params.SetProperty(desc1);
                        Params.UpdateStatus = UpdateStatus.EditFailed;
                        progressBar.UpdateCurrentItemInfo(descCCE.InfoTip,UIPostion.ProgressTip);
                        Thread.Sleep(3000);
                    }

                    //如果描述2未设置，则跳过
                    if (string.IsNullOrEmpty(desc2))
                    {
                        continue;
                    }

                    Params.pi = new PropertyInfo()
                    {
                        Name = "Description2",
                        PropertyType = typeof(string),
                    };
                    var desc2Cce = progressBar.UpdateMaterialItemPropertyValue(index, desc2, MaterialType.Creativity);
                    if (progressBar.IsEditCancel || desc2Cce.IsCancel)
                    {
                        break;
                    }
                    if (!desc2Cce.IsSuccess)
                    {
                        Params.SetProperty(desc2);
                        Params.UpdateStatus = UpdateStatus.EditFailed;
                        progressBar.UpdateCurrentItemInfo(desc2Cce.InfoTip,UIPostion.ProgressTip);
                        Thread.Sleep(3000);
                    }
                }
            }, true);
            progressBar.ShowDialog();
        }

        /// <summary>
        /// Logs a page-view event first; the binding map is reloaded only when
        /// ImageEditModel.BatchPictureEdit reports success for the given selection.
        /// </summary>
        private void BatchPictureEdit(object selectItems)
        {
            _ea.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.BatchPictureEdit));
            if (ImageEditModel.BatchPictureEdit(selectItems))
            {
                // The using block disposes the repository once the map has been reloaded and
                // handed over.
                using (var repository = DBContext.GetRepository<IPictureRepository>())
                {
                    // Scoped by the current user's id, or null when no user is present, and by
                    // _planId and _groupId.
                    picBindingMap = repository.FindItems(Global.CurrentUser?.UserId, _planId, _groupId);
                    DataProvider.PicBindingMap = picBindingMap;
                    // The new map is assigned even when null or empty, but rows are refreshed only
                    // when it has entries and the provider holds at least one row.
                    if (picBindingMap != null && picBindingMap.Count > 0 && DataProvider.Count > 0)
                    {
                        DataProvider.Update();
                    }
                }
            }
        }
    }
}
