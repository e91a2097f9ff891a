/*
 * Static shortcut that resolves any type T from the shared Global.Container Unity container.
 */
namespace EvroVo.Domain.Services
{
    using Unity;
    using EvroVo.Domain.Models;

    public class ServiceFactory
    {
        public static T GetService<T>()
        {
            return Global.Container.Resolve<T>();
        }
    }
}
