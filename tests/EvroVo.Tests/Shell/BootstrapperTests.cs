/*
 * Runs the Bootstrapper's setup steps inside a DataDomain after ShellDomain.Prepare, then packs
 * what the globals resolve into an array of plain values that the test asserts by position.
 */
using System.Linq;
using CommonServiceLocator;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Models;
using EvroVo.Domain.Services;
using EvroVo.Module.Account;
using EvroVo.Service.Services;
using EvroVo.Shell;
using EvroVo.Tests.Data;
using Prism.Events;
using Xunit;

namespace EvroVo.Tests.Shell
{
    /// <summary>
    /// The Bootstrapper's container setup, the steps of Run before the shell window, in a
    /// DataDomain of its own: what ServiceFactory, the service locator and DBContext then resolve.
    /// </summary>
    public class BootstrapperTests
    {
        private class ContainerSetup : Bootstrapper
        {
            /// <summary>
            /// These follow Prism's bootstrapper order up to the shell: the catalog is created
            /// before it is configured, the container likewise, and the service locator is set
            /// last, from the configured container.
            /// </summary>
            public void SetUp()
            {
                Logger = CreateLogger();
                ModuleCatalog = CreateModuleCatalog();
                ConfigureModuleCatalog();
                Container = CreateContainer();
                ConfigureContainer();
                ConfigureServiceLocator();
            }
        }

        private static object SetUpAndResolve()
        {
            var setup = new ContainerSetup();
            setup.SetUp();
            var eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
            // Positions: 0 means the container is Global.Container, 1 to 3 are the service types,
            // 4 is one event aggregator shared by the locator, Global and ServiceFactory, 5 is the
            // user count, and 6 is AccountModule in the catalog.
            return new object[]
            {
                ReferenceEquals(setup.Container, Global.Container),
                ServiceFactory.GetService<IDianjingService>() is DianjingService,
                ServiceFactory.GetService<IUcenterService>() is UCenterService,
                ServiceFactory.GetService<IBookReportService>() is BookReportService,
                ReferenceEquals(eventAggregator, Global.EventAggregator) && ReferenceEquals(eventAggregator, ServiceFactory.GetService<IEventAggregator>()),
                DBContext.GetRepository<IUserRepository>().FindItems().Count(),
                setup.ModuleCatalog.Modules.Contains(typeof(AccountModule))
            };
        }

        [Fact]
        public void GlobalContainerResolvesTheServicesTheRepositoriesAndOneEventAggregator()
        {
            using (var world = new DataDomain())
            {
                var r = (object[])world.Run(() =>
                {
                    // Prepare runs inside the domain first, so the shell assembly and the tests'
                    // settings are found there before setup.
                    ShellDomain.Prepare();
                    return SetUpAndResolve();
                });

                Assert.True((bool)r[0]);
                Assert.True((bool)r[1]);
                Assert.True((bool)r[2]);
                Assert.True((bool)r[3]);
                Assert.True((bool)r[4]);
                // The domain's user repository starts with no users.
                Assert.Equal(0, (int)r[5]);
                Assert.True((bool)r[6]);
            }
        }
    }
}
