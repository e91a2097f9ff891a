/*
 * Holds the single local settings row in memory, created on first access to Current. The
 * constructor loads the row through the repository, inserting a default row when none exists, and
 * copies its fields into the properties. Each Update method writes fields back by ID.
 * UpdateIsCloseZenmeNiaTip and UpdateIsClosePCSetting first set their flag to true on Current.
 */
using EvroVo.Domain.Data;
using Prism.Mvvm;
using System;

namespace EvroVo.Domain.Models
{
    public class SettingModel : BindableBase
    {
        public int ID { get; set; }

        public string DBVersion { get; set; }
        public DBUpgradeProgress DBUpgradeProgress { get; set; }
        private string _ReportPath;
        /// <summary>
        /// A null or empty path is replaced by the desktop folder on read, and the replacement is
        /// kept in the field.
        /// </summary>
        public string ReportPath
        {
            get
            {
                if (string.IsNullOrEmpty(_ReportPath))
                {
                    _ReportPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                }
                return _ReportPath;
            }
            set { _ReportPath = value; }
        }

        public bool IsRequireClosed { get; set; }
        public bool IsCloseZenmeNiaTip { get; set; }
        public bool IsClosePCSetting { get; set; }
        public DateTime CreateTime { get; set; }
        public DateTime UpdateTime { get; set; }

        ISettingRepository Repository;
        static SettingModel _Current;
        public static SettingModel Current
        {
            get { return _Current ?? (_Current = new SettingModel()); }
        }

        private SettingModel()
        {
            this.Repository = DBContext.GetRepository<ISettingRepository>();

            this.Init();
        }

        private void Init()
        {
            var entity = this.Repository.Find();
            if (entity == null)
            {
                // Default row for an empty table: closing required, both close flags off, and
                // reports saved to the desktop.
                entity = new Setting
                {
                    DBVersion = "2.0.9",
                    DBUpgradeProgress = 0,
                    ReportPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                    IsRequireClosed = true,
                    IsCloseZenmeNiaTip = false,
                    IsClosePCSetting = false
                };

                this.Repository.Insert(entity);
            }

            this.ID = entity.ID;
            this.DBVersion = entity.DBVersion;
            // Stored as an int and cast to the enum.
            this.DBUpgradeProgress=(DBUpgradeProgress)entity.DBUpgradeProgress;
            this.ReportPath = entity.ReportPath;
            this.IsRequireClosed = entity.IsRequireClosed;
            this.IsCloseZenmeNiaTip = entity.IsCloseZenmeNiaTip;
            this.IsClosePCSetting = entity.IsClosePCSetting;
            this.CreateTime = entity.CreateTime;
            this.UpdateTime = entity.UpdateTime;
        }

        /// <summary>
        /// Saves the in-memory ReportPath, so set the property before calling.
        /// </summary>
        public void UpdateReportPath()
        {
            this.Repository.UpdateReportPath(new Setting
            {
                ID = this.ID,
                ReportPath = this.ReportPath
            });
        }

        public void UpdateIsRequireClosed()
        {
            this.Repository.UpdateIsRequireClosed(new Setting
            {
                ID = this.ID,
                IsRequireClosed = this.IsRequireClosed
            });
        }

        public void UpdateIsCloseZenmeNiaTip()
        {
            Current.IsCloseZenmeNiaTip = true;
            this.Repository.UpdateIsCloseZenmeNiaTip(new Setting
            {
                ID = this.ID,
                IsCloseZenmeNiaTip = Current.IsCloseZenmeNiaTip
            });
        }

        public void UpdateIsClosePCSetting()
        {
            Current.IsClosePCSetting = true;
            this.Repository.UpdateIsClosePCSetting(new Setting
            {
                ID = this.ID,
                IsClosePCSetting = Current.IsClosePCSetting
            });
        }

        /// <summary>
        /// Writes DBVersion and DBUpgradeProgress as Current holds them, with the progress stored
        /// as an int.
        /// </summary>
        public void UpdateDBVersion()
        {
            Current.IsClosePCSetting = true;
            this.Repository.UpdateDBVersion(new Setting
            {
                ID = this.ID,
                DBVersion=Current.DBVersion,
                DBUpgradeProgress = (int)Current.DBUpgradeProgress
            });
        }
    }
}
