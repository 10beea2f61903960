/*
 * Keeps three layout controls in step with the device value ConfigureInputAssemblyTypes, so the
 * screen shows one, two or three layouts. The refresh in ReadScreenItems runs once when
 * subscriptions start, then again after every language change, item read, device value change and
 * item write, each time after the base class has handled the event.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    public class ConfigurationInputMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        #region Constructor
        public ConfigurationInputMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }
        #endregion

        #region Public Methods
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            // Language changes re-run ReadScreenItems only after InitializeSubscription has
            // attached this handler.
            Device.Context.ResourceProvider.LanguageChanged += new LanguageChangedDelegate(ResourceProvider_LanguageChanged);
            ReadScreenItems();
        }
        #endregion

        #region Overridden Methods

        private void ResourceProvider_LanguageChanged(string culture)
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

        #endregion

        #region Write Methods

        public override void AfterWriteItems(object source, ResultItemsEventArgs eventArgs)
        {
            base.AfterWriteItems(source, eventArgs);
            ReadScreenItems();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Layouts are shown cumulatively: 0 shows only SmallLayout, 1 adds MediumLayout, and 2
        /// shows all three. Any other value, such as 3, falls to default and leaves every layout as
        /// it was. Each handled case writes the value it just read back through SetValue before
        /// changing visibility.
        /// </summary>
        private void ReadScreenItems()
        {
            ushort configureInputAssemblyTypes = _DeviceWidget.GetValue<ushort>("ConfigureInputAssemblyTypes");
            IProLinkControl smallLayout = _DeviceWidget.GetControl("SmallLayout");
            IProLinkControl mediumLayout = _DeviceWidget.GetControl("MediumLayout");
            IProLinkControl largeLayout = _DeviceWidget.GetControl("LargeLayout");

            switch (configureInputAssemblyTypes)
            {

                case 0:
                    _DeviceWidget.SetValue("ConfigureInputAssemblyTypes", 0);
                    _DeviceWidget.ShowControl(smallLayout);
                    _DeviceWidget.HideControl(mediumLayout);
                    _DeviceWidget.HideControl(largeLayout);
                    break;

                case 1:
                    _DeviceWidget.SetValue("ConfigureInputAssemblyTypes", 1);
                    _DeviceWidget.ShowControl(smallLayout);
                    _DeviceWidget.ShowControl(mediumLayout);
                    _DeviceWidget.HideControl(largeLayout);
                    break;

                case 2:
                    _DeviceWidget.SetValue("ConfigureInputAssemblyTypes", 2);
                    _DeviceWidget.ShowControl(smallLayout);
                    _DeviceWidget.ShowControl(mediumLayout);
                    _DeviceWidget.ShowControl(largeLayout);
                    break;

                default:
                    break;
            }


        }

        #endregion
    }
}
