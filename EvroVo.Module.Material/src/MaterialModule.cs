using Unity;
using EvroVo.Controls;
using EvroVo.Controls.Interfaces;
using EvroVo.Domain.Models;
using EvroVo.Module.Material.ViewModels;
using EvroVo.Module.Material.Views;
using Prism.Events;
using Prism.Modularity;
using Prism.Regions;
using Prism.Unity;
using System.Collections.Generic;
using System.Windows;

namespace EvroVo.Module.Material
{
    /// <summary>
    /// Registers the material pages and the promotion menu (root key 2), puts the account bar into
    /// the shell's header region, and registers the handlers of the material dialogs.
    /// </summary>
    public partial class MaterialModule : IModule
    {
        /// <summary>
        /// The shell's region above the pages, holding the account bar.
        /// </summary>
        public const string HeaderRegion = "HeaderRegion";

        private IRegionManager _regionManager;
        private IUnityContainer _container;
        private IMenuManager _menuManager;
        private IEventAggregator _eventAggregator;

        public MaterialModule(IRegionManager regionManager, IUnityContainer container, IMenuManager menuManager, IEventAggregator ea)
        {
            _regionManager = regionManager;
            _container = container;
            _menuManager = menuManager;
            _eventAggregator = ea;
        }

        public void Initialize()
        {
            _menuManager.AddRootMenu(2, "推广管理", @"MaterialIcon");
            // Sub-menu 0 of root 2 is the delivery-management page (SetCurrentMenu(2,0)).
            _container.RegisterTypeForNavigation<DeliveryManage>();
            _menuManager.AddSubMenu(2, "推广管理", nameof(DeliveryManage));

            // The account bar: current account, download and upload.
            _container.RegisterTypeForNavigation<GlobalAccount>();
            _regionManager.RequestNavigate(HeaderRegion, nameof(GlobalAccount));

            // Each handler shows its window modally over the main window and returns the view
            // model the caller passed, which the caller reads once the window closes.
            ModalInteractManager.Instance.Register(ModalInteractType.AccountDailyBudgetSet, (para) =>
            {
                return ShowDialog(new AccountDailyBudgetSet(), para);
            });
            ModalInteractManager.Instance.Register(ModalInteractType.AccountIpExcludeSet, (para) =>
            {
                return ShowDialog(new IpExcludeSet(), para);
            });
            ModalInteractManager.Instance.Register(ModalInteractType.AreaSelect, (para) =>
            {
                return ShowDialog(new AreaChoose(), para);
            });

            // The plans and groups tabs' dialogs. The caller passes the
            // view model, or what it is built from, and reads the returned view model.
            ModalInteractManager.Instance.Register(ModalInteractType.Schedule, (para) =>
            {
                var viewModel = para as ScheduleViewModel ?? new ScheduleViewModel(para as ScheduleInfo ?? new ScheduleInfo());
                return ShowDialog(new Schedule(), viewModel);
            });
            ModalInteractManager.Instance.Register(ModalInteractType.BatchTextEdit, (para) =>
            {
                return ShowDialog(new BatchTextEdit(), para as BatchTextEditViewModel ?? new BatchTextEditViewModel());
            });
            ModalInteractManager.Instance.Register(ModalInteractType.BatchSetTrackUrl, (para) =>
            {
                var viewModel = para as BatchSetTrackUrlViewModel ?? new BatchSetTrackUrlViewModel(para is MaterialType ? (MaterialType)para : MaterialType.Keyword);
                return ShowDialog(new BatchSetTrackUrl(), viewModel);
            });
            ModalInteractManager.Instance.Register(ModalInteractType.AdGroupBusiness, (para) =>
            {
                // A string is the group's industry tags JSON, the dialog's starting choice.
                var viewModel = para as AdGroupChooseBusinessViewModel ?? new AdGroupChooseBusinessViewModel(para as string);
                return ShowDialog(new AdGroupChooseBusiness(), viewModel);
            });
            ModalInteractManager.Instance.Register(ModalInteractType.AdGroupBatchPriceEdit, (para) =>
            {
                return ShowDialog(new AdGroupBatchPriceEdit(), para as AdGroupBatchPriceEditViewModel ?? new AdGroupBatchPriceEditViewModel(_eventAggregator));
            });
            // AdGroupBatchEdit and ChooseGroup (their view models read the local database) are
            // registered in MaterialModule.PlansGroups.Data.cs.
            RegisterPlansGroupsDataDialogs();

            // Keywords and rankings: the ranking page under the promotion menu, the
            // ranking dialogs, and the keyword dialogs (the keywords tab opens these through
            // DialogHost; the handlers are their place for other callers).
            _container.RegisterTypeForNavigation<RankingManage>();
            _menuManager.AddSubMenu(2, "排名查询", nameof(RankingManage));
            ModalInteractManager.Instance.Register(ModalInteractType.RankingBatchPriceEdit, (para) =>
            {
                return ShowDialog(new RankingBatchPriceEdit(), para ?? new RankingBatchPriceEditViewModel(_eventAggregator));
            });
            ModalInteractManager.Instance.Register(ModalInteractType.ManageKeywords, (para) =>
            {
                return ShowDialog(new ManageKeywords(), para as ManageKeywordsViewModel ?? new ManageKeywordsViewModel(para as IEnumerable<RankingModel>));
            });
            ModalInteractManager.Instance.Register(ModalInteractType.KeywordBatchTextEdit, (para) =>
            {
                return ShowDialog(new KeywordBatchTextEdit(), para ?? new KeywordBatchTextEditViewModel(Application.Current.MainWindow));
            });
            ModalInteractManager.Instance.Register(ModalInteractType.KeywordsBatchPriceEdit, (para) =>
            {
                return ShowDialog(new KeywordsBatchPriceEdit(), para ?? new KeywordsBatchPriceEditViewModel(_eventAggregator));
            });
            ModalInteractManager.Instance.Register(ModalInteractType.EditKeywordsTag, (para) =>
            {
                return ShowDialog(new KeywordsTagEdit(), para as KeywordsTagEditViewModel ?? new KeywordsTagEditViewModel(false, para as string));
            });

            // The creatives tab's dialogs. The caller passes the view
            // model and reads it back. Without a selection the recommendation buttons pass only
            // the recommendation type, and the dialog then only browses.
            ModalInteractManager.Instance.Register(ModalInteractType.IedaBatchTextEdit, (para) =>
            {
                return ShowDialog(new IdeaBatchTextEdit(), para ?? new IdeaBatchTextEditViewModel());
            });
            System.Func<object, object> showIdeaRecommand = (para) =>
            {
                var viewModel = para as ViewModels.DeliveryManage.Ideas.IdeaRecommandViewModel;
                if (viewModel == null)
                {
                    viewModel = new ViewModels.DeliveryManage.Ideas.IdeaRecommandViewModel(System.Windows.Controls.DataGridSelectionMode.Extended, null);
                    if (para is CreativeRecommendType)
                    {
                        viewModel.RecommendType = (CreativeRecommendType)para;
                    }
                }
                return ShowDialog(new IdeaRecommand(), viewModel);
            };
            ModalInteractManager.Instance.Register(ModalInteractType.IdeaRecommand, showIdeaRecommand);
            ModalInteractManager.Instance.Register(ModalInteractType.IdeaRecommandTitle, showIdeaRecommand);
            ModalInteractManager.Instance.Register(ModalInteractType.IdeaRecommandDesc, showIdeaRecommand);
            ModalInteractManager.Instance.Register(ModalInteractType.IdeaPictureBatchEdit, (para) =>
            {
                return ShowDialog(new IdealPictureBatchEdit(), para);
            });
            ModalInteractManager.Instance.Register(ModalInteractType.IdeaPictureAdd, (para) =>
            {
                return ShowDialog(new IdealPictureAdd(), para);
            });

            // Import, export, the duplicate-keyword settings and the reports
            // page. The delivery page opens the three dialogs with no parameter.
            ModalInteractManager.Instance.Register(ModalInteractType.Import, (para) =>
            {
                return ShowDialog(new Import(), para as ImportViewModel ?? new ImportViewModel(_eventAggregator));
            });
            ModalInteractManager.Instance.Register(ModalInteractType.Export, (para) =>
            {
                return ShowDialog(new Export(), para as ExportViewModel ?? new ExportViewModel());
            });
            ModalInteractManager.Instance.Register(ModalInteractType.ConfigRepeatKeywordSet, (para) =>
            {
                return ShowDialog(new ConfigRepeatKeywordSet(), para as ConfigRepeatKeywordSetViewModel ?? new ConfigRepeatKeywordSetViewModel());
            });
            _container.RegisterTypeForNavigation<EffectManage>();
            _menuManager.AddSubMenu(2, "效果管理", nameof(EffectManage));

            // The advanced styles tab's pages and dialogs, in
            // MaterialModule.ZenmeNia.cs and MaterialModule.ZenmeNiaPages.cs.
            RegisterZenmeNiaDialogs();
            RegisterZenmeNiaPages();

            // Download and upload: the account bar's download asks first, then runs the
            // download in its progress dialog, which can be sent to the background by switching
            // account; the upload dialogs run UploadViewModel (the caller's, or one over the whole
            // account).
            ModalInteractManager.Instance.Register(ModalInteractType.ConfirmMaterialDownload, (para) =>
            {
                return ShowDialog(new ConfirmDownloadMaterial(), para ?? new ConfirmDownloadMaterialViewModel());
            });
            ModalInteractManager.Instance.Register(ModalInteractType.MaterialDownload, (para) =>
            {
                var account = Global.CurrentUser;
                var confirm = new ConfirmDownloadMaterialViewModel();
                using (var repo = EvroVo.Domain.Data.DBContext.GetRepository<EvroVo.Domain.Data.Repositories.IAdPlanRepository>(account.UserId))
                {
                    confirm.PlanCount = System.Linq.Enumerable.Count(repo.FindItemsAsync(account.UserId).Result);
                }
                ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.ConfirmMaterialDownload, confirm);
                if (confirm.ExitMode != DialogExitMode.Confirm)
                {
                    return confirm;
                }
                var indicator = new DownloadProcessIndicatorViewModel(account.UserId) { SubTitle = account.UserName };
                var downloader = new MaterialDownloader(account);
                var dispatcher = Application.Current.Dispatcher;
                indicator.ProcessAction = (steps, tokenSource) => System.Threading.Tasks.Task.Run(() => downloader.Run((step, description) => dispatcher.Invoke(() =>
                {
                    steps.GotoStep(step, description);
                    if (step == MaterialDownloadStep.Complete)
                    {
                        indicator.CloseButtonCaption = "完成";
                    }
                    indicator.ScrollDetailsInfoToEnd();
                }), tokenSource.Token));
                indicator.BeginProcess();
                indicator.ShowDialog();
                return indicator;
            });
            ModalInteractManager.Instance.Register(ModalInteractType.SelectAccount, (para) =>
            {
                return ShowDialog(new SelectAccount(), new SelectAccountViewModel(para as IBackGroundWorker));
            });
            ModalInteractManager.Instance.Register(ModalInteractType.MaterialUpload, (para) =>
            {
                var model = para as UploadViewModel ?? new UploadViewModel(_eventAggregator);
                model.Start();
                return ShowDialog(new Upload(), model);
            });
        }

        private static object ShowDialog(Window wnd, object viewModel)
        {
            wnd.DataContext = viewModel;
            wnd.Owner = Application.Current.MainWindow;
            wnd.ShowDialog();
            return wnd.DataContext;
        }
    }
}
