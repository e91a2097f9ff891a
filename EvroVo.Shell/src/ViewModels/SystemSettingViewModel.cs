/*
 * Backs the system settings window. Two commands open the log folder and the application directory
 * in the shell, and the confirm and cancel commands both just close the window passed as their
 * parameter. IsRequireClosed reads from and writes to SettingModel.Current. AutoRun mirrors a
 * value under the machine-wide Run registry key: the constructor reads it once into _AutoRun, and
 * setting AutoRun writes the registry before the field is updated.
 */
using Microsoft.Win32;
using EvroVo.Common.Utils;
using EvroVo.Controls;
using EvroVo.Domain.Models;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.IO;
using System.Windows;

namespace EvroVo.Shell.ViewModels
{
    public class SystemSettingViewModel : BindableBase
    {
        private IEventAggregator _ea;
        /// <summary>
        /// Changed only through SetProperty in GetAutoRun and SetAutoRun; the AutoRun setter never
        /// assigns it directly.
        /// </summary>
        bool _AutoRun;
        public bool AutoRun {
            get {
                return _AutoRun;
            } set {
                SetAutoRun(value);
            }
        }

        public bool IsRequireClosed
        {
            get
            {
                return SettingModel.Current.IsRequireClosed;
            }

            set
            {
                SettingModel.Current.IsRequireClosed = value;
                // The new value is assigned on SettingModel.Current before UpdateIsRequireClosed
                // runs, so that call sees it.
                SettingModel.Current.UpdateIsRequireClosed();
            }
        }

        public SystemSettingViewModel(IEventAggregator ea)
        {
            _ea = ea;
            OpenLogCmd = new DelegateCommand(OnOpenLog);
            OpenAppDirCmd= new DelegateCommand(OnOpenAppDir);
            ConfirmCmd = new DelegateCommand<object>(OnConfirm);
            CancleCmd = new DelegateCommand<object>(OnCancle);
            GetAutoRun();
        }

        public DelegateCommand OpenLogCmd { get; private set; }

        private void OnOpenLog()
        {
            try
            {
                // Process.Start on a folder path opens it with the shell; a missing folder shows a
                // message instead, and any exception is logged and shown.
                var logPath = AppDomain.CurrentDomain.BaseDirectory + "log";
                if (!Directory.Exists(logPath))
                {
                    DialogMessageBox.Show("尚未产生日志", "提示信息", MessageBoxButton.OK);
                    return;
                }
                System.Diagnostics.Process.Start(logPath);
            }
            catch (Exception ex)
            {
                CommonHelper.Logger.LogException(ex);
                DialogMessageBox.Show(ex.Message, "提示信息", MessageBoxButton.OK);
            }

        }


        public DelegateCommand OpenAppDirCmd { get; private set; }

        private void OnOpenAppDir()
        {
            try
            {
                var appPath = AppDomain.CurrentDomain.BaseDirectory;
                if (!Directory.Exists(appPath))
                {
                    DialogMessageBox.Show("目录不存在", "提示信息", MessageBoxButton.OK);
                    return;
                }
                System.Diagnostics.Process.Start(appPath);
            }
            catch (Exception ex)
            {
                CommonHelper.Logger.LogException(ex);
                DialogMessageBox.Show(ex.Message, "提示信息", MessageBoxButton.OK);
            }
        }

        public DelegateCommand<object> ConfirmCmd { get; private set; }

        /// <summary>
        /// Expects the Window itself as the command parameter; confirm and cancel behave
        /// identically.
        /// </summary>
        private void OnConfirm(object win)
        {
            ((Window)win).Close();
        }



        public DelegateCommand<object> CancleCmd { get; set; }

        private void OnCancle(object win)
        {
            ((Window)win).Close();
        }

        /// <summary>
        /// With no entry, GetValue returns the default false, whose text "False" parses to false.
        /// An entry written by SetAutoRun(false) also reads as "False". An entry holding the
        /// executable path does not parse as a bool, so it counts as enabled. A missing key or any
        /// exception also yields false.
        /// </summary>
        private void GetAutoRun()
        {
            RegistryKey runKey = null;
            try
            {
                const string path = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
                runKey = Registry.LocalMachine.OpenSubKey(path,true);
                if (runKey == null)
                {
                    SetProperty(ref _AutoRun, false, "GetAutoRun");
                    return;
                }
                const string appName = "360点睛推广客户端";
                string value= runKey.GetValue(appName,false)?.ToString()??"";
                if (bool.TryParse(value, out var res))
                {
                    if (!res)
                    {
                        SetProperty(ref _AutoRun, false, "GetAutoRun");
                        return;
                    }
                }
                SetProperty(ref _AutoRun, true, "GetAutoRun");
                return;
            }
            catch (Exception ex)
            {
                CommonHelper.Logger.LogException(ex);
                SetProperty(ref _AutoRun, false, "GetAutoRun");
                return;
            }
            finally
            {
                if (runKey != null)
                {
                    runKey.Close();
                }
            }


        }
        /// <summary>
        /// Writes under the same name GetAutoRun reads: either the executable path, or false, which
        /// SetValue stores as the string "False" because a bool is not a numeric registry type. If
        /// the executable is not found or the write throws, a message is shown and _AutoRun keeps
        /// its old value.
        /// </summary>
        private void SetAutoRun(bool value)
        {
            RegistryKey runKey = null;
            try
            {
                const string path = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
                runKey = Registry.LocalMachine.OpenSubKey(path, true);

                if (runKey == null)
                {
                    // CreateSubKey returns the key opened for writing, so the later SetValue also
                    // works on a freshly created key.
                    runKey = Registry.LocalMachine.CreateSubKey(path);
                }
                const string appName = "360点睛推广客户端";
                string appPath = AppDomain.CurrentDomain.BaseDirectory + "EvroVo.Shell.exe";
                if (!File.Exists(appPath))
                {
                    DialogMessageBox.Show("运行文件不存在或被更改，设置失败！", "提示信息", MessageBoxButton.OK);
                    SetProperty(ref _AutoRun, _AutoRun, "SetAutoRun");
                    return;
                }

                if (value)
                {
                    runKey.SetValue(appName, appPath);
                }
                else
                {
                    runKey.SetValue(appName, false);
                }

                SetProperty(ref _AutoRun, value, "SetAutoRun");
                return;
            }
            catch (Exception ex)
            {
                CommonHelper.Logger.LogException(ex);
                DialogMessageBox.Show("设置失败："+ex.Message, "提示信息", MessageBoxButton.OK);
                SetProperty(ref _AutoRun, _AutoRun, "SetAutoRun");
                return;
            }
            finally
            {
                if (runKey != null)
                {
                    runKey.Close();
                }
            }
        }
    }
}
