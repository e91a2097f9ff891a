namespace EvroVo.Domain.Models
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    /// <summary>
    /// 推广组
    /// </summary>
    [Serializable]
    [Table("AdGroup")]
    public class AdGroup : Entity, IMaterialModel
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
        /// 线上计划ID(对应AdPlan->AdPlanID)
        /// </summary>
        public long AdPlanID { get; set; }

        /// <summary>
        /// 线上组ID(对应AdGroup->AdGroupID)，当本地状态为2待添加时此项无意义。
        /// </summary>
        public long AdGroupID { get; set; }

        /// <summary>
        /// 账户ID
        /// </summary>
        public long AdUserID { get; set; }

        /// <summary>
        /// 推广组名称
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 推广组名称备份
        /// </summary>
        public string TitleBackup { get; set; }

        /// <summary>
        /// 默认出价
        /// </summary>
        public decimal? Price { get; set; }

        /// <summary>
        /// 默认出价备份
        /// </summary>
        public decimal? PriceBackup { get; set; }

        /// <summary>
        /// 推广组否定词
        /// </summary>
        public string Negativewords { get; set; }

        /// <summary>
        /// 推广组否定词备份
        /// </summary>
        public string NegativewordsBackup { get; set; }

        /// <summary>
        /// 推广组否定关键词
        /// </summary>
        public string ExactNegativewords { get; set; }

        /// <summary>
        /// 推广组否定关键词备份
        /// </summary>
        public string ExactNegativewordsBackup { get; set; }

        /// <summary>
        /// 当前选择的推广图片ID，图片可选多张，多个ID用逗号隔开
        /// </summary>
        public string Picture { get; set; }

        /// <summary>
        /// 当前选择的推广图片ID备份
        /// </summary>
        public string PictureBackup { get; set; }

        /// <summary>
        /// 行业标签
        /// </summary>
        public string IndustryTags { get; set; }

        /// <summary>
        /// 行业标签备份
        /// </summary>
        public string IndustryTagsBackup { get; set; }

        /// <summary>
        /// 图片审核状态（1-基本图片（病历/患者类图片），3-竞品图))，多个状态存储法则为按照二进制存储。
        /// </summary>
        public int? PictureStatus { get; set; }

        /// <summary>
        /// 关联推广图片（如果使用获取图片库内容，则该字段为保存最近一次获取图片库内容的图片数量）
        /// </summary>
        public int? PicAmount { get; set; }

        /// <summary>
        /// 关联推广图片（如果使用获取图片库内容，则该字段为保存最近一次获取图片库内容的图片数量）
        /// </summary>
        public int? PicAmountBackup { get; set; }

        /// <summary>
        /// 图片审核码(1024:图片审核中,2048:图片无效,4096:PC图片审核中，8192：PC图片无效)；如果多个图片审核状态存在时，该字段为null。
        /// </summary>
        public int? PicStatusCode { get; set; }

        /// <summary>
        /// 图片审核备份码(1024:图片审核中,2048:图片无效,4096:PC图片审核中，8192：PC图片无效)；如果多个图片审核状态存在时，该字段为null。
        /// </summary>
        public int? PicStatusCodeBackup { get; set; }

        /// <summary>
        /// 推广组状态(0:有效;1:暂停[账户推广暂停];2:暂停[不在推广时段];3:暂停[余额不足];5:移动设备不匹配;6:未审核;7:暂时不可投放;8:未通过;9:已过期;10:暂停)
        /// </summary>
        public int? Status { get; set; }

        /// <summary>
        /// 推广组状态(0:有效;1:暂停[账户推广暂停];2:暂停[不在推广时段];3:暂停[余额不足];5:移动设备不匹配;6:未审核;7:暂时不可投放;8:未通过;9:已过期;10:暂停)
        /// </summary>
        public int? StatusBackup { get; set; }

        /// <summary>
        /// 推广单元展现状态
        /// </summary>
        public int? DisplayStatus { get; set; }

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
