/*
 * Drives the upgrade window as a state machine over UpgradeStep: check the server, offer the
 * update, download the package, then verify and run the installer. The parameterless path queries
 * IDianjingService and then calls InitCheck. Alternatively, a CheckVersionDto from the caller
 * fills the same state without a request. UpgradeCmd sends every press to Upgrade, which acts on
 * the current step, so one button retries a failed check, starts or follows a download, or
 * installs. Download progress and package data live in UpgradeAssistant.Instance, so a download
 * already running is picked up here.
 */
using EvroVo.Common.Commands;
using EvroVo.Common.Interfaces;
using EvroVo.Common.Utils;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Dto;
using EvroVo.Domain.Services;
using EvroVo.Shell.Helper;
using static NewLife.EnumHelper;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace EvroVo.Shell.ViewModels
{
    public class UpgradeViewModel : BindableBase
    {
        /// <summary>
        /// Holds the server's answer; the parameterless path fills it after the check, and the dto
        /// constructor replaces it with the caller's object.
        /// </summary>
        private CheckVersionDto checkVersionInfo = new CheckVersionDto();

        /// <summary>
        /// Set only once a package is known to be complete, either by InitCheck or after a finished
        /// download; Upgrade refuses to install while it is empty.
        /// </summary>
        private string downloadFileName = null;

        private bool isLastVersion = false;
        public bool IsLastVersion
        {
            get
            {
                return isLastVersion;
            }
            set
            {
                SetProperty(ref isLastVersion, value);
                // Only the false case changes the tip; setting true leaves the previous text in
                // place.
                if (!isLastVersion)
                {
                    UpgradeTip = "一键升级";
                }
            }
        }


        private string currentVersionNum = Global.GetVersion();

        UpgradeStep upgradeStep;
        public UpgradeStep UpgradeStep
        {
            get
            {
                return upgradeStep;
            }
            set
            {
                SetProperty(ref upgradeStep, value);
            }
        }



        private string versionTitle;
        public string VersionTitle
        {
            get { return versionTitle; }
            set
            {
                SetProperty(ref versionTitle, value);
            }
        }

        private string versionInfo;
        public string VersionInfo
        {
            get
            {
                return versionInfo;
            }
            set
            {
                SetProperty(ref versionInfo, value);
            }
        }

        private string upgradeTip;
        public string UpgradeTip
        {
            get
            {
                return upgradeTip;
            }
            set
            {
                SetProperty(ref upgradeTip, value);
            }
        }

        private double downloadPercent;
        public double DownloadPercent
        {
            get
            {
                return downloadPercent;
            }
            set
            {
                SetProperty(ref downloadPercent, value);
            }
        }

        /// <summary>
        /// Example: with EnableSkip 3, skipping is offered while the stored SkipCount is 0, 1 or 2;
        /// with EnableSkip 0 it is never offered.
        /// </summary>
        public bool IsEnableSkip
        {
            get
            {
                if ((UpgradeStep == UpgradeStep.FindNewVersion || UpgradeStep == UpgradeStep.WaitToInstall)
                    && UpgradeAssistant.Instance.GetLocalDownloadPackageVerson().SkipCount < checkVersionInfo.EnableSkip)
                {
                    return true;
                }
                return false;
            }
        }

        private bool isSkip = false;
        /// <summary>
        /// True only after Skip has run on this instance.
        /// </summary>
        public bool IsSkip
        {
            get
            {
                return isSkip;
            }
        }

       
        public ICommand SkipCmd { get; set; }

        private IAsyncCommand upgradeCmd;
        public IAsyncCommand UpgradeCmd
        {
            get
            {
                return upgradeCmd;
            }
            set
            {
                SetProperty(ref upgradeCmd, value);
            }
        }

        public UpgradeViewModel(bool needCheck = true)
        {
            SkipCmd = new DelegateCommand<object>(Skip);
            UpgradeCmd = (AsyncCommandWithParameter<object>)AsyncCommand.Create((token, o) => Upgrade(token, o));
            if (needCheck)
            {
                // ContinueWith without options runs InitCheck once the check task ends, whether it
                // succeeded, reported an error or threw.
                CheckNewVersion().ContinueWith(t => InitCheck());
            }
        }

        /// <summary>
        /// Chains to this(false), so no server request is made; currentVersionNum comes from the
        /// dto instead of Global.GetVersion().
        /// </summary>
        public UpgradeViewModel(CheckVersionDto dto) : this(false)
        {
            checkVersionInfo = dto;
            VersionInfo = dto.Description;
            currentVersionNum = dto.CurrentVersionNum;
            UpdateTip();
            InitCheck();
        }

        /// <summary>
        /// Each skip adds one to SkipCount and saves it through SavePackageVersonToLocal;
        /// IsEnableSkip compares that count with EnableSkip.
        /// </summary>
        void Skip(object wndPara)
        {
            var package = UpgradeAssistant.Instance.GetLocalDownloadPackageVerson();
            package.SkipCount += 1;
            UpgradeAssistant.Instance.SavePackageVersonToLocal(package);
            isSkip = true;
            (wndPara as Window).Close();
        }

        /// <summary>
        /// Jumps straight to WaitToInstall when a saved package exists, no download is running and
        /// the package's MD5 equals the expected one; otherwise the step set by UpdateTip stays. If
        /// a download is already running, it sets FindNewVersion and runs UpgradeCmd, whose
        /// download branch then only polls that download.
        /// </summary>
        void InitCheck()
        {
            var package = UpgradeAssistant.Instance.GetLocalDownloadPackageVerson();
            if (!string.IsNullOrEmpty(package.FileAddress)
                && !UpgradeAssistant.Instance.IsDownloading
                && File.Exists(package.FileAddress)
                && UpgradeAssistant.Instance.GetFileMd5Hash(package.FileAddress) == this.checkVersionInfo.Md5)
            {
                downloadFileName = package.FileAddress;
                UpgradeStep = UpgradeStep.WaitToInstall;
                UpgradeTip = "安装";
            }
            else if (UpgradeAssistant.Instance.IsDownloading)
            {
                UpgradeStep = UpgradeStep.FindNewVersion;
                UpgradeCmd?.ExecuteAsync(null).ContinueWith(t => CommandManager.InvalidateRequerySuggested());
            }
        }

        void UpdateTip()
        {
            // Version numbers are compared part by part as numbers. A smaller current value means
            // an update is offered.
            if (CompareVersionNum(currentVersionNum, checkVersionInfo.LastVersionNum) < 0)
            {
                IsLastVersion = false;
                UpgradeStep = UpgradeStep.FindNewVersion;
                VersionTitle = "发现新版本：360点睛推广客户端" + checkVersionInfo.LastVersionNum;
            }
            else
            {
                IsLastVersion = true;
                UpgradeStep = UpgradeStep.CurrentIsLastVersion;
                VersionTitle = "当前版本已是最新版：360点睛推广客户端" + currentVersionNum;
            }
        }

        /// <summary>
        /// If either string is not a valid Version, falls back to a culture-sensitive string
        /// comparison. "1.10.0" against "1.9.2" parses, and 10 &gt; 9 gives a positive result, so
        /// no update is offered.
        /// </summary>
        private static int CompareVersionNum(string current, string latest)
        {
            Version currentVer, latestVer;
            if (Version.TryParse(current, out currentVer) && Version.TryParse(latest, out latestVer))
            {
                return currentVer.CompareTo(latestVer);
            }
            return current.CompareTo(latest);
        }

     

        async System.Threading.Tasks.Task CheckNewVersion()
        {
            UpgradeStep = UpgradeStep.IsChecking;
            var result = await ServiceFactory.GetService<IDianjingService>().CheckClientVersion() as ResultData<object>;

            // Errno 0 means the data dictionary carries version_num, md5_sign, intro, url and
            // enable_skip. Any other code shows the server message and sets CheckFialed, which
            // makes the next Upgrade call run the check again.
            if (result.Errno == 0)
            {
                var data = result.Data as IDictionary<string, object>;
                checkVersionInfo.LastVersionNum = data["version_num"].ToString();
                checkVersionInfo.Md5 = data["md5_sign"].ToString();
                checkVersionInfo.Description = VersionInfo = data["intro"].ToString();
                checkVersionInfo.DownloadUrl = data["url"].ToString();
                checkVersionInfo.EnableSkip = Convert.ToInt32(data["enable_skip"]);

                UpdateTip();
            }
            else
            {
                UpgradeStep = UpgradeStep.CheckFialed;
                VersionTitle = "检测过程发生异常：";
                VersionInfo = result.Message;
            }

        }


        /// <summary>
        /// Dispatches on UpgradeStep, so each press performs exactly one stage: check again, close
        /// the window, download, or install.
        /// </summary>
        async System.Threading.Tasks.Task Upgrade(CancellationToken token, object obj)
        {
            if (UpgradeStep == UpgradeStep.IsChecking || UpgradeStep == UpgradeStep.CheckFialed)
            {
                await CheckNewVersion();
            }
            else if (UpgradeStep == UpgradeStep.CurrentIsLastVersion)
            {
                SystemCommands.CloseWindow(obj as Window);
            }
            else if (UpgradeStep == UpgradeStep.FindNewVersion || UpgradeStep == UpgradeStep.DownloadingPackageFailed)
            {
                // Runs on a task because the body blocks on the download and sleeps while polling.
                await System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    // Receives exceptions raised in the Do body, including the one thrown for an
                    // incomplete download. Name-resolution failures, connection failures and
                    // timeouts get fixed descriptions, while others keep their own message. The
                    // step becomes DownloadingPackageFailed, so the next press retries.
                    AspectF.Define.ErrorHandle((error) =>
                    {
                        string msg = string.Empty;
                        if (error is WebException webEx)
                        {
                            if (webEx.Status == WebExceptionStatus.NameResolutionFailure ||
                                webEx.Status == WebExceptionStatus.ConnectFailure)
                            {
                                msg = DianjingErrNo.UnConnectToServer.GetDescription();
                            }
                            else if (webEx.Status == WebExceptionStatus.Timeout)
                            {
                                msg = DianjingErrNo.ConnectTimeOut.GetDescription();
                            }
                        }
                        if (string.IsNullOrEmpty(msg))
                        {
                            msg = error.Message;
                        }
                        UpgradeStep = UpgradeStep.DownloadingPackageFailed;
                        VersionTitle = "下载升级包失败";
                        VersionInfo = msg;
                        CommonHelper.Logger.LogException(error);
                    }).Do(() =>
                    {
                        // UpdateTip restores the title and step from the check result before the
                        // step moves on to DownloadingPackage.
                        UpdateTip();
                        UpgradeStep = UpgradeStep.DownloadingPackage;
                        UpgradeTip = "正在下载安装文件...";
                        VersionInfo = checkVersionInfo.Description;
                        if (!UpgradeAssistant.Instance.IsDownloading)
                        {
                            // Wait blocks until the download task completes; if a download is
                            // already running, it is only followed.
                            UpgradeAssistant.Instance.DownloadAndSaveInfoWhenCheckNew().Wait();
                        }
                        // The do-while reads the percentage at least once, then every 300 ms until
                        // IsDownloading turns false.
                        do
                        {
                            DownloadPercent = UpgradeAssistant.Instance.DownloadPercent;
                            System.Threading.Thread.Sleep(300);
                        }
                        while (UpgradeAssistant.Instance.IsDownloading);

                        // Progress is a fraction, so exactly 1 marks a complete download; anything
                        // less is treated as a failure.
                        if (UpgradeAssistant.Instance.DownloadPercent == 1)
                        {
                            downloadFileName = UpgradeAssistant.Instance.GetLocalDownloadPackageVerson().FileAddress;
                            UpgradeStep = UpgradeStep.WaitToInstall;
                            UpgradeTip = "安装";
                        }
                        else
                        {
                            throw new Exception("下载安装包失败");
                        }

                    });
                });
            }
            else if (UpgradeStep == UpgradeStep.WaitToInstall)
            {
                // The package must exist and pass SecurityHelper.VerfySign before it runs;
                // otherwise the step falls back to DownloadingPackageFailed so the next press
                // downloads again.
                if (string.IsNullOrEmpty(downloadFileName)
                    || !File.Exists(downloadFileName)
                    || !SecurityHelper.VerfySign(downloadFileName))
                {
                    UpgradeStep = UpgradeStep.DownloadingPackageFailed;
                    VersionTitle = "安装包校验失败";
                    VersionInfo = "安装包签名无效，请重新下载";
                    return;
                }
                Process.Start(downloadFileName);
                Application.Current.Shutdown();
            }
        }

    }
}
