/*
 * Drives the auto-zero button and scales signal processing values on the signal processing screen.
 * Subscription setup hides the zero-check progress bar and the time-remaining control, and for
 * device type 61 enables the StartAutoZero button. Device changes to coil drive frequency feed
 * AutoZeroEnable, which enables or disables that button. For device type 60, the percent and limit
 * values are multiplied by 10 in GetConvertedValue before they are written.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Controls;
using ProLink.Core.UI;
using System;
using ProLink.Core.Configuration;
using System.Globalization;

namespace Pelvato.Device
{
    public class SignalProcessingWidgetMediator : ProLink.DeviceUI.WidgetMediatorBase, ProLink.Core.Client.IWidgetMediator, IDisposable
   {
       public SignalProcessingWidgetMediator(string name, ProLink.Core.Client.IDeviceWidget dataConfiguration, ProLink.Core.WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
            
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();

            var item = _DeviceWidget.GetControl("ZeroCheckProgressBar");
            // Both progress controls start hidden. The time-remaining control is checked for null,
            // while the progress bar is passed to HideControl as found.
            _DeviceWidget.HideControl(item);
           
            var timeRemaining = _DeviceWidget.GetControl("TimeRemaininig");
            if (timeRemaining != null)
            {
                timeRemaining.Visible = false;
            }
            // Type 61 gets the button enabled from the start, which matches AutoZeroEnable always
            // enabling it for that type.
            if (Device.Identity.DeviceTypeCode == 61)
            {
                var forceAutoZero = _DeviceWidget.GetControl("StartAutoZero");
                if (forceAutoZero != null)
                {
                    var button = forceAutoZero as ProLinkButton;
                    _DeviceWidget.EnableControl(button);
                }
            }
        }

       public override void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs)
       {
           base.BeforeWriteItems(source, eventArgs);

           // Only type 60 converts; for other types both values are written as supplied. Each of
           // the two items is converted on its own, and only when it is present in the write,
           // non-null and formatted as SignalProcessingFactor.
           if (Device.Identity.DeviceTypeCode == 60)
           {
               if (eventArgs.ItemValueCollection.Contains("signal_processing_percent"))
               {
                   var item = eventArgs.ItemValueCollection["signal_processing_percent"];
                   if (item != null && item.Value != null)
                   {
                       var identifier = _DeviceWidget.GetItem(item.Name);
                       if (identifier != null && identifier.Definition != null)
                       {
                           if (identifier.Definition.Formatter == "SignalProcessingFactor")
                           {
                               // The written value is computed from the widget's item, not from
                               // this collection entry.
                               item.Value = GetConvertedValue(identifier);
                           }
                       }
                   }
               }

               if (eventArgs.ItemValueCollection.Contains("signal_processing_limit"))
               {
                   var item = eventArgs.ItemValueCollection["signal_processing_limit"];
                   if (item != null && item.Value != null)
                   {
                       var identifier = _DeviceWidget.GetItem(item.Name);
                       if (identifier != null && identifier.Definition != null)
                       {
                           if (identifier.Definition.Formatter == "SignalProcessingFactor")
                           {
                               item.Value = GetConvertedValue(identifier);
                           }
                       }
                   }
               }
           }            
       }

        public override void DeviceValueChanged(object sender, ProLink.Core.Client.DataItemEventArgs eventArgs)
        {
            // Base class will do standard processing from XML tags, such as enable/disable and show/hide of widgets.
            base.DeviceValueChanged(sender, eventArgs);
            if (eventArgs.Item.Name == "coil_drive_frequency")
            {
                var item = _DeviceWidget.GetItem("coil_drive_frequency");
                if (item != null && item.Value != null)
                {
                    // Type 12 enables auto-zero only at a coil drive frequency of 30; other types
                    // enable it only at 1. Example: a value of 1 enables it for type 60 but
                    // disables it for type 12.
                    if (Device.Identity.DeviceTypeCode == 12)
                    {
                        if (Convert.ToByte(item.Value) == 30)
                        {
                            
                              AutoZeroEnable(true);
                        }
                        else
                        {

                            AutoZeroEnable(false);
                        }
                    }
                    else
                    {
                        if (Convert.ToByte(item.Value) == 1)
                        {

                            AutoZeroEnable(true);
                        }
                        else
                        {

                            AutoZeroEnable(false);
                        }
                    }
                }
                
                
              }
        }
   

        /// <summary>
        /// Enables or disables StartAutoZero from the argument, except that type 61 always enables
        /// it. Does nothing when the control is missing.
        /// </summary>
        public void AutoZeroEnable(bool value)
        {
            var item = _DeviceWidget.GetControl("StartAutoZero");

            if (item != null)
            {
                var button = item as ProLinkButton;
              if (Device.Identity.DeviceTypeCode == 61)
                    {
                    _DeviceWidget.EnableControl(button);


                }else if (value == true)
                {
                    _DeviceWidget.EnableControl(button);
                }
                else
                {
                    _DeviceWidget.DisableControl(button);
                }

            }
        }

        public short GetConvertedValue(DataItem item)
        {
            if (item == null ||item.Value == null)
            {
                return 0;
            }
            var ci = CultureInfo.CurrentCulture;
            float num = 0;
            // The text must parse as a float in the current culture, or 0 is returned. The value
            // is then converted again and multiplied by 10, with the fraction cut off by the cast.
            var result = float.TryParse(item.Value.ToString(), NumberStyles.Float, ci, out num);

            if (result)
            {
                num = Convert.ToSingle(item.Value);
                // Example: 2.5 becomes 25 and 0.35 becomes 3.
                return (short)(num * 10.0f);
            }

            return 0;
        }

    }
}
