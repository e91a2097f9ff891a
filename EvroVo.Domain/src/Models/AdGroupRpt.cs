namespace EvroVo.Domain.Models
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    /// <summary>
    /// 推广组日统计
    /// </summary>
    [Serializable]
    [Table("AdGroupRpt")]
    public class AdGroupRpt : Entity
    {
        /// <summary>
        /// 推广组ID
        /// </summary>
        [Key]
        public long AdGroupID { get; set; }

        /// <summary>
        /// 花费
        /// </summary>
        public decimal TotalCost { get; set; }

        /// <summary>
        /// 展点击
        /// </summary>
        public int Views { get; set; }

        /// <summary>
        /// 点击
        /// </summary>
        public int Clicks { get; set; }

        /// <summary>
        /// 点击率
        /// </summary>
        public decimal Ctr { get; set; }

        /// <summary>
        /// CPC
        /// </summary>
        public decimal CPC { get; set; }
    }
}
