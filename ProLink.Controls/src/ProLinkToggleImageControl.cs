/*
 * A grid whose label and visibility follow a boolean device value. Initialize binds ItemDataItem
 * to the widget's data item named by Definition.Name, subscribes to its PropertyChanged and sets
 * the label and the initial visibility. Each later Value change goes through SetStatus, which
 * moves onto the dispatcher thread, reads the value as true or false, refreshes the localized
 * label and shows or collapses the control. Close removes the widget from the device, and Dispose
 * drops the references to collaborators.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Practices.Composite.Events;
using Unity;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;



namespace ProLink.Controls
{
    public class ProLinkToggleImageControl : Grid, IProLinkControl, IDisposable, IProLinkDataControl, IProLinkStatusControl, IProLinkControlEx, ILocalizable {
        // ***************************************
        // delegates
        // ***************************************
        public delegate void SetStatusDelegate(string state);
        private bool _Visible;
        public ProLinkDataItem ItemDataItem = new ProLinkDataItem();
        public IUnityContainer Container { get; set; }
        public IEventAggregator EventAggregator { get; set; }
        public ControlDefinition Definition { get; set; }
        public IDeviceWidget DeviceWidget { get; set; }
        public IDeviceContext Context { get; set; }
        public bool HideorShowVisibility { get; set; }

        public bool Enabled { get; set; }
        /// <summary>
        /// The setter keeps _Visible and the WPF Visibility in step; false collapses the control,
        /// so it takes no layout space.
        /// </summary>
        public bool Visible { get {
            return _Visible;
        } set {
            _Visible = value;
            Visibility = _Visible ? Visibility.Visible : Visibility.Collapsed;
        }}
        public string Label { get; set; }

        /// <summary>
        /// Always returns an empty string.
        /// </summary>
        public string GetStatus() {
            return String.Empty;
        }
        // ***************************************  
        // Method: Initialize
        // ***************************************
        public void Initialize() {
            // DeviceWidget, Definition and Context must all be set before Initialize is called.
            ItemDataItem.DataItem = DeviceWidget.GetOrCreateBindableDataItem(Definition.Name);
            if (ItemDataItem != null) {
                ItemDataItem.DataItem.PropertyChanged += DataItem_PropertyChanged;
                Label = Context.ResourceProvider.GetString(Definition.Label);
                ItemDataItem.Label = Label;
            }
            // Visibility comes from the definition until the first value change arrives through
            // SetStatus.
            Visible = Definition.Visible;
        }

        private void DataItem_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            // Only changes to Value are handled, and a null value leaves the display as it is.
            if(e.PropertyName == "Value" && ItemDataItem.DataItem.Value != null)
                    SetStatus(ItemDataItem.DataItem.Value.ToString());
            
        }

        public void SetStatus(string state) {
            // Invoke is synchronous, so the call re-enters SetStatus on the UI thread and then
            // returns.
            if (!Dispatcher.CheckAccess()) {
                Delegate del = new SetStatusDelegate(SetStatus);
                Dispatcher.Invoke(DispatcherPriority.Normal, del, state);
            }
            else {
                bool value = false;
                // For example, "1", "True" and "TRUE" give true, while "0", "false", "" and "2"
                // give false.
                value = (state == "1" || String.Equals(state, "true", StringComparison.OrdinalIgnoreCase));
                if (Context != null && Context.ResourceProvider != null && Definition != null)
                {

                    Label = Context.ResourceProvider.GetString(Definition.Label);
                    // For the listed device types, a true DiscreteBatchReadyToStart is checked
                    // against StartNotOkay and InhibitDiscreteBatch. When both reads are good and
                    // read "True", the label becomes the 3_StartNotOkay text while the control
                    // stays visible.
                    if (Context.Device.Identity.DeviceTypeCode == (UInt16)DeviceType.ISDDevice ||
                        Context.Device.Identity.DeviceTypeCode == (UInt16)DeviceType.MintonDevice ||
                        Context.Device.Identity.DeviceTypeCode == (UInt16)DeviceType.BlackmerDevice ||
                        Context.Device.Identity.DeviceTypeCode == (UInt16)DeviceType.ISDStop ||
                        Context.Device.Identity.DeviceTypeCode == (UInt16)DeviceType.BlackmerStop)
                        if (Definition.Name == "DiscreteBatchReadyToStart" & value)
                        {
                            object objData;
                            object objData1;
                            
                            StatusCode stsCode, stsCode1;
                            stsCode1 = Context.Device.Read("StartNotOkay", out objData1);
                            stsCode = Context.Device.Read("InhibitDiscreteBatch", out objData);

                            if (StatusCode.IsGood(stsCode) && objData.ToString() == "True" && StatusCode.IsGood(stsCode1) && objData1.ToString() == "True")
                            {
                                Label = Context.ResourceProvider.GetString("3_StartNotOkay");
                            }
                        }
                
                    // The display updates only after Initialize has given ItemDataItem a label;
                    // DataContext is reset to ItemDataItem so the bindings pick up the new label.
                    if (ItemDataItem != null && ItemDataItem.Label != null)
                    {
                        ItemDataItem.Label = Label;
                        Visible = value;
                        Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                        DataContext = ItemDataItem;
                    }

                }
            }


        }

        public void Close() {
            // Needs Context, so call it before Dispose, which sets Context to null.
            Context.Device.RemoveControl(DeviceWidget);
        }

        public void OnCultureChanged(string culture) {
            // Nothing to do here
        }

        public void Dispose() {
            Dispose(true);
        }

        /// <summary>
        /// Only the references are cleared here; nothing else is released.
        /// </summary>
        protected virtual void Dispose(bool isDisposable) {
            if (isDisposable) {
                DeviceWidget = null;
                Context = null;
                Definition = null;
                Container = null;
                EventAggregator = null;
            }
        }

    }
}
