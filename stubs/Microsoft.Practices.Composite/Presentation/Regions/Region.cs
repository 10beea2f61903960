// Stand-in for the Composite Application Library, written for this project: only what ProLink's code calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Practices.Composite.Regions;

namespace Microsoft.Practices.Composite.Presentation.Regions
{
    /// <summary>
    /// Holds views by name. Needs no WPF type: the shell shows it by binding a tab control's ItemsSource
    /// to <see cref="Views"/> and selecting the item in <see cref="ActiveViews"/> when that changes.
    /// </summary>
    public class Region : IRegion
    {
        private readonly ObservableCollection<object> _views = new ObservableCollection<object>();
        private readonly ObservableCollection<object> _activeViews = new ObservableCollection<object>();
        private readonly Dictionary<string, object> _named = new Dictionary<string, object>();

        public Region(string name)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("A region needs a name.", nameof(name));
            Name = name;
            Views = new ReadOnlyObservableCollection<object>(_views);
            ActiveViews = new ReadOnlyObservableCollection<object>(_activeViews);
        }

        public string Name { get; }
        public ReadOnlyObservableCollection<object> Views { get; }
        public ReadOnlyObservableCollection<object> ActiveViews { get; }

        public void Add(object view, string viewName)
        {
            if (view == null) throw new ArgumentNullException(nameof(view));
            if (viewName == null) throw new ArgumentNullException(nameof(viewName));
            if (_named.ContainsKey(viewName))
                throw new InvalidOperationException($"Region '{Name}' already has a view named '{viewName}'.");
            if (_views.Contains(view))
                throw new InvalidOperationException($"Region '{Name}' already holds this view.");
            _named.Add(viewName, view);
            _views.Add(view);
        }

        public void Remove(object view)
        {
            // A view the region does not hold is ignored quietly here, whereas Prism's Region
            // throws an ArgumentException.
            if (!_views.Remove(view)) return;
            _activeViews.Remove(view);
            foreach (KeyValuePair<string, object> entry in _named)
            {
                if (ReferenceEquals(entry.Value, view)) { _named.Remove(entry.Key); break; }
            }
        }

        public void Activate(object view)
        {
            if (!_views.Contains(view))
                throw new ArgumentException($"The view is not in region '{Name}'.", nameof(view));
            // Exactly one view stays active, as in Prism's SingleActiveRegion; Prism's plain
            // Region lets several views be active at once.
            if (_activeViews.Count == 1 && ReferenceEquals(_activeViews[0], view)) return;
            _activeViews.Clear();
            _activeViews.Add(view);
        }

        public object GetView(string viewName)
        {
            return viewName != null && _named.TryGetValue(viewName, out object view) ? view : null;
        }
    }
}
