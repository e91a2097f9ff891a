namespace EvroVo.Domain.Models
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    /// <summary>
    /// 点石标签            
    /// </summary>
    [Serializable]
    [Table("Tag")]
    public class Tag : Entity
    {
        /// <summary>
        /// 本地ID
        /// </summary>
        [Key]
        public int ID { get; set; }

        /// <summary>
        /// 标题                   
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 是否是核心标签                   
        /// </summary>
        public bool IsImportant { get; set; }
    }
}
