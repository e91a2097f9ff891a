using EvroVo.Domain.Models;
using Prism.Events;
using System.Threading.Tasks;
using System.Windows;

namespace EvroVo.Module.Account.ViewModels
{
    /// <summary>
    /// The start page's login: the login dialog's view model, which also keeps the outcome of
    /// its last try for the StartPage handler to read once the page closes.
    /// </summary>
    public class StartPageViewModel : LoginViewModel
    {
        private LoginState userLoginState = LoginState.ReadyLogin;

        /// <summary>
        /// ReadyLogin until a try ends; LoginSuccess once one succeeds.
        /// </summary>
        public LoginState UserLoginState
        {
            get { return userLoginState; }
            set { SetProperty(ref userLoginState, value); }
        }

        public StartPageViewModel(IEventAggregator ea) : base(ea)
        {
        }

        /// <summary>
        /// The state is kept before the page closes, so the handler reads it when ShowDialog returns.
        /// </summary>
        protected override async Task<LoginState> Login(object psdCtl)
        {
            var loginResult = await LoginCore(psdCtl);
            UserLoginState = loginResult;
            if (loginResult == LoginState.LoginSuccess)
                Close(psdCtl as DependencyObject);

            return loginResult;
        }
    }
}
