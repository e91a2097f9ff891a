namespace EvroVo.Domain.Models
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    /// <summary>
    /// 项目设置
    /// </summary>
    [Serializable]
    [Table("Setting")]
    public class Setting : Entity
    {
        /// <summary>
        /// 本地ID
        /// </summary>
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }

        /// <summary>
        /// 系统版本
        /// </summary>
        public string DBVersion { get; set; }

        /// <summary>
        /// 数据库升级进度
        /// </summary>
        public int DBUpgradeProgress { get; set; }

        /// <summary>
        /// 报表下载路径
        /// </summary>
        public string ReportPath { get; set; }

        /// <summary>
        /// 是否记住关闭
        /// </summary>
        public bool IsRequireClosed { get; set; }

        /// <summary>
        /// 不在提醒
        /// </summary>
        public bool IsCloseZenmeNiaTip { get; set; }

        /// <summary>
        /// 关闭PC设置
        /// </summary>
        public bool IsClosePCSetting { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 更新时间
        /// </summary>
        public DateTime UpdateTime { get; set; }
    }
}
