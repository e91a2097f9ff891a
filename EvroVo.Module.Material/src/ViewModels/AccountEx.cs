/*
 * Account extended for the account picker with a company name, a formatted last update time and
 * the nullable type and state of that user's background worker.
 */
using EvroVo.Domain.Models;

namespace EvroVo.Module.Material.ViewModels
{
    public class AccountEx: Account
    {
        public string CompanyName { get; set; }
        public string LastUpdateTime { get; set; }
        public BackGroundWorkerType? WorkerType { get; set; }
        public WorkerState? WorkerState { get; set; }

        public override void UpdateFromAdUser(AdUser user)
        {
            base.UpdateFromAdUser(user);
            this.CompanyName = user.CompanyName;
        }
    }
}
