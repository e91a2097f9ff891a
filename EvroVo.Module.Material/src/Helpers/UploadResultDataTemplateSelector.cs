/*
 * Chooses the error template for upload result items whose IsObject is false. Items with IsObject
 * true, null items and items of any other type get the default template.
 */
using EvroVo.Module.Material.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace EvroVo.Module.Material.Helpers
{
    public class UploadResultDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DefaultTemplate { get; set; }
        public DataTemplate ErrorTemplate { get; set; }
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var itemModel = item as UploadResultItemModel;
            if (itemModel == null || itemModel.IsObject)
            {
                return DefaultTemplate;
            }

            return ErrorTemplate;
        }
    }
}
