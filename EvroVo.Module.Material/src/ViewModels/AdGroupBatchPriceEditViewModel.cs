/*
 * Holds what a user enters in a batch price edit dialog: an edit type, a fixed price, and a price
 * change and rate change, each paired with its own BatchPriceOptWay. The confirm and cancel
 * commands both take the dialog window as their parameter, record the outcome in Result and then
 * close that window. The caller reads Result and the entered values after the window closes.
 */
using EvroVo.Domain.Models;
using Prism.Commands;
using Prism.Events;
using System.Windows;

namespace EvroVo.Module.Material.ViewModels
{
    public class AdGroupBatchPriceEditViewModel : BaseViewModel
    {
        IEventAggregator _ea;

        public AdGroupBatchPriceEditViewModel(IEventAggregator ea)
        {
            _ea = ea;
            ConfirmCmd = new DelegateCommand<object>(OnConfirm);
            CancleCmd = new DelegateCommand<object>(OnCancle);
        }

        BatchPriceEditType _EditType;
        public BatchPriceEditType EditType
        {
            get { return _EditType; }
            set
            {
                _EditType = value;
            }
        }


        decimal? _FixedPrice;
        /// <summary>
        /// 修改价格方式 为 固定价格 的出价金额
        /// </summary>
        public decimal? FixedPrice
        {
            get { return _FixedPrice; }
            set { _FixedPrice = value; }
        }

        /// <summary>
        /// Applies to RaisePrice; RaiseRate has its own separate way in RaiseRateOptWay.
        /// </summary>
        BatchPriceOptWay _RaisePriceOptWay;
        public BatchPriceOptWay RaisePriceOptWay
        {
            get { return _RaisePriceOptWay; }
            set { _RaisePriceOptWay = value; }
        }

        decimal? _RaisePrice;
        /// <summary>
        /// 修改价格方式 为 涨跌价格 的操作
        /// </summary>
        public decimal? RaisePrice
        {
            get { return _RaisePrice; }
            set { _RaisePrice = value; }
        }

        BatchPriceOptWay _RaiseRateOptWay;
        public BatchPriceOptWay RaiseRateOptWay
        {
            get { return _RaiseRateOptWay; }
            set { _RaiseRateOptWay = value; }
        }


        decimal? _RaiseRate;
        /// <summary>
        /// 修改价格方式 为 涨跌幅度 的操作
        /// </summary>
        public decimal? RaiseRate
        {
            get { return _RaiseRate; }
            set { _RaiseRate = value; }
        }

        /// <summary>
        /// 用户编辑结果
        /// </summary>
        public MessageBoxResult Result { get; private set; }

        public DelegateCommand<object> ConfirmCmd
        { get; private set; }

        /// <summary>
        /// The command parameter must be the dialog Window: any other type throws
        /// InvalidCastException, and null throws NullReferenceException when Close is called.
        /// </summary>
        void OnConfirm(object win)
        {
            // Result is set before Close so that it is already recorded when the caller regains
            // control after the window closes.
            Result = MessageBoxResult.OK;
            ((Window)win).Close();
        }

        public DelegateCommand<object> CancleCmd { get; set; }

        void OnCancle(object win)
        {
            Result = MessageBoxResult.Cancel;
            ((Window)win).Close();
        }
    }
}
