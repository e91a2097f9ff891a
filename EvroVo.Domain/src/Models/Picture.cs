namespace EvroVo.Domain.Models
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    /// <summary>
    /// 推广图片           
    /// </summary>
    [Serializable]
    [Table("Picture")]
    public class Picture : Entity, IMaterialModel
    {
        /// <summary>
        /// 本地ID
        /// </summary>
        [Key]
        public long ID { get; set; }

        /// <summary>
        /// 账户ID                     
        /// </summary>
        public long AdUserID { get; set; }

        /// <summary>
        /// 图片网址                    
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// 标签                     
        /// </summary>
        public string Tags { get; set; }

        /// <summary>
        /// 图片密钥(前端计算生成)                     
        /// </summary>
        public string Md5Key { get; set; }
    }
}
