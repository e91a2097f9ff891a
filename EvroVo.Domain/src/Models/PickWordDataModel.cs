/*
 * Bindable row for a picked search word. It holds the word, the search word, the trigger type,
 * idea caption, plan and group names, spend, views, clicks, click rate and cost per click. Two
 * flags mark the word for adding to the keyword list or the negative word list. Every setter goes
 * through SetProperty, so a change notice is raised only when the value differs.
 */
using Prism.Mvvm;

namespace EvroVo.Domain.Models
{
    public class PickWordDataModel : BindableBase
    {
        private string keyWord;
        public string KeyWord
        {
            get { return keyWord; }
            set { SetProperty(ref keyWord, value); }
        }
        private string searchWord;
        public string SearchWord
        {
            get { return searchWord; }
            set { SetProperty(ref searchWord, value); }
        }
        private TriggerType triggerType;
        public TriggerType TriggerType
        {
            get { return triggerType; }
            set { SetProperty(ref triggerType, value); }
        }
        private string ideaCaption;
        public string IdeaCaption
        {
            get { return ideaCaption; }
            set { SetProperty(ref ideaCaption, value); }
        }
        private string plan;
        public string Plan
        {
            get { return plan; }
            set { SetProperty(ref plan, value); }
        }
        private string group;
        public string Group
        {
            get { return group; }
            set { SetProperty(ref group, value); }
        }

        private decimal _TotalCost;
        public decimal TotalCost
        {
            get { return _TotalCost; }
            set { SetProperty(ref _TotalCost, value); }
        }
        private int _Views;
        public int Views
        {
            get { return _Views; }
            set { SetProperty(ref _Views, value); }
        }
        private int _Clicks;
        public int Clicks
        {
            get { return _Clicks; }
            set { SetProperty(ref _Clicks, value); }
        }
        /// <summary>
        /// Ctr and CPC are stored as given and are not computed from Clicks, Views or TotalCost.
        /// </summary>
        private decimal _Ctr;
        public decimal Ctr
        {
            get { return _Ctr; }
            set { SetProperty(ref _Ctr, value); }
        }
        private decimal _CPC;
        public decimal CPC
        {
            get { return _CPC; }
            set { SetProperty(ref _CPC, value); }
        }
        /// <summary>
        /// The two add flags are independent; nothing here prevents both from being true.
        /// </summary>
        private bool _IsAddToKeyWordLst;
        public bool IsAddToKeyWordLst
        {
            get { return _IsAddToKeyWordLst; }
            set { SetProperty(ref _IsAddToKeyWordLst, value); }
        }
        private bool _IsAddToNegativeWordLst;
        public bool IsAddToNegativeWordLst
        {
            get { return _IsAddToNegativeWordLst; }
            set { SetProperty(ref _IsAddToNegativeWordLst, value); }
        }
    }

}
