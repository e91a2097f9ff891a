namespace EvroVo.Domain.Models
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    /// <summary>
    /// 预约报表表            
    /// </summary>
    [Serializable]
    [Table("BookReport")]
    public class BookReport : Entity, IMaterialModel
    {
        /// <summary>
        /// 本地ID
        /// </summary>
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long ID { get; set; }

        /// <summary>
        /// 账户ID                   
        /// </summary>
        public long AdUserID { get; set; }

        /// <summary>
        /// 主任务ID(点石任务ID)                   
        /// </summary>
        public int MainTaskID { get; set; }

        /// <summary>
        /// 任务ID(点石任务ID)                   
        /// </summary>
        public int TaskID { get; set; }

        /// <summary>
        /// 报表名称(默认与查询条件一致)                   
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 子报表上级报表类型(无上级报表或账户层级报表子类型使用)                   
        /// </summary>
        public int ParentReportType { get; set; }

        /// <summary>
        /// 报表类型(参考ReportType)                   
        /// </summary>
        public int ReportType { get; set; }

        /// <summary>
        /// 报表查询层次(参考ReportLevel)                   
        /// </summary>
        public int QueryCeng { get; set; }

        /// <summary>
        /// 报表来源类型                   
        /// </summary>
        public int SourceType { get; set; }

        /// <summary>
        /// 分组时间                   
        /// </summary>
        public int GroupDay { get; set; }

        /// <summary>
        /// 报表状态(预约状态)                   
        /// </summary>
        public int? Status { get; set; }

        /// <summary>
        /// 报表地址(本地下载路径)                   
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// 报表链接(下载url)                   
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// 开始查询时间                   
        /// </summary>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// 结束查询时间                   
        /// </summary>
        public DateTime EndDate { get; set; }

        /// <summary>
        /// 报表预约的时间范围                   
        /// </summary>
        public string DateRange { get; set; }

        /// <summary>
        /// 预约时间                   
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 修改时间                   
        /// </summary>
        public DateTime UpdateDate { get; set; }
    }
}
