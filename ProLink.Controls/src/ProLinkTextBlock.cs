using System.Windows.Controls;
using Unity;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.Controls
{
    /// <summary>
    /// Label control whose text is the localized string for Definition.Label. It binds no data
    /// item.
    /// </summary>
    public class ProLinkTextBlock : TextBlock, IProLinkControl, IProLinkDataControl, IProLinkControlEx, ILocalizable
    {
        #region IProLinkControl Members

        public IUnityContainer Container { get; set; }

        public Microsoft.Practices.Composite.Events.IEventAggregator EventAggregator { get; set; }

        #endregion

        #region IProLinkDataControl Members

        public ControlDefinition Definition { get; set; }

        public IDeviceWidget DeviceWidget { get; set; }

        public IDeviceContext Context { get; set; }

        public bool Enabled { get; set; }
        
        public bool Visible { get; set; }
        
        #endregion

        /// <summary>
        /// If the Control has different Subpages where some of them have control visibility = false
        /// then such control will be hidden after calling HideorShowVisiblity() call
        /// </summary>
        public bool HideorShowVisibility { get; set; }

        #region IProLinkDataControl Members

        /// <summary>
        /// Context and Definition must be set before this runs. A culture change reapplies the same
        /// lookup, so the text follows the current culture.
        /// </summary>
        public void Initialize()
        {
            ApplyLabels();
        }

        #endregion

        /// <summary>
        /// Passes the owning DeviceWidget, not this control, to the device's RemoveControl.
        /// </summary>
        public void Close()
        {
            Context.Device.RemoveControl(DeviceWidget);
        }
       
        private void ApplyLabels()
        {
            Text = Context.ResourceProvider.GetString(Definition.Label);
        }

        /// <summary>
        /// The text block binds no data item and holds no handlers, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }

        #region ILocalizable members

        public void OnCultureChanged(string culture)
        {
            ApplyLabels();
        }

        #endregion
    }
}
