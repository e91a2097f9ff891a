/*
 * Extends Area with a constructor that copies the area code, level, name and parent code from an
 * existing Area, and adds a nested Children list.
 */
using System.Collections.Generic;
using Model = EvroVo.Domain.Models.Area;

namespace EvroVo.Domain.Models
{
    public class AreaModel : Model
    {
        /// <summary>
        /// The constructor does not set it, so it stays null until assigned.
        /// </summary>
        public List<AreaModel> Children { get; set; }

        public AreaModel(Model area)
        {
            this.AreaCode = area.AreaCode;
            this.AreaLevel = area.AreaLevel;
            this.AreaName = area.AreaName;
            this.ParentAreaCode = area.ParentAreaCode;
        }
    }
}
