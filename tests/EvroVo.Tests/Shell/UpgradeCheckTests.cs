using System;
using System.Diagnostics;
using System.Threading;
using EvroVo.Domain.Models;
using EvroVo.Service.Services;
using EvroVo.Shell.ViewModels;
using EvroVo.Tests.Data;
using EvroVo.Tests.Service;
using Newtonsoft.Json.Linq;
using Xunit;

namespace EvroVo.Tests.Shell
{
    /// <summary>
    /// The upgrade dialog's decision from the version the stand-in announces: the running
    /// version is the latest, or a newer one is offered, skippable only while skips are allowed.
    /// Each check runs in a DataDomain, whose entry assembly keeps the skip count in its settings.
    /// </summary>
    [Collection("Global")]
    public class UpgradeCheckTests : IClassFixture<StandInFixture>
    {
        private readonly StandInFixture fixture;

        public UpgradeCheckTests(StandInFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// The step, IsLastVersion and IsEnableSkip of a dialog's view model once the check its
        /// constructor starts has ended.
        /// </summary>
        private static object Check()
        {
            ServiceRegister.Register();
            var viewModel = new UpgradeViewModel();
            var watch = Stopwatch.StartNew();
            while (viewModel.UpgradeStep == UpgradeStep.IsChecking && watch.Elapsed < TimeSpan.FromSeconds(20))
            {
                Thread.Sleep(20);
            }
            return new object[] { viewModel.UpgradeStep, viewModel.IsLastVersion, viewModel.IsEnableSkip };
        }

        private object[] CheckedAgainst(string version, int enableSkip)
        {
            fixture.Server.Api.Version = new JObject
            {
                { "version_num", version }, { "md5_sign", "" }, { "url", "" }, { "intro", "" }, { "enable_skip", enableSkip }
            };
            using (var world = new DataDomain())
            {
                return (object[])world.Run(() =>
                {
                    ShellDomain.Prepare();
                    return Check();
                });
            }
        }

        [Fact]
        public void NewerVersionIsOfferedAndForcedOnceNoSkipIsAllowed()
        {
            var latest = CheckedAgainst(typeof(Global).Assembly.GetName().Version.ToString(), 3);
            var skippable = CheckedAgainst("99.0.0.0", 3);
            var forced = CheckedAgainst("99.0.0.0", 0);

            Assert.Equal(new object[] { UpgradeStep.CurrentIsLastVersion, true, false }, latest);
            Assert.Equal(new object[] { UpgradeStep.FindNewVersion, false, true }, skippable);
            Assert.Equal(new object[] { UpgradeStep.FindNewVersion, false, false }, forced);
        }
    }
}
