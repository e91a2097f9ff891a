/*
 * Backs the duplicate-keyword settings dialog. The match type and scope start from the global
 * setting; confirm stores both as a new tuple and closes the window, while cancel only closes it.
 */
using EvroVo.Domain.Models;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Windows;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// How duplicate keywords are found (match type, and within a group, a plan or the account):
    /// starts from Global.RepeatKeywordConfig and writes it back on confirm.
    /// </summary>
    public class ConfigRepeatKeywordSetViewModel : BindableBase
    {
        private RepeatKeywordMathType _MathType;
        public RepeatKeywordMathType MathType
        {
            get { return _MathType; }
            set { SetProperty(ref _MathType, value); }
        }

        private RepeatKeywordByWhere _ByWhere;
        public RepeatKeywordByWhere ByWhere
        {
            get { return _ByWhere; }
            set { SetProperty(ref _ByWhere, value); }
        }

        public DelegateCommand<object> ConfirmCmd { get; private set; }
        public DelegateCommand<object> CancelCmd { get; private set; }

        public ConfigRepeatKeywordSetViewModel()
        {
            var config = Global.RepeatKeywordConfig;
            // The backing fields are set directly, so construction raises no change notifications.
            _MathType = config.Item1;
            _ByWhere = config.Item2;
            ConfirmCmd = new DelegateCommand<object>(OnConfirm);
            // Cancel leaves Global.RepeatKeywordConfig unchanged.
            CancelCmd = new DelegateCommand<object>((win) => (win as Window)?.Close());
        }

        private void OnConfirm(object win)
        {
            // Both values are replaced together, even if only one changed.
            Global.RepeatKeywordConfig = new Tuple<RepeatKeywordMathType, RepeatKeywordByWhere>(MathType, ByWhere);
            (win as Window)?.Close();
        }
    }
}
