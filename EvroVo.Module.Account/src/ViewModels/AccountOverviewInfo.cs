/*
 * Account overview row model: extends AccountOverview with a check flag, the user type and an
 * operate time, each raising change notifications. UpdateFromAdUser fills the row from an AdUser
 * entity.
 */
using EvroVo.Domain.Models;
using System;

namespace EvroVo.Module.Account.ViewModels
{
    public class AccountOverviewInfo : AccountOverview
    {
        bool isChecked;
        public bool IsChecked
        {
            get { return isChecked; }
            set { isChecked = value; RaisePropertyChanged("IsChecked"); }
        }

        OptUserType userType;
        public OptUserType UserType
        {
            get { return userType; }
            // Only DisplayBelongsCustomerServiceName is notified here, because its value depends
            // on the user type; no change event is raised for UserType itself.
            set { userType = value; RaisePropertyChanged("DisplayBelongsCustomerServiceName"); }
        }

        public string DisplayBelongsCustomerServiceName
        {
            get
            {
                // Organization users show an empty service name; every other type shows
                // BelongsCustomerServiceName.
                return this.UserType == OptUserType.AliOrganizationUser ? string.Empty : this.BelongsCustomerServiceName;
            }
        }

        DateTime operateTime;
        public DateTime OperateTime
        {
            get { return operateTime; }
            set { operateTime = value; RaisePropertyChanged("OperateTime"); }
        }

        /// <summary>
        /// Several names differ between the two types: IsCommon maps to IsFrequentlyUsed, Budget to
        /// Quota, CrmName to BelongsCustomerServiceName, LocalUpdateTime to OperateTime and
        /// TotalCost to Costs.
        /// </summary>
        public void UpdateFromAdUser(AdUser userEntity)
        {
            this.UserType = userEntity.OptUserType; 
            this.AccountId = userEntity.ID;
            this.AccountName = userEntity.UserName;
            this.StarLevel = userEntity.StarLevel;
            this.IsFrequentlyUsed = userEntity.IsCommon;
            this.RemainingBalance = userEntity.Balance;
            this.Quota = userEntity.Budget;
            this.BelongsCustomerServiceName = userEntity.CrmName;
            this.OperateTime = userEntity.LocalUpdateTime; 
            this.ReportDevice = userEntity.ViewConsumDeviceType ;
            this.DatePeriod = userEntity.LastViewConsumDatePeriod;
            this.Views = userEntity.Views;
            this.Clicks = userEntity.Clicks;
            this.Costs = userEntity.TotalCost;
            this.CPC = userEntity.CPC;
            this.Ctr = userEntity.Ctr;
            this.CompanyName = userEntity.CompanyName;
        }
        
    }
}
