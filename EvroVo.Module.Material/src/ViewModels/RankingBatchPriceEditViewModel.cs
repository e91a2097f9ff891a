/*
 * Holds the choices of a batch price edit dialog: how the change is applied, a raise amount and a
 * lower amount each with its unit type, optional upper and lower price limits, and a suggestion
 * setting. Each property setter only stores its value. The confirm and cancel commands take the
 * dialog window as their parameter, set Result, and then close that window. Code that shows the
 * window can read Result and the chosen values after it closes.
 */
using Prism.Commands;
using Prism.Events;
using System.Windows;

namespace EvroVo.Module.Material.ViewModels
{
    public class RankingBatchPriceEditViewModel : BaseViewModel
    {
        IEventAggregator _ea;

        Domain.Models.BatchPriceOptWay _OptWay;

        public Domain.Models.BatchPriceOptWay OptWay
        {
            get { return _OptWay; }
            set { _OptWay = value; }
        } 
        
        decimal? _RaisePrice;

        public decimal? RaisePrice
        {
            get { return _RaisePrice; }
            set { _RaisePrice = value; }
        }

        Domain.Models.BatchPriceUnitType _RaiseUnitType;

        public Domain.Models.BatchPriceUnitType RaiseUnitType
        {
            get { return _RaiseUnitType; }
            set { _RaiseUnitType = value; }
        }

        bool _IsNoMoreThan;

        /// <summary>
        /// This flag is read together with NoMoreThanPrice, which stays nullable so the limit can
        /// be left blank.
        /// </summary>
        public bool IsNoMoreThan
        {
            get { return _IsNoMoreThan; }
            set { _IsNoMoreThan = value; }
        }        

        decimal? _NoMoreThanPrice;

        public decimal? NoMoreThanPrice
        {
            get { return _NoMoreThanPrice; }
            set { _NoMoreThanPrice = value; }
        }

        decimal? _LowerPrice;

        public decimal? LowerPrice
        {
            get { return _LowerPrice; }
            set { _LowerPrice = value; }
        }

        Domain.Models.BatchPriceUnitType _LowerUnitType;

        public Domain.Models.BatchPriceUnitType LowerUnitType
        {
            get { return _LowerUnitType; }
            set { _LowerUnitType = value; }
        }

        private bool _IsNoLessThan;

        /// <summary>
        /// This flag is paired with NoLessThanPrice in the same way as the upper limit.
        /// </summary>
        public bool IsNoLessThan
        {
            get { return _IsNoLessThan; }
            set { _IsNoLessThan = value; }
        }

        decimal? _NoLessThanPrice;

        public decimal? NoLessThanPrice
        {
            get { return _NoLessThanPrice; }
            set { _NoLessThanPrice = value; }
        }        

        bool _IsSuggest;

        public bool IsSuggest
        {
            get { return _IsSuggest; }
            set { _IsSuggest = value; }
        }  

        Domain.Models.BatchPriceSuggest _BatchPriceSuggest;

        public Domain.Models.BatchPriceSuggest BatchPriceSuggest
        {
            get { return _BatchPriceSuggest; }
            set { _BatchPriceSuggest = value; }
        }
        



        /// <summary>
        /// This stays MessageBoxResult.None until a command runs, so closing the window any other
        /// way leaves it None.
        /// </summary>
        public MessageBoxResult Result { get; private set; }

        public RankingBatchPriceEditViewModel(IEventAggregator ea)
        {
            _ea = ea;

            // Both commands run for any parameter, because no can-execute check is supplied.
            ConfirmCmd = new DelegateCommand<object>(OnConfirm);
            CancleCmd = new DelegateCommand<object>(OnCancle);
        }

        public DelegateCommand<object> ConfirmCmd { get; private set; }

        /// <summary>
        /// Result is set before Close so it is already in place when the window closes. A
        /// non-Window parameter makes the cast throw.
        /// </summary>
        private void OnConfirm(object win)
        {
            Result = MessageBoxResult.OK;
            ((Window)win).Close();
        }

        public DelegateCommand<object> CancleCmd { get; set; }

        /// <summary>
        /// This mirrors OnConfirm, but records Cancel.
        /// </summary>
        private void OnCancle(object win)
        {
            Result = MessageBoxResult.Cancel;
            ((Window)win).Close();
        }
    }
}
