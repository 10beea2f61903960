/*
 * Keeps three layout sections of an input-assembly screen in step with the
 * ConfigureInputAssemblyType value. The same refresh runs after subscription setup, on each
 * language change, after reads, after device value changes and after writes. The visible sections
 * are therefore recomputed after each of these events from the value currently held by the widget.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.MessageBox;
using System.Windows;
using System.Windows.Threading;
namespace ProLink.DeviceUI
{
    public class ProfinetIPConfigInputMediator : WidgetMediatorBase, IWidgetMediator
    {
        public ProfinetIPConfigInputMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            // Each call attaches another handler, so repeated initialisation would run the refresh
            // once per attachment on every language change.
            Device.Context.ResourceProvider.LanguageChanged += new LanguageChangedDelegate(ResourceProvider_LanguageChanged);
            ReadScreenItems();
        }

        void ResourceProvider_LanguageChanged(string culture)
        {
            ReadScreenItems();
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            ReadScreenItems();
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            ReadScreenItems();
        }

        public override void AfterWriteItems(object source, ResultItemsEventArgs eventArgs)
        {
            base.AfterWriteItems(source, eventArgs);
            ReadScreenItems();
        }

        /// <summary>
        /// Reads the assembly type first and resolves all three layout controls up front, so each
        /// case only toggles visibility.
        /// </summary>
        private void ReadScreenItems()
        {
            ushort assemblyType = this._DeviceWidget.GetValue<ushort>("ConfigureInputAssemblyType");
            IProLinkControl smallLayoutControl = this._DeviceWidget.GetControl("SmallLayout");
            IProLinkControl mediumLayoutControl = this._DeviceWidget.GetControl("MediumLayout");
            IProLinkControl largeLayoutControl = this._DeviceWidget.GetControl("LargeLayout");

            // Sections accumulate with the value: 0 shows only the small layout, 1 adds the medium
            // layout, and 2 adds the large layout as well. Each case writes the same value back
            // before toggling the controls.
            switch (assemblyType)
            {
                case 0:
                    this._DeviceWidget.SetValue("ConfigureInputAssemblyType", 0);
                    this._DeviceWidget.ShowControl(smallLayoutControl);
                    this._DeviceWidget.HideControl(mediumLayoutControl);
                    this._DeviceWidget.HideControl(largeLayoutControl);
                    break;
                case 1:
                    this._DeviceWidget.SetValue("ConfigureInputAssemblyType", 1);
                    this._DeviceWidget.ShowControl(smallLayoutControl);
                    this._DeviceWidget.ShowControl(mediumLayoutControl);
                    this._DeviceWidget.HideControl(largeLayoutControl);
                    break;
                case 2:
                    this._DeviceWidget.SetValue("ConfigureInputAssemblyType", 2);
                    this._DeviceWidget.ShowControl(smallLayoutControl);
                    this._DeviceWidget.ShowControl(mediumLayoutControl);
                    this._DeviceWidget.ShowControl(largeLayoutControl);
                    break;
                // Any other value returns without writing or changing visibility, so the screen
                // keeps whatever layout it last showed.
                default:
                    return;
            }
        }
    }
}
