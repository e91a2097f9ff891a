using System.Collections.Generic;
using EvroVo.Domain.Events;
using EvroVo.Domain.Models;

namespace EvroVo.Common.Services
{
    /// <summary>
    /// Placed with the Domain, whose events it raises, under the namespace its callers import.
    /// </summary>
    public static class ReportService
    {
        /// <summary>
        /// Tells the keyword lists that the report figures of their rows were reloaded into the
        /// local database, so they load their rows again.
        /// </summary>
        public static void LoadReport()
        {
            Global.EventAggregator.GetEvent<MaterialItemsSourceChangedEvent>().Publish(
                new MaterialItemsSourceChangedParameter(MaterialNotifyType.Keyword | MaterialNotifyType.RefreshUI, new List<MaterialUpdateModel>()));
        }
    }
}
