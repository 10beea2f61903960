// Stand-in for the Composite Application Library, written for this project: only what ProLink's code calls.
using System.Collections.ObjectModel;

namespace Microsoft.Practices.Composite.Regions
{
    /// <summary>
    /// A named place in the shell that holds views ("DeviceRegion": one dashboard per connected device).
    /// At most one view is active at a time, as in the tab control that shows the region.
    /// </summary>
    public interface IRegion
    {
        string Name { get; }

        /// <summary>The views in the order added; a tab control binds its ItemsSource here.</summary>
        ReadOnlyObservableCollection<object> Views { get; }

        /// <summary>The active view (none or one); the shell selects it in its tab control.</summary>
        ReadOnlyObservableCollection<object> ActiveViews { get; }

        /// <summary>Adds <paramref name="view"/> under <paramref name="viewName"/>, which must be new to the region.</summary>
        void Add(object view, string viewName);

        /// <summary>Removes <paramref name="view"/> (and its activation, if active).</summary>
        void Remove(object view);

        /// <summary>Makes <paramref name="view"/>, which must be in the region, the active one.</summary>
        void Activate(object view);

        /// <summary>The view added under <paramref name="viewName"/>, or null.</summary>
        object GetView(string viewName);
    }
}
