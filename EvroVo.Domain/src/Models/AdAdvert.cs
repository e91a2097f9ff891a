namespace EvroVo.Domain.Models
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    /// <summary>
    /// 创意表
    /// </summary>
    [Serializable]
    [Table("AdAdvert")]
    public class AdAdvert : Entity, IMaterialModel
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
        /// 线上创意ID
        /// </summary>
        public long AdAdvertID { get; set; }

        /// <summary>
        /// 账户ID
        /// </summary>
        public long AdUserID { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// 标题备份
        /// </summary>
        public string CaptionBackup { get; set; }

        /// <summary>
        /// 详情1
        /// </summary>
        public string Description1 { get; set; }

        /// <summary>
        /// 详细1备份
        /// </summary>
        public string Description1Backup { get; set; }

        /// <summary>
        /// 详情2
        /// </summary>
        public string Description2 { get; set; }

        /// <summary>
        /// 详情2备份
        /// </summary>
        public string Description2Backup { get; set; }

        /// <summary>
        /// 访问网址
        /// </summary>
        public string TargetUrl { get; set; }

        /// <summary>
        /// 访问网址备份
        /// </summary>
        public string TargetUrlBackup { get; set; }

        /// <summary>
        /// 显示网址
        /// </summary>
        public string DisplayUrl { get; set; }

        /// <summary>
        /// 显示网址备份
        /// </summary>
        public string DisplayUrlBackup { get; set; }

        /// <summary>
        /// 移动访问网址
        /// </summary>
        public string MTargetUrl { get; set; }

        /// <summary>
        /// 移动访问网址备份
        /// </summary>
        public string MTargetUrlBackup { get; set; }

        /// <summary>
        /// 移动显示网址
        /// </summary>
        public string MDisplayUrl { get; set; }

        /// <summary>
        /// 移动显示网址备份
        /// </summary>
        public string MDisplayUrlBackup { get; set; }

        /// <summary>
        /// deeplink地址
        /// </summary>
        public string DeepLinkUrl { get; set; }

        /// <summary>
        /// deeplink地址备份
        /// </summary>
        public string DeepLinkUrlBackup { get; set; }

        /// <summary>
        /// 创意展现方式(1：优先展现精选创意；2：轮播展现)
        /// </summary>
        public int? Repeat { get; set; }

        /// <summary>
        /// 创意展现方式备份
        /// </summary>
        public int? RepeatBackup { get; set; }

        /// <summary>
        /// 创意状态
        /// </summary>
        public int? Status { get; set; }

        /// <summary>
        /// 创意状态备份
        /// </summary>
        public int? StatusBackup { get; set; }

        /// <summary>
        /// PC展现状态(100:有效,200:审核中,300:不通过;500:待提交)
        /// </summary>
        public int? DisplayStatus { get; set; }

        /// <summary>
        /// PC拒绝信息
        /// </summary>
        public string RejectCause { get; set; }

        /// <summary>
        /// 手机展现状态(100:有效,200:审核中,300:不通过;500:待提交)
        /// </summary>
        public int? MDisplayStatus { get; set; }

        /// <summary>
        /// 手机拒绝信息
        /// </summary>
        public string MRejectCause { get; set; }

        /// <summary>
        /// 本地状态(0:正常,1:添加中,2:已更新,3:添加失败，4：处理中)
        /// </summary>
        public int? LocalStatus { get; set; }

        /// <summary>
        /// 创意优选状态(1:开启,2:关闭,3:开启失败,4:关闭失败)
        /// </summary>
        public int? Attribute { get; set; }

        /// <summary>
        /// 优选状态备份(1:开启,2:关闭,3:开启失败,4:关闭失败)
        /// </summary>
        public int? AttributeBackup { get; set; }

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
