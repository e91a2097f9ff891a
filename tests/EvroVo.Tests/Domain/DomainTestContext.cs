using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using CommonServiceLocator;
using EvroVo.Domain.Models;
using EvroVo.Domain.Services;
using Prism.Events;
using Unity;

namespace EvroVo.Tests.Domain
{
    /// <summary>
    /// What the Bootstrapper gives Global before anything touches it: a synchronization context
    /// (Global's static constructor takes its TaskScheduler from it) and a service locator over
    /// Global.Container that resolves the event aggregator.
    /// </summary>
    internal static class DomainTestContext
    {
        private static readonly object Gate = new object();
        private static bool ready;

        public static void Ensure()
        {
            lock (Gate)
            {
                if (ready)
                {
                    return;
                }
                if (SynchronizationContext.Current == null)
                {
                    SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
                }
                Global.Container.RegisterInstance<IEventAggregator>(new EventAggregator());
                Global.Container.RegisterInstance((IDianjingService)new EmptyService().GetTransparentProxy());
                ServiceLocator.SetLocatorProvider(() => new ContainerLocator(Global.Container));
                ready = true;
            }
        }

        /// <summary>
        /// Answers every call with an empty result (Errno -1), so the error-code and PV timers
        /// find nothing to do.
        /// </summary>
        private class EmptyService : RealProxy
        {
            public EmptyService() : base(typeof(IDianjingService)) { }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var type = ((MethodInfo)call.MethodBase).ReturnType;
                var value = type.IsValueType || type == typeof(void) ? null : Activator.CreateInstance(type);
                return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
            }
        }

        private class ContainerLocator : ServiceLocatorImplBase
        {
            private readonly IUnityContainer container;

            public ContainerLocator(IUnityContainer container)
            {
                this.container = container;
            }

            protected override object DoGetInstance(Type serviceType, string key)
            {
                return container.Resolve(serviceType, key);
            }

            protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
            {
                return container.ResolveAll(serviceType);
            }
        }
    }
}
