/*
 * Bindable model holding one named row of material counts for a migration. Each count setter
 * stores the value through SetProperty and then raises a change notification for Total, so bound
 * views update the computed sum. Total adds the plan, group, keyword, advert and ZenmeNia counts
 * but leaves out AccountCount. For example, counts of 2, 5, 100, 10 and 0 give a Total of 117.
 * Changing AccountCount does not change Total, yet it still raises the Total notification.
 */
using Prism.Mvvm;

namespace EvroVo.Domain.Models
{
    /// <summary>
    /// 搬家中物料数量
    /// </summary>
    public class MigrationCountModel : BindableBase
    {
        /// <summary>
        /// Leaves Name null and every count at zero.
        /// </summary>
        public MigrationCountModel()
        {
        }

        /// <summary>
        /// Omitted counts default to zero. For example, new MigrationCountModel("x", planCount: 3)
        /// gives a Total of 3. Values are set through the properties, so notifications fire even
        /// during construction.
        /// </summary>
        public MigrationCountModel(string name, int accountCount = 0, int planCount = 0, int groupCount = 0, int keywordsCount = 0,
int advertCount = 0, int zenmeNiaCount = 0) : this()
        {
            Name = name;
            AccountCount = accountCount;
            PlanCount = planCount;
            GroupCount = groupCount;
            KeywordsCount = keywordsCount;
            AdvertCount = advertCount;
            ZenmeNiaCount = zenmeNiaCount;
        }

        private string _Name;

        /// <summary>
        /// 物料名称
        /// </summary>
       public string Name { get => _Name; set => SetProperty(ref _Name, value); }

        /// <summary>
        /// 账户总数
        /// </summary>
        public int AccountCount
        {
            get => _AccountCount;
            set
            {
                // Prism's SetProperty skips its own notification when the value is unchanged. The
                // Total notification on the next line is still raised every time.
                SetProperty(ref _AccountCount, value);
                // Total is recomputed from the count properties, so every count setter raises a
                // change notification for it once the new value is stored.
                RaisePropertyChanged(nameof(Total));
            }
        }
        private int _AccountCount;

        /// <summary>
        /// 推广计划总数
        /// </summary>
        public int PlanCount
        {
            get => _PlanCount;
            set
            {
                SetProperty(ref _PlanCount, value);
                RaisePropertyChanged(nameof(Total));
            }
        }
        private int _PlanCount;

        /// <summary>
        /// 推广组总数
        /// </summary>
        public int GroupCount
        {
            get => _GroupCount;
            set
            {
                SetProperty(ref _GroupCount, value);
                RaisePropertyChanged(nameof(Total));
            }
        }
        private int _GroupCount;

        /// <summary>
        /// 关键词总数
        /// </summary>
        public int KeywordsCount
        {
            get => _KeywordsCount;
            set
            {
                SetProperty(ref _KeywordsCount, value);
                RaisePropertyChanged(nameof(Total));
            }
        }
        private int _KeywordsCount;

        /// <summary>
        /// 创意总数
        /// </summary>
        public int AdvertCount
        {
            get => _AdvertCount;
            set
            {
                SetProperty(ref _AdvertCount, value);
                RaisePropertyChanged(nameof(Total));
            }
        }
        private int _AdvertCount;

        /// <summary>
        /// 风舞场景个数
        /// </summary>
        public int ZenmeNiaCount
        {
            get => _ZenmeNiaCount;
            set
            {
                SetProperty(ref _ZenmeNiaCount, value);
                RaisePropertyChanged(nameof(Total));
            }
        }
        /// <summary>
        /// Last backing field. Total below reads the count properties on each access and caches
        /// nothing, so notifications are its only sign of change.
        /// </summary>
        private int _ZenmeNiaCount;

        /// <summary>
        /// 总计
        /// </summary>
        public int Total => this.PlanCount + this.GroupCount + this.KeywordsCount + this.AdvertCount + this.ZenmeNiaCount;
    }
}
