/*
 * Adds a feature-set condition to a data control: it initializes and closes itself on unload only
 * when the device matches the definition's IncludeIf expression, or when no expression is given.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using ProLink.Core.Configuration;
using ProLink.Core.UI;

namespace ProLink.Controls
{
    class WidgetDependentItem : ProLinkDataControl
    {
        public WidgetDependentItem()
        {

        }

        public override void Initialize()
        {
            // When the condition fails, base initialization is skipped, and so is the Unloaded
            // hook below.
            if (string.IsNullOrWhiteSpace(this.Definition.IncludeIf) == false &&
                Context.Device.IsFeatureSetMatch(this.Definition.IncludeIf) == false)
            {
                return;
            }

            base.Initialize();

            // Runs Close when the control leaves the visual tree, so its lifetime follows its
            // presence on screen.
            this.Unloaded += new RoutedEventHandler(WidgetDependentItem_Unloaded);

        }

        void WidgetDependentItem_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        
        public override void Close()
        {
            base.Close();
        }
        
    }
}
