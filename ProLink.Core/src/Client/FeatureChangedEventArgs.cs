/*
 * Carries a changed feature's name and action type. The protected setters leave both fixed for
 * outside code after construction.
 */
using System;

namespace ProLink.Core.Client
{
    public class FeatureChangedEventArgs : EventArgs
           {
               public string Name { get; protected set; }
               public FeatureActionType ActionType { get; protected set; }

               public FeatureChangedEventArgs(string featureName, FeatureActionType featureChanged)
               {
                   Name = featureName;
                   ActionType = featureChanged;
               }
    }
}
