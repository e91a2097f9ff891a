/*
 * Collects cropped pictures for creatives from local files, from pictures recommended for the
 * given groups and query, or from the library; whether mobile crop ratios are offered next to
 * computer ones depends on isPcAndMobile. Confirming only closes the dialog with its crops, and
 * the caller then passes the pictures to ProcessTagEditAndUploadPicture, which uploads them and
 * sends tag edits.
 */
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Dto;
using EvroVo.Domain.Services;
using Prism.Commands;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// 创意配图的添加弹窗：本地图片、按推广组推荐的图片、图库，裁剪为计算机或移动比例；
    /// 确定只收集裁剪结果，上传与标签修改在 ProcessTagEditAndUploadPicture 中进行。
    /// </summary>
    public class IdealPictureAddViewModel : PicAddViewModel
    {
        /// <summary>
        /// The query and group ids are kept only for LoadRecommand, which sends both with the
        /// current account's id.
        /// </summary>
        private readonly string query;
        private readonly IEnumerable<long> groupIds;

        /// <summary>
        /// query: 推荐图片的关键词；existPictures: 已绑定的图片(再选时不重复添加)；groupIds: 推广组在线ID；
        /// isPcAndMobile: 计算机与移动比例都可裁剪；files: 已选的本地图片
        /// </summary>
        public IdealPictureAddViewModel(string query, IEnumerable<AdPictureModel> existPictures, IEnumerable<long> groupIds, bool isPcAndMobile, IEnumerable<string> files)
            : base(isPcAndMobile ? ClipScaleOptions.PCAndMobileClipScale : ClipScaleOptions.PCClipScale, files)
        {
            this.query = query;
            this.groupIds = groupIds;
            // A null list of existing pictures becomes an empty list, so later checks against it
            // need no null test.
            ExistPictureIds = existPictures?.Select(b => b.PicID).ToList() ?? new List<long>();
            LoadRecommandCmd = new DelegateCommand(async () => await LoadRecommand());
        }

        public List<long> ExistPictureIds { get; }

        public ObservableCollection<AdPictureInfoModel> RecommandPictures { get; } = new ObservableCollection<AdPictureInfoModel>();

        public DelegateCommand LoadRecommandCmd { get; }

        /// <summary>
        /// 确定时不上传：由调用方在应用修改时调用 ProcessTagEditAndUploadPicture。
        /// </summary>
        protected override Task Confirm(object wnd)
        {
            // Without crops the dialog stays open and ExitMode is not set to Confirm.
            if (ClipedPictures.Count == 0)
            {
                EvroVo.Controls.DialogMessageBox.Show("请先裁剪图片", "提示信息");
                return Task.CompletedTask;
            }
            // ExitMode is set before the window closes, so the caller sees Confirm once the modal
            // window returns.
            ExitMode = DialogExitMode.Confirm;
            (wnd as System.Windows.Window)?.Close();
            return Task.CompletedTask;
        }

        /// <summary>
        /// 上传新裁剪的图片并加入图库；已在图库中的图片若改了标签则更新标签。
        /// </summary>
        public void ProcessTagEditAndUploadPicture(IEnumerable<AdCorpPictureModel> pictures)
        {
            if (pictures == null)
            {
                return;
            }
            // Uploading runs before the tag updates, with every picture passed and Idea as the
            // source.
            UploadPictures(pictures, PicSearchOptionSource.Idea);
            var service = ServiceFactory.GetService<IDianjingService>();
            // Only pictures with an id above zero and changed tags get a tag update.
            foreach (var picture in pictures.Where(b => b.PicID > 0 && b.IsTagChanged))
            {
                // .Result waits for each update in turn, so the updates run one after another on
                // the calling thread.
                Check(service.UpdatePicTags(Global.CurrentUser.UserId, picture.PicID, picture.Tags).Result as ResultData);
            }
        }

        private async Task LoadRecommand()
        {
            IsBusy = true;
            BusyIndicateMsg = "正在加载推荐图片...";
            try
            {
                var result = await ServiceFactory.GetService<IDianjingService>().GetRecommandPicList(Global.CurrentUser.UserId, groupIds, query);
                // The old list is cleared before the result is checked, so a failed request leaves
                // no recommendations.
                RecommandPictures.Clear();
                if (result.Errno == 0 && result.Data != null)
                {
                    foreach (RecommandPicture item in result.Data)
                    {
                        // Recommendations are marked as loaded and as coming from the Recommand
                        // source.
                        RecommandPictures.Add(new AdPictureInfoModel
                        {
                            PicUrl = item.PicUrl,
                            Md5Key = item.Md5Key,
                            Width = item.Width,
                            Height = item.Height,
                            InnerSource = (int)PicSearchOptionSource.Recommand,
                            IsLoadComplete = true
                        });
                    }
                }
            }
            finally
            {
                // The busy state is cleared in finally, so a failing request does not leave the
                // dialog blocked.
                IsBusy = false;
            }
        }
    }
}
