namespace EvroVo.Domain.Models
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    /// <summary>
    /// 推广文字链
    /// </summary>
    [Serializable]
    [Table("AdZenmeNia")]
    public class AdZenmeNia : Entity, IMaterialModel
    {
        /// <summary>
        /// 本地ID
        /// </summary>
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long ID { get; set; }

        /// <summary>
        /// 本地计划ID(对应AdPlan->ID)
        /// </summary>
        public long AdPlanLocalID { get; set; }

        /// <summary>
        /// 本地组ID(对应AdGroup->ID)
        /// </summary>
        public long AdGroupLocalID { get; set; }

        /// <summary>
        /// 线上计划ID(对应AdPlan->AdPlanID)
        /// </summary>
        public long AdPlanID { get; set; }

        /// <summary>
        /// 线上组ID(对应AdGroup->AdGroupID)
        /// </summary>
        public long AdGroupID { get; set; }

        /// <summary>
        /// 线上推广词ID
        /// </summary>
        public long AdZenmeNiaID { get; set; }

        /// <summary>
        /// 账户ID
        /// </summary>
        public long AdUserID { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 标题备份
        /// </summary>
        public string TitleBackup { get; set; }
        /// <summary>
        /// 样式
        /// </summary>
        public int AdType { get; set; }

        /// <summary>
        /// 设备
        /// </summary>
        public int Device { get; set; }
        /// <summary>
        /// 数据
        /// </summary>
        public string Data { get; set; }

        /// <summary>
        /// 数据备份
        /// </summary>
        public string DataBackup { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public int? Status { get; set; }

        /// <summary>
        /// 状态备份
        /// </summary>
        public int? StatusBackup { get; set; }
        /// <summary>
        /// PC展现状态(100:有效,200:审核中,300:不通过;500:待提交)
        /// </summary>
        public int? DisplayStatus { get; set; }
        /// <summary>
        /// 拒绝信息
        /// </summary>
        public string RejectCause { get; set; }

        /// <summary>
        /// 本地状态(0:正常,1:添加中,2:已更新,3:添加失败，4：处理中)
        /// </summary>
        public int? LocalStatus { get; set; }

        /// <summary>
        /// 是否错误
        /// </summary>
        public bool? IsError { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string Errors { get; set; }

        /// <summary>
        /// 本地更新时间
        /// </summary>
        public DateTime LocalUpdateTime { get; set; }
    }
}
