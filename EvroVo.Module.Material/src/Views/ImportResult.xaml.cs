/*
 * Shows a modal summary of an import (total, succeeded and failed counts) and lets the user open
 * the result file it points to. Show builds the window on the UI dispatcher, fills the count
 * fields and stores FilePath before showing it. Confirm opens that file. Closing the window by any
 * means deletes it, so FilePath must be set before the window closes.
 */
using EvroVo.Common.Utils;
using EvroVo.Controls;
using System;
using System.IO;
using System.Windows;

namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// ImportResult
    /// </summary>
    public partial class ImportResult : DialogWindow
    {
        /// <summary>
        /// 文件路径
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// The constructor of ImportResult
        /// </summary>
        public ImportResult()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 显示在界面上
        /// </summary>
        /// <param name="total">总计</param>
        /// <param name="successCount">成功数</param>
        /// <param name="errorCount">失败数</param>
        /// <param name="filePath">文件路径</param>
        public static bool? Show(int total, int successCount, int errorCount, string filePath)
        {
            bool? result = true;
            // Dispatcher.Invoke runs synchronously, so result holds the dialog's outcome before it
            // is returned, even when called from a background thread.
            Application.Current.Dispatcher.Invoke(delegate
            {
                var window = new ImportResult();
                window.Owner = Application.Current.MainWindow;
                window.txtTotal.Text = total.ToString();
                window.txtSuccess.Text = successCount.ToString();
                window.txtError.Text = errorCount.ToString();
                window.FilePath = filePath;
                result = window.ShowDialog();
            });
            return result;
        }

        /// <summary>
        /// 确认按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnConfirm_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            try
            {
                // The file can be gone because OnClosed deletes it. Report that case instead of
                // letting Process.Start fail.
                if (!File.Exists(FilePath))
                {
                    DialogMessageBox.Show("导入结果文件不存在或已被删除", "提示信息", MessageBoxButton.OK, 300d);
                    return;
                }
                // The window stays open after this, so the user can reopen the file until the
                // dialog closes.
                System.Diagnostics.Process.Start(FilePath);
            }
            catch (Exception ex)
            {
                CommonHelper.Logger.LogException(ex);
                DialogMessageBox.Show(ex.Message, "提示信息", MessageBoxButton.OK, 300d);
            }
        }

        /// <summary>
        /// 取消按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = false;
            this.Close();
        }

        /// <summary>
        /// OnClosed
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            //删除文件
            try
            {
                // File.Delete does nothing for a missing file. A null or invalid path throws, and
                // the catch below only logs it.
                File.Delete(FilePath);
            }
            catch (Exception ex)
            {
                CommonHelper.Logger.LogException(ex);
            }
        }
    }
}
