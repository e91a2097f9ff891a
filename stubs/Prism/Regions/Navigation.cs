// Stand-in for Prism.Regions (Prism.Wpf 6: INavigationAware, NavigationContext, NavigationParameters), not served: only the members EvroVo calls.
using System.Collections.Generic;

namespace Prism.Regions
{
    /// <summary>
    /// Implemented by a view or its view model to take part in navigation.
    /// </summary>
    public interface INavigationAware
    {
        void OnNavigatedTo(NavigationContext navigationContext);

        /// <summary>
        /// Whether this existing instance may be shown again for the navigation request, instead of a new one.
        /// </summary>
        bool IsNavigationTarget(NavigationContext navigationContext);

        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    public class NavigationContext
    {
        public NavigationContext(NavigationParameters parameters)
        {
            Parameters = parameters ?? new NavigationParameters();
        }

        public NavigationParameters Parameters { get; private set; }
    }

    /// <summary>
    /// Named values passed with a navigation request; a name not given reads as null.
    /// </summary>
    public class NavigationParameters
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void Add(string key, object value)
        {
            values[key] = value;
        }

        public object this[string key]
        {
            get
            {
                object value;
                return values.TryGetValue(key, out value) ? value : null;
            }
        }
    }
}
