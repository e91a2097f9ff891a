/*
 * A three-level tree of plain models: a parent category holds sub-categories, and each
 * sub-category holds field categories. Both collections start empty rather than null, so items can
 * be added at once.
 */
using System.Collections.ObjectModel;

namespace EvroVo.Domain.Models.Ad
{
    public class ZenmeNiaBrandEditParentCagetoryModel
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public ObservableCollection<BrandEditSubCagetory> SubCategories { get; set; } = new ObservableCollection<BrandEditSubCagetory>();
    }

    public class BrandEditSubCagetory
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public ObservableCollection<EditFieldCategory> Fields { get; set; } = new ObservableCollection<EditFieldCategory>();
    }

    public class EditFieldCategory
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }
}
