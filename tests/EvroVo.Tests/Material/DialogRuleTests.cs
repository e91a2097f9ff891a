/*
 * Drives two dialog view models only through their properties, then reads HasErrors, the confirm
 * command's CanExecute, ErrorMsg and the JSON result. Each test reuses one view model. Every new
 * value is therefore checked against whatever state the earlier steps left, such as the IP limit.
 */
using EvroVo.Module.Material.ViewModels;
using Xunit;

namespace EvroVo.Tests.Material
{
    /// <summary>
    /// The rules of the account's daily budget and IP exclusion dialogs, as their view models
    /// check what the user types.
    /// </summary>
    public class DialogRuleTests
    {
        [Fact]
        public void DailyBudgetIsZeroOrAtLeastThirtyInStepsOfTen()
        {
            // 120 is above 30 and a multiple of ten, so there is no error and confirm is enabled.
            var vm = new AccountDailyBudgetSetViewModle { LimitDailyBudget = true, DailyBudget = 120 };
            Assert.False(vm.HasErrors);
            Assert.True(((System.Windows.Input.ICommand)vm.ConfirmCmd).CanExecute(null));

            // 25 is under 30, 35 is not a step of ten, and null is no budget at all; each one must
            // block confirm.
            foreach (var wrong in new decimal?[] { 25, 35, null })
            {
                vm.DailyBudget = wrong;
                Assert.True(vm.HasErrors);
                Assert.False(((System.Windows.Input.ICommand)vm.ConfirmCmd).CanExecute(null));
            }

            vm.DailyBudget = 30;
            Assert.False(vm.HasErrors);
            // An invalid value is set first, so the next step shows that lifting the limit clears
            // the error.
            vm.DailyBudget = 25;
            // Lifting the limit sets the budget to 0, which the rule accepts.
            vm.LimitDailyBudget = false;
            Assert.Equal(0m, vm.DailyBudget);
            Assert.True(((System.Windows.Input.ICommand)vm.ConfirmCmd).CanExecute(null));
        }

        [Fact]
        public void ExcludedIpsAreOnePerLineAndSavedAsAJsonArray()
        {
            // The constructor's 3 is the IP count limit checked below. The blank line is skipped,
            // and the three addresses go into the JSON array in their order.
            var vm = new IpExcludeSetViewModel(null, 3) { ExcludeIps = "1.2.3.4\r\n10.0.*.*\r\n\r\n192.168.1.*" };
            Assert.False(vm.HasErrors);
            Assert.Equal("[\"1.2.3.4\",\"10.0.*.*\",\"192.168.1.*\"]", vm.GetJsonResoult());

            vm.ExcludeIps = "1.2.3.4\r\n1.2.3.4";
            Assert.True(vm.HasErrors);
            // Lines are counted from 1; the message names the later line first.
            Assert.Equal("第2行与第1行重复", vm.ErrorMsg);

            vm.ExcludeIps = "1.2.3.4\r\n01.2.3.4";
            // A leading zero in an octet makes the line malformed.
            Assert.Equal("第2行 IP格式错误", vm.ErrorMsg);

            vm.ExcludeIps = "1.1.1.1\r\n2.2.2.2\r\n3.3.3.3\r\n4.4.4.4";
            Assert.Equal("最多只能设置3个IP排除地址", vm.ErrorMsg);

            // With the limit raised to 300 the count check passes, so six lines with two "*"
            // fields hit the separate cap of five.
            vm.IpExcludeLimit = 300;
            vm.ExcludeIps = "1.1.*.*\r\n1.2.*.*\r\n1.3.*.*\r\n1.4.*.*\r\n1.5.*.*\r\n1.6.*.*";
            Assert.Equal("两个字段为*号的IP段最多可以设置5个", vm.ErrorMsg);

            // Line breaks only: there is no error, and the result is an empty string rather than
            // "[]".
            vm.ExcludeIps = "\r\n";
            Assert.False(vm.HasErrors);
            Assert.Equal(string.Empty, vm.GetJsonResoult());
        }
    }
}
