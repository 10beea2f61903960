/*
 * Feature added or removed kinds, and the handler type for feature changes.
 */
namespace ProLink.Core.Client
{
    public enum FeatureActionType
    {
        Added = 0,
        Removed = 1
    }

    public delegate void FeatureChangedDelegate(object sender, FeatureChangedEventArgs args);
}
