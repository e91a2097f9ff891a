/*
 * Drives a tag-picking dialog for one keyword or a batch of keywords. The constructor loads tags
 * from the repository, splits them into the important tag and the ordinary ones, and pre-checks
 * those whose IDs appear in the incoming comma-separated tag string. On confirm, the checked IDs
 * are gathered into TagResult. When nothing is checked, TagEditWay decides whether Result tells
 * the caller to apply that empty selection.
 */
using EvroVo.Common.Validation;
using EvroVo.Controls;
using EvroVo.Domain;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Models;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace EvroVo.Module.Material.ViewModels
{
    public class KeywordsTagEditViewModel : ValidatableBindableBase
    {
        #region 属性
        public MessageBoxResult Result { get; private set; }
        public List<long> TagResult { get; private set; }
        public bool IsBatch { get; set; }
        private TagEditWay _TagEditWay;
        public TagEditWay TagEditWay
        {
            get { return _TagEditWay; }
            set
            {
                SetProperty(ref _TagEditWay, value);
            }
        }

        /// <summary>
        /// ID -1 marks that no important tag was found, and the constructor hides the important-tag
        /// area in that case.
        /// </summary>
        private Node _ImportantTag = new Node() { ID = -1 };
        public Node ImportantTag
        {
            get { return _ImportantTag; }
            set { SetProperty(ref _ImportantTag, value); }
        }
        private Visibility _ImportantTagVisibility;
        public Visibility ImportantTagVisibility
        {
            get { return _ImportantTagVisibility; }
            set { SetProperty(ref _ImportantTagVisibility, value); }
        }

        public List<Node> List { get; set; } = new List<Node>();
        #endregion
        public KeywordsTagEditViewModel(bool isBatch, string tag)
        {
            IsBatch = isBatch;
            // A single keyword can only have its tags replaced, so the edit way is fixed to
            // Replace. In that mode, confirming with nothing checked means clearing the tags.
            if (isBatch == false)
            {
                TagEditWay = TagEditWay.Replace;
            }
            HashSet<string> tags;
            if (!string.IsNullOrWhiteSpace(tag))
            {
                // Example: "3,7,,7" yields {"3","7"}, because the empty entry is dropped and the
                // duplicate collapses. Matching later uses the string form of each tag ID, so an
                // entry with surrounding spaces would not match.
                tags = new HashSet<string>(tag.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            }
            else
            {
                tags = new HashSet<string>();
            }
            ConfirmCmd = new DelegateCommand<object>(OnConfirm);
            CancleCmd = new DelegateCommand<object>(OnCancle);
            using (ITagRepository repo = DBContext.GetRepository<ITagRepository>())
            {
                var tagList = repo.FindItems(null);
                if (tagList != null && tagList.Count() > 0)
                {
                    foreach (var tp in tagList)
                    {
                        // If more than one returned tag is important, each overwrites the previous
                        // one and only the last is kept. An important tag never goes into List.
                        if (tp.IsImportant)
                        {
                            ImportantTag = new Node()
                            {
                                ID = tp.ID,
                                Name = tp.Title,
                                IsChecked = tags.Contains(tp.ID.ToString()),
                            };
                        }
                        else
                        {
                            List.Add(new Node()
                            {
                                ID = tp.ID,
                                Name = tp.Title,
                                IsChecked = tags.Contains(tp.ID.ToString()),
                            });
                        }
                    }
                }
            }
            ImportantTagVisibility = ImportantTag.ID == -1 ? Visibility.Collapsed : Visibility.Visible;
        }

        public DelegateCommand<object> ConfirmCmd { get; private set; }
        private void OnConfirm(object win)
        {
            // A fresh list is built on each confirm, with the important tag first and the others
            // in List order, so a dialog left open after a declined prompt starts over the next
            // time.
            TagResult = new List<long>();
            if (ImportantTag.IsChecked == true)
            {
                TagResult.Add(ImportantTag.ID);
            }
            foreach (var item in List)
            {
                if (item.IsChecked == true)
                {
                    TagResult.Add(item.ID);
                }
            }
            if (TagResult.Count > 0)
            {
                Result = MessageBoxResult.OK;
            }
            else
            {
                switch (TagEditWay)
                {
                    // Appending or deleting no tags changes nothing, so the caller gets Cancel and
                    // skips the edit.
                    case TagEditWay.Append:
                    case TagEditWay.Delete:
                        Result = MessageBoxResult.Cancel;
                        break;
                    case TagEditWay.Replace:
                        //单个编辑如果什么都不选，就是清空标签
                        if (IsBatch)
                        {
                            //批量修改时，标签替换：如标签为空提示：您还未勾选任何标签
                            if (DialogMessageBox.Show("您还未勾选任何标签，点击“确认”将清除所选关键词下已标记的全部标签，请再次确认。", "提示信息") != MessageBoxResult.OK)
                            {
                                // Declining the prompt returns before the window is closed, so the
                                // dialog stays open with Result unchanged.
                                return;
                            }
                        }
                        Result = MessageBoxResult.OK;
                        break;
                }
            }
            (win as Window).Close();
        }

        public DelegateCommand<object> CancleCmd { get; set; }
        private void OnCancle(object win)
        {
            Result = MessageBoxResult.Cancel;
            (win as Window).Close();
        }
    }
}
