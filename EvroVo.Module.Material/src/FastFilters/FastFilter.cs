/*
 * Groups one DelegateFilter per integer key and keeps their active state in step with this
 * filter's own. Init must run first so that each child filter gets this instance as its parent.
 * The two OnFilterTargertSourceChanged overloads then give the child for a key its data target (an
 * items collection or a data-source provider) and an optional notify command. Setting IsActive
 * pushes the value to every child before it raises the change notification.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Input;
using System.Xml.Serialization;
using EvroVo.Controls.Presentation;
using EvroVo.Controls.Virtualize;

namespace EvroVo.Module.Material.FastFilters
{
    public class FastFilter : Displayable, IFastFilter
    {
        string IFastFilter.DisplayName => DisplayName;

        public int Id { get; set; }

        private bool isActive;

        public bool IsActive
        {
            get { return isActive; }
            set
            {
                isActive = value;
                if (FiltersSource != null)
                {
                    foreach (var filter in FiltersSource)
                    {
                        // Only children whose state differs are assigned.
                        if (filter.Value.IsActive!=value)
                        {
                            filter.Value.IsActive = value;
                        }
                    }
                }
                OnPropertyChanged("IsActive");
            }
        }

        public Dictionary<int, DelegateFilter> FiltersSource;

        public void Init()
        {
            if (FiltersSource != null)
            {

                foreach (var fd in FiltersSource)
                {
                    fd.Value.parent = this;
                }
            }
        }

        public void OnFilterTargertSourceChanged(int materialType, IEnumerable itemsSource,ICommand notifyCmd=null)
        {
            // A null map or an unknown key leaves everything untouched, with no error.
            if (FiltersSource != null && FiltersSource.ContainsKey(materialType))
            {
                FiltersSource[materialType].ItemsSource = itemsSource;
                if (notifyCmd!=null)
                {
                    FiltersSource[materialType].FilterActiveChangedCommand = notifyCmd;
                }
                // True is assigned again to a child that is already active, so its IsActive setter
                // runs once more after the new target is attached. Inactive children are left as
                // they are.
                if (FiltersSource[materialType].IsActive)
                {
                    FiltersSource[materialType].IsActive = true;
                }
            }
        }

        public void OnFilterTargertSourceChanged(int materialType, IDataSourceProvider dataProvider, ICommand notifyCmd = null)
        {
            if (FiltersSource != null && FiltersSource.ContainsKey(materialType))
            {
                FiltersSource[materialType].DataSourceProvider = dataProvider;
                if (notifyCmd != null)
                {
                    FiltersSource[materialType].FilterActiveChangedCommand = notifyCmd;
                }
                if (FiltersSource[materialType].IsActive)
                {
                    FiltersSource[materialType].IsActive = true;
                }
            }
        }
    }
}
