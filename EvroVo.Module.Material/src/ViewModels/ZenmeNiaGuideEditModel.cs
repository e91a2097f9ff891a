/*
 * A view model for editing a list of guide entries, built on the shared ZenmeNia edit model whose
 * List and innerZenmeniaModel it uses. Commands add and remove entries and their sub-links; each
 * entry-count change refreshes the add command and the IsCanAddAddZenmeNiaItem flag together. Init
 * gives each loaded entry its starting sub-links, and ValidateAll folds Errors into ErrorMessages
 * after base validation.
 */
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Ad.ZenmeNia;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.ObjectBuilder2;
using Prism.Commands;

namespace EvroVo.Module.Material.ViewModels
{
    public class ZenmeNiaGuideEditModel : ZenmeNiaEditModel<ZenmeNiaGuideItemModel>
    {
        /// <summary>
        /// The getter returns the property's own name.
        /// </summary>
        public string ComposiedValidateProperty { get { return nameof(ComposiedValidateProperty); } }

        public DelegateCommand AddZenmeNiaGuideCmd { get; set; }

        public DelegateCommand<ZenmeNiaGuideItemModel> RemoveZenmeNiaGuideCmd { get; set; }

        /// <summary>
        /// On Mobile with 5 entries this is true, and with 6 it is false; on PC it is always false.
        /// A null List also counts as room to add.
        /// </summary>
        public bool IsCanAddAddZenmeNiaItem
        {
            get { return innerZenmeniaModel.Device == ZenmeNiaDeviceType.Mobile && (List == null || List.Count < 6); }
        }

        public DelegateCommand<object> AddAddZenmeNiaSubLinkItemCmd { get; set; }

        public DelegateCommand<ZenmeNiaGuideSubLinkItem> RemoveZenmeNiaGuideSubLinkItemCmd { get; set; }


        public ZenmeNiaGuideEditModel(
            IEnumerable<object> batchItems = null,
            int initEditItemCount = 0,
            ZenmeNiaDeviceType deviceType = ZenmeNiaDeviceType.PC)
            : base(batchItems, initEditItemCount, deviceType)
        {
            // This can-execute test checks only the list and the six-entry limit; the handler also
            // requires a Mobile device.
            AddZenmeNiaGuideCmd = new DelegateCommand(AddZenmeniaGuideItem, () => List != null && List.Count < 6);
            // Forwards command-state changes so bindings on the derived flag update too.
            AddZenmeNiaGuideCmd.CanExecuteChanged += (s, es) => RaisePropertyChanged("IsCanAddAddZenmeNiaItem");

            RemoveZenmeNiaGuideCmd = new DelegateCommand<ZenmeNiaGuideItemModel>(RemoveZenmeNiaGuideItem);

            AddAddZenmeNiaSubLinkItemCmd = new DelegateCommand<object>(AddZenmeNiaGruideSubItem);

            RemoveZenmeNiaGuideSubLinkItemCmd = new DelegateCommand<ZenmeNiaGuideSubLinkItem>(RemoveZenmeNiaGuideSubLinkItem);

        }

        #region command

        private void AddZenmeniaGuideItem()
        {
            // A new entry starts with two empty sub-links for the current device.
            if (innerZenmeniaModel.Device == ZenmeNiaDeviceType.Mobile && List != null && List.Count < 6)
            {
                List.Add(new ZenmeNiaGuideItemModel
                {
                    Device = innerZenmeniaModel.Device,
                    SubLinkItems =
                        new System.Collections
                            .ObjectModel.ObservableCollection
                            <ZenmeNiaGuideSubLinkItem>
                            {
                                new ZenmeNiaGuideSubLinkItem(innerZenmeniaModel.Device),
                                new ZenmeNiaGuideSubLinkItem(innerZenmeniaModel.Device)
                            }
                });
                // Both refreshes are needed because the count changed, and the flag is not itself
                // tracked by the command.
                AddZenmeNiaGuideCmd.RaiseCanExecuteChanged();
                RaisePropertyChanged("IsCanAddAddZenmeNiaItem");

            }
        }


        private void RemoveZenmeNiaGuideItem(ZenmeNiaGuideItemModel item)
        {
            List?.Remove(item);
            AddZenmeNiaGuideCmd.RaiseCanExecuteChanged();
            RaisePropertyChanged("IsCanAddAddZenmeNiaItem");
        }

        protected override void Init(int initEditItemCount)
        {
            base.Init(initEditItemCount);

            // Seeding runs only when no entry has sub-links; if any entry has them, none is
            // touched. PC entries get three, other devices two.
            if (List.All(b => b.SubLinkItems == null))
            {
                foreach (var b in List)
                {
                    b.SubLinkItems = new System.Collections.ObjectModel.ObservableCollection<ZenmeNiaGuideSubLinkItem>();

                    for (int i = 0; i < (innerZenmeniaModel.Device == ZenmeNiaDeviceType.PC ? 3 : 2); i++)
                    {
                        b.SubLinkItems.Add(new ZenmeNiaGuideSubLinkItem(innerZenmeniaModel.Device));
                    }
                }
            }

        }

        private void AddZenmeNiaGruideSubItem(object o)
        {
            // The command takes object, so anything that is not a guide entry, or an entry without
            // a sub-link collection, is ignored.
            var b = o as ZenmeNiaGuideItemModel;

            if (b == null || b.SubLinkItems == null)
            {
                return;
            }

            // Each entry holds at most ten sub-links; at ten the add does nothing, but can-execute
            // is still raised.
            if (b.SubLinkItems.Count < 10)
            {
                b.SubLinkItems.Add(new ZenmeNiaGuideSubLinkItem(b.Device));
            }

            AddAddZenmeNiaSubLinkItemCmd.RaiseCanExecuteChanged();
        }

        private void RemoveZenmeNiaGuideSubLinkItem(ZenmeNiaGuideSubLinkItem item)
        {
            var list = List;

            if (list == null)
            {
                return;
            }

            // The sub-link's owner is not passed in, so it is removed from every entry; entries
            // whose SubLinkItems is null are skipped.
            list.ForEach(b => b.SubLinkItems?.Remove(item));
        }

        #endregion command

        #region override

        public override void ValidateAll()
        {
            base.ValidateAll();

            // Copying into a new list assigns ErrorMessages a fresh instance, so its setter runs,
            // and ErrorCount then reflects the base messages plus Errors.
            var tmp = new List<string>(ErrorMessages);
            tmp.AddRange(Errors);
            ErrorMessages = tmp;

            ErrorCount = ErrorMessages.Count;
        }
        #endregion override
    }
}
