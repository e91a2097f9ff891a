// Stand-in for Prism.Unity.UnityBootstrapper (Prism.Unity 6), not served, over the served Unity 5 container: only what EvroVo's bootstrapper needs.
using System.Windows;
using CommonServiceLocator;
using Prism.Events;
using Prism.Logging;
using Prism.Modularity;
using Prism.Regions;
using Unity;
using Unity.Lifetime;

namespace Prism.Unity
{
    /// <summary>
    /// Starts the application: makes the logger, module catalog and container, registers the
    /// shared services, sets the service locator, builds the shell and initializes the modules.
    /// </summary>
    public abstract class UnityBootstrapper
    {
        public ILoggerFacade Logger { get; protected set; }

        public ModuleCatalog ModuleCatalog { get; protected set; }

        public IUnityContainer Container { get; protected set; }

        public DependencyObject Shell { get; protected set; }

        public void Run()
        {
            Logger = CreateLogger();
            ModuleCatalog = CreateModuleCatalog();
            ConfigureModuleCatalog();
            Container = CreateContainer();
            ConfigureContainer();
            ConfigureServiceLocator();
            Shell = CreateShell();
            if (Shell != null)
            {
                InitializeShell();
            }
            InitializeModules();
            Logger.Log("Bootstrapper sequence completed.", Category.Debug, Priority.Low);
        }

        protected virtual ILoggerFacade CreateLogger()
        {
            return new TraceLogger();
        }

        protected virtual ModuleCatalog CreateModuleCatalog()
        {
            return new ModuleCatalog();
        }

        protected virtual void ConfigureModuleCatalog()
        {
        }

        protected virtual IUnityContainer CreateContainer()
        {
            return new UnityContainer();
        }

        /// <summary>
        /// Registers the logger, the module catalog, and one event aggregator, region manager and
        /// service locator for the whole application.
        /// </summary>
        protected virtual void ConfigureContainer()
        {
            Container.RegisterInstance<ILoggerFacade>(Logger);
            Container.RegisterInstance(ModuleCatalog);
            Container.RegisterType<IEventAggregator, EventAggregator>(new ContainerControlledLifetimeManager());
            var regionManager = new RegionManager();
            Container.RegisterInstance(regionManager);
            Container.RegisterInstance<IRegionManager>(regionManager);
            Container.RegisterType<IServiceLocator, UnityServiceLocatorAdapter>(new ContainerControlledLifetimeManager());
        }

        protected virtual void ConfigureServiceLocator()
        {
            var serviceLocator = Container.Resolve<IServiceLocator>();
            ServiceLocator.SetLocatorProvider(() => serviceLocator);
        }

        protected abstract DependencyObject CreateShell();

        protected virtual void InitializeShell()
        {
        }

        /// <summary>
        /// Builds each module of the catalog through the container, in the order added, and initializes it.
        /// </summary>
        protected virtual void InitializeModules()
        {
            foreach (var moduleType in ModuleCatalog.Modules)
            {
                var module = (IModule)Container.Resolve(moduleType);
                module.Initialize();
            }
        }
    }
}
