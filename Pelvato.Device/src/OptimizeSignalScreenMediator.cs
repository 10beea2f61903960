/*
 * Keeps the optimize-signal-processing wizard's buttons in step with the coil drive frequency and
 * signal processing status items. Before a read, the status item gets an enumeration from the
 * device configuration. After the read, and on each user edit of either item, the mediator works
 * out a bool and passes it to SetButtonState. SetButtonState finds the wizard widget by name and
 * sends it one of two flag patterns. For device type 61, it does so only while the wizard's active
 * step is OptimizeSignalScreen1.
 */
using System;
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;

namespace Pelvato.Device
{
    public class OptimizeSignalScreenMediator : ProLink.DeviceUI.WidgetMediatorBase, ProLink.Core.Client.IWidgetMediator, IDisposable
   {
        public OptimizeSignalScreenMediator(string name, ProLink.Core.Client.IDeviceWidget dataConfiguration, ProLink.Core.WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
            
        }

        public override void Initialize()
        {
            
            base.Initialize();
            
           
        }


        /// <summary>
        /// For Optimize Signal Processing 8800 D Screen. Specifies collection of items that need to be read.
        /// </summary>
        /// <param name="itemsToReadCollection"></param>
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
            // The enumeration is looked up by this fixed name and attached to the status item, so
            // the item's values resolve to that enumeration's entries. If the item is not an
            // EnumDataItem, the cast gives null and nothing is attached.
            var definition = Device.NDDADeviceConfiguration.GetEnumeration("reverse_flow_modeEnumeration");
            var identifier = _DeviceWidget.GetItem("signal_processing_status") as EnumDataItem;
            if (identifier != null)
            {
                identifier.AttachEnumeration(definition);
            }
        }

        /// <summary>
        /// After Read the Values from Device
        /// </summary>
        /// <param name="source"></param>
        /// <param name="eventArgs"></param>
         public override void AfterReadItems(object source, ProLink.Core.Client.ResultValueItemsEventArgs eventArgs)
         {
             base.AfterReadItems(source, eventArgs);
    
            
             var label = _DeviceWidget.GetControl("ft_sec") as ProLinkStaticTextBlock;
             var dataitem = _DeviceWidget.GetItem("FlowUnits");
             // The flow-units label is relabelled only for software revisions above 2, using the
             // FlowUnits item's display text as the resource key. For example, revision 3 updates
             // the label and revision 2 leaves its existing text.
             if (Device.Identity.SoftwareRevision > 2)
             {
                 label.SetLabelText(_DeviceWidget.ResourceProvider.GetString(dataitem.Text));
             }
             var item = _DeviceWidget.GetItem("coil_drive_frequency");
             
             // For types other than 61, when the coil drive frequency item is present, a value of
             // 0 passes false and anything else passes true. Type 61, or a missing item, passes
             // true.
             if (item != null &&  Device.Identity.DeviceTypeCode != 61)
             {
                 if (Convert.ToInt16(item.Value) == 0)
                 {
                     SetButtonState(false);
                 }
                 else
                 {
                     SetButtonState(true);
                 }

             }
             else
             {
                 SetButtonState(true);
             }
            // For types other than 61, this second call runs after the one above, so its result is
            // what the wizard keeps: status 0 passes false, and any other status or a missing item
            // passes true. Example: type 60 with coil frequency 0 and status 1 first passes false,
            // then true.
            if (Device.Identity.DeviceTypeCode != 61)
            {
                var item1 = _DeviceWidget.GetItem("signal_processing_status");
                if (item1 != null && Convert.ToInt16(item1.Value) == 0)
                {
                    SetButtonState(false);
                }
                else
                {
                    SetButtonState(true);
                }
            }
         }
         /// <summary>
         /// To Monitor whether the Signal Optimize Shceme is changing
         /// </summary>
         /// <param name="sender"></param>
         /// <param name="eventArgs"></param>
        public override void UserValueChanged(object sender, ProLink.Core.Client.DataItemEventArgs eventArgs)
        {
            
            base.UserValueChanged(sender, eventArgs);
            // A status edit passes false only when the new status and the current coil drive
            // frequency are both 0. A missing frequency item passes true.
            if (eventArgs.Item.Name == "signal_processing_status") 
            {

                var item = _DeviceWidget.GetItem("coil_drive_frequency");
                if (Convert.ToInt16(eventArgs.Item.Value) == 0 && item != null
                               && Convert.ToInt16(item.Value) == 0)
                {
                        SetButtonState(false);
                }
                else
                {
                    SetButtonState(true);
                }
            }

            if (eventArgs.Item.Name == "coil_drive_frequency") 
            {
                // For type 61, a coil frequency edit always passes true. Other types use the same
                // both-zero rule as a status edit, with the edited value standing in for the
                // frequency.
                if (Device.Identity.DeviceTypeCode == 61)
                {
                    SetButtonState(true);
                }
                else
                {
                    var item = _DeviceWidget.GetItem("signal_processing_status");
                    if (Convert.ToInt16(eventArgs.Item.Value) == 0 && item != null
                        && Convert.ToInt16(item.Value) == 0)
                    {
                        SetButtonState(false);
                    }
                    else
                    {
                        SetButtonState(true);
                    }
                }
            }
        }
        public void SetButtonState(bool value)
        {
            //Workaround to solve issue of initial disableness of "Next" button
            var iDevice = Device.Context.GetWidget("OptimizeSignalProcessingWizard");
                // Nothing happens when the wizard widget is not registered or is not a
                // WizardWidget.
                if (iDevice != null)
                {
                    var widget = iDevice.Widget as WizardWidget;
                    if (widget != null)
                    {
                        //The Signal Drive option doesnt have anything to prompt for
                        if ((Device.Identity.DeviceTypeCode == 61 &&
                              widget.GetActiveWidegt() == "OptimizeSignalScreen1")
                            || Device.Identity.DeviceTypeCode != 61)
                        
                        {
                        // This is reached for type 61 only while the wizard's active step is
                        // OptimizeSignalScreen1, and for any other type on every call. True sends
                        // (false, true, false) to the wizard and false sends (false, false, true).
                        if (value)
                        {
                            widget.SetButtonState(false, true, false);
                        }
                        else
                        {
                            widget.SetButtonState(false, false, true);
                        }
                        }
                    }
            }
        }
   }
}
