/*
 * Adds an integer AdGroupLocalID to whatever SimpleModel already carries.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using EvroVo.Common.Utils;
using EvroVo.Domain.Services;
using Prism.Mvvm;

namespace EvroVo.Domain.Models
{
    public class SimpleAdvertUpdateModel : SimpleModel
    {
        public int AdGroupLocalID { get; set; }
    }
}
