/*
 * Holds one editable set of idea fields for a list of idea ids and fills it with the values those
 * ideas share. The constructor starts CaculateCommon without awaiting it. That method queries the
 * repository, then writes each field through Load, which raises PropertyChanged but not
 * PropertyEditEvent. Later setter calls go through Edit, which raises both. CaculateState moves
 * from NotCaculate to Caculating and ends at Complete or Cancel, and CancelCaculateCommonTask can
 * cut the query short through the shared token source.
 */
using EvroVo.Common.Utils;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Dto.Advert;
using Prism.Mvvm;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace EvroVo.Module.Material.ViewModels.DeliveryManage.Ideas
{
    /// <summary>
    /// 创意编辑面板：显示所选创意共同的值(各异的字段为空)，用户改动一个字段时发出 PropertyEditEvent，
    /// 由创意管理把该字段写入全部所选创意。
    /// </summary>
    public class IdeaEditModel : BindableBase, IIdeaPreviewViewModel
    {
        /// <summary>
        /// Set only by the constructor; ItemsCount and the common-value query both read it.
        /// </summary>
        private readonly IList<long> ideaIds;
        /// <summary>
        /// Created only when there are ids to query; otherwise it stays null, which
        /// CancelCaculateCommonTask checks for.
        /// </summary>
        private CancellationTokenSource caculateCommonTaskToken;
        private IdeasManageViewModel.CaculateCommonState caculateState = IdeasManageViewModel.CaculateCommonState.NotCaculate;
        private string caption;
        private string description1;
        private string description2;
        private string targetUrl;
        private string displayUrl;
        private string mTargetUrl;
        private string mDisplayUrl;
        private string deepLinkUrl;
        private EnableState? status;
        private IdeaPreferenceType? attribute;
        private string imageUrl;

        /// <summary>
        /// 用户修改了某个字段(程序载入共同值时不发出)
        /// </summary>
        public event PropertyChangedEventHandler PropertyEditEvent;

        /// <summary>
        /// No ids are given, so no query runs, ItemsCount is 0 and CaculateState stays NotCaculate.
        /// </summary>
        public IdeaEditModel()
        {
        }

        public IdeaEditModel(IList<long> ideaIds)
        {
            this.ideaIds = ideaIds;
            // The call below is not awaited, so the constructor returns while the query is still
            // running. CaculateState is already Caculating by then, because it is set before the
            // first await.
            if (ideaIds != null && ideaIds.Count > 0)
            {
                caculateCommonTaskToken = new CancellationTokenSource();
                CaculateCommon(caculateCommonTaskToken.Token);
            }
        }

        public int ItemsCount => ideaIds?.Count ?? 0;

        public IdeasManageViewModel.CaculateCommonState CaculateState { get => caculateState; private set => SetProperty(ref caculateState, value); }

        public string Caption { get => caption; set => Edit(ref caption, value); }

        public string Description1 { get => description1; set => Edit(ref description1, value); }

        public string Description2 { get => description2; set => Edit(ref description2, value); }

        public string TargetUrl { get => targetUrl; set => Edit(ref targetUrl, value); }

        public string DisplayUrl { get => displayUrl; set => Edit(ref displayUrl, value); }

        public string MTargetUrl { get => mTargetUrl; set => Edit(ref mTargetUrl, value); }

        public string MDisplayUrl { get => mDisplayUrl; set => Edit(ref mDisplayUrl, value); }

        public string DeepLinkUrl { get => deepLinkUrl; set => Edit(ref deepLinkUrl, value); }

        public EnableState? Status { get => status; set => Edit(ref status, value); }

        public IdeaPreferenceType? Attribute { get => attribute; set => Edit(ref attribute, value); }

        /// <summary>
        /// 计算机与移动显示网址都有时两端都预览
        /// </summary>
        public bool IsPCAndMoblie => !string.IsNullOrEmpty(DisplayUrl) && !string.IsNullOrEmpty(MDisplayUrl);

        /// <summary>
        /// 预览的配图(所在推广组的第一张)
        /// </summary>
        public string ImageUrl { get => imageUrl; set => SetProperty(ref imageUrl, value); }

        public void CancelCaculateCommonTask()
        {
            // A second call finds IsCancellationRequested true and does nothing.
            if (caculateCommonTaskToken != null && !caculateCommonTaskToken.IsCancellationRequested)
            {
                caculateCommonTaskToken.Cancel();
                // Only a running query is marked Cancel; a result that has already loaded keeps
                // Complete.
                if (CaculateState == IdeasManageViewModel.CaculateCommonState.Caculating)
                {
                    CaculateState = IdeasManageViewModel.CaculateCommonState.Cancel;
                }
            }
        }

        /// <summary>
        /// Every user-editable setter goes through here. SetProperty returns false when the value
        /// is unchanged, so assigning an equal value raises no events. A real change also refreshes
        /// IsPCAndMoblie, because the changed field may be DisplayUrl or MDisplayUrl.
        /// </summary>
        private void Edit<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (SetProperty(ref field, value, propertyName))
            {
                RaisePropertyChanged(nameof(IsPCAndMoblie));
                PropertyEditEvent?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private async void CaculateCommon(CancellationToken cancelToken)
        {
            CaculateState = IdeasManageViewModel.CaculateCommonState.Caculating;
            AdvertCommonModel common;
            try
            {
                // The repository is disposed as soon as the query returns, before any field is
                // loaded.
                using (var repository = DBContext.GetRepository<IAdAdvertRepository>())
                {
                    common = await repository.QueryCommonIdea(ideaIds, cancelToken);
                }
            }
            catch (System.Exception ex)
            {
                // Any exception from the query is logged and ends in Cancel, with every field left
                // at its default.
                CommonHelper.Logger.LogException(ex);
                CaculateState = IdeasManageViewModel.CaculateCommonState.Cancel;
                return;
            }
            // The token is checked again after the await, so a cancel that arrives while the query
            // is finishing still discards the result.
            if (common == null || common.IsCancelled || cancelToken.IsCancellationRequested)
            {
                CaculateState = IdeasManageViewModel.CaculateCommonState.Cancel;
                return;
            }
            // When a HasCommon flag is false, the field is set to null instead of the returned
            // value. For example, HasCommonCaption false makes Caption null, so it shows empty.
            Load(ref caption, common.HasCommonCaption ? common.Caption : null, nameof(Caption));
            Load(ref description1, common.HasCommonDescription1 ? common.Description1 : null, nameof(Description1));
            Load(ref description2, common.HasCommonDescription2 ? common.Description2 : null, nameof(Description2));
            Load(ref targetUrl, common.HasCommonTargetUrl ? common.TargetUrl : null, nameof(TargetUrl));
            Load(ref displayUrl, common.HasCommonDisplayUrl ? common.DisplayUrl : null, nameof(DisplayUrl));
            Load(ref mTargetUrl, common.HasCommonMTargetUrl ? common.MTargetUrl : null, nameof(MTargetUrl));
            Load(ref mDisplayUrl, common.HasCommonMDisplayUrl ? common.MDisplayUrl : null, nameof(MDisplayUrl));
            Load(ref deepLinkUrl, common.HasCommonDeepLinkUrl ? common.DeepLinkUrl : null, nameof(DeepLinkUrl));
            // Status takes its flag from HasCommonState.
            Load(ref status, common.HasCommonState ? common.Status : null, nameof(Status));
            Load(ref attribute, common.HasCommonAttribute ? common.Attribute : null, nameof(Attribute));
            // Load raises only each field's own name, so the derived IsPCAndMoblie is refreshed
            // once after all fields are set.
            RaisePropertyChanged(nameof(IsPCAndMoblie));
            CaculateState = IdeasManageViewModel.CaculateCommonState.Complete;
        }

        /// <summary>
        /// Assigns the field directly and raises PropertyChanged even for an equal value. It never
        /// raises PropertyEditEvent, so loaded values are not reported as user edits.
        /// </summary>
        private void Load<T>(ref T field, T value, string propertyName)
        {
            field = value;
            RaisePropertyChanged(propertyName);
        }
    }
}
