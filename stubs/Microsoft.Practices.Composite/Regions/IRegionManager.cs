// Stand-in for the Composite Application Library, written for this project: only what ProLink's code calls.
using System.Collections.Generic;

namespace Microsoft.Practices.Composite.Regions
{
    /// <summary>Gives access to the shell's regions by name.</summary>
    public interface IRegionManager
    {
        IRegionCollection Regions { get; }
    }

    /// <summary>The regions of a region manager, by name.</summary>
    public interface IRegionCollection : IEnumerable<IRegion>
    {
        /// <summary>The region called <paramref name="regionName"/>, or null when there is none.</summary>
        IRegion this[string regionName] { get; }

        /// <summary>Adds <paramref name="region"/>; its name must be new to the collection.</summary>
        void Add(IRegion region);
    }
}
