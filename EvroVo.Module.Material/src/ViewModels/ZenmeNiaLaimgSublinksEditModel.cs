/*
 * Edits Laimg sub-link creatives. On initialization it gives each item a fixed number of empty
 * sub-link slots. Its two commands set the item picture from local files or from the gallery
 * through the picture-add dialog. ValidateAll folds the base class's errors into the message list.
 * Both the clip scale and the slot count follow Device: a PC editor gets square embedded pictures
 * and four slots, and any other device gets default pictures and three slots.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using EvroVo.Controls.Presentation;
using Prism.Mvvm;
using Prism.Commands;
using System.Windows.Input;
using EvroVo.Controls.Interfaces;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Ad.ZenmeNia;
using System.Linq;
using EvroVo.Domain;
using EvroVo.Controls;
using EvroVo.Module.Material.Views;

namespace EvroVo.Module.Material.ViewModels
{
    public class ZenmeNiaLaimgSublinksEditModel : ZenmeNiaEditModel<ZenmeNiaLaimgSublinksItemModel>
    {

        #region Property
        /// <summary>
        /// 标题和描述字数总和
        /// </summary>
        public string ComposiedValidateProperty
        {
            // Returns its own name as a fixed string rather than any computed value.
            get { return "ComposiedValidateProperty"; }
        }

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
        /// Device defaults to PC here, unlike the Laimg editor, which defaults to Mobile.
        /// </summary>
        public ZenmeNiaLaimgSublinksEditModel(IEnumerable<object> batchItems = null, int initEditItemCount = 1
            , ZenmeNiaDeviceType deviceType = ZenmeNiaDeviceType.PC)
            : base(batchItems, initEditItemCount, deviceType)
        {
           

            AddPicFromGalleryCmd = new DelegateCommand(() =>
            {
                AddZenmeNiaLaimgSublinksPicture(false);
            });
           
            AddPicFromLocalCmd = new DelegateCommand(() =>
            {
                AddZenmeNiaLaimgSublinksPicture(true);
            });
                       
        }

        /// <summary>
        /// Runs after base.Init, so List is already filled when the slots are added.
        /// </summary>
        protected override void Init(int initEditItemCount)
        {
            base.Init(initEditItemCount);


            // Slots are created only when no item has any sub-links yet; if even one item was
            // loaded with sub-links, no item is touched. An empty List also passes All, but the
            // loop then does nothing.
            if (List.All(b => b.SubLinkItems == null))
            {
                foreach (var item in List)
                {
                    item.SubLinkItems = new ObservableCollection<LaimgSublinkItem>();
                    // Example: a PC model gets four blank LaimgSublinkItem entries and a mobile
                    // model gets three, each bound to the wrapped model's device.
                    for (var i = 0; i < (innerZenmeniaModel.Device == ZenmeNiaDeviceType.PC ? 4 : 3); i++)
                    {
                        item.SubLinkItems.Add(new LaimgSublinkItem(innerZenmeniaModel.Device));
                    }
                }
            }            
        }

        private void AddZenmeNiaLaimgSublinksPicture(bool isLoadPicFromLocal)
        {
            
                // PC uses the square embedded scale; every other device uses the default scale.
                var clipType = Device == ZenmeNiaDeviceType.PC ? ClipScaleOptions.PicEmbededSquare
                    : ClipScaleOptions.PicDefault;
            
            //加载剪切过的图片
            List<string> localPicList = null;
           //从本地加载时需要先加载图片
            if (isLoadPicFromLocal)
            {
                // Only one picture is asked for; a null or empty result skips the dialog.
                localPicList = PicAddViewModel.LoadLocalPictures(clipType, 1);
            }

           //如果是从图库加载或者是从本地加载但是用户已经选择图片
            if (!isLoadPicFromLocal || (localPicList != null && localPicList.Count != 0))
            {
                // The dialog opens only after Global.Auth() passes.
                if (!Global.Auth())
                    return;

                ZenmeNiaLaimgPictureAddViewModel viewModel = new ZenmeNiaLaimgPictureAddViewModel(clipType, 1, localPicList);
                ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.ZenmeNiaLaimgPictureAdd, viewModel);
                // Only a confirmed exit with a picture writes back, and only the first picture
                // goes to List[0].
                if (viewModel.ExitMode == DialogExitMode.Confirm && viewModel.ClipedPictures != null && viewModel.ClipedPictures.Count > 0)
                {
                    List[0].Picture = viewModel.ClipedPictures.ElementAt(0).PicUrl;
                }
            }
        }

        






        /// <summary>
        /// Runs the base validation first, then appends base.Errors to a copy of ErrorMessages. The
        /// copy is reassigned to the property so the merged list is published, and ErrorCount is
        /// set from the merged list.
        /// </summary>
        public override void ValidateAll()
        {
            base.ValidateAll();
            //对图文的额外验证
            List<string> lst = new List<string>(ErrorMessages);
            lst.AddRange(base.Errors);
            ErrorMessages = lst;
            ErrorCount = ErrorMessages.Count;
        }


    }
}
