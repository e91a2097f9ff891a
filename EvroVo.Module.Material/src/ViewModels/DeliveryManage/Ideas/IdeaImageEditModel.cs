/*
 * Holds the pictures bound to the single ad group behind the selected ideas and tracks which
 * picture is picked, then opens the batch picture edit dialog for those groups. Load is called
 * first: it records the distinct group local IDs and copies that group's binding into Pictures.
 * Pictures stays empty when the ideas span several groups or the map has no entry.
 * BatchPictureEdit uses the ideas passed in, or the groups from the last Load when the argument is
 * not enumerable.
 */
using EvroVo.Controls;
using EvroVo.Domain.Models;
using Prism.Mvvm;
using System.Collections.Generic;
using System.Linq;

namespace EvroVo.Module.Material.ViewModels.DeliveryManage.Ideas
{
    /// <summary>
    /// 创意配图面板：所选创意所在推广组绑定的图片(选中多个推广组时为空)，及其中选中的一张。
    /// </summary>
    public class IdeaImageEditModel : BindableBase
    {
        private int selectedIndex;
        private List<AdPictureModel> pictures = new List<AdPictureModel>();
        private List<long> groupLocalIds = new List<long>();

        /// <summary>
        /// selectedIndex: 选中图片在 Pictures 中的位置，-1 为未选中
        /// </summary>
        public IdeaImageEditModel(int selectedIndex)
        {
            this.selectedIndex = selectedIndex;
        }

        public List<AdPictureModel> Pictures { get => pictures; private set => SetProperty(ref pictures, value); }

        public int SelectedIndex
        {
            get => selectedIndex;
            set
            {
                SetProperty(ref selectedIndex, value);
                RaisePropertyChanged(nameof(SelectedPicture));
            }
        }

        /// <summary>
        /// Null for -1 or for any index past the end, e.g. index 3 with two pictures.
        /// </summary>
        public AdPictureModel SelectedPicture => selectedIndex >= 0 && selectedIndex < Pictures.Count ? Pictures[selectedIndex] : null;

        /// <summary>
        /// 绑定且未标记删除的图片ID，按显示顺序
        /// </summary>
        public List<long> BindPictureIds => Pictures.Where(b => b.Status != PicState.Delete).Select(b => b.PicID).ToList();

        /// <summary>
        /// 所选创意的推广组(本地ID)及各组的图片绑定
        /// </summary>
        public void Load(IEnumerable<long> selectedGroupLocalIds, Dictionary<long, AdPictureGroupBindDataSourceModel> picBindingMap)
        {
            groupLocalIds = selectedGroupLocalIds.Distinct().ToList();
            AdPictureGroupBindDataSourceModel bind = null;
            if (groupLocalIds.Count == 1 && picBindingMap != null)
            {
                picBindingMap.TryGetValue(groupLocalIds[0], out bind);
            }
            // A new list is built from the binding, so Pictures is a separate list from the map's
            // entry.
            Pictures = bind?.ToList() ?? new List<AdPictureModel>();
            SelectedIndex = -1;
            // BindPictureIds is computed, so its change is raised by hand.
            RaisePropertyChanged(nameof(BindPictureIds));
        }

        /// <summary>
        /// 对所选创意的推广组批量替换、解绑图片(选中的图片为操作对象)；确定后返回 true。
        /// </summary>
        public bool BatchPictureEdit(object selectItems)
        {
            // Selected ideas in groups 7, 7 and 9 give [7, 9]. A null or non-enumerable argument
            // falls back to the groups from Load.
            var groups = (selectItems as System.Collections.IEnumerable)?.OfType<AdIdeaModel>().Select(b => b.AdGroupLocalID).Distinct().ToList() ?? groupLocalIds;
            if (groups.Count == 0)
            {
                DialogMessageBox.Show("请勾选需要修改配图的创意", "提示信息");
                return false;
            }
            var viewModel = new IdealPictureBatchEditViewModel(SelectedPicture?.PicID, groups);
            ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.IdeaPictureBatchEdit, viewModel);
            // ExitMode is read once the modal window returns; any close other than Confirm counts
            // as not confirmed.
            return viewModel.ExitMode == DialogExitMode.Confirm;
        }
    }
}
