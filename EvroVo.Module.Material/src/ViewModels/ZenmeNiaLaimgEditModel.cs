/*
 * Backs the editor for a single Laimg creative by exposing the wrapped model's device and two
 * commands that set the creative's picture. Both commands go through one routine, which differs
 * only in whether pictures are first picked from local disk or taken straight from the gallery.
 * The routine then opens the picture-add dialog and, on confirmation, writes the first clipped
 * picture's URL into the first edited item.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Prism.Commands;
using EvroVo.Domain;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Ad.ZenmeNia;
using EvroVo.Controls.Presentation;
using EvroVo.Controls.Interfaces;
using EvroVo.Controls;
using Prism.Events;
using EvroVo.Common;
using System.Linq;
using Newtonsoft.Json;
using EvroVo.Module.Material.Views;
using System.Reflection;
using System.Security.Policy;



namespace EvroVo.Module.Material.ViewModels
{
    public class  ZenmeNiaLaimgEditModel : ZenmeNiaEditModel<ZenmeNiaLaimgItemModel>
    {

        #region Property
        /// <summary>
        /// Read-only here; it reflects whatever device the wrapped model holds.
        /// </summary>
        public ZenmeNiaDeviceType Device
        {
            get { return innerZenmeniaModel.Device; }
        }
        #endregion Property






        #region Command
        public ICommand AddPicFromLocalCmd { get; set; }//从本地添加图片
        public ICommand AddPicFromGalleryCmd { get; set; }//从图库添加图片
        #endregion



        /// <summary>
        /// The device defaults to Mobile, which matches the mobile-only clip scale used for
        /// pictures below.
        /// </summary>
        public ZenmeNiaLaimgEditModel(IEnumerable<object> batchItems = null, int initEditItemCount = 1
            , ZenmeNiaDeviceType deviceType = ZenmeNiaDeviceType.Mobile)
            : base(batchItems, initEditItemCount, deviceType)
        {
           

            AddPicFromGalleryCmd = new DelegateCommand(() =>
            {
                AddZenmeNiaLaimgPicture(false);
            });
           
            AddPicFromLocalCmd = new DelegateCommand(() =>
            {
                AddZenmeNiaLaimgPicture(true);
            });
            
        }

        






        private void AddZenmeNiaLaimgPicture(bool isLoadPicFromLocal)
        {

            // The clip scale is fixed to the mobile Laimg scale whatever Device holds.
            var clipType = ClipScaleOptions.LaimgMobileScale;
            //加载剪切过的图片
            List<string> localPicList = null;
            //从本地加载时需要先加载图片
            if (isLoadPicFromLocal)
            {
                // At most one picture is requested; a null or empty result makes the check below
                // skip the dialog.
                localPicList = PicAddViewModel.LoadLocalPictures(clipType, 1);
            }

            //如果是从图库加载或者是从本地加载但是用户已经选择图片
            if (!isLoadPicFromLocal || (localPicList != null && localPicList.Count != 0))
            {
                // The dialog opens only after Global.Auth() passes; on failure nothing changes.
                if (!Global.Auth())
                    return;

                ZenmeNiaLaimgPictureAddViewModel viewModel = new ZenmeNiaLaimgPictureAddViewModel(clipType, 1, localPicList);
                ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.ZenmeNiaLaimgPictureAdd, viewModel);
                // The result is read right after ShowModalWindow returns. Only a confirmed exit
                // with at least one clipped picture changes the model, so cancelling leaves
                // Picture as it was.
                if (viewModel.ExitMode == DialogExitMode.Confirm && viewModel.ClipedPictures != null && viewModel.ClipedPictures.Count > 0)
                {
                    // Only the first clipped picture is used and it goes to List[0], so List must
                    // already hold at least one item.
                    List[0].Picture = viewModel.ClipedPictures.ElementAt(0).PicUrl;
                }
            }
        }

        


    }
}
