// Stand-in for the Composite Application Library, written for this project: only what ProLink's code calls.
namespace Microsoft.Practices.Composite.Modularity
{
    /// <summary>A module of the program; the start creates it and calls Initialize once (DeviceUIModule).</summary>
    public interface IModule
    {
        void Initialize();
    }
}
