/*
 * Client upgrade stages. Only IsChecking is set explicitly, so the later members take 1 through 6.
 */
using EvroVo.Common;
using EvroVo.Common.Converters;

namespace EvroVo.Domain.Models {
    public enum UpgradeStep {

        IsChecking=0,

        CheckFialed,

        CurrentIsLastVersion,

        FindNewVersion,

        DownloadingPackage,

        DownloadingPackageFailed,

        WaitToInstall
    }
}
