using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    /// <summary>
    /// WizardMediators rerepresents configuration file section that contains
    /// the WizardsLauncher declarations.
    /// </summary>
    [System.Serializable]
    public class WizardMediatorDefinition : DataItemDefinition { }

    /// <summary>
    /// WizardMediators rerepresents configuration file section that contains
    /// the WizardsLauncher declarations.
    /// </summary>
    [System.Serializable]
    public class WizardMediatorsDefinition : DataItemDefinition { }
}
