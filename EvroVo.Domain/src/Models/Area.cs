namespace EvroVo.Domain.Models
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    /// <summary>
    /// 地域                        
    /// </summary>
    [Serializable]
    [Table("Area")]
    public class Area : Entity
    {
        /// <summary>
        /// 地域代码
        /// </summary>
        [Key]
        public int AreaCode { get; set; }

        /// <summary>
        /// 地域名称
        /// </summary>
        public string AreaName { get; set; }

        /// <summary>
        /// 地域等级
        /// </summary>
        public int AreaLevel { get; set; }

        /// <summary>
        /// 父地域代码
        /// </summary>
        public int ParentAreaCode { get; set; }
    }
}
