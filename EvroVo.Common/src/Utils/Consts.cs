using System.Collections.Generic;

namespace EvroVo.Common.Utils
{
    public static class Consts
    {
        /// <summary>
        /// Tips on the client's features, shown in turn while an account downloads.
        /// </summary>
        public static List<string> FeatureTips { get; } = new List<string>
        {
            "下载账户后，推广计划、推广组、关键词和创意都可以离线编辑，编辑完成后一键上传。",
            "选中多行后可以批量修改出价、匹配方式、访问网址和状态。",
            "通过导入功能可以用CSV文件批量新增或修改物料，导入结果会写入结果文件。",
            "导出功能可以把当前列表的数据保存为CSV文件。",
            "编辑表格时可以复制、粘贴、剪切，并撤销上一步修改。",
            "快速筛选可以一键找出有错误、有修改或待上传的物料。",
            "高级样式可以在推广组下统一管理和批量编辑。",
            "在账户概览中可以查看多个账户的余额和消费情况。"
        };
    }
}
