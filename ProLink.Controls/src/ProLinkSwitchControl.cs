using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Composite.Events;
using System.Drawing;
using ProLink.Core;
using System.Resources;
using System.ComponentModel;
using ProLink.Core.Configuration;
using ProLink.Core.Client;
using ProLink.Core.UI;
using Unity;
namespace ProLink.Controls
{
    /// <summary>
    /// Content control that replaces its content with a control built from a template, chosen by
    /// matching the data item's value against its child element values.
    /// </summary>
    public class ProLinkSwitchControl : ContentControl, ProLink.Core.UI.IProLinkControl, IDisposable, ProLink.Core.UI.IProLinkDataControl, IProLinkControlEx, ProLink.Core.ILocalizable
    {
        public Unity.IUnityContainer Container { get; set; }
        public Microsoft.Practices.Composite.Events.IEventAggregator EventAggregator { get; set; }
        public ProLink.Core.ControlDefinition Definition { get; set; }
        public ProLink.Core.Client.IDeviceWidget DeviceWidget { get; set; }
        public ProLink.Core.UI.IDeviceContext Context { get; set; }
        public bool Enabled { get; set; }
        public bool Visible { get; set; }

        public void Initialize()
        {
            DataItem dataItem = DeviceWidget.GetOrCreateBindableDataItem(Definition.Name);
            if (dataItem != null)
            {
                dataItem.PropertyChanged += dataItem_PropertyChanged;
                _DataItem = dataItem;
            }
        }
        /// <summary>
        /// Track the changes in DataItem and perform the action based on the data event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void dataItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value")
            {
                var dataItem = sender as DataItem;
                // Compares references of boxed values, so an equal value in a new box still
                // triggers a rebuild; SetControl itself compares by string.
                if (dataItem != null && dataItem.Value != _CurrentValue)
                {
                    // Invoke blocks the data thread until the UI thread has swapped the content.
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.DataBind, new SetControlDelegate(SetControl), dataItem.Value);
                }
            }
        }

        private object _CurrentValue;
        private DataItem _DataItem;
        /// <summary>
        /// set switch control - Set the Content property of UserControl to assigned control
        /// </summary>
        /// <param name="p"></param>
        private delegate void SetControlDelegate(object p);
        private void SetControl(object p)
        {
            // Stored before the null check, so a null value is remembered and the current content
            // stays.
            _CurrentValue = p;

            if (_CurrentValue == null)
                return;

            //Loop through child elements defined for switch control
            foreach (IConfigurationElement mapping in Definition.Children)
            {
                //Get ElementDefntion
                ElementDefinition element = (ElementDefinition)mapping;

                //Assigned value and switch element value should be same
                if (element.Value.ToString() == _CurrentValue.ToString())
                {
                    //Section having template control definitions for a switch control
                    Section templateSection = Context.Device._deviceConfiguration.GetSection("templateSection");

                    if (templateSection != null)
                    {
                        //Switch control definition
                        SwitchDefinition swtichControlSection = Definition as SwitchDefinition;

                        //Find corresponding template control from templateSection based on template name in switch control definition
                        ControlDefinition control = ProLink.Core.ObjectCopier.Clone<ControlDefinition>(templateSection.GetElement(swtichControlSection.Template) as ControlDefinition);

                        // Applies the fixed label only when the template was found.
                        if (control != null && swtichControlSection.IsFixedLabel)
                            control.Label = swtichControlSection.Label;
                       
                        //Instanitate new control based on a template control 
                        if (control != null)
                        {
                            // The clone takes the matched element's name, which decides the data
                            // item the new control binds to.
                            control.Name = element.Name;

                            // Create and assign control to Content
                            UIElement uControl = DeviceControlFactory.CreateControl(DeviceWidget, null, control, this);

                            if (uControl == null)
                                return;

                            this.Content = uControl;
                            // Stops at the first matching element; later children with the same
                            // value are never used.
                            return;
                        }
                    }
                } 
            }
        }

        #region IProLinkControl Members

        public void Close()
        {
            Context.Device.RemoveControl(DeviceWidget);
        }

        #endregion

        #region IProLinkControlEx Members

        public bool HideorShowVisibility { get; set; }

        #endregion

        #region ILocalizable Members

        public void OnCultureChanged(string culture)
        {


        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                if (_DataItem != null)
                {
                    _DataItem.PropertyChanged -= dataItem_PropertyChanged;
                    _DataItem = null;
                }
                DeviceWidget = null;
                Context = null;
                Definition = null;
                Container = null;
                EventAggregator = null;
            }
        }

        #endregion
     }
}
