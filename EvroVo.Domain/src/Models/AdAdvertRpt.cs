namespace EvroVo.Domain.Models
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    /// <summary>
    /// 推广创意日统计
    /// </summary>
    [Serializable]
    [Table("AdAdvertRpt")]
    public class AdAdvertRpt : Entity
    {
        /// <summary>
        /// 推广创意ID
        /// </summary>
        [Key]
        public long AdAdvertID { get; set; }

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
