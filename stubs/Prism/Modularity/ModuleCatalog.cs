// Stand-in for Prism.Modularity (Prism.Wpf 6: IModule, ModuleCatalog), not served: only the members EvroVo calls.
using System;
using System.Collections.Generic;

namespace Prism.Modularity
{
    public interface IModule
    {
        void Initialize();
    }

    /// <summary>
    /// The module types the bootstrapper builds through the container and initializes, in the order added.
    /// </summary>
    public class ModuleCatalog
    {
        private readonly List<Type> modules = new List<Type>();

        public IEnumerable<Type> Modules
        {
            get { return modules; }
        }

        public ModuleCatalog AddModule(Type moduleType)
        {
            if (!typeof(IModule).IsAssignableFrom(moduleType))
            {
                throw new ArgumentException(moduleType + " does not implement IModule.", nameof(moduleType));
            }
            modules.Add(moduleType);
            return this;
        }
    }
}
