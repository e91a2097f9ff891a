/*
 * Pairs a group_id with a list of plain ids; ID and Title are left out of serialization.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace EvroVo.Domain.Models.Dto
{
    public class UnbindPicGroupInput:IDto
    {
        [JsonIgnore]
        public long ID { get; set; }
        [JsonIgnore]
        public string Title { get; set; }
        public long group_id { get; set; }
        public List<long> data { get; set; }
        /// <summary>
        /// Reads members dynamically at runtime; data stays null until assigned.
        /// </summary>
        public UnbindPicGroupInput(dynamic entity)
        {
            ID = entity.ID;
            Title = entity.Title;
            group_id = entity.AdGroupID;
        }
    }
}
