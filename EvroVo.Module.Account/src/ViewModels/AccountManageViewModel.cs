/*
 * Gives the account management view two commands: one opens the login modal window through
 * ModalInteractManager, and the other only increments a private counter.
 */
using EvroVo.Domain.Models;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;

namespace EvroVo.Module.Account.ViewModels
{
    class AccountManageViewModel : BindableBase
    {
        public DelegateCommand InteractionCommand { get; private set; }
        public DelegateCommand LoginCmd { get; private set; }

        private IEventAggregator _ea;
        private int index;

        public AccountManageViewModel(IEventAggregator ea)
        {
            _ea = ea;
            InteractionCommand = new DelegateCommand(Interaction);
            LoginCmd = new DelegateCommand(PopupLoginWnd);
        }

        private void Interaction()
        {
            index++;
        }


        private void PopupLoginWnd()
        {
            // Passes null as the second argument for the Login modal.
            ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.Login, null);
        }
    }
}
