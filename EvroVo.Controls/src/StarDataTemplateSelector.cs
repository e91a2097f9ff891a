/*
 * Chooses one of three star templates for a StarType item, so a rating list can show full, half
 * and empty stars.
 */
using System.Windows;
using System.Windows.Controls;

namespace EvroVo.Controls
{
    public class StarDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate FullTemplate { get; set; }

        public DataTemplate HalfTemplate { get; set; }

        public DataTemplate EmptyTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is StarType)
            {
                StarType star = (StarType)item;
                switch (star)
                {
                    case StarType.Half:
                        return HalfTemplate;
                    case StarType.Full:
                        return FullTemplate;
                    case StarType.Empty:
                        return EmptyTemplate;
                }
            }
            // Items that are not a StarType, null included, and StarType values outside the three
            // cases all fall back to EmptyTemplate.
            return EmptyTemplate;
        }
    }
}
