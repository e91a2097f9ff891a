/*
 * Batch download task states, each with a label: waiting is 0 and the default, -1 marks file
 * deletion, and Done 2 and Failed 3 end the list.
 */
using System.ComponentModel;
namespace EvroVo.Domain.Models
{
    public enum BatchDownloadTaskStatus {
        [Description("删除文件")]
        DeleteFile = -1,
        [Description("等待处理")]
        WaitToProcess =0,
        [Description("正在处理")]
        Processing = 1,
        [Description("处理完成")]
        Done = 2,
        [Description("处理失败")]
        Failed = 3
    }
}
