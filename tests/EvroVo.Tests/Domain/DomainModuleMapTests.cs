using System;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using AutoMapper;
using EvroVo.Domain;
using EvroVo.Domain.Models;
using EvroVo.Domain.Services;
using Unity;
using Xunit;

namespace EvroVo.Tests.Domain
{
    [Collection("Global")]
    public class DomainModuleMapTests
    {
        /// <summary>
        /// An ad-platform client that answers every call with an empty result (Errno -1), so the
        /// error-code and PV timers DomainModule.Init starts find nothing to do.
        /// </summary>
        private class EmptyService : RealProxy
        {
            public EmptyService() : base(typeof(IDianjingService)) { }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var type = ((System.Reflection.MethodInfo)call.MethodBase).ReturnType;
                var value = type.IsValueType || type == typeof(void) ? null : Activator.CreateInstance(type);
                return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
            }
        }

        private static void Init()
        {
            DomainTestContext.Ensure();
            if (!Global.Container.IsRegistered<IDianjingService>())
            {
                Global.Container.RegisterInstance((IDianjingService)new EmptyService().GetTransparentProxy());
            }
            EvroVo.Domain.Models.Weldetro.WeldeTro.Initialize();
            DomainModule.Init();
        }

        [Fact]
        public void PlanRoundTripsThroughItsModel()
        {
            Init();
            var plan = new AdPlan { ID = 7, AdPlanID = 70, AdUserID = 9300, Title = "春季推广", ExpAmt = 120, Device = 1, Region = "[1,2]", Status = 1, IsError = true, Errors = "预算不能少于30;" };

            var model = Mapper.Map<PromotionPlan>(plan);
            var back = Mapper.Map<AdPlan>(model);

            Assert.Equal(ReleaseDeviceType.Mobile, model.Device);
            Assert.Equal(EnableState.Enable, model.Status);
            Assert.Equal(new object[] { 7L, 70L, 9300L, "春季推广", 120M, 1, "[1,2]", 1, true, "预算不能少于30;" },
                new object[] { back.ID, back.AdPlanID, back.AdUserID, back.Title, back.ExpAmt, back.Device, back.Region, back.Status, back.IsError, back.Errors });
        }

        [Fact]
        public void KeywordRoundTripsThroughItsModel()
        {
            Init();
            var keyword = new AdSearchKeywords { ID = 3, AdGroupLocalID = 30, Keyword = "羊绒围巾", MatchType = 1, Price = 1.5M, Url = "http://shop.example/a", Status = 0 };

            var model = Mapper.Map<AdSearchKeywordsModel>(keyword);
            var back = Mapper.Map<AdSearchKeywords>(model);

            Assert.Equal(MatchType.Exact, model.MatchType);
            Assert.Equal(new object[] { 3L, 30L, "羊绒围巾", 1, 1.5M, "http://shop.example/a", 0 },
                new object[] { back.ID, back.AdGroupLocalID, back.Keyword, back.MatchType, back.Price, back.Url, back.Status });
        }
    }
}
