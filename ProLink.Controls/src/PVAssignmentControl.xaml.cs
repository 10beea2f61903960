/*
 * Builds a process-variable selector from a PVAssignmentDefinition and rebuilds the matching unit
 * or value editor whenever the selected variable changes. Initialize places a LineSelect or
 * LineSelectButton child into PVAssignmentContainer. It then subscribes to the bound data item
 * that shares the definition's name. The change handler looks up the selected variable's
 * definition and puts either a text editor into ValueAssignmentContainer or a unit editor into
 * UnitAssignmentContainer. Which editor it builds depends on the control type, the unit item's
 * TypeOf, the widget name and the device type code. The currentvalue field records the last value
 * handled, so a repeated notification with the same value does not rebuild anything.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using Microsoft.Practices.Composite.Events;
using System.ComponentModel;
using System.Windows.Threading;
using Microsoft.Practices.Composite.Presentation.Events;
using Unity;

namespace ProLink.Controls
{
    public partial class PVAssignmentControl : IProLinkControl, IProLinkControlEx, ILocalizable, IProLinkContainerControl
    {
        /// <summary>
        /// Matches the change handler's argument shape, so the handler can pass itself to
        /// Dispatcher.Invoke with its sender and arguments.
        /// </summary>
        private delegate void dataItem_PropertyChangedDelegate(object sender, PropertyChangedEventArgs e);

        /// <summary>
        /// ControlList is created here, so the container collection exists before Initialize or any
        /// AddControl call.
        /// </summary>
        public PVAssignmentControl()
        {
            InitializeComponent();
            ControlList = new ProLinkControlCollection();
            Unloaded += new RoutedEventHandler(PVAssignmentControl_Unloaded);
        }

        /// <summary>
        /// Unloading calls Close, which needs Context and Context.Device to still be set at that
        /// point.
        /// </summary>
        void PVAssignmentControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Close();
        }

        public bool HideorShowVisibility { get;set;}

        #region IProLinkControl

        public ControlDefinition Definition { get; set; }

        public IDeviceWidget DeviceWidget { get; set; }

        public IDeviceContext Context { get; set; }

        public bool Enabled { get; set; }

        public bool Visible { get; set; }

        /// <summary>
        /// currentvalue is the data item value the child editors were last built for. dataItemmain
        /// is the subscribed item, kept so that Dispose can unsubscribe from it.
        /// </summary>
        object currentvalue;
        DataItem dataItemmain;

        /// <summary>
        /// LoadPVTextControl fills this in. It stays null until the PVTextControl path has run
        /// once.
        /// </summary>
        ElementDefinition _ChildControlDefinition;
        public ElementDefinition ChildControlDefinition { get { return _ChildControlDefinition; } }

        /// <summary>
        /// Definition is cast to PVAssignmentDefinition. Any ControlType other than
        /// "PVButtonControl" gets a LineSelect child with the same name, label and description.
        /// </summary>
        public void Initialize()
        {
            if ((Definition as PVAssignmentDefinition).ControlType != "PVButtonControl")
            {
                var childControl = new LineSelectDefinition
                {
                    Name = Definition.Name,
                    Label = Definition.Label,
                    TypeOf = "LineSelect",
                    Description = Definition.Description
                };

                // On these five widgets the selector turns on AutoWrite and replaces the
                // definition's label with the fixed "Selectaprocessvariable" text.
                if (DeviceWidget.Name == "ConfigIOMA1ScreenWidget" ||
                    DeviceWidget.Name == "ConfigIOMA2ScreenWidget" ||
                    DeviceWidget.Name == "ConfigIOMA3ScreenWidget" ||
                    DeviceWidget.Name == "ConfigIOFOScreenWidget" ||
                    DeviceWidget.Name == "ConfigIOFO2ScreenWidget")
                {    
                    childControl.AutoWrite = true;
                    childControl.Label = "Selectaprocessvariable";
                }

                // The child gets no container argument and uses this control as its parent.
                UIElement control = DeviceControlFactory.CreateControl(DeviceWidget, null, childControl, this);

                PVAssignmentContainer.Content = control;
            }

            else
            {
                var childControl = new LineSelectButtonDefinition
                {
                    Name = Definition.Name,
                    Label = Definition.Label,
                    TypeOf = "LineSelectButton",
                    Description = Definition.Description
                };
                
                // The button variant writes through WriteUnitValueOperation.
                childControl.Operation = "WriteUnitValueOperation";
                UIElement control = DeviceControlFactory.CreateControl(DeviceWidget, null, childControl, this);

                PVAssignmentContainer.Content = control;

            }
            // The data item uses Definition.Name, the same name as the child selector, so changing
            // the selection raises this subscription. Removing the handler before adding it stops
            // a second Initialize call from subscribing twice.
            dataItemmain = DeviceWidget.GetOrCreateBindableDataItem(Definition.Name);
            if (dataItemmain != null)
            {
                dataItemmain.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(dataItem_PropertyChanged);
                dataItemmain.PropertyChanged += new PropertyChangedEventHandler(dataItem_PropertyChanged);
            }
        }

        /// <summary>
        /// When called off the UI thread, the handler re-invokes itself synchronously on the grid's
        /// dispatcher. It only acts on an EnumDataItem with a current enum value while Context and
        /// Device are set.
        /// </summary>
        void dataItem_PropertyChanged(object sender, EventArgs e)
        {
            if (this.PVAssignmentGrid.Dispatcher.CheckAccess())
            {
                EnumDataItem dataItem = sender as EnumDataItem;
                if (dataItem != null && Context != null && Context.Device != null && dataItem.CurrentEnumDataValue != null)
                {
                   
                    // A value different from currentvalue rebuilds the editors. An unchanged value
                    // takes the else branch, which only adjusts visibility.
                    if (dataItem.Value != currentvalue)
                    {
                        // The definition is looked up by the selected enum entry's Name, so its
                        // Unit property names the unit data item for that variable.
                        DataItemDefinition dataItemDefinition = Context.Device.GetDataItemDefinition(dataItem.CurrentEnumDataValue.Name);
                        var colorcontroldefinition = Definition as PVAssignmentDefinition;
                        // The PVTextControl path is checked first and wins even when the selected
                        // variable has no data item definition.
                        if ((Definition != null) &&(!string.IsNullOrEmpty(colorcontroldefinition.ControlType)) && colorcontroldefinition.ControlType == "PVTextControl")
                        {
                                // For any value other than 251, when a constant item is named, its
                                // IsHot flag is cleared before the value editor is rebuilt.
                                if ((Convert.ToInt16(dataItem.Value) != 251) && (!string.IsNullOrWhiteSpace(colorcontroldefinition.ConstantItemName)))
                                {
                                    DataItem colorDataItem = DeviceWidget.GetItem(colorcontroldefinition.ConstantItemName);
                                    if (colorDataItem != null)
                                    {
                                        if (colorDataItem.IsHot == true)
                                            colorDataItem.IsHot = false;
                                    }
                                }
                                LoadPVTextControl(colorcontroldefinition, dataItem);
                        }
                        else if (dataItemDefinition != null)
                        {
                            // A variable whose definition has no Unit takes the else branch, which
                            // clears the unit editor.
                            if (dataItemDefinition.Unit != null)
                            {
                                var unitDataItemDef = Context.Device.GetDataItemDefinition(dataItemDefinition.Unit);
                                if (unitDataItemDef != null)
                                {
                                    // A fixed unit goes to LoadLineTextUnitControl, which shows it
                                    // in a text editor and then disables that editor.
                                    if (unitDataItemDef.TypeOf == "FixedUnitDataItem")
                                    {
                                        LoadLineTextUnitControl(unitDataItemDef, dataItem);

                                    }

                                    else if (unitDataItemDef.TypeOf == "UnitDataItem")
                                    {
                                        // A "UnitDataItem" unit gets an editable LineText, and
                                        // this path does not disable the item.
                                        var LineTextdefinition = new LineTextDefinition
                                        {
                                            Name = unitDataItemDef.Name,
                                            TypeOf = "LineText",
                                            Description = "UnitDiscription"
                                        };
                                        // MaxLength is stored as a string and parsed to a short.
                                        // For example, "8" becomes 8, and an empty string leaves
                                        // the default.
                                        if (!string.IsNullOrWhiteSpace(unitDataItemDef.MaxLength))
                                        {
                                            LineTextdefinition.MaxLength = Convert.ToInt16(unitDataItemDef.MaxLength);
                                        }

                                        if (DeviceWidget.Name == "ConfigIOMA1ScreenWidget" || DeviceWidget.Name == "ConfigIOMA2ScreenWidget"
                                            || DeviceWidget.Name == "ConfigIOFOScreenWidget" || DeviceWidget.Name == "ConfigIOMA3ScreenWidget"
                                            || DeviceWidget.Name == "ConfigIOFO2ScreenWidget")
                                            LineTextdefinition.Label = "SelectTheMeasurementUnit";

                                        UIElement control = DeviceControlFactory.CreateControl(DeviceWidget, null, LineTextdefinition, this);
                                        UnitAssignmentContainer.Content = control;
                                        currentvalue = dataItem.Value;
                                    }
                                    else
                                    {
                                        // Any other unit type becomes a button or a drop-down
                                        // list, depending on the PV control type.
                                        if (colorcontroldefinition.ControlType == "PVButtonControl")
                                        {
                                            // The label joins the enum entry's text, a space and
                                            // the localized "Unit" word. For example, "Mass Flow"
                                            // becomes "Mass Flow Unit" when that resource is
                                            // "Unit".
                                            var definition = new LineSelectButtonDefinition
                                            {
                                                Name = unitDataItemDef.Name,
                                                Label = dataItem.CurrentEnumDataValue.Text + " " + this.DeviceWidget.ResourceProvider.GetString("Unit"),
                                                TypeOf = "LineSelectButton",
                                                Description = "UnitDescription",

                                            };
                                            definition.Operation = "WriteUnitValueOperation";

                                            if (DeviceWidget.Name == "ConfigIOMA1ScreenWidget" || DeviceWidget.Name == "ConfigIOMA2ScreenWidget"
                                                || DeviceWidget.Name == "ConfigIOFOScreenWidget" || DeviceWidget.Name == "ConfigIOMA3ScreenWidget"
                                                || DeviceWidget.Name == "ConfigIOFO2ScreenWidget")
                                            {
                                                definition.AutoWrite = true;
                                                definition.Label = "SelectTheMeasurementUnit";
                                            }
                                            currentvalue = dataItem.Value;
                                            UIElement control = DeviceControlFactory.CreateControl(DeviceWidget, null, definition, this);
                                            UnitAssignmentContainer.Content = control;
                                            // For these totals and inventories, the unit item is
                                            // disabled right after its editor is created, so the
                                            // unit cannot be changed from here.
                                            if (dataItem.CurrentEnumDataValue.Name == "MassTotal" || dataItem.CurrentEnumDataValue.Name == "VolumeTotal" ||
                                                dataItem.CurrentEnumDataValue.Name == "MassInventory" || dataItem.CurrentEnumDataValue.Name == "VolumeInventory" ||
                                                dataItem.CurrentEnumDataValue.Name == "SecondVolumeTotal" || dataItem.CurrentEnumDataValue.Name == "SecondMassTotal" ||
                                                dataItem.CurrentEnumDataValue.Name == "GSVRefVolumeInventory" || dataItem.CurrentEnumDataValue.Name == "GSVRefVolumeTotal" || dataItem.CurrentEnumDataValue.Name == "SecondGSVTotal")
                                            {
                                                DeviceWidget.DisableItem(unitDataItemDef.Name);
                                            }
                                        }


                                        else
                                        {
                                            var definition = new LineSelectDefinition
                                            {
                                                Name = unitDataItemDef.Name,
                                                TypeOf = "LineSelect",
                                                Description = "UnitDescription"
                                            };
												// Device type 74 on the Profibus and Fieldbus
												// widgets uses the "PVUnit" label and read access.
												// Other widgets on that device use the enum text
												// followed by "Unit".
												if (Context.Device.Identity.DeviceTypeCode == 74) 
												{
													if(DeviceWidget.Name == "CommunicationsProfibusPropertyGridWidget" || DeviceWidget.Name == "ConfigIOFieldbusScreenWidget") 
													{
														definition.Label = DeviceWidget.ResourceProvider.GetString("PVUnit");
														definition.Access = "Read";
													}
													else
													{
														definition.Label = dataItem.CurrentEnumDataValue.Text + " " + this.DeviceWidget.ResourceProvider.GetString("Unit");
													}
												}												
                                            else if(DeviceWidget.Name == "Task1ConfigureFlowSourceScreen" && Context.Device.Identity.DeviceTypeCode == 65)
                                            {
                                                definition.Label = DeviceWidget.ResourceProvider.GetString("FlowUnit");
                                                definition.Access = "ReadWrite";
                                            }
                                            else
                                            {
                                                definition.Label = dataItem.CurrentEnumDataValue.Text + " " + this.DeviceWidget.ResourceProvider.GetString("Unit");
                                            }
                                            

                                            // This check runs after the label choices above, so on
                                            // the ConfigIO screens it overrides them, including
                                            // the "PVUnit" label.
                                            if (DeviceWidget.Name == "ConfigIOMA1ScreenWidget" || DeviceWidget.Name == "ConfigIOMA2ScreenWidget"
                                                || DeviceWidget.Name == "ConfigIOFOScreenWidget" || DeviceWidget.Name == "ConfigIOMA3ScreenWidget"
                                                || DeviceWidget.Name == "ConfigIOFO2ScreenWidget")
                                            {
                                                definition.AutoWrite = true;
                                                definition.Label = "SelectTheMeasurementUnit";
                                            }
                                            currentvalue = dataItem.Value;
                                            UIElement control = DeviceControlFactory.CreateControl(DeviceWidget, null, definition, this);
                                            UnitAssignmentContainer.Content = control;
                                            if (dataItem.CurrentEnumDataValue.Name == "MassTotal" || dataItem.CurrentEnumDataValue.Name == "VolumeTotal" ||
                                                dataItem.CurrentEnumDataValue.Name == "MassInventory" || dataItem.CurrentEnumDataValue.Name == "VolumeInventory" ||
                                                dataItem.CurrentEnumDataValue.Name == "SecondVolumeTotal" || dataItem.CurrentEnumDataValue.Name == "SecondMassTotal" ||
                                               dataItem.CurrentEnumDataValue.Name == "GSVRefVolumeInventory" || dataItem.CurrentEnumDataValue.Name == "GSVRefVolumeTotal" || dataItem.CurrentEnumDataValue.Name == "SecondGSVTotal")
                                            {
                                                DeviceWidget.DisableItem(unitDataItemDef.Name);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // With no unit, the unit editor is removed but
                                // ValueAssignmentContainer is left as it is. The value is still
                                // recorded, so the next identical notification skips the rebuild.
                                UnitAssignmentContainer.Content = null;
                                currentvalue = dataItem.Value;
                            }

                        }
                        else
                        {

                            UnitAssignmentContainer.Content = null;
                            currentvalue = dataItem.Value;
                        }
                    }
                    else
                    {
                        // An unchanged value only reaches this branch. A button-type control
                        // collapses its value editor once the device value and the current value
                        // match as strings.
                        DataItemDefinition dataItemDefinition = Context.Device.GetDataItemDefinition(dataItem.CurrentEnumDataValue.Name);
                        var colorcontroldefinition = Definition as PVAssignmentDefinition;
                        if (dataItem.Value != null)
                        {
                            string DeviceValue = Convert.ToString(dataItem.DeviceValue);
                            string OldValue = Convert.ToString(dataItem.Value);
                            if (DeviceValue == OldValue)
                            {
                                if (colorcontroldefinition.ControlType == "PVButtonControl")
                                {
                                    ValueAssignmentContainer.Visibility = Visibility.Collapsed;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                this.PVAssignmentGrid.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new dataItem_PropertyChangedDelegate(dataItem_PropertyChanged), sender, e);
            }
        }

        /// <summary>
        /// For "EnterConstant" the editor binds to ConstantItemName and stays enabled. For any
        /// other entry it binds to the entry's own name and is disabled, so it only displays that
        /// source.
        /// </summary>
        private void LoadPVTextControl(PVAssignmentDefinition definition, EnumDataItem DataItem)
        {
            var EnumString = DataItem.CurrentEnumDataValue.Name;
            var childControl = new TextDefinition
            {
               

            };
            if (EnumString == "EnterConstant")
            {
                childControl.Name = definition.ConstantItemName;
                childControl.Label = DataItem.CurrentEnumDataValue.Text;
                childControl.Description = "DensityConstantDescription";
            }
            else
            {
                childControl.Name = EnumString;
                childControl.Label = DataItem.CurrentEnumDataValue.Text;
                childControl.Description = "DensityConstantDescription";
            }
            childControl.TypeOf = "Text";
            if (EnumString == "EnterConstant")
            {
                childControl.Enabled = true;
                this.currentvalue = DataItem.Value;
            }
            else
            {
                childControl.Enabled = false;
                this.currentvalue = DataItem.Value;
            }
            // For "None" on SpecialEquationPropertyGridWidget, the value editor is removed, but
            // _ChildControlDefinition is still set below.
            if (EnumString == "None" && DeviceWidget.Name == "SpecialEquationPropertyGridWidget")
            {
                ValueAssignmentContainer.Content = null;
            }
            else
            {
                UIElement control = DeviceControlFactory.CreateControl(DeviceWidget, null, childControl, this);
                ValueAssignmentContainer.Content = control;
            }

            _ChildControlDefinition = childControl;
        }

        /// <summary>
        /// Unlike the handler's own labels, this one takes its "Unit" word from
        /// Context.ResourceProvider. The ConfigIO screens replace the label with
        /// "SelectTheMeasurementUnit".
        /// </summary>
        public void LoadLineTextUnitControl(DataItemDefinition unitDataItemDef, EnumDataItem dataItem)
        {
            var definition = new LineTextDefinition
            {
                Name = unitDataItemDef.Name,
                Label = dataItem.CurrentEnumDataValue.Text + " " + this.Context.ResourceProvider.GetString("Unit"),
                TypeOf = "LineText",
                Description = "UnitDiscription"
            };

            if (DeviceWidget.Name == "ConfigIOMA1ScreenWidget" || DeviceWidget.Name == "ConfigIOMA2ScreenWidget"
                || DeviceWidget.Name == "ConfigIOFOScreenWidget" || DeviceWidget.Name == "ConfigIOMA3ScreenWidget"
                || DeviceWidget.Name == "ConfigIOFO2ScreenWidget")
                definition.Label = "SelectTheMeasurementUnit";


            UIElement control = DeviceControlFactory.CreateControl(DeviceWidget, null, definition, this);
            UnitAssignmentContainer.Content = control;
            // The editor is disabled right after creation, so a fixed unit can be seen but not
            // edited. currentvalue is then updated, so the rebuild happens only once per value.
            DeviceWidget.DisableItem(definition.Name);
            currentvalue = dataItem.Value;
        }

        public void Close()
        {
            Context.Device.RemoveControl(DeviceWidget);
        }
        #endregion


        #region Localization Implementation

        public void OnCultureChanged(string culture)
        {

                  
        }
        #endregion

        #region IProLinkContainerControl



        public IUnityContainer Container { get; set; }

        public IEventAggregator EventAggregator { get; set; }

        public ProLinkControlCollection ControlList { get; set; }

        /// <summary>
        /// The factory gets this control as both the container and the parent, and its return value
        /// is not used.
        /// </summary>
        public void AddControl(ControlDefinition controlDefinition)
        {
            DeviceControlFactory.CreateControl(this.DeviceWidget, this, controlDefinition, this);
        }

        public void RemoveControl(string name)
        {

        }

        public void InsertControl(ControlDefinition controlDefinition, int Elementindex)
        {

        }
        #endregion

        #region Dispose
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Drops the injected references, disposes the child collection, and removes the data item
        /// and Unloaded handlers.
        /// </summary>
        protected virtual void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                DeviceWidget = null;
                Context = null;
                Definition = null;
                Container = null;
                EventAggregator = null;
                // The collection is disposed before its reference is cleared, so the child
                // controls it holds are released together with this control.
                if (ControlList != null)
                {
                    ControlList.Dispose();
                    ControlList = null;
                }

                if (Definition != null)
                {
                    Definition.Dispose();
                    Definition = null;
                }
                // Unsubscribing stops a data item that lives longer than this control from keeping
                // it alive or calling back into it.
                if (dataItemmain != null)
                {
                    dataItemmain.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(dataItem_PropertyChanged);
                }
                this.Unloaded -= new RoutedEventHandler(PVAssignmentControl_Unloaded);
            }
        }
        #endregion
    }
}
