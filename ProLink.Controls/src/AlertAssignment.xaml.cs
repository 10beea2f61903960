/*
 * Shows a line-select for the alert item named by the definition and, whenever that enumerated
 * item's selection changes, a second line-select for the data item that the selection names.
 * Initialize builds the first selector and subscribes to the bound item's PropertyChanged. The
 * handler resolves the selected enum value's name to a data item definition and swaps
 * ValueAssignmentContainer's content. The handler also remembers the value it last handled so that
 * it skips rebuilding. Unloading calls Close, which removes the widget from the device.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Client;
using ProLink.Core.UI;
using Unity;
using Microsoft.Practices.Composite.Events;
using System.Windows.Threading;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for AlertSeverityAssignmentControl.xaml
    /// </summary>
    public partial class AlertAssignment : ProLinkDataControl
    {
        /// <summary>
        /// Value of the alert item for which the dependent area was last filled or cleared;
        /// compared on each change event so an unchanged selection does nothing.
        /// </summary>
        private object currentvalue;
        public AlertAssignment()
        {
            InitializeComponent();
            ControlList = new ProLinkControlCollection();
            // Leaving the visual tree ends in Close, so the device widget is removed without a
            // separate call.
            this.Unloaded += new RoutedEventHandler(PVAssignmentControl_Unloaded);
        }

        private void PVAssignmentControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #region ProLinkControl Overrides

        public override bool Enabled
        {
            get
            {
                return AlertSeverityPanel.IsEnabled;
            }
            set
            {
                // The setter runs synchronously on the UI thread, so a caller on any thread can
                // set it; the getter reads the panel directly.
                this.Dispatcher.Invoke(new Action(() => 
                {
                    AlertSeverityPanel.IsEnabled = value;
                }));
            }
         }
         
        private ElementDefinition _ChildControlDefinition;
        public ElementDefinition ChildControlDefinition
        {
            get { return _ChildControlDefinition;}
        }
        public override void Initialize()
        {
            // The primary selector is AutoWrite, so a choice is written to the device straight
            // away, and the bound item's PropertyChanged then drives the dependent control below.
            LineSelectDefinition PVAssignment = new LineSelectDefinition();
            PVAssignment.Name = Definition.Name;
            PVAssignment.Label = Definition.Label;
            PVAssignment.TypeOf = "LineSelect";
            PVAssignment.Description = Definition.Description;
            PVAssignment.AutoWrite = true;

            UIElement PVControlAssignment = DeviceControlFactory.CreateControl(DeviceWidget, null, PVAssignment, this);
            PVAssignmentContainer.Content = PVControlAssignment;

            DataItem dataItem = DeviceWidget.GetOrCreateBindableDataItem(Definition.Name);
            // If no bindable item exists, no handler is attached and the dependent selector never
            // appears.
            if (dataItem != null)
            {
                dataItem.PropertyChanged += new PropertyChangedEventHandler(dataItem_PropertyChanged);
            }
        }

        private delegate void dataItem_PropertyChangedDelegate(object sender, PropertyChangedEventArgs e);
        private void dataItem_PropertyChanged(object sender, EventArgs e)
        {
            // Off the UI thread, the handler re-invokes itself synchronously through the
            // dispatcher with the same arguments, so container changes happen only on the UI
            // thread.
            if (AlertSeverityPanel.Dispatcher.CheckAccess())
            {
                EnumDataItem PVvalue = sender as EnumDataItem;
                // Both operands are typed object, so != compares references, not boxed values.
                if (PVvalue != null && PVvalue.CurrentEnumDataValue != null && PVvalue.Value != currentvalue)
                {
                    // The selected enum value's name is also used as the name of the data item
                    // definition to show.
                    DataItemDefinition PVTopValueAssignment = Context.Device.GetDataItemDefinition(PVvalue.CurrentEnumDataValue.Name);
                    if (PVTopValueAssignment != null)
                    {
                        LineSelectDefinition def = new LineSelectDefinition();
                        // Label and description for the dependent selector come from the
                        // definition's dependent fields, so Definition is expected to be an
                        // AlertAssignmentDefinition here.
                        AlertAssignmentDefinition alertAssignmentdef = Definition as AlertAssignmentDefinition;
                        def.Name = PVTopValueAssignment.Name;
                        def.Label = alertAssignmentdef.DependentLabel;
                        def.TypeOf = "LineSelect";
                        def.Description = alertAssignmentdef.DependentDescription;
                        currentvalue = PVvalue.Value;
                        UIElement pvvaluecontrol = DeviceControlFactory.CreateControl(DeviceWidget, null, def, this);
                        ValueAssignmentContainer.Content = pvvaluecontrol;
   
                    }
                    else
                    {
                        // With no definition for the selected value, the dependent area is emptied
                        // and the value is recorded, so later events with the same value change
                        // nothing.
                        ValueAssignmentContainer.Content = null;
                        currentvalue = PVvalue.Value;
                        return;
                    }
                }
            }
            else
            {
                AlertSeverityPanel.Dispatcher.Invoke(DispatcherPriority.Normal, new dataItem_PropertyChangedDelegate(dataItem_PropertyChanged), sender, e);
            }
        }
        public override void Close()
        {
            // Removes the widget from the device before the base class closes.
            Context.Device.RemoveControl(DeviceWidget);
            base.Close();
        }
        public override void OnCultureChanged(string culture)
        {
        }
        #endregion

        #region Implement IProLinkControl methods

        public ProLinkControlCollection ControlList
        {
            get; set;
        }
        public void AddControl(ControlDefinition controlDefinition)
        {
        }
        public void RemoveControl(string name)
        {
        }

        #endregion
    }
}
