/*
 * Backs a collapsible list preview: the full list stays in RawList, and List exposes either its
 * first three entries or all of them. ShowMoreCmd and ShowLessCmd switch between the two views and
 * flip the pair of button flags so that one button is visible at a time.
 */
using EvroVo.Domain.Models;
using Prism.Events;
using Prism.Mvvm;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Prism.Commands;
using EvroVo.Common;
using EvroVo.Module.Material.Views;
using Prism.Regions;
using EvroVo.Domain;
using System.Windows;

namespace EvroVo.Module.Material.ViewModels
{
    public class ZenmeNiaListPreviewViewModel : BindableBase
    {

        #region Property
        /// <summary>
        /// 原始数据列表，用于只显示前三行
        /// </summary>
        public ObservableCollection<ZenmeNiaListItemModel> RawList { get; set; }

        /// <summary>
        /// 数据个数
        /// </summary>
        public int Count
        {
            // Computed on each read; it is 0 when RawList is null.
            get { return RawList == null ? 0 : RawList.Count; }
        }

        /// <summary>
        /// 当前显示的数据列表
        /// </summary>
        private ObservableCollection<ZenmeNiaListItemModel> _List;
        public ObservableCollection<ZenmeNiaListItemModel> List
        {
            get { return _List; }
            set { SetProperty(ref _List, value); }
        }


        /// <summary>
        /// 是否显示显示全部的按钮
        /// </summary>
        private bool _IsShowMoreButton = true;
        public bool IsShowMoreButton
        {
            get { return _IsShowMoreButton; }
            set { SetProperty(ref _IsShowMoreButton, value); }
        }

        /// <summary>
        /// 是否显示前三的按钮
        /// </summary>
        private bool _IsShowLessButton;
        public bool IsShowLessButton
        {
            get { return _IsShowLessButton; }
            set { SetProperty(ref _IsShowLessButton, value); }
        }
        #endregion

        #region Command

        public ICommand ShowMoreCmd { get; set; }

        public ICommand ShowLessCmd { get; set; }
        #endregion

        /// <summary>
        /// Init runs before the commands are created, so List is filled at construction; RawList
        /// holds the passed collection itself.
        /// </summary>
        public ZenmeNiaListPreviewViewModel(ObservableCollection<ZenmeNiaListItemModel> list)
        {
            RawList = list;
            Init();

            ShowMoreCmd = new DelegateCommand(OnShowMore);
            ShowLessCmd = new DelegateCommand(OnShowLess);
        }


        /// <summary>
        /// 前三行
        /// </summary>
        private void Init()
        {
            // With a null or empty RawList, List keeps its current value, which is null at
            // construction.
            if (RawList != null && RawList.Count > 0)
            {
                List = new ObservableCollection<ZenmeNiaListItemModel>();
                // Example: five entries give 3, and two entries give 2.
                var top3Count = RawList.Count > 3 ? 3 : RawList.Count;
                for (int i = 0; i < top3Count; i++)
                {
                    List.Add(RawList[i]);
                }
            }
        }


        private void OnShowMore()
        {
            IsShowMoreButton = false;
            IsShowLessButton = true;
            if (RawList != null && RawList.Count > 0)
            {
                // A new collection is built from RawList, so later changes to RawList do not
                // appear in List until the next show more or show less.
                List = new ObservableCollection<ZenmeNiaListItemModel>(RawList);
            }
        }

        private void OnShowLess()
        {
            IsShowLessButton = false;
            IsShowMoreButton = true;
            // Rebuilds the first-three view from RawList.
            Init();
        }
    }
}
