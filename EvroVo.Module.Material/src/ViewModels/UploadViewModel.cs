/*
 * Runs a local-to-server upload for the current user. Start sets the busy state and runs Upload on
 * the thread pool. Upload works out which plans to cover, wraps each chosen layer's uploader with
 * a pair of result rows, validates every layer, sets Total, then publishes the layers in a fixed
 * order: account, plan, group, keywords, advert, ZenmeNia. Each uploader receives this view model,
 * whose Add methods feed counts and errors back to the dialog from any thread. One token source is
 * shared by the cancel and close commands and by Upload, and the dispatcher captured at
 * construction is where all UI-bound changes are marshalled.
 */
using EvroVo.Common.Extensions;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Events;
using EvroVo.Domain.Models;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using NewLife;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// 上传: validates the current account's local changes of the chosen layers (and ids), then
    /// publishes them layer by layer (account, plans, groups, keywords, creatives, advanced
    /// styles) through their uploaders, counting what succeeded and listing what was refused.
    /// With no ids given, every plan of the account is uploaded.
    /// </summary>
    public class UploadViewModel : BindableBase
    {
        /// <summary>
        /// Captured when the object is built, so the view model must be created on the UI thread
        /// for OnUI to marshal there.
        /// </summary>
        private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;
        /// <summary>
        /// A null or empty list means nothing is selected at that layer; Upload treats the whole
        /// run as unselected only when all five are null or empty.
        /// </summary>
        private readonly IList<long> _adPlanIds, _adGroupIds, _keywordIds, _advertIds, _adZenmeniaIds;
        /// <summary>
        /// Created once and never replaced, so after one cancellation every later Start also sees
        /// IsCancellationRequested as true.
        /// </summary>
        private CancellationTokenSource _tokenSource = new CancellationTokenSource();

        /// <summary>
        /// By default all six layers are included.
        /// </summary>
        public UploadViewModel(IEventAggregator ea, OptLayer optLayer = OptLayer.Account | OptLayer.Plan | OptLayer.Group | OptLayer.Keywords | OptLayer.Advert | OptLayer.ZenmeNia,
            IList<long> adPlanIds = null, IList<long> adGroupIds = null, IList<long> keywordIds = null, IList<long> advertIds = null, IList<long> adZenmeniaIds = null)
        {
            EventAggregator = ea;
            OptLayer = optLayer;
            _adPlanIds = adPlanIds;
            _adGroupIds = adGroupIds;
            _keywordIds = keywordIds;
            _advertIds = advertIds;
            _adZenmeniaIds = adZenmeniaIds;
            CancelCmd = new DelegateCommand(() => _tokenSource.Cancel());
            // Closing also requests cancellation, so a running upload is asked to stop when the
            // dialog goes away; a parameter that is not a Window is ignored.
            CloseCmd = new DelegateCommand<object>(w =>
            {
                _tokenSource.Cancel();
                (w as Window)?.Close();
            });
        }

        public IEventAggregator EventAggregator { get; }

        public OptLayer OptLayer { get; }

        public UploadPV UploadPV { get; } = new UploadPV();

        /// <summary>
        /// 校验错误（本地标记有错误、不上传的物料）
        /// </summary>
        public ObservableCollection<string> ValidateErrors { get; } = new ObservableCollection<string>();

        /// <summary>
        /// 上传失败的物料及原因
        /// </summary>
        public ObservableCollection<UploadErrorModel> ErrorResults { get; } = new ObservableCollection<UploadErrorModel>();

        /// <summary>
        /// 各层级的校验与上传结果
        /// </summary>
        public ObservableCollection<UploadResultItemModel> ResultItems { get; } = new ObservableCollection<UploadResultItemModel>();

        private int validateCompleteCount;
        public int ValidateCompleteCount
        {
            get { return validateCompleteCount; }
            set { SetProperty(ref validateCompleteCount, value); }
        }

        private int completeCount;
        /// <summary>
        /// Has no setter and changes only through AddCompleteCount, which may be called from worker
        /// threads.
        /// </summary>
        public int CompleteCount => completeCount;

        private int total;
        public int Total
        {
            get { return total; }
            private set { SetProperty(ref total, value); }
        }

        private bool isBusy;
        public bool IsBusy
        {
            get { return isBusy; }
            private set { SetProperty(ref isBusy, value); }
        }

        private string message;
        public string Message
        {
            get { return message; }
            private set { SetProperty(ref message, value); }
        }

        public ICommand CancelCmd { get; }

        public ICommand CloseCmd { get; }

        /// <summary>
        /// Runs the action inline on the dispatcher thread; from any other thread Invoke is
        /// synchronous, so the caller waits until the UI has applied the change.
        /// </summary>
        private void OnUI(Action action)
        {
            if (_dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                _dispatcher.Invoke(DispatcherPriority.Normal, action);
            }
        }

        public void AddErrorResult(UploadErrorModel errorModel)
        {
            OnUI(() => ErrorResults.Add(errorModel));
        }

        public void AddValidateErrors(IEnumerable<string> errors)
        {
            // The sequence is enumerated inside the UI callback, so a lazy sequence is evaluated
            // on the UI thread.
            OnUI(() => ValidateErrors.AddRange(errors));
        }

        public void AddCompleteCount(int count)
        {
            // Interlocked.Add keeps increments made by several threads from being lost; the
            // notification itself is raised on the calling thread, not through OnUI.
            Interlocked.Add(ref completeCount, count);
            RaisePropertyChanged(nameof(CompleteCount));
        }

        /// <summary>
        /// Runs the upload on the thread pool; the dialog shows its progress.
        /// </summary>
        public Task Start()
        {
            // Both are set on the caller's thread before the task is queued.
            IsBusy = true;
            Message = "正在上传...";
            return Task.Run(() =>
            {
                try
                {
                    // Any exception from Upload, including one from the blocking plan lookup,
                    // lands in the catch block, and only its Message is shown.
                    Upload(_tokenSource);
                    OnUI(() => Message = _tokenSource.IsCancellationRequested ? "上传已取消" : "上传完成");
                }
                catch (Exception e)
                {
                    OnUI(() => Message = "上传失败：" + e.Message);
                }
                finally
                {
                    // The finally block clears IsBusy whether the run completed, was cancelled or
                    // failed.
                    OnUI(() => IsBusy = false);
                }
            });
        }

        /// <summary>
        /// Builds a validate row and an upload row, hands both to the uploader through the set
        /// delegate, and appends them to ResultItems in that order. For example, the name 推广组 gives
        /// the rows 推广组校验 and 推广组上传.
        /// </summary>
        private T Track<T>(string name, T uploader, Action<T, UploadResultItemModel, UploadResultItemModel> set)
        {
            var validateResult = new UploadResultItemModel(name + "校验");
            var uploadResult = new UploadResultItemModel(name + "上传", 0, true);
            set(uploader, validateResult, uploadResult);
            OnUI(() =>
            {
                ResultItems.Add(validateResult);
                ResultItems.Add(uploadResult);
            });
            return uploader;
        }

        /// <summary>
        /// Validates every layer chosen, then publishes them in order, and tells the tabs what
        /// changed. Returns which layers changed.
        /// </summary>
        public MaterialNotifyType Upload(CancellationTokenSource tokenSource)
        {
            var userId = Global.CurrentUser.UserId;
            // True when any of the five lists has at least one id. For example, with only
            // keywordIds = [5], isSelected is true and planIds stays as _adPlanIds, which may be
            // null.
            var isSelected = new[] { _adPlanIds, _adGroupIds, _keywordIds, _advertIds, _adZenmeniaIds }.Any(ids => ids != null && ids.Count > 0);
            IList<long> planIds = _adPlanIds;
            if (!isSelected)
            {
                using (var repo = DBContext.GetRepository<IAdPlanRepository>(userId))
                {
                    // Blocks on .Result. When Upload is called from Start, this blocks a pool
                    // thread, not the UI thread.
                    planIds = repo.FindItemsAsync(userId).Result.Select(p => p.ID).ToList();
                }
            }
            // Account and plan are held apart from the list because they are validated and
            // published before the other layers; each is null when its flag is absent.
            var account = OptLayer.Has(OptLayer.Account) ? Track("账户", new AccountUpload(this), (u, v, r) => { u.ValidateResult = v; u.UploadResult = r; }) : null;
            var plan = OptLayer.Has(OptLayer.Plan) ? Track("推广计划", new PlanUpload(this) { SelectedIDs = planIds }, (u, v, r) => { u.ValidateResult = v; u.UploadResult = r; }) : null;
            // The order in which the remaining uploaders are added is also the order in which they
            // are validated and published.
            var uploaders = new List<IMaterialUpload>();
            if (OptLayer.Has(OptLayer.Group))
            {
                uploaders.Add(Track("推广组", new GroupUpload(this) { SelectedPlanIDs = planIds, SelectedIDs = _adGroupIds }, (u, v, r) => { u.ValidateResult = v; u.UploadResult = r; }));
            }
            if (OptLayer.Has(OptLayer.Keywords))
            {
                uploaders.Add(Track("关键词", new KeywordUpload(this) { SelectedPlanIDs = planIds, SelectedGroupIDs = _adGroupIds, SelectedIDs = _keywordIds }, (u, v, r) => { u.ValidateResult = v; u.UploadResult = r; }));
            }
            if (OptLayer.Has(OptLayer.Advert))
            {
                uploaders.Add(Track("创意", new AdvertUpload(this) { SelectedPlanIDs = planIds, SelectedGroupIDs = _adGroupIds, SelectedIDs = _advertIds }, (u, v, r) => { u.ValidateResult = v; u.UploadResult = r; }));
            }
            if (OptLayer.Has(OptLayer.ZenmeNia))
            {
                uploaders.Add(Track("凤舞", new ZenmeNiaUpload(this) { SelectedPlanIDs = planIds, SelectedGroupIDs = _adGroupIds, SelectedIDs = _adZenmeniaIds }, (u, v, r) => { u.ValidateResult = v; u.UploadResult = r; }));
            }

            // Every layer is validated before any layer is published, so Total is fixed before
            // completion counts start to grow.
            account?.ValidateData();
            plan?.ValidateData();
            uploaders.ForEach(u => u.ValidateData());
            // Summed on the UI thread. For example, account 1 + plan 3 + groups 10 + keywords 0
            // gives Total = 14.
            OnUI(() => Total = (account?.Total ?? 0) + (plan?.Total ?? 0) + uploaders.Sum(u => u.Total));

            var notifyType = MaterialNotifyType.None;
            // A ConcurrentBag accepts adds from more than one thread but does not keep insertion
            // order.
            var updateModels = new ConcurrentBag<MaterialUpdateModel>();
            UploadPV.StartDate = DateTime.Now;
            if (account != null)
            {
                // Each layer's ProcessPublish returns the kinds of material it changed, and these
                // are ORed together. For example, Plan from the plan layer and Keywords from the
                // keyword layer give Plan | Keywords.
                notifyType |= account.ProcessPublish(tokenSource, updateModels);
            }
            if (plan != null)
            {
                notifyType |= plan.ProcessPublish(tokenSource, updateModels);
            }
            foreach (var uploader in uploaders)
            {
                notifyType |= uploader.ProcessPublish(tokenSource, updateModels);
            }
            // StartDate and EndDate cover only the publishing phase, not validation; if a layer
            // throws, EndDate is not set.
            UploadPV.EndDate = DateTime.Now;
            // The tabs refresh their lists on the UI thread.
            if (notifyType != MaterialNotifyType.None)
            {
                // Published once, with every collected update model, and only when at least one
                // layer reported a change.
                OnUI(() => EventAggregator.GetEvent<MaterialItemsSourceChangedEvent>().Publish(new MaterialItemsSourceChangedParameter(notifyType, updateModels.ToList())));
            }
            return notifyType;
        }
    }
}
