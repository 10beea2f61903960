/*
 * Delegates for trend and gauge windows: four parameterless close notifications, and
 * TrendVariableModified, which passes an item name and a flag telling whether it was added.
 */
using System;

namespace ProLink.Controls
{
    public delegate void TrendVariableModified(String itemName, bool isAdded);
    public delegate void MaximizeTrendGraphClose();
    public delegate void ProLinkGaugeCustomizeWindowClose();
    public delegate void Gen5GaugeCustomizeWindowClose();
    public delegate void GaugeCustomizeWindowClose();
}
