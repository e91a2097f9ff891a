/*
 * Two download modes: full material download (2) or a status and quality score refresh (3).
 */
using System.ComponentModel;

namespace EvroVo.Domain.Models
{
    public enum MaterialDownloadType
    {
        [Description("物料下载")]
        ByAdPlans = 2,
        [Description("更新状态和质量度")]
        OnlyScoreAndState = 3


    }

}
