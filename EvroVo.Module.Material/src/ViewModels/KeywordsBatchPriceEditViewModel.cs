/*
 * Holds the settings for a batch price change on keywords: a fixed price, a raise by amount or a
 * raise by rate (each with its own BatchPriceOptWay), plus a BatchPriceSuggest choice. The
 * dialog's buttons run ConfirmCmd or CancleCmd, which set Result to OK or Cancel and close the
 * window passed as the command parameter. Close lets other code shut the dialog by finding windows
 * owned by ParentWindow whose DataContext is this instance, running on ParentWindow's dispatcher.
 * The properties raise no change notification, so the view reads them rather than tracking
 * updates.
 */
using Prism.Commands;
using Prism.Events;
using EvroVo.Domain.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using Dapper.FastCrud;

namespace EvroVo.Module.Material.ViewModels
{
    public class KeywordsBatchPriceEditViewModel : BaseViewModel
    {
        IEventAggregator _ea;

        #region Properties

        BatchPriceEditType _EditType;
        public BatchPriceEditType EditType
        {
            get { return _EditType; }
            set { _EditType = value; }
        }
        

        Decimal? _FixedPrice;
        public Decimal? FixedPrice
        {
            get { return _FixedPrice; }
            set { _FixedPrice = value; }
        }
        

        
        BatchPriceOptWay _RaisePriceOptWay ;
        public BatchPriceOptWay RaisePriceOptWay
        {
            get { return _RaisePriceOptWay; }
            set { _RaisePriceOptWay = value; }
        }


        Decimal? _RaisePrice;

        public Decimal? RaisePrice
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

        Decimal? _RaiseRate;
        public Decimal? RaiseRate
        {
            get { return _RaiseRate; }
            set { _RaiseRate = value; }
        }

        BatchPriceSuggest _BatchPriceSuggest;
        public BatchPriceSuggest BatchPriceSuggest
        {
            get { return _BatchPriceSuggest; }
            set { _BatchPriceSuggest = value; }
        }

        
         
        #endregion
                
        
        public KeywordsBatchPriceEditViewModel(IEventAggregator ea)
        {
            _ea = ea;

            this.ConfirmCmd = new DelegateCommand<object>(OnConfirm);
            this.CancleCmd = new DelegateCommand<object>(OnCancle);
                       
        }


        /// <summary>
        /// Chains to the event-aggregator constructor with Global.EventAggregator so both commands
        /// are created, then stores the owner window that Close searches.
        /// </summary>
        public KeywordsBatchPriceEditViewModel(Window parentWindow) : this(Global.EventAggregator)
        {
            ParentWindow = parentWindow;
        }

        /// <summary>
        /// Positions of the keywords to edit in the keyword list.
        /// </summary>
        public IList<int> SelectedIndexs { get; set; }

        /// <summary>
        /// The window the dialog is shown over.
        /// </summary>
        public Window ParentWindow { get; }

        /// <summary>
        /// Closes the dialog if it is still open; called from the worker once the edit is done.
        /// </summary>
        public void Close()
        {
            ParentWindow?.Dispatcher.Invoke(() =>
            {
                // ToList takes a snapshot of the matches, so the loop does not enumerate
                // OwnedWindows while closing windows removes them from it.
                foreach (var window in ParentWindow.OwnedWindows.OfType<Window>().Where(w => w.DataContext == this).ToList())
                {
                    window.Close();
                }
            });
        }

        public MessageBoxResult Result { get; private set; }

        public DelegateCommand<object> ConfirmCmd
        {
            get; private set;
        }

        /// <summary>
        /// The parameter must be the dialog Window, or the cast throws. Result is set before
        /// closing, so a caller reading it once ShowDialog returns sees OK.
        /// </summary>
        void OnConfirm(object win)
        {
            this.Result = MessageBoxResult.OK;
            ((Window)win).Close();
        }

        public DelegateCommand<object> CancleCmd
        {
            get; set;
        }

        void OnCancle(object win)
        {
            // Same pattern as OnConfirm, so the caller sees Cancel after the window closes.
            this.Result = MessageBoxResult.Cancel;
            ((Window)win).Close();
        }
    }
}
