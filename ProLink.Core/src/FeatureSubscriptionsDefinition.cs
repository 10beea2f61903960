using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    /// <summary>
    /// The FeatureSubscription element of a widget definition.
    /// </summary>
    [Serializable]
    public class FeatureSubscriptionsDefinition : ElementDefinition
    {
    }
}
