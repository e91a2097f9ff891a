using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Dapper.FastCrud;
using EvroVo.Controls;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Models;
using EvroVo.Domain.Services;
using Prism.Commands;
using Prism.Mvvm;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// The keywords whose rankings are watched: the ranking page's list, to which local keywords
    /// found by their text are added and from which watched ones are removed, on the server at once.
    /// Result is OK when the watched list changed, so the page loads its rankings again.
    /// </summary>
    public class ManageKeywordsViewModel : BindableBase
    {
        private readonly IDianjingService service;
        private string searchText;
        private bool isChanged;

        public ManageKeywordsViewModel(IEnumerable<RankingModel> keywords)
        {
            service = ServiceFactory.GetService<IDianjingService>();
            Keywords = new ObservableCollection<RankingModel>(keywords ?? Enumerable.Empty<RankingModel>());
            SearchCmd = new DelegateCommand(OnSearch);
            AddCmd = new DelegateCommand<IList>(OnAdd);
            RemoveCmd = new DelegateCommand<IList>(OnRemove);
            // The changes are made on the server as they are made, so either button only closes.
            ConfirmCmd = new DelegateCommand<object>(OnClose);
            CancleCmd = ConfirmCmd;
        }

        public MessageBoxResult Result { get; private set; }

        /// <summary>
        /// The watched keywords.
        /// </summary>
        public ObservableCollection<RankingModel> Keywords { get; }

        /// <summary>
        /// Local keywords, already online, whose text holds the search text and that are not watched yet.
        /// </summary>
        public ObservableCollection<RankingModel> SearchResults { get; } = new ObservableCollection<RankingModel>();

        public string SearchText
        {
            get { return searchText; }
            set { SetProperty(ref searchText, value); }
        }

        public DelegateCommand SearchCmd { get; }

        /// <summary>
        /// Watches the selected search results (the parameter is the list's SelectedItems).
        /// </summary>
        public DelegateCommand<IList> AddCmd { get; }

        /// <summary>
        /// Stops watching the selected keywords (the parameter is the list's SelectedItems).
        /// </summary>
        public DelegateCommand<IList> RemoveCmd { get; }

        public DelegateCommand<object> ConfirmCmd { get; }

        public DelegateCommand<object> CancleCmd { get; }

        private void OnSearch()
        {
            SearchResults.Clear();
            if (string.IsNullOrWhiteSpace(SearchText))
            {
                return;
            }
            var repository = DBContext.GetRepository<IAdSearchKeywordsRepository>();
            var onlineIds = repository.FindItems(c => c
                    .Where($"{nameof(AdSearchKeywords.Keyword):C} LIKE @Keyword AND {nameof(AdSearchKeywords.AdSearchKeywordsID):C}!=0 AND {nameof(AdSearchKeywords.LocalStatus):C}!=-1")
                    .WithParameters(new { Keyword = "%" + SearchText.Trim() + "%" }))
                .Select(k => k.AdSearchKeywordsID)
                .Where(id => Keywords.All(w => w.AdSearchKeywordsID != id))
                .Distinct()
                .Take(200)
                .ToList();
            foreach (var keyword in repository.FindRankingsByIds(onlineIds))
            {
                SearchResults.Add(keyword);
            }
        }

        private void OnAdd(IList selected)
        {
            var list = selected?.OfType<RankingModel>().ToList();
            if (list == null || list.Count == 0)
            {
                return;
            }
            var result = service.BatchAddRanking(list);
            if (result.Errno != 0)
            {
                DialogMessageBox.Show(result.GetErrorMsg(), "提示信息");
                return;
            }
            foreach (var keyword in list)
            {
                SearchResults.Remove(keyword);
                Keywords.Add(keyword);
            }
            isChanged = true;
        }

        private void OnRemove(IList selected)
        {
            var list = selected?.OfType<RankingModel>().ToList();
            if (list == null || list.Count == 0)
            {
                return;
            }
            var result = service.BatchDeleteRanking(list);
            if (result.Errno != 0)
            {
                DialogMessageBox.Show(result.GetErrorMsg(), "提示信息");
                return;
            }
            foreach (var keyword in list)
            {
                Keywords.Remove(keyword);
            }
            isChanged = true;
        }

        private void OnClose(object win)
        {
            Result = isChanged ? MessageBoxResult.OK : MessageBoxResult.Cancel;
            ((Window)win).Close();
        }
    }
}
