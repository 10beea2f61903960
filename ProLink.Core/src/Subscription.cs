using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    /// <summary>
    /// Contains the subscription section.
    /// </summary>
    [System.Serializable]
    public class SubscriptionDefiniton : ElementDefinition
    {
    }

    /// <summary>
    /// Contains a single subscribed item.
    /// </summary>
    [System.Serializable]
    public class SubscribeItemDefination : ElementDefinition
    {
    }

    /// <summary>
    /// Contains the feature subscription section.
    /// </summary>
    [System.Serializable]
    public class FeatureSubscriptionDefiniton : ElementDefinition
    {
    }

    /// <summary>
    /// Contains a single feature subscribed item.
    /// </summary>
    [System.Serializable]
    public class FeatureSubscribeItemDefination : ElementDefinition
    {
    }
}
