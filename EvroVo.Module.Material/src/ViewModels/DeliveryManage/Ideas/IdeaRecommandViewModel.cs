/*
 * Drives the recommendation dialog for idea titles and descriptions. It loads the industry list
 * from the local database and asks IDianjingService for recommendations of its RecommendType,
 * sending the query, industry and group IDs. It closes the window with a Confirm or Cancel exit
 * mode. The two subclasses differ from the base only in setting RecommendType after the base
 * constructor, which otherwise leaves the TitleAndDesc default.
 */
using EvroVo.Common.Utils;
using EvroVo.Controls;
using EvroVo.Domain.Data;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Dto.Advert;
using EvroVo.Domain.Services;
using Prism.Commands;
using Prism.Mvvm;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace EvroVo.Module.Material.ViewModels.DeliveryManage.Ideas
{
    /// <summary>
    /// 创意推荐弹窗：按行业与关键词取推荐的标题和描述；推广组在线ID(至多100个)随请求送出。
    /// 标题、描述两个弹窗只改推荐类型。
    /// </summary>
    public class IdeaRecommandViewModel : BindableBase, IIdeaRecommandVm
    {
        /// <summary>
        /// Passed unchanged with every search request.
        /// </summary>
        private readonly IEnumerable<long> groupIds;
        private string query;
        private CreativeIndustry selectedIndustry;
        private List<AdvertRecommand> items;
        private bool isBusy;
        private string message;

        public IdeaRecommandViewModel(DataGridSelectionMode selectionMode, IEnumerable<long> groupIds)
        {
            SelectionMode = selectionMode;
            this.groupIds = groupIds;
            using (var repository = DBContext.GetRepository<ICreativeIndustryRepository>())
            {
                // A null industry list from the repository becomes an empty list, so the industry
                // picker always has a collection.
                Industries = repository.GetIndustrys()?.ToList() ?? new List<CreativeIndustry>();
            }
            // The command awaits Search inside an async lambda, and IsBusy marks the search while
            // it runs.
            SearchCmd = new DelegateCommand(async () => await Search());
            ConfirmCmd = new DelegateCommand<object>(wnd => Close(wnd, true));
            CancelCmd = new DelegateCommand<object>(wnd => Close(wnd, false));
        }

        public CreativeRecommendType RecommendType { get; set; } = CreativeRecommendType.TitleAndDesc;

        public DataGridSelectionMode SelectionMode { get; }

        /// <summary>
        /// Stays Cancel unless Close confirms, so a window shut any other way reports Cancel.
        /// </summary>
        public DialogExitMode ExitMode { get; set; } = DialogExitMode.Cancel;

        /// <summary>
        /// Checked by Close on confirm; nothing in this class sets it.
        /// </summary>
        public IEnumerable<object> SelectedItems { get; set; }

        public List<CreativeIndustry> Industries { get; }

        public CreativeIndustry SelectedIndustry { get => selectedIndustry; set => SetProperty(ref selectedIndustry, value); }

        public string Query { get => query; set => SetProperty(ref query, value); }

        public List<AdvertRecommand> Items { get => items; set => SetProperty(ref items, value); }

        public bool IsBusy { get => isBusy; set => SetProperty(ref isBusy, value); }

        public string Message { get => message; set => SetProperty(ref message, value); }

        public DelegateCommand SearchCmd { get; }

        public DelegateCommand<object> ConfirmCmd { get; }

        public DelegateCommand<object> CancelCmd { get; }

        /// <summary>
        /// 取推荐：成功时替换列表，失败时列表清空并显示错误信息。
        /// </summary>
        public async Task Search()
        {
            IsBusy = true;
            try
            {
                // With no industry selected, a null industry ID is sent.
                var result = await ServiceFactory.GetService<IDianjingService>().GetRecommendCreative(RecommendType, Query, SelectedIndustry?.Id, groupIds);
                // Errno 0 means success. Any other value empties the list and shows the service's
                // error message, and a success clears an earlier message.
                Items = result.Errno == 0 ? result.Data : new List<AdvertRecommand>();
                Message = result.Errno == 0 ? null : result.GetErrorMsg();
            }
            finally
            {
                // Reset in finally, so the busy state ends even if the call throws.
                IsBusy = false;
            }
        }

        private void Close(object wnd, bool isConfirm)
        {
            // Confirm with nothing selected keeps the window open; cancel always goes on.
            if (isConfirm && (SelectedItems == null || !SelectedItems.Any()))
            {
                DialogMessageBox.Show("请选择推荐的创意", "提示信息");
                return;
            }
            // ExitMode is set even when wnd is not a Window and nothing closes.
            ExitMode = isConfirm ? DialogExitMode.Confirm : DialogExitMode.Cancel;
            (wnd as Window)?.Close();
        }
    }

    /// <summary>
    /// 推荐标题
    /// </summary>
    public class IdeaRecommandTitleViewModel : IdeaRecommandViewModel
    {
        public IdeaRecommandTitleViewModel(DataGridSelectionMode selectionMode, IEnumerable<long> groupIds)
            : base(selectionMode, groupIds)
        {
            // Runs after the base constructor and replaces its TitleAndDesc default.
            RecommendType = CreativeRecommendType.Title;
        }
    }

    /// <summary>
    /// 推荐描述
    /// </summary>
    public class IdeaRecommandDescViewModel : IdeaRecommandViewModel
    {
        public IdeaRecommandDescViewModel(DataGridSelectionMode selectionMode, IEnumerable<long> groupIds)
            : base(selectionMode, groupIds)
        {
            // The same override, for descriptions.
            RecommendType = CreativeRecommendType.Desc;
        }
    }
}
