// Stand-in for Prism.Unity.UnityExtensions (Prism.Unity 6), not served: only the members EvroVo calls.
using Unity;

namespace Prism.Unity
{
    public static class UnityExtensions
    {
        /// <summary>
        /// Registers the view under a name (the type's name when none is given) that
        /// IRegionManager.RequestNavigate finds it by.
        /// </summary>
        public static IUnityContainer RegisterTypeForNavigation<T>(this IUnityContainer container, string name = null)
        {
            return container.RegisterType(typeof(object), typeof(T), name ?? typeof(T).Name);
        }
    }
}
