// Stand-in for Prism.Regions.IRegionManager and RegionManager (Prism.Wpf 6), not served: only the members EvroVo calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CommonServiceLocator;

namespace Prism.Regions
{
    public interface IRegionManager
    {
        void RequestNavigate(string regionName, string source);

        void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters);
    }

    /// <summary>
    /// A region is a ContentControl given a name with the attached property RegionName. Navigating
    /// a region to a view name shows the view registered under that name (RegisterTypeForNavigation),
    /// reusing an instance already shown there when it accepts the request.
    /// </summary>
    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

        /// <summary>
        /// One static map serves every RegionManager, and a second control given a name already in
        /// use replaces the first, whereas Prism rejects a duplicate region name.
        /// </summary>
        private static readonly Dictionary<string, Region> regions = new Dictionary<string, Region>();

        public static string GetRegionName(DependencyObject regionTarget)
        {
            return (string)regionTarget.GetValue(RegionNameProperty);
        }

        public static void SetRegionName(DependencyObject regionTarget, string regionName)
        {
            regionTarget.SetValue(RegionNameProperty, regionName);
        }

        private static void OnRegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var host = d as ContentControl;
            if (host == null)
            {
                // Only a ContentControl can be a region here, whereas Prism also adapts
                // ItemsControl and Selector hosts.
                throw new InvalidOperationException("A region must be a ContentControl.");
            }
            lock (regions)
            {
                if (e.OldValue != null)
                {
                    regions.Remove((string)e.OldValue);
                }
                if (e.NewValue != null)
                {
                    regions[(string)e.NewValue] = new Region { Host = host };
                }
            }
        }

        public void RequestNavigate(string regionName, string source)
        {
            RequestNavigate(regionName, source, null);
        }

        public void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters)
        {
            Region region;
            lock (regions)
            {
                if (!regions.TryGetValue(regionName, out region))
                {
                    // An unknown region throws here, whereas Prism reports a failed navigation
                    // result.
                    throw new ArgumentException("No region is named " + regionName + ".", nameof(regionName));
                }
            }
            var context = new NavigationContext(navigationParameters);
            // The source is matched as a literal string, whereas Prism takes a Uri and adds its
            // query string to the parameters.
            var view = region.Views.Where(v => v.Key == source)
                .Select(v => v.Value)
                .FirstOrDefault(v => NavigationAwares(v).All(n => n.IsNavigationTarget(context)));
            if (view == null)
            {
                view = ServiceLocator.Current.GetInstance(typeof(object), source);
                region.Views.Add(new KeyValuePair<string, object>(source, view));
            }
            var current = region.Host.Content;
            if (current != null && current != view)
            {
                foreach (var aware in NavigationAwares(current))
                {
                    aware.OnNavigatedFrom(context);
                }
            }
            region.Host.Content = view;
            foreach (var aware in NavigationAwares(view))
            {
                aware.OnNavigatedTo(context);
            }
        }

        /// <summary>
        /// The view and its view model (DataContext), those of them that are INavigationAware.
        /// </summary>
        private static IEnumerable<INavigationAware> NavigationAwares(object view)
        {
            var element = view as FrameworkElement;
            var dataContext = element == null ? null : element.DataContext;
            return new[] { view, dataContext }.Distinct().OfType<INavigationAware>();
        }

        private class Region
        {
            public ContentControl Host;
            public readonly List<KeyValuePair<string, object>> Views = new List<KeyValuePair<string, object>>();
        }
    }
}
