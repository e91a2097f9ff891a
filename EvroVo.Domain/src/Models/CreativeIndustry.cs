namespace EvroVo.Domain.Models
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    /// <summary>
    /// 点石创意BD行业定义
    /// </summary>
    [Serializable]
    [Table("CreativeIndustry")]
    public class CreativeIndustry : Entity
    {
        /// <summary>
        /// 本地ID
        /// </summary>
        [Key]
        public int Id { get; set; }

        /// <summary>
        /// 父行业ID                  
        /// </summary>
        public int Fid { get; set; }

        /// <summary>
        /// 行业层级
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
    }
}
