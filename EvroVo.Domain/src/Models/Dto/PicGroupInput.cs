/*
 * Pairs a group_id with a PicDto list; ID and Title are left out of serialization.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace EvroVo.Domain.Models.Dto
{
    public class PicGroupInput:IDto
    {
        [JsonIgnore]
        public long ID { get; set; }
        [JsonIgnore]
        public string Title { get; set; }
        public long group_id { get; set; }
        public List<PicDto> data { get; set; }
        /// <summary>
        /// Members are read dynamically at runtime; data stays null until assigned.
        /// </summary>
        public PicGroupInput(dynamic entity)
        {
            ID = entity.ID;
            Title = entity.Title;
            group_id = entity.AdGroupID;
        }
    }
}
