using System.ComponentModel;
using System.Windows;
using Prism.Commands;
using Prism.Mvvm;
using EvroVo.Controls;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// 下载步骤(流水线  待办 完成 失败)
    /// </summary>
    public enum MaterialDownloadStep
    {
        /// <summary>
        /// 请求服务器获取数据
        /// </summary>
        [Description("请求服务器获取数据")]
        UpdateAccountInfo = 1,

        /// <summary>
        /// 生成数据文件(服务器生成数据文件)
        /// </summary>
        [Description("等待生成数据文件")]
        WaitServerCreateDataFile,

        /// <summary>
        /// 下载数据文件(下载服务器文件到本地)
        /// </summary>
        [Description("下载数据文件")]
        Download,
        /// <summary>
        /// 解压数据文件(解压本地文件)
        /// </summary>
        [Description("解压数据文件")]
        UnZip,

        /// <summary>
        /// 清除历史数据(删除本地数据库,新建数据库)
        /// </summary>
        [Description("清除历史数据")]
        ClearHistoryData,
        /// <summary>
        /// 导入本地数据库中
        /// </summary>
        [Description("导入数据")]
        ImportData,
        /// <summary>
        /// 删除解压后文件以及压缩文件
        /// </summary>
        [Description("删除临时文件")]
        DeleteTempFile,

        /// <summary>
        /// 完成
        /// </summary>
        [Description("物料信息更新完成")]
        Complete,

        /// <summary>
        /// 失败
        /// </summary>
        [Description("物料信息更新失败")]
        Fail
    }
}
