/*
 * Two schedule setup scopes; All is 0, the default value.
 */
using EvroVo.Domain.Models;

namespace EvroVo.Module.Material.ViewModels
{
    public enum ScheduleSetupType
    {
        All = 0,
        Part = 1
    }
}
