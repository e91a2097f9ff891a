using System;

namespace EvroVo.Domain.Models
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    /// <summary>
    /// 账户
    /// </summary>
    [Serializable]
    [Table("AdUser")]
    public class AdUser : Entity, IMaterialModel
    {
        /// <summary>
        /// 账户ID
        /// </summary>
        [Key]
        public long ID { get; set; }

        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 行业ID
        /// </summary>
        public int UserIndustryID { get; set; }

        /// <summary>
        /// 企业名称
        /// </summary>
        public string CompanyName { get; set; }

        /// <summary>
        /// 请输入企业地址
        /// </summary>
        public string CompanyAddress { get; set; }

        /// <summary>
        /// 现金余额
        /// </summary>
        public decimal Balance { get; set; }

        /// <summary>
        /// 预算消耗
        /// </summary>
        public decimal Budget { get; set; }

        /// <summary>
        /// 预算消耗备份 当移动KeywordViewBoard选中该账号时，显示该属性
        /// </summary>
        public decimal BudgetBackup { get; set; }

//        账户链接crm的用户组Id，如果和crm账户不关联，可以为空 （多个组Id使用逗号","分隔）
        public string CrmIDs { get; set; }

//        账户对接crm的名称，如果和crm账户不关联，可以为空
        public string CrmName { get; set; }

        /// <summary>
        /// 账号类型
        /// </summary>
        public OptUserType OptUserType { get; set; }

        /// <summary>
        /// 是否为常用账户
        /// </summary>
        public bool IsCommon { get; set; }

        /// <summary>
        /// 推广设备类型
        /// </summary>
        public int PlanDeviceType { get; set; }

        /// <summary>
        /// 配置屏蔽IP
        /// </summary>
        public string ExcludeIps { get; set; }

        /// <summary>
        /// 备份配置屏蔽IP
        /// </summary>
        public string ExcludeIpsBackup { get; set; }

        /// <summary>
        /// 账户网址域名
        /// </summary>
        public string Website { get; set; }

        /// <summary>
        /// 允许访问白名单
        /// </summary>
        public string AllowWebsite { get; set; }

        /// <summary>
        /// 允许移动白名单
        /// </summary>
        public string MobileAllowWebsite { get; set; }

        /// <summary>
        /// 账户状态
        /// </summary>
        public int? Status { get; set; }

        /// <summary>
        /// 本地账户状态
        /// </summary>
        public int? LocalStatus { get; set; }

        /// <summary>
        /// 区域
        /// </summary>
        public int AreaID { get; set; }

        /// <summary>
        /// 行业标签状态(0:全部使用通用标签;1:修改通用标签,等待审核;2:通用标签通过,定制化通过;3:通用标签通过,定制化审核中;4:通用标签通过,定制化未通过)
        /// </summary>
        public int IndustryTagsAccess { get; set; }

        /// <summary>
        /// 是否为医疗账户
        /// </summary>
        public int IsMedical { get; set; }

        /// <summary>
        /// 是否permit版本
        /// </summary>
        public bool IsRefine { get; set; }

        /// <summary>
        /// 是否启用deeplink
        /// </summary>
        public bool IsDeepLink { get; set; }

        /// <summary>
        /// 是否ocpc账户
        /// </summary>
        public bool IsOCPC { get; set; }

        /// <summary>
        /// 是否开通推广文字链上传移动访问网址
        /// </summary>
        public bool IsAdvertMUrlWhite { get; set; }

        /// <summary>
        /// IP排除数量
        /// </summary>
        public int IpExcludeLimit { get; set; }

        /// <summary>
        /// 星级
        /// </summary>
        public int? StarLevel { get; set; }

        /// <summary>
        /// 是否错误
        /// </summary>
        public bool? IsError { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string Errors { get; set; }

        /// <summary>
        /// 昨日账户消费金额
        /// 保存格式为CreateTime日期的消费金额
        /// </summary>
        public decimal YesterdayCost { get; set; }

        /// <summary>
        /// 最近一次查询的同时段消耗数据
        /// </summary>
        public string LastViewConsumDatePeriod { get; set; }

        /// <summary>
        /// 同时段消耗的统计设备
        /// </summary>
        public ReportDeviceType? ViewConsumDeviceType { get; set; }

        /// <summary>
        /// 账户花费
        /// </summary>
        public decimal? TotalCost { get; set; }

        /// <summary>
        /// 账户查看
        /// </summary>
        public long? Views { get; set; }

        /// <summary>
        /// 账户点击
        /// </summary>
        public long? Clicks { get; set; }

        /// <summary>
        /// 账户的点击率
        /// </summary>
        public decimal? Ctr { get; set; }

        /// <summary>
        /// CPC
        /// </summary>
        public decimal? CPC { get; set; }

        /// <summary>
        /// 账户创建时间(格林时间)
        /// </summary>
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 账户创建时间(本机时间)
        /// </summary>
        public DateTime LocalCreateTime { get; set; }

        /// <summary>
        /// 账户更新时间(格林时间)
        /// </summary>
        public DateTime UpdateTime { get; set; }

        /// <summary>
        /// 账户更新时间(本机时间)
        /// </summary>
        public DateTime LocalUpdateTime { get; set; }
    }
}
