// Stand-in for the Composite Application Library, written for this project: only what ProLink's code calls.
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Practices.Composite.Regions;

namespace Microsoft.Practices.Composite.Presentation.Regions
{
    /// <summary>
    /// The shell's regions. The start creates one, adds a <see cref="Region"/> named "DeviceRegion" and
    /// registers the manager as IRegionManager; devices then add their dashboards to that region.
    /// </summary>
    public class RegionManager : IRegionManager
    {
        public IRegionCollection Regions { get; } = new RegionCollection();

        private sealed class RegionCollection : IRegionCollection
        {
            private readonly Dictionary<string, IRegion> _regions = new Dictionary<string, IRegion>();

            public IRegion this[string regionName] =>
                regionName != null && _regions.TryGetValue(regionName, out IRegion region) ? region : null;

            public void Add(IRegion region)
            {
                if (region == null) throw new ArgumentNullException(nameof(region));
                if (_regions.ContainsKey(region.Name))
                    throw new InvalidOperationException($"A region named '{region.Name}' is already there.");
                _regions.Add(region.Name, region);
            }

            public IEnumerator<IRegion> GetEnumerator() => _regions.Values.GetEnumerator();
            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }
}
