/*
 * Drives a modal download progress dialog that can be sent to the background and later brought
 * back. A caller assigns ProcessAction and then calls BeginProcess, which hands it the shared
 * StepIndicator and cancellation source. The work reports progress through StepIndicator, and
 * State is read from its current step. ShowDialog binds a new view to this instance,
 * TurnToBackGround closes it and publishes this object for background tracking, and TurnToFront
 * reopens it. Meanwhile a DispatcherTimer rotates a shuffled list of tips every ten seconds until
 * OnCloseCallBack stops it.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using EvroVo.Common.Utils;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Events;
using EvroVo.Domain.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace EvroVo.Module.Material.ViewModels
{
    public class DownloadProcessIndicatorViewModel: BindableBase, IBackGroundWorker
    {
        private ScrollViewer detailsInfoSc;

        private string closeButtonCaption = "关闭";
        public string CloseButtonCaption
        {
            get { return closeButtonCaption; }
            set
            {
                // The button style is derived from the caption, so a caption change must also
                // announce CloseButtonStyle; only the exact caption 完成 selects the blue style.
                SetProperty(ref closeButtonCaption, value);
                RaisePropertyChanged(nameof(CloseButtonStyle));
            }
        }
        private DispatcherTimer timer;

        private Window associatedView;

        private string subTitle;
        public string SubTitle
        {
            get { return subTitle; }
            set { SetProperty(ref subTitle,value); }
        }
        public string CloseButtonStyle => closeButtonCaption == "完成"?"CommonBlueBtn": "CommonBtn";
        #region 温馨提示
        /// <summary>
        /// Falls back to an empty string when there are no tips or the index has run past the end
        /// of the list.
        /// </summary>
        public string Tip => TipsSource==null||TipsSource.Count<= _TipIndex ? string.Empty : TipsSource.ElementAt(_TipIndex);

        private int tipIndex;
        private int _TipIndex
        {
            get { return tipIndex; }
            set
            {
                tipIndex = value;
                // Tip is computed from the index, so every index change re-announces it.
                RaisePropertyChanged(nameof(Tip));
            }
        }

        public List<string> TipsSource { get; set; }
        #endregion
        public StepIndicator StepIndicator { get; set; } = new StepIndicator();

        /// <summary>
        /// This one source goes to ProcessAction and is cancelled both by Cancel and by the close
        /// callback.
        /// </summary>
        public CancellationTokenSource TskCancellationTokenSource = new CancellationTokenSource();
        public Action OnCloseCallBack { get; set; }


        public Action<StepIndicator, CancellationTokenSource> ProcessAction { get; set; }  //按步骤显示进度
        public ICommand SwitchToNextTipCmd { get; set; }
        public ICommand SwitchUserCmd { get; set; }

        public long OperateUserId { get; private set; }
        public DownloadProcessIndicatorViewModel(long userId)
        {
            OperateUserId = userId;
            #region 显示温馨提示
            timer = new DispatcherTimer();
            SwitchToNextTipCmd = new DelegateCommand(SwitchToNextTip);
            OnCloseCallBack = () =>
            {
                // Closing before the rate reaches 1 cancels the running work; once the work has
                // finished, closing only stops the tip timer.
                if (StepIndicator.ProcorssRate < 1)
                {
                    TskCancellationTokenSource.Cancel();
                }
                timer.Stop();
            };
            // Shuffles Consts.FeatureTips in place by swapping each position with a random one, so
            // the shared list itself is reordered, and TipsSource refers to that list rather than
            // to a copy.
            Random ran = new Random(DateTime.Now.Millisecond);
            for (int i = 0; i < Consts.FeatureTips.Count; i++)
            {
                int end = ran.Next(0, Consts.FeatureTips.Count);
                string temp = Consts.FeatureTips[i];
                Consts.FeatureTips[i] = Consts.FeatureTips[end];
                Consts.FeatureTips[end] = temp;
            }
            TipsSource = Consts.FeatureTips;
            timer.Interval = TimeSpan.FromMilliseconds(10000);
            timer.Tick += AutoSwitchToNextTip;
            timer.Start();
            #endregion
            SwitchUserCmd = new Prism.Commands.DelegateCommand(OnSwitchUser);
        }

        void AutoSwitchToNextTip(object sender, EventArgs e)
        {
            // Wraps to the first tip after the last one; with three tips the index goes 0, 1, 2,
            // 0.
            _TipIndex = _TipIndex < TipsSource.Count - 1 ? _TipIndex + 1 : 0;
        }

        public  void SwitchToNextTip()
        {
            // Stopping and restarting the timer gives a manually chosen tip the full ten seconds
            // before the next automatic switch.
            timer.Stop();
            _TipIndex = _TipIndex < TipsSource.Count - 1 ? _TipIndex + 1 : 0;
            timer.Start();
        }

        public void BeginProcess()
        {
            // ProcessAction must be assigned first, and it runs on the caller's thread.
            ProcessAction.Invoke(StepIndicator, TskCancellationTokenSource);
        }

        public void ScrollDetailsInfoToEnd()
        {
            // Queued on the application dispatcher so that worker code can call it; detailsInfoSc
            // is assigned only by ShowDialog, so the dialog must have been shown.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
           {
               detailsInfoSc.ScrollToBottom();
           }));
        }
        /// <summary>
        /// 显示下载进度对话框
        /// </summary>
        public void ShowDialog()
        {
            // A new view is built on each call, so reopening from the background creates a fresh
            // window bound to this same state.
            var view = new Views.DownloadProcessIndicator() { DataContext = this };
            associatedView = view;
            detailsInfoSc = view.DetailsInfoSc;
            view.Owner = Application.Current.MainWindow;
            view.ShowDialog();
        }

        public void TurnToBackGround()
        {
            if (associatedView != null)
            {
                ((FrameworkElement)associatedView).DataContext = null;
                associatedView.Close();
            }
            IEventAggregator eventAggregator = CommonServiceLocator.ServiceLocator.Current.GetService(typeof(IEventAggregator)) as IEventAggregator;
            eventAggregator.GetEvent<BackGroundWorkerPostEvent>().Publish(this);
        }

        public async  Task Cancel()
        {
            TskCancellationTokenSource.Cancel();
            // Completes only after the step indicator reaches Complete or Fail, which is up to
            // ProcessAction; the state is polled every 50 ms.
            while(State == WorkerState.Running)
            {
                await Task.Delay(50);
            }
        }

        public Task TurnToFront()
        {
            // Runs ShowDialog on the scheduler of the calling synchronization context, so this
            // must be called from the UI thread; the task ends when the modal dialog closes.
            return Task.Factory.StartNew(() =>
            {
                ShowDialog();
            }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
        }

        public WorkerState State
        {
            get
            {
                // Any step other than Complete or Fail, including the starting one, counts as
                // Running.
                switch (this.StepIndicator.CurrentStep)
                {
                    case MaterialDownloadStep.Complete:
                        return WorkerState.Complete;
                    case MaterialDownloadStep.Fail:
                        return WorkerState.Failed;
                    default:
                        return WorkerState.Running;
                }
            }
        }

        public BackGroundWorkerType WorkerType => BackGroundWorkerType.Download;

        private void OnSwitchUser()
        {
           
            // On Confirm, the PV event is published and this dialog is sent to the background
            // before the current user is replaced with the chosen account.
            var selectChildWnd = (ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.SelectAccount, this) as SelectAccountViewModel);
            if (selectChildWnd.ExitMode == DialogExitMode.Confirm)
            {
                IEventAggregator eventAggregator = CommonServiceLocator.ServiceLocator.Current.GetService(typeof(IEventAggregator)) as IEventAggregator;
                eventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.SwitchUser, 1));
                TurnToBackGround();
                Global.CurrentUser=selectChildWnd.SelectedAccount;
            }
        }
    }
}
