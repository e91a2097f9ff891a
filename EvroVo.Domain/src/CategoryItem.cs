/*
 * A named node in a category tree whose children are further CategoryItem objects. Replacing the
 * name or the whole child collection raises change notifications through Prism's BindableBase.
 */
using System.Linq;
using Prism.Mvvm;
using System.Collections.ObjectModel;

namespace EvroVo.Domain {
    public class CategoryItem : BindableBase {
        private string _name;
        public string Name {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }
        /// <summary>
        /// Evaluated on each read and has no notification of its own. The null check covers a null
        /// collection passed to the second constructor.
        /// </summary>
        public bool HasSubCategories => SubCategories != null && SubCategories.Any();

        private ObservableCollection<CategoryItem> _subCategories = new ObservableCollection<CategoryItem>();
        public ObservableCollection<CategoryItem> SubCategories {
            get => _subCategories;
            set => SetProperty(ref _subCategories, value);
        }

        public CategoryItem(string name) {
            Name = name;
        }
        public CategoryItem(string name, ObservableCollection<CategoryItem> subCategories) {
            Name = name;
            SubCategories = subCategories;
        }
    }
}
