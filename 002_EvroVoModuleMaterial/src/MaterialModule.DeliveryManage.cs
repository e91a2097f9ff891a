using Prism.Unity;
using EvroVo.Module.Material.Views;

namespace EvroVo.Module.Material
{
    public partial class MaterialModule
    {
        partial void RegisterDeliveryManage()
        {
            _container.RegisterTypeForNavigation<DeliveryManage>();
            _menuManager.AddSubMenu(2, "推广管理", nameof(DeliveryManage));
        }
    }
}
