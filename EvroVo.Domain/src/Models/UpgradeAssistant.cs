/*
 * Keeps a client upgrade package in step with the version the Dianjing service reports. The
 * singleton's constructor starts a DispatcherTimer that calls DownloadAndSaveInfoWhenCheckNew
 * every ten minutes. That method asks the service for the newest version and compares it with the
 * running version and with the package record kept in the exe's appSettings. It then clears the
 * record, keeps the existing package, or starts Download. Download runs a background task whose
 * AsyncState is the record being fetched; the task moves the finished file into the Upgrade
 * folder, checks its MD5 and saves the record. A shared CancellationTokenSource lets a newer
 * package stop an older download.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using EvroVo.Domain.Services;
using EvroVo.Common.Utils;
using System.Reflection;
using System.Threading.Tasks;
using System.Configuration;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;

namespace EvroVo.Domain.Models
{
    /// <summary>
    /// The root element is SystemConfig, and each NativeUser in OfflineUsers is written as an item
    /// element named Users.
    /// </summary>
    [XmlRoot("SystemConfig")]
    public class SystemConfig
    {
        [XmlArrayItem("Users")]
        public List<NativeUser> OfflineUsers = new List<NativeUser>();
    }

    /// <summary>
    /// These are public fields rather than properties, which XmlSerializer serializes just the
    /// same.
    /// </summary>
    public class NativeUser
    {
        public OptUserType AccountType;
        public long ID;
        public string UserName;
        public string Password;
        public int PasswordLength;
    }
    /// <summary>
    /// Verson, FileMd5 and DownloadUrl come from the server reply, and FileAddress is the local
    /// path once a download is verified. SkipCount is carried over from the saved settings. The
    /// same shape is saved to and read back from appSettings.
    /// </summary>
    public class NewVersonUpgradRecord
    {
        public string Verson { get; set; }
        public string DownloadUrl { get; set; }
        public string FileAddress { get; set; }
        public string FileMd5 { get; set; }
        public int SkipCount { get; set; }
    }
    public partial class UpgradeAssistant
    {
        #region construct functions
        /// <summary>
        /// 6 * 10000 * 10 = 600000 milliseconds, the tick interval the constructor's timer uses.
        /// </summary>
        private const int CheckNewVersionTimmerInterval = 6 * 10000 * 10; //10 minutes
        /// <summary>
        /// Each Download call replaces this source. Calling Cancel on it is how a running download
        /// is asked to stop when the server points at a different package.
        /// </summary>
        CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Guards downloadPercent, which the download task writes while other threads read it.
        /// </summary>
        ReaderWriterLockSlim cacheLock = new ReaderWriterLockSlim();
        /// <summary>
        /// The current download's task, whose AsyncState holds the NewVersonUpgradRecord being
        /// fetched. It is null until the first download starts.
        /// </summary>
        private Task InnerDownloadTak;
        public bool IsDownloading
        {
            get
            {
                return InnerDownloadTak != null && !InnerDownloadTak.IsCompleted;
            }
        }
        #endregion

        private static UpgradeAssistant _Instance;
        public static UpgradeAssistant Instance
        {
            get
            {
                // The instance is created on first access. Creating it also starts the check
                // timer, so the thread of that first read supplies the dispatcher that runs the
                // checks.
                if (_Instance == null)
                {
                    _Instance = new UpgradeAssistant();
                }
                return _Instance;
            }
        }

        private async Task<NewVersonUpgradRecord> CheckNewVersion()
        {
            var result = (await ServiceFactory.GetService<IDianjingService>().CheckClientVersion()) as ResultData;
            // Errno 0 is treated as success. Any other value gives null, which makes the caller
            // stop for this tick.
            if (result.Errno == 0)
            {
                NewVersonUpgradRecord rst = new NewVersonUpgradRecord();
                // Data must be a string-keyed dictionary holding version_num, md5_sign and url; a
                // missing key throws KeyNotFoundException.
                var dataMap = result.Data as IDictionary<String, Object>;
                rst.Verson = dataMap["version_num"].ToString();
                rst.FileMd5 = dataMap["md5_sign"].ToString();
                rst.DownloadUrl = dataMap["url"].ToString();
                return rst;
            }
            return null;
        }

        public double DownloadPercent
        {
            private set
            {
                cacheLock.EnterWriteLock();
                try
                {
                    downloadPercent = value;
                }
                finally
                {
                    cacheLock.ExitWriteLock();
                }
            }
            get
            {
                cacheLock.EnterReadLock();
                try
                {
                    return downloadPercent;
                }
                finally
                {
                    cacheLock.ExitReadLock();
                }
            }
        }
        private double downloadPercent;

        /// <summary>
        /// Folder beside the program, like its DB folder, that keeps the downloaded upgrade packages.
        /// </summary>
        private static string UpgradeFileDownloadFolder
        {
            get
            {
                // Directory.CreateDirectory returns the existing folder's info when it is already
                // there, so each read both ensures the Upgrade folder exists and yields its full
                // path.
                return Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Upgrade")).FullName;
            }
        }

        private UpgradeAssistant()
        {
            // A DispatcherTimer does not tick when started, so the first check runs one interval,
            // ten minutes, after construction.
            System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(CheckNewVersionTimmerInterval);
            timer.Tick += DetectNewVerson;
            timer.Start();
        }

        void DetectNewVerson(object sender, EventArgs e)
        {
            // The returned task is not awaited, so the tick handler returns at once and the check
            // continues asynchronously.
            DownloadAndSaveInfoWhenCheckNew();
        }

        public string GetFileMd5Hash(string filePath)
        {
            string md5Hash = string.Empty;
            // A missing file yields an empty string, which both callers treat as a mismatch.
            if (File.Exists(filePath))
            {
                using (FileStream fsTemp = File.OpenRead(filePath))
                {
                    StringBuilder sb = new StringBuilder();

                    var md5 = new MD5CryptoServiceProvider();
                    byte[] retVal = md5.ComputeHash(fsTemp);
                    for (int i = 0; i < retVal.Length; i++)
                    {
                        // Each of the 16 hash bytes becomes two lower-case hex digits, so a result
                        // is 32 characters long, e.g. byte 0x0A gives "0a".
                        sb.Append(retVal[i].ToString("x2"));
                    }
                    md5Hash = sb.ToString();
                }
            }
            return md5Hash;
        }
        public async Task DownloadAndSaveInfoWhenCheckNew()
        {
            var newVersonRecord = await CheckNewVersion();
            if (newVersonRecord == null)
            {
                return;
            }

            NewVersonUpgradRecord localDownloadRecord = GetLocalDownloadPackageVerson();
            // Copying the stored skip count onto the fresh record means a later save does not
            // reset it to 0.
            newVersonRecord.SkipCount = localDownloadRecord.SkipCount;

            //第一步：当前版本大于服务器版本时，删除服务器后面新增的下载包
            if (Global.GetVersion().CompareTo(newVersonRecord.Verson) >= 0)
            {
                // The running version is already at or past the server's, so any saved package is
                // stale: its file and all four settings are removed.
                if (!string.IsNullOrEmpty(localDownloadRecord.FileAddress) && File.Exists(localDownloadRecord.FileAddress))
                {
                    File.Delete(localDownloadRecord.FileAddress);
                }
                RemovePackageVersonToLocal();
                return;
            }

            //第二步：比较服务器端下载的新包是否已经存在于本地，如果存在则不需要下载。
            if (!string.IsNullOrEmpty(localDownloadRecord.Verson) && !string.IsNullOrEmpty(localDownloadRecord.FileAddress)
                && File.Exists(localDownloadRecord.FileAddress))
            {
                // When the saved package is at or past the server version, it is kept only if its
                // hash equals both the saved and the server MD5. Otherwise the code falls through
                // and downloads again.
                if (localDownloadRecord.Verson.CompareTo(newVersonRecord.Verson) >= 0)
                {
                    String local_md5 = GetFileMd5Hash(localDownloadRecord.FileAddress);
                    //第三步：如果本地下载的md5 比较和服务器返回的md5一样，则不需要下载。
                    if (local_md5 == localDownloadRecord.FileMd5 && local_md5 == newVersonRecord.FileMd5)
                    {
                        return;
                    }
                }
                else //当服务器端下载的新包内容发生变化时，需要删除本地已下载的新包
                {
                    // The saved package is older than the server's, so its file is removed before
                    // the new download.
                    File.Delete(localDownloadRecord.FileAddress);
                }
            }

            // A download is still running. If it targets the same URL, nothing more is needed;
            // otherwise it is cancelled and awaited before the new one starts.
            if (InnerDownloadTak != null && !InnerDownloadTak.IsCompleted)
            {
                NewVersonUpgradRecord oldVeirsonCheck =
                InnerDownloadTak.AsyncState as NewVersonUpgradRecord;
                //如果正在下载则查看是是否为同一个下载包
                if (oldVeirsonCheck.DownloadUrl == newVersonRecord.DownloadUrl)
                {
                    return;
                }
                //如果不是重新下载
                cancellationTokenSource?.Cancel();
                await InnerDownloadTak;
            }
            Download(newVersonRecord);
        }

        private async void Download(NewVersonUpgradRecord newVersonPara)
        {
            // A fresh source is made per download, since a cancelled source stays cancelled.
            cancellationTokenSource = new CancellationTokenSource();
            // The record is passed as task state so a later check can read it back through
            // AsyncState and compare URLs. The token also keeps the task from starting if it is
            // cancelled first.
            InnerDownloadTak = Task.Factory.StartNew((newVersonRecordPara) =>
            {
                // The work is wrapped in AspectF's retry, whose error callback logs the last
                // collected exception through CommonHelper.Logger.
                AspectF.Define
                .Retry(500, 2, x => AspectExtensions.DoNothing(), errors => CommonHelper.Logger.LogException(errors.LastOrDefault()), CommonHelper.Logger)
                .Do(() =>
                {
                    //实时检测状态，如果用户取消则退出
                    cancellationTokenSource.Token.ThrowIfCancellationRequested();
                    var client = new DownloadClient((newVersonRecordPara as NewVersonUpgradRecord).DownloadUrl, CommonHelper.GetTempFile("10430"), 8);
                    client.ProgressChanged += cli =>
                    {
                        // Progress is published through the locked DownloadPercent, and
                        // cancellation is checked on every progress report.
                        DownloadPercent = cli.Progress;
                        //实时检测状态，如果用户取消则退出
                        cancellationTokenSource.Token.ThrowIfCancellationRequested();
                    };
                    client.Finished += cli =>
                    {
                        // The target keeps the temp file's name inside the Upgrade folder. An
                        // existing file with that name is deleted first because File.Move fails
                        // when the destination exists.
                        string copyTargetFilePath = Path.Combine(UpgradeFileDownloadFolder, Path.GetFileName(client.DownloadedFile));
                        if (File.Exists(copyTargetFilePath))
                        {
                            File.Delete(copyTargetFilePath);
                        }
                        try
                        {
                            File.Move(client.DownloadedFile, copyTargetFilePath);
                        }
                        catch (Exception)
                        {
                            // If the move fails, the file is renamed beside the temp file with an
                            // .install suffix. The hash below is still taken at the target path.
                            File.Move(client.DownloadedFile, client.DownloadedFile + ".install");
                        }

                        var downloadedRecord = newVersonRecordPara as NewVersonUpgradRecord;
                        string downloadedMd5 = GetFileMd5Hash(copyTargetFilePath);
                        // An empty hash (no file at the target), or one that differs from the
                        // server MD5 ignoring case, discards the file and leaves the saved record
                        // as it was.
                        if (string.IsNullOrEmpty(downloadedMd5)
                            || !string.Equals(downloadedMd5, downloadedRecord.FileMd5, StringComparison.OrdinalIgnoreCase))
                        {
                            if (File.Exists(copyTargetFilePath))
                            {
                                File.Delete(copyTargetFilePath);
                            }
                            return;
                        }
                        // Only a verified file is recorded. The computed lower-case hash replaces
                        // the server's value so the exact comparison in
                        // DownloadAndSaveInfoWhenCheckNew matches it next time.
                        downloadedRecord.FileAddress = copyTargetFilePath;
                        downloadedRecord.FileMd5 = downloadedMd5;
                        SavePackageVersonToLocal(downloadedRecord);
                        //实时检测状态，如果用户取消则退出
                        cancellationTokenSource.Token.ThrowIfCancellationRequested();
                    };
                    client.DownloadFile();
                });
            }, newVersonPara, cancellationTokenSource.Token);
            // Download returns to its caller at this await, so DownloadAndSaveInfoWhenCheckNew
            // finishes while the file is still being fetched.
            await InnerDownloadTak;
        }

        public NewVersonUpgradRecord GetLocalDownloadPackageVerson()
        {
            NewVersonUpgradRecord rst = new NewVersonUpgradRecord();

            // Settings live in the entry assembly's own .exe.config, and a missing key leaves its
            // field null. A missing skip count gives 0, while a non-numeric one makes
            // Convert.ToInt32 throw.
            var configObj = ConfigurationManager.OpenExeConfiguration(Assembly.GetEntryAssembly().Location);
            AppSettingsSection appSettingSection = configObj.AppSettings;
            rst.Verson = appSettingSection.Settings["new_version_num"]?.Value;
            rst.FileAddress = appSettingSection.Settings["download_package"]?.Value;
            rst.FileMd5 = appSettingSection.Settings["new_version_md5"]?.Value;
            rst.SkipCount = appSettingSection.Settings["new_version_skip"]?.Value == null ? 0 : Convert.ToInt32(appSettingSection.Settings["new_version_skip"].Value);
            return rst;
        }
        public void SavePackageVersonToLocal(NewVersonUpgradRecord record)
        {
            // Writes the same four keys that GetLocalDownloadPackageVerson reads, handing them to
            // CommonHelper.SaveAppSettings.
            var config = ConfigurationManager.OpenExeConfiguration(Assembly.GetEntryAssembly().Location);
            var appSettingDic = new Dictionary<string, string>();
            appSettingDic.Add("new_version_num", record.Verson);
            appSettingDic.Add("new_version_md5", record.FileMd5);
            appSettingDic.Add("new_version_skip", record.SkipCount.ToString());
            appSettingDic.Add("download_package", record.FileAddress);
            CommonHelper.SaveAppSettings(config, appSettingDic);
        }
        public void RemovePackageVersonToLocal()
        {
            var config = ConfigurationManager.OpenExeConfiguration(Assembly.GetEntryAssembly().Location);
            // Keys are removed only when present, and Save with Modified then writes only the
            // changed settings back to the file.
            RemoveAppSettingFile(config, "new_version_num");
            RemoveAppSettingFile(config, "new_version_md5");
            RemoveAppSettingFile(config, "new_version_skip");
            RemoveAppSettingFile(config, "download_package");
            config.Save(ConfigurationSaveMode.Modified);
        }

        private void RemoveAppSettingFile(Configuration config, string key)
        {
            if (config.AppSettings.Settings[key] != null)
                config.AppSettings.Settings.Remove(key);
        }
    }
}
