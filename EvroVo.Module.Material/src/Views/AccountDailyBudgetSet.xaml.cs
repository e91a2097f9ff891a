namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// The account's daily budget dialog; its view model is AccountDailyBudgetSetViewModle.
    /// </summary>
    public partial class AccountDailyBudgetSet : EvroVo.Controls.DialogWindow
    {
        public AccountDailyBudgetSet()
        {
            InitializeComponent();
        }
    }
}
