using System;
using AutoMapper.Configuration.Conventions;

namespace EvroVo.Domain.Models.Dto
{
    /// <summary>
    /// Report task record. MapTo links the renamed fields to their targets.
    /// </summary>
    public class BookReportDto : IDto
    {
        public int ID { get; set; }
        /// <summary> 报告名称 </summary> 
        [MapTo("Name")]
        public string BaoGao_Name { get; set; }

        /// <summary> 报告名称层级标记 </summary> 
        public string BaoGao_Name_Ceng { get; set; }

        /// <summary> 报告名称层级数据层标记 </summary> 
        public string BaoGao_Name_BaoGao { get; set; }

        /// <summary> 时间范围 </summary> 
        public string Time_Range { get; set; }

        /// <summary> 任务标识 </summary> 
        public int TaskID { get; set; }

        /// <summary> 报告状态 </summary> 
        public int Status { get; set; }

        /// <summary> 任务主键 </summary> 
        public string Key { get; set; }

        /// <summary> 创建日期 </summary> 
        [MapTo("CreateDate")]
        public DateTime Create_Date { get; set; }

        /// <summary> 最后更新时间 </summary> 
        [MapTo("UpdateDate")]
        public DateTime Update_Time { get; set; }
    }
}
