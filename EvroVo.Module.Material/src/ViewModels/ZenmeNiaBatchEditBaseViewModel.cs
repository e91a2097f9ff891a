/*
 * Adds one style written in the edit pane to many groups. Construction builds the edit model
 * through reflection, and OnNext then validates it, opens a group chooser filtered by style type
 * and device, and writes the style to each chosen group inside a single unit of work. A group that
 * already has a style of this type and device, not marked deleted, has its Data replaced; any
 * other group gets a new style. One change event listing every written style is published after
 * the commit, and ExitMode tells the caller whether the dialog finished.
 */
using EvroVo.Controls;
using EvroVo.Domain;
using EvroVo.Domain.Data;
using EvroVo.Domain.Events;
using EvroVo.Domain.Models;
using EvroVo.Domain.Validation;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// Adds one advanced style, written in the edit pane, to many groups at once: Next validates it,
    /// lets the groups be chosen and writes the style into each of them (over the group's existing
    /// style of the same type and device).
    /// </summary>
    public abstract class ZenmeNiaBatchEditBaseViewModel<TItemModel, TEditModel> : BindableBase
        where TItemModel : ZenmeNiaItemModel, new()
        where TEditModel : ZenmeNiaEditModel<TItemModel>
    {
        /// <summary>
        /// Used only to publish the change event after the batch is committed.
        /// </summary>
        protected IEventAggregator _ea;

        /// <summary>
        /// Public field read by the caller after the window closes; it becomes Confirm only at the
        /// end of OnNext.
        /// </summary>
        public DialogExitMode ExitMode = DialogExitMode.Cancel;

        public abstract ZenmeNiaType CurrentZenmeNiaType { get; }

        private TEditModel editModel;
        public TEditModel EditModel
        {
            get { return editModel; }
            set { SetProperty(ref editModel, value); }
        }

        private bool isSelectPC;
        /// <summary>
        /// The device of the style: computer when true, mobile when false.
        /// </summary>
        public bool IsSelectPC
        {
            get { return isSelectPC; }
            set { SetProperty(ref isSelectPC, value); }
        }

        public DelegateCommand<object> NextCmd { get; private set; }
        public DelegateCommand<object> CancelCmd { get; private set; }

        public ZenmeNiaBatchEditBaseViewModel(IEventAggregator ea, int initEditItemCount, ZenmeNiaDeviceType deviceType = ZenmeNiaDeviceType.PC)
        {
            _ea = ea;
            IsSelectPC = deviceType == ZenmeNiaDeviceType.PC;
            // Reflection passes (null, initEditItemCount, deviceType), so every TEditModel needs a
            // constructor that accepts those three arguments, or this call throws at runtime.
            EditModel = (TEditModel)Activator.CreateInstance(typeof(TEditModel), null, initEditItemCount, deviceType);
            NextCmd = new DelegateCommand<object>(OnNext);
            CancelCmd = new DelegateCommand<object>(win => (win as Window)?.Close());
        }

        public virtual void OnNext(object win)
        {
            // At most the first five error messages are shown, joined by line breaks, and nothing
            // is written.
            EditModel.ValidateAll();
            if (EditModel.HasError)
            {
                DialogMessageBox.Show(string.Join("\r\n", EditModel.ErrorMessages.Take(5)), "提示信息");
                return;
            }

            // The device comes from the PC toggle at the moment Next is pressed, not from the
            // constructor argument.
            var device = IsSelectPC ? ZenmeNiaDeviceType.PC : ZenmeNiaDeviceType.Mobile;
            var chooser = new ZenmeNiaChooseGroupViewModel
            {
                ZenmeNiaType = (ZenmeNiaTypeWithoutAll)CurrentZenmeNiaType,
                ZenmeNiaDevice = device
            };
            // A computer style cannot go into a mobile-only group.
            if (device == ZenmeNiaDeviceType.PC)
            {
                // A mobile style leaves the chooser's default device filter in place.
                chooser.DeviceType = ReleaseDeviceType.PCAndMobile;
            }
            // Searching before the modal opens means the chooser shows a filled list.
            chooser.OnSearch();
            ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.ZenmeNiaChooseGroup, chooser);
            // Nothing is written when the chooser is cancelled or no group is picked.
            if (chooser.ExitMode == DialogExitMode.Cancel || chooser.SelectGroups.Count == 0)
                return;

            var data = new ZenmeNiaModel<TItemModel> { AdType = (ZenmeNiaTypeWithoutAll)CurrentZenmeNiaType, Device = device, List = EditModel.List };
            // data.Data is read after this call and the same value is given to every chosen group.
            data.ToJson();
            var groups = chooser.SelectGroups;
            var progressBar = new CommonProgressBar(groups.Count, true, "正在处理中...");
            progressBar.BeginProcess(() =>
            {
                using (var worker = DBContext.CreateUnitOfWork())
                using (var repository = worker.GetRepository<IAdZenmeNiaRepository>())
                {
                    // Maps each group's local id to its first matching style, skipping those
                    // marked deleted; later matches for the same group are ignored, so only one
                    // existing style per group is overwritten.
                    var exists = new Dictionary<long, ZenmeNiaModel>();
                    foreach (var zenmenia in repository.FindItems(groups.Select(g => g.ID).ToList()))
                    {
                        if (zenmenia.AdType == data.AdType && zenmenia.Device == device && zenmenia.LocalStatus != LocalOperateState.Delete
                            && !exists.ContainsKey(zenmenia.AdGroupLocalID))
                        {
                            exists.Add(zenmenia.AdGroupLocalID, zenmenia);
                        }
                    }

                    var updateModels = new List<MaterialUpdateModel>();
                    foreach (var group in groups)
                    {
                        // The progress bar is advanced before each group is processed, so it
                        // reaches groups.Count.
                        progressBar.Value++;
                        AdZenmeNia entity;
                        MaterialOperateType operate;
                        // The existing style keeps its identity; only Data, LocalUpdateTime and
                        // its local status change before it is validated and updated.
                        if (exists.ContainsKey(group.ID))
                        {
                            var exist = exists[group.ID];
                            exist.Data = data.Data;
                            exist.LocalUpdateTime = DateTime.Now;
                            exist.UpdateLocalStatus();
                            entity = exist.ToEntity();
                            ZenmeNiaValidator.Validate(entity);
                            repository.Update(entity);
                            operate = MaterialOperateType.Modify;
                        }
                        else
                        {
                            // A new style is enabled, marked New locally, and linked to both the
                            // local and server ids of the group and its plan.
                            var model = new ZenmeNiaModel<TItemModel>
                            {
                                AdType = data.AdType,
                                Device = device,
                                Data = data.Data,
                                Status = EnableState.Enable,
                                LocalStatus = LocalOperateState.New,
                                LocalUpdateTime = DateTime.Now,
                                AdUserID = Global.CurrentUser.UserId,
                                AdPlanLocalID = group.AdPlanLocalID,
                                AdPlanID = group.AdPlanID,
                                AdGroupLocalID = group.ID,
                                AdGroupID = group.AdGroupID
                            };
                            entity = model.ToEntity();
                            ZenmeNiaValidator.Validate(entity);
                            repository.Insert(entity);
                            operate = MaterialOperateType.Insert;
                        }
                        // One update model per group, with the group as the direct parent and its
                        // plan's local id as the upper parent.
                        updateModels.Add(new MaterialUpdateModel
                        {
                            MaterialType = MaterialNotifyType.ZenmeNia,
                            MaterialID = entity.ID,
                            DirectParentID = group.ID,
                            UpperParentID = group.AdPlanLocalID,
                            MaterialOperate = operate
                        });
                    }
                    // A single commit after the loop, so all groups are written together.
                    worker.Commit();
                    // Published inside the callback passed to BeginProcess, after the commit.
                    if (updateModels.Count > 0)
                        _ea.GetEvent<MaterialItemsSourceChangedEvent>().Publish(new MaterialItemsSourceChangedParameter(MaterialNotifyType.ZenmeNia, updateModels));
                }
            }, true);
            progressBar.ShowDialog();

            // Set after the progress dialog closes, including when the search found no existing
            // style for any group.
            ExitMode = DialogExitMode.Confirm;
            (win as Window)?.Close();
        }
    }
}
