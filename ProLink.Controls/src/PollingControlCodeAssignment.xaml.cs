/*
 * Builds a WPF editor for a polling assignment from a PollingAssignmentDefinition. Initialize
 * creates child line controls through DeviceControlFactory for the source type, dependent unit,
 * constant name, polling slot and coil, and subscribes to the data items behind the source, slot
 * and coil. Three PropertyChanged handlers then marshal to the UI thread, switch container
 * visibility and rebuild child controls: the coil value gates the whole editor, the source value
 * chooses between the constant-name container and the polling slot, code and tag containers, and
 * the slot value picks which control-code and tag items are shown. Definition, DeviceWidget and
 * Context must be set before Initialize; Dispose detaches the handlers, and unloading calls Close.
 */
using System;
using Unity;
using Microsoft.Practices.Composite.Events;
using ProLink.Core;
using ProLink.Core.UI;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using System.Windows;
using System.Windows.Controls;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for PollingControlCodeAssignment.xaml
    /// </summary>
    public partial class PollingControlCodeAssignment : UserControl, IProLinkControl, IDisposable, IProLinkControlEx, ILocalizable, IProLinkContainerControl
    {
        /// <summary>
        /// Last source value the source handler acted on. The handler skips events whose Value is
        /// the same object reference as this, and it is reset to null when the coil is off so the
        /// next change is processed again.
        /// </summary>
        private object currentvalue;
        /// <summary>
        /// Last slot value recorded by LoadControl; PollingSlotDataItem_PropertyChanged skips
        /// events whose Value is the same reference.
        /// </summary>
        private object PollingSlotcurrentvalue;
        private ElementDefinition _ChildControlDefinition;
        /// <summary>
        /// Data items whose PropertyChanged events this control subscribes to, kept so Dispose can
        /// detach the same handlers. Each stays null if GetOrCreateBindableDataItem returned null.
        /// </summary>
        private DataItem _SourceDataItem, _PollingSlotDataItem, _CoilDataItem;
        #region Constructor
        /// <summary>
        /// The collection is created here so AddControl and Dispose have a list to use before
        /// Initialize runs.
        /// </summary>
        public PollingControlCodeAssignment()
        {
            this.InitializeComponent();

            this.ControlList = new ProLinkControlCollection();
            Unloaded += PollingAssignmentControl_Unloaded;
        }
        /// <summary>
        /// Unloading triggers Close, which removes DeviceWidget from the device. Dispose sets
        /// Context to null, so an Unloaded event after Dispose would have no device to reach.
        /// </summary>
        void PollingAssignmentControl_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion
        #region IProLinkControlEx Members
        public ControlDefinition Definition { get; set; }
        public ProLink.Core.Client.IDeviceWidget DeviceWidget { get; set; }
        public IDeviceContext Context {get;set;}
        public bool Enabled { get; set; }
        public bool HideorShowVisibility { get; set; }
        public bool Visible { get; set; }
        #endregion
        /// <summary>
        /// Read-only and never assigned here except to null in Dispose.
        /// </summary>
        public ElementDefinition ChildControlDefinition
        {
            get { return _ChildControlDefinition; }
        }
        #region Initialize
        /// <summary>
        /// Must run after Definition, DeviceWidget and Context are set. It reads Definition as a
        /// PollingAssignmentDefinition in the Load helpers, so a definition of another type makes
        /// those helpers fail on null.
        /// </summary>
        public void Initialize()
        {
            // The source-type selector reuses the outer definition's name, label and description,
            // so it binds to the same data item that is subscribed below.
            LineSelectDefinition linSelectDef = new LineSelectDefinition();
            linSelectDef.Name = Definition.Name;
            linSelectDef.Label = Definition.Label;
            linSelectDef.TypeOf = "LineSelect";
            linSelectDef.Description = Definition.Description;
            // The index is written to the outer Definition, not to linSelectDef.
            Definition.ElementIndex = 2;
            UIElement uiElement = DeviceControlFactory.CreateControl(DeviceWidget, null, linSelectDef, this);
            SourceTypeContainer.Content = uiElement;
            // Subscribing to the source item lets a change in its value switch between
            // constant-name and polling-slot modes.
            DataItem dataItem = DeviceWidget.GetOrCreateBindableDataItem(Definition.Name);
            if (dataItem != null)
            {
                dataItem.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(dataItem_PropertyChanged);
                _SourceDataItem = dataItem;
            }
            // If the device configuration tags this item with a DependentUnit property, that
            // property's value names the item shown in the dependent-unit container.
            DataItemDefinition items = (((ProLink.Core.Device)DeviceWidget.Context.Device).NDDADeviceConfiguration.GetDataItemTag(Definition.Name));
            if (items != null)
            {
                PropertyDefinition propertyDef = items.GetElement("DependentUnit") as PropertyDefinition;
                if (propertyDef != null)
                {
                    this.LoadDependentItemContainer(propertyDef.Value);
                }
            }
            // The remaining containers are filled after the source subscription. The coil
            // container is loaded last and collapses itself when no coil is configured.
            this.LoadConstantNameContainer();
            this.LoadPollingSlotContainer();
            this.LoadCoilNameContainer();
        }
        #endregion

        #region DataItemPropertyChanged
        /// <summary>
        /// Delegate used to re-enter the handler on the dispatcher thread; its signature matches
        /// the PropertyChanged event arguments.
        /// </summary>
        private delegate void dataItem_PropertyChangedDelegate(object sender, System.ComponentModel.PropertyChangedEventArgs e);
        /// <summary>
        /// Handles a change of the source-type item: optionally checks the coil, toggles the mode
        /// containers, then rebuilds the unit control for the new value. When called off the UI
        /// thread it re-invokes itself synchronously through the grid's dispatcher.
        /// </summary>
        void dataItem_PropertyChanged(object sender, System.EventArgs e)
        {
            if (this.PollingAssignmentGrid.Dispatcher.CheckAccess())
            {
                EnumDataItem dataItem = sender as EnumDataItem;
                // Only enum-backed items with a current enum value are processed, and only when
                // the value object differs from the last one handled.
                if (dataItem != null && dataItem.CurrentEnumDataValue != null && dataItem.Value != currentvalue)
                {
                    PollingAssignmentDefinition PollingAssignmentDefinition = Definition as PollingAssignmentDefinition;
                    // CoilName has the form "name/label/description". Its first part names the
                    // coil item. When that item's value converts to false the editor stays
                    // disabled, so the mode switch is skipped and currentvalue is cleared to let a
                    // later change be handled.
                    if (!string.IsNullOrWhiteSpace(PollingAssignmentDefinition.CoilName))
                    {
                        string[] coilnames = PollingAssignmentDefinition.CoilName.Split(new string[] { "/" }, System.StringSplitOptions.RemoveEmptyEntries);
                        DataItem coilDataItem = this.DeviceWidget.GetOrCreateBindableDataItem(coilnames[0]);
                        if (coilDataItem != null && Convert.ToBoolean(coilDataItem.Value) == false)
                        {
                            currentvalue = null;
                            return;
                        }

                    }
                    // Value 0 selects the constant-name mode; any other value selects polling-slot
                    // mode. Containers being hidden have their data items' IsHot cleared through
                    // ClearHotItem.
                    if (Convert.ToInt16(dataItem.Value) == 0)
                    {
                        this.ConstantnameContainer.Visibility = Visibility.Visible;
                        this.PollingSlotContainer.Visibility = Visibility.Collapsed;
                        this.ClearHotItem(this.PollingSlotContainer);
                        this.PollingcontrolCodeContainer.Visibility = Visibility.Collapsed;
                        this.ClearHotItem(this.PollingcontrolCodeContainer);
                        this.PollingTagContainer.Visibility = Visibility.Collapsed;
                        this.ClearHotItem(this.PollingTagContainer);
                    }
                    else
                    {
                        this.ConstantnameContainer.Visibility = Visibility.Collapsed;
                        this.ClearHotItem(this.ConstantnameContainer);
                        this.PollingSlotContainer.Visibility = Visibility.Visible;
                        this.PollingcontrolCodeContainer.Visibility = Visibility.Visible;
                        this.PollingTagContainer.Visibility = Visibility.Visible;
                    }


                    // The unit control depends on the source item's Unit definition. A
                    // FixedUnitDataItem unit gets a disabled LineText, any other unit gets an
                    // editable LineSelect, and with no Unit or no definition the unit container is
                    // emptied and collapsed. Each branch records currentvalue before returning.
                    DataItemDefinition DataItemDefinition = (Context.Device).GetDataItemDefinition(dataItem.Name);
                    if (DataItemDefinition != null)
                    {
                        if (DataItemDefinition.Unit != null)
                        {

                            DataItemDefinition unitItemDefinition = (Context.Device).GetDataItemDefinition(DataItemDefinition.Unit);

                            if (unitItemDefinition != null)
                            {
                                // A fixed unit is shown as text and then disabled through
                                // DeviceWidget, so it displays the unit without letting it be
                                // changed.
                                if (unitItemDefinition.TypeOf == "FixedUnitDataItem")
                                {
                                    var linetextdef = new LineTextDefinition();
                                    linetextdef.Name = unitItemDefinition.Name;
                                    linetextdef.Label = unitItemDefinition.Label;
                                    linetextdef.TypeOf = "LineText";
                                    linetextdef.Description = "UnitDiscription";


                                    UIElement uiObject = DeviceControlFactory.CreateControl(this.DeviceWidget, null, linetextdef, this);
                                    this.SourceTypeUnitContainer.Content = uiObject;
                                    DeviceWidget.DisableItem(linetextdef.Name);
                                    currentvalue = dataItem.Value;
                                    return;

                                }


                                LineSelectDefinition linSelectDef = new LineSelectDefinition();
                                linSelectDef.Name = unitItemDefinition.Name;
                                linSelectDef.Label = unitItemDefinition.Label;
                                linSelectDef.TypeOf = "LineSelect";
                                linSelectDef.Description = unitItemDefinition.Description;
                                currentvalue = dataItem.Value;
                                UIElement uiObject1 = DeviceControlFactory.CreateControl(this.DeviceWidget, null, linSelectDef, this);
                                this.SourceTypeUnitContainer.Content = uiObject1;
                                return;
                            }
                        }
                        else
                        {
                            // Collapsing here is not undone by the mode switch above; only the
                            // coil handler makes this container visible again.
                            this.SourceTypeUnitContainer.Content = null;
                            this.SourceTypeUnitContainer.Visibility = Visibility.Collapsed;
                            currentvalue = dataItem.Value;
                            return;
                        }
                    }
                    else
                    {
                        this.SourceTypeUnitContainer.Content = null;
                        this.SourceTypeUnitContainer.Visibility = Visibility.Collapsed;
                        currentvalue = dataItem.Value;
                        return;
                    }
                }

            }
            else
            {
                PollingAssignmentGrid.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new dataItem_PropertyChangedDelegate(this.dataItem_PropertyChanged), sender, new object[] { e });
            }
        }
        #endregion
        #region GetControlNames
        /// <summary>
        /// Maps a polling slot value to the item names of its control code and tag. For example,
        /// value 2 gives "DEN_HARTPollControlCode3" and "DEN_HARTPollingTag3". Values outside 0 to
        /// 3 leave both outputs as empty strings.
        /// </summary>
        private void GetControlNames(int CurrentValue, out string PollingControlCode, out string PollingTag)
        {
            PollingControlCode = string.Empty;
            PollingTag = string.Empty;
            switch (CurrentValue)
            {
                case 0:
                    PollingControlCode = "PollingControlCode1";
                    PollingTag = "PollingTag1_Str8";
                    break;
                case 1:
                    PollingControlCode = "PollingControlCode2";
                    PollingTag = "PollingTag2_Str8";
                    break;
                case 2:
                    PollingControlCode = "DEN_HARTPollControlCode3";
                    PollingTag = "DEN_HARTPollingTag3";
                    break;
                case 3:
                    PollingControlCode = "DEN_HARTPollControlCode4";
                    PollingTag = "DEN_HARTPollingTag4";
                    break;
            }
        }
        #endregion
        #region LoadControl
        /// <summary>
        /// Builds a child control for the named item and places it in the given container: a
        /// LineSelect for enum items and a LineText otherwise. It also records the triggering slot
        /// item's value in PollingSlotcurrentvalue, so repeated events with the same value are
        /// ignored.
        /// </summary>
        private void LoadControl(string ControlName, DataItem dataItem, ContentControl ContentControl)
        {


            // Expects the device to define ControlName; the result is dereferenced without a null
            // check.
            DataItemDefinition items = ((Context.Device).GetDataItemDefinition(ControlName));


            if (items.TypeOf == "EnumDataItem")
            {
                var linSelectDef = new LineSelectDefinition();
                linSelectDef.Name = items.Name;
                linSelectDef.Label = items.Label;
                linSelectDef.TypeOf = "LineSelect";
                linSelectDef.Description = items.Description;


                UIElement uiObject = DeviceControlFactory.CreateControl(this.DeviceWidget, null, linSelectDef, this);
                ContentControl.Content = uiObject;
                this.PollingSlotcurrentvalue = dataItem.Value;

            }
            else
            {
                var linetextdef = new LineTextDefinition();
                linetextdef.Name = items.Name;
                linetextdef.Label = items.Label;
                linetextdef.TypeOf = "LineText";
                linetextdef.Description = items.Description;

                // String items get a text box limited to 8 characters, matching the "_Str8" suffix
                // on the first two tag names in GetControlNames.
                if (items.DataType == "String")
                {
                    linetextdef.MaxLength = 8;
                }

                PollingSlotcurrentvalue = dataItem.Value;
                UIElement uiObject = DeviceControlFactory.CreateControl(this.DeviceWidget, null, linetextdef, this);
                ContentControl.Content = uiObject;
            }
        }
        #endregion
        #region LoadPollingSlotContainer
        /// <summary>
        /// PollingSlotName must split into at least three non-empty parts,
        /// "name/label/description"; fewer parts make the index accesses throw. RemoveEmptyEntries
        /// means "a//b/c" still yields three parts.
        /// </summary>
        void LoadPollingSlotContainer()
        {
            PollingAssignmentDefinition PollingAssignmentDefinition = Definition as PollingAssignmentDefinition;
            LineSelectDefinition linSelectDef = new LineSelectDefinition();
            string[] Items = PollingAssignmentDefinition.PollingSlotName.Split(new string[] { "/" }, System.StringSplitOptions.RemoveEmptyEntries);
            linSelectDef.Name = Items[0];
            linSelectDef.Label = Items[1];
            linSelectDef.TypeOf = "LineSelect";
            linSelectDef.Description = Items[2];
            UIElement uiElement = DeviceControlFactory.CreateControl(DeviceWidget, null, linSelectDef, this);
            PollingSlotContainer.Content = uiElement;
            // Subscribing here lets each slot change reload the control-code and tag containers.
            DataItem dataItem = DeviceWidget.GetOrCreateBindableDataItem(Items[0]);
            if (dataItem != null)
            {
                dataItem.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(PollingSlotDataItem_PropertyChanged);
                _PollingSlotDataItem = dataItem;
            }
        }
        #endregion
        #region PollingSlotDataItem_PropertyChanged
        private delegate void PollingSlotdataItem_PropertyChangedDelegate(object sender, System.ComponentModel.PropertyChangedEventArgs e);
        /// <summary>
        /// When the slot value changes, looks up the matching control-code and tag item names and
        /// rebuilds both containers. Off the UI thread it re-invokes itself through the grid's
        /// dispatcher.
        /// </summary>
        void PollingSlotDataItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (this.PollingAssignmentGrid.Dispatcher.CheckAccess())
            {
                EnumDataItem dataItem = sender as EnumDataItem;
                if (dataItem != null && dataItem.CurrentEnumDataValue != null && dataItem.Value != PollingSlotcurrentvalue)
                {
                    string PollingControlCode = string.Empty;
                    string PollingTag = string.Empty;
                    // The value is converted to a 16-bit integer before the lookup. A slot value
                    // of 0 loads "PollingControlCode1" and "PollingTag1_Str8".
                    GetControlNames(Convert.ToInt16(dataItem.Value), out PollingControlCode, out PollingTag);
                    // The control code and tag are loaded in sequence, and each load stores the
                    // same slot value in PollingSlotcurrentvalue.
                    this.LoadControl(PollingControlCode, dataItem, this.PollingcontrolCodeContainer);
                    this.LoadControl(PollingTag, dataItem, this.PollingTagContainer);
                }
            }
            else
            {
                PollingAssignmentGrid.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new PollingSlotdataItem_PropertyChangedDelegate(this.PollingSlotDataItem_PropertyChanged), sender, new object[] { e });
            }
        }
        #endregion
        #region LoadDependentItemContainer
        /// <summary>
        /// Shows the item named by the source item's DependentUnit property as a LineSelect. Label
        /// and description come from the device configuration entry for that name, which is
        /// dereferenced without a null check.
        /// </summary>
        void LoadDependentItemContainer(string name)
        {
            LineSelectDefinition linSelectDef = new LineSelectDefinition();
            linSelectDef.Name = name;

            var dataItemDef = ((ProLink.Core.Device)DeviceWidget.Context.Device).NDDADeviceConfiguration.GetDataItemTag(name);
             
            linSelectDef.Label = dataItemDef.Label;
            linSelectDef.TypeOf = "LineSelect";
            linSelectDef.Description = dataItemDef.Description;

            UIElement uiElement = DeviceControlFactory.CreateControl(DeviceWidget, null, linSelectDef, this);
            DependentUnitContainer.Content = uiElement;
        }
        #endregion
        #region LoadConstantNameContainer
        /// <summary>
        /// Fills the constant-name container only when ConstantItemName is set. It uses the same
        /// "name/label/description" format, so at least three parts are needed.
        /// </summary>
        void LoadConstantNameContainer()
        {
            PollingAssignmentDefinition PollingAssignmentDefinition = Definition as PollingAssignmentDefinition;
            // Only null is tested here, so an empty or whitespace-only name reaches the split.
            if (PollingAssignmentDefinition.ConstantItemName != null)
            {
                LineTextDefinition linTextDef = new LineTextDefinition();
                string[] Items = PollingAssignmentDefinition.ConstantItemName.Split(new string[] { "/" }, System.StringSplitOptions.RemoveEmptyEntries);
                linTextDef.Name = Items[0];
                linTextDef.Label = Items[1];
                linTextDef.TypeOf = "LineText";
                linTextDef.Description = Items[2];
                UIElement uiElement = DeviceControlFactory.CreateControl(DeviceWidget, null, linTextDef, this);
                ConstantnameContainer.Content = uiElement;
            }
        }
        #endregion
        #region LoadCoilNameContainer
        /// <summary>
        /// The coil is optional. With a null, empty or whitespace CoilName the coil container is
        /// collapsed and no coil subscription exists, so the other containers follow only the
        /// source handler.
        /// </summary>
        void LoadCoilNameContainer()
        {
            PollingAssignmentDefinition pollingAssignmentDefinition = Definition as PollingAssignmentDefinition;
            LineSelectDefinition linSelectDef = new LineSelectDefinition();
            if (string.IsNullOrWhiteSpace(pollingAssignmentDefinition.CoilName))
            {
                this.CoilNameContainer.Visibility = Visibility.Collapsed;
                return;
            }
            string[] Items = pollingAssignmentDefinition.CoilName.Split(new string[] { "/" }, System.StringSplitOptions.RemoveEmptyEntries);
            linSelectDef.Name = Items[0];
            linSelectDef.Label = Items[1];
            linSelectDef.TypeOf = "LineSelect";
            linSelectDef.Description = Items[2];
            // The element index is set on the coil definition itself, unlike Initialize, which
            // sets it on the outer Definition.
            linSelectDef.ElementIndex = 0;
            UIElement uiElement = DeviceControlFactory.CreateControl(DeviceWidget, null, linSelectDef, this);
            CoilNameContainer.Content = uiElement;
            // The coil item is the one the source handler also reads by name to decide whether the
            // editor is enabled.
            DataItem dataItem = DeviceWidget.GetOrCreateBindableDataItem(Items[0]);
            if (dataItem != null)
            {
                dataItem.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(CoilDataItem_PropertyChanged);
                _CoilDataItem = dataItem;
            }
        }
        #endregion
        #region CoilDataItem_PropertyChanged
        private delegate void CoildataItem_PropertyChangedDelegate(object sender, System.ComponentModel.PropertyChangedEventArgs e);
        /// <summary>
        /// Last coil value handled; events carrying the same value reference are ignored.
        /// </summary>
        private object CurrentCoilValue;

        /// <summary>
        /// Shows or hides the whole editor from the coil's boolean value. Unlike the other handlers
        /// it accepts any DataItem, not only enum items. Off the UI thread it re-invokes itself
        /// through the grid's dispatcher.
        /// </summary>
        void CoilDataItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (this.PollingAssignmentGrid.Dispatcher.CheckAccess())
            {
                DataItem dataItem = sender as DataItem;
                if (dataItem != null && dataItem.Value != CurrentCoilValue)
                {
                    CurrentCoilValue = dataItem.Value;
                    // With the coil on, the common containers are shown. The polling containers
                    // are shown only when the source value is 1, in which case the constant name
                    // is hidden again. For other source values the polling containers keep
                    // whatever visibility they had.
                    if (Convert.ToBoolean(dataItem.Value) == true)
                    {
                        this.SourceTypeContainer.Visibility = Visibility.Visible;
                        this.ConstantnameContainer.Visibility = Visibility.Visible;
                        this.SourceTypeUnitContainer.Visibility = Visibility.Visible;
                        this.DependentUnitContainer.Visibility = Visibility.Visible;

                        DataItem datatItem = DeviceWidget.GetOrCreateBindableDataItem(this.Definition.Name);
                        if(datatItem != null && datatItem.Value != null && Convert.ToInt16(datatItem.Value) == 1)
                        {
                            this.PollingSlotContainer.Visibility = Visibility.Visible;
                            this.PollingcontrolCodeContainer.Visibility = Visibility.Visible;
                            this.PollingTagContainer.Visibility = Visibility.Visible;
                            this.ConstantnameContainer.Visibility = Visibility.Collapsed;

                            this.ClearHotItem(this.ConstantnameContainer);
                        }
                    }
                    else
                    {
                        // With the coil off, every container is collapsed and its data item is
                        // marked not hot.
                        this.SourceTypeContainer.Visibility = Visibility.Collapsed;
                        this.ClearHotItem(this.SourceTypeContainer);
                        this.ConstantnameContainer.Visibility = Visibility.Collapsed;
                        this.ClearHotItem(this.ConstantnameContainer);
                        this.SourceTypeUnitContainer.Visibility = Visibility.Collapsed;
                        this.ClearHotItem(this.SourceTypeUnitContainer);
                        this.DependentUnitContainer.Visibility = Visibility.Collapsed;
                        this.ClearHotItem(this.DependentUnitContainer);
                        this.PollingSlotContainer.Visibility = Visibility.Collapsed;
                        this.ClearHotItem(this.PollingSlotContainer);
                        this.PollingcontrolCodeContainer.Visibility = Visibility.Collapsed;
                        this.ClearHotItem(this.PollingcontrolCodeContainer);
                        this.PollingTagContainer.Visibility = Visibility.Collapsed;
                        this.ClearHotItem(this.PollingTagContainer);
                    }
                }

            }
            else
            {
                PollingAssignmentGrid.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new CoildataItem_PropertyChangedDelegate(this.CoilDataItem_PropertyChanged), sender, new object[] { e });
            }
        }
        #endregion
        #region ClearHotItem
        /// <summary>
        /// Finds the data item bound to the container's current child control by that control's
        /// definition name and sets IsHot to false. Containers that are empty or hold a control
        /// that is not an IProLinkControl are left alone.
        /// </summary>
        private void ClearHotItem(ContentControl Contentcontrol)
        {
            IProLinkControl _UIElement = Contentcontrol.Content as IProLinkControl;
            if (_UIElement != null)
            {

                DataItem dataItem = DeviceWidget.GetOrCreateBindableDataItem(_UIElement.Definition.Name);
                if (dataItem != null)
                    dataItem.IsHot = false;
            }
        }
        #endregion

        #region Close
        /// <summary>
        /// Removes this control's DeviceWidget from the device; it runs when the control is
        /// unloaded.
        /// </summary>
        public void Close()
        {
            Context.Device.RemoveControl(DeviceWidget);
        }
        #endregion
        #region CultureChanges
        /// <summary>
        /// No culture-dependent text is refreshed here.
        /// </summary>
        public void OnCultureChanged(string culture)
        {

        }
        #endregion
        #region IProLinkContainerControl Members

        /// <summary>
        /// Container members assigned by the caller. Only ControlList is created in the
        /// constructor.
        /// </summary>
        public IUnityContainer Container { get; set; }
        public IEventAggregator EventAggregator { get; set; }
        public ProLinkControlCollection ControlList { get; set; }
        /// <summary>
        /// Add a control to the collection.
        /// </summary>
        /// <param name="controlDefinition"></param>
        public void AddControl(ControlDefinition controlDefinition)
        {
            // The created control is not stored in ControlList by this method.
            DeviceControlFactory.CreateControl(this.DeviceWidget, this, controlDefinition, this);
        }

        /// <summary>
        /// Empty body; no controls are removed.
        /// </summary>
        public void RemoveControl(string name)
        {

        }

        /// <summary>
        /// Empty body; no controls are inserted.
        /// </summary>
        public void InsertControl(ControlDefinition controlDefinition, int Elementindex)
        {

        }
        #endregion
        #region IDisposable Members
        /// <summary>
        /// Dispose of this object
        /// </summary>
        public void Dispose()
        {
            // Dispose(true) detaches handlers, clears references and disposes ControlList.
            Dispose(true);
        }
        /// <summary>
        /// Our dispose method
        /// </summary>
        /// <param name="isDisposable">Indicates this object is disposable</param>
        protected virtual void Dispose(bool isDisposable)
        {
            // Test for isDisposable state
            if (isDisposable)
            {
                // 1. remove all objects we own
                // The item handlers read Definition and DeviceWidget, so they are detached first.
                if (_SourceDataItem != null)
                    _SourceDataItem.PropertyChanged -= dataItem_PropertyChanged;
                // The slot and coil items may be null when their subscriptions were never made,
                // such as a missing coil name or a null data item.
                if (_PollingSlotDataItem != null)
                    _PollingSlotDataItem.PropertyChanged -= PollingSlotDataItem_PropertyChanged;
                if (_CoilDataItem != null)
                    _CoilDataItem.PropertyChanged -= CoilDataItem_PropertyChanged;
                // Clearing these references keeps a second Dispose call from detaching the
                // handlers again.
                _SourceDataItem = _PollingSlotDataItem = _CoilDataItem = null;

                // Later calls that read DeviceWidget, Context or Definition, such as Close or the
                // event handlers, fail once these are null.
                this.DeviceWidget = null;
                this.Context = null;
                this.Definition = null;
                _ChildControlDefinition = null;
                // ControlList is already null after an earlier Dispose, so the check lets Dispose
                // run more than once.
                if (this.ControlList != null)
                    this.ControlList.Dispose();
                // 2. clear our controls list.
                this.ControlList = null;
                // 4. Unsubscribe to events
                Unloaded -= this.PollingAssignmentControl_Unloaded;
            }
        }
        #endregion
    }
}
