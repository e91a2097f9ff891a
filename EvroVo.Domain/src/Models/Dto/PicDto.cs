/*
 * Reduces a picture model to its id and its type, cast from the enum to int.
 */
using Newtonsoft.Json;
using System;

namespace EvroVo.Domain.Models.Dto
{
    public class PicDto:IDto
    {
        public long picid { get; set; }
        public int type { get; set; }
        public PicDto(AdPictureModel model)
        {
            picid = model.PicID;
            type = (int)model.Type;
        }
    }
}
