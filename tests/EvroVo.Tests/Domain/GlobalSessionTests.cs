using System;
using System.Reflection;
using EvroVo.Domain.Models;
using Xunit;

namespace EvroVo.Tests.Domain
{
    /// <summary>
    /// The nine-hour session of a signed-in account, as Global's once-a-minute timer enforces it.
    /// Global.Auth runs the same comparison but shows the login window through
    /// Application.Current, which needs PresentationFramework (absent under Mono); the timer's
    /// handler is the part of the rule that runs here.
    /// </summary>
    [Collection("Global")]
    public class GlobalSessionTests
    {
        private static void Tick()
        {
            typeof(Global).GetMethod("DetectAccountvValidPeriod", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { null, EventArgs.Empty });
        }

        private static Account SignedIn(long id, TimeSpan ago)
        {
            return new Account { UserId = id, LoginStatus = LoginState.LoginSuccess, LoginTime = DateTime.Now - ago };
        }

        [Fact]
        public void SessionOlderThanNineHoursIsSignedOut()
        {
            DomainTestContext.Ensure();
            var user = SignedIn(9001, TimeSpan.FromHours(9) + TimeSpan.FromMinutes(1));
            Global.UpdateActiveUser(user);
            Global.CurrentUser = user;

            Tick();

            Assert.Equal(LoginState.ReadyLogin, user.LoginStatus);
            Assert.False(Global.ActiveUsers.ContainsKey(9001));
            Assert.False(Global.IsLogin());
            Global.CurrentUser = null;
        }

        [Fact]
        public void SessionWithinNineHoursStaysSignedIn()
        {
            DomainTestContext.Ensure();
            var user = SignedIn(9002, TimeSpan.FromHours(8) + TimeSpan.FromMinutes(59));
            Global.UpdateActiveUser(user);
            Global.CurrentUser = user;

            Tick();

            Assert.Equal(LoginState.LoginSuccess, user.LoginStatus);
            Assert.True(Global.ActiveUsers.ContainsKey(9002));
            Assert.True(Global.IsLogin());
            Global.ActiveUsers.Remove(9002);
            Global.CurrentUser = null;
        }
    }
}
