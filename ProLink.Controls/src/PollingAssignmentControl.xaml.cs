using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Core.Configuration;
using ProLink.Controls;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for PollingAssignmentControl.xaml
    /// </summary>
    public partial class PollingSlotAssignment : UserControl, IProLinkControl, IProLinkControlEx, IProLinkContainerControl
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="PollingSlotAssignment"/> class.
        /// </summary>
        public PollingSlotAssignment()
        {
            InitializeComponent();
            ControlList = new ProLinkControlCollection();
            Unloaded += PollingAssignmentControl_Unloaded;
        }

        /// <summary>
        /// Event raised when the control is unloaded.
        /// </summary>
        /// <param name="sender">The object sending the event.</param>
        /// <param name="e">Event args.</param>
        private void PollingAssignmentControl_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #region IProLinkContainerControl Implmentation

        /// <summary>
        /// Prolink Control Definition.
        /// </summary>
        /// <value>The definition.</value>
        public ControlDefinition Definition { get; set; }

        /// <summary>
        /// Gets or sets the device widget.
        /// </summary>
        /// <value>The device widget.</value>
        public IDeviceWidget DeviceWidget { get; set; }

        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        /// <value>The context.</value>
        public IDeviceContext Context { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="PollingSlotAssignment"/> is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        public bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="PollingSlotAssignment"/> is visible.
        /// </summary>
        /// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
        public bool Visible { get; set; }


        /// <summary>
        /// Gets a value indicating whether [hide or show visibility].
        /// </summary>
        /// <value><c>true</c> if [hide or show visibility]; otherwise, <c>false</c>.</value>
        public bool HideorShowVisibility { get; set; }

        /// <summary>
        /// Gets the control definition.
        /// </summary>
        /// <value>The control definition.</value>
        public ElementDefinition ChildControlDefinition
        {
            get { return _ChildControlDefinition; }
        }

        private ElementDefinition _ChildControlDefinition;

        private ProLink.Core.Client.DataItem _PollingSlotDataItem;

        private ProLink.Core.Client.DataItem _PollingSourceDataItem;

        /// <summary>
        /// Initializes the PollingAssignment controls
        /// </summary>
        public void Initialize()
        {
            // The slot selector is built from this control's own definition and is always shown in
            // the first row.
            LineSelectDefinition lineselect = new LineSelectDefinition()
                {
                    Name = this.Definition.Name,
                    Label = this.Definition.Label,
                    TypeOf = "LineSelect",
                    Description = this.Definition.Description
                };

            var childcontrol = DeviceControlFactory.CreateControl(DeviceWidget, null, lineselect, this);
            PollingSlotContainer.Content = childcontrol;
            ProLink.Core.Client.DataItem DataItem = DeviceWidget.GetOrCreateBindableDataItem(Definition.Name);
            if (DataItem != null)
            {
                // Unlike the totalizer control, this subscribes without removing first, so calling
                // Initialize twice runs the handler twice per change.
                DataItem.PropertyChanged += PollingSlot_PropertyChanged;
                _PollingSlotDataItem = DataItem;
            }
            // Changes of the polling on/off item re-evaluate the slot settings.
            PollingSlotAssignmentDefinition sourcedef = Definition as PollingSlotAssignmentDefinition;
            if (sourcedef != null)
            {
                _PollingSourceDataItem = DeviceWidget.GetOrCreateBindableDataItem(sourcedef.SourceName);
                if (_PollingSourceDataItem != null)
                    _PollingSourceDataItem.PropertyChanged += PollingSource_PropertyChanged;
            }
        }

        private void PollingSource_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_PollingSlotDataItem != null)
                PollingSlot_PropertyChanged(_PollingSlotDataItem, e);
        }

        /// <summary>
        /// Gets the control names.
        /// </summary>
        /// <param name="CurrentValue">The current value.</param>
        /// <param name="PollingControlCode">The polling control code.</param>
        /// <param name="PollingTag">The polling tag.</param>
        private void GetControlNames(int CurrentValue, out string PollingControlCode, out string PollingTag)
        {
            // Slot values outside 0 to 3 leave both names empty.
            PollingControlCode = string.Empty;
            PollingTag = string.Empty;
            switch (CurrentValue)
            {
                // Slots 0 and 1 map to the string tag items, and slots 2 and 3 map to the HART
                // polling items.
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

        /// <summary>
        /// Loads the control.
        /// </summary>
        /// <param name="ControlName">Name of the control.</param>
        /// <param name="dataItem">The data item.</param>
        /// <param name="ContentControl">The content control.</param>
        private void LoadControl(string ControlName, DataItem dataItem, ContentControl ContentControl)
        {
            // An unknown control name, including the empty name from an unmapped slot, gives
            // whatever GetDataItemDefinition returns, and a null result throws on TypeOf.
            var controldef = Context.Device.GetDataItemDefinition(ControlName);
            // Enumerated items get a selector and everything else gets a text field.
            if (controldef.TypeOf == "EnumDataItem")
            {
                LineSelectDefinition lineselect = new LineSelectDefinition()
                {
                    Name = controldef.Name,
                    Label = controldef.Label,
                    TypeOf = "LineSelect",
                    Description = controldef.Description
                };


                var childcontrol = DeviceControlFactory.CreateControl(DeviceWidget, null, lineselect, this);
                ContentControl.Content = childcontrol;
                // The slot value is recorded after each child load, so both loads record the same
                // value.
                PollingSlotcurrentvalue = dataItem.Value;
            }
            else
            {
                LineTextDefinition linetexts = new LineTextDefinition()
                {
                    Name = controldef.Name,
                    Label = controldef.Label,
                    TypeOf = "LineText",
                    Description = controldef.Description
                };

                if (controldef.DataType == "String")
                {
                    // String tags are limited to 8 characters, matching the Str8 item names.
                    linetexts.MaxLength = 8;
                }

                PollingSlotcurrentvalue = dataItem.Value;
                var childcontrol = DeviceControlFactory.CreateControl(DeviceWidget, null, linetexts, this);
                ContentControl.Content = childcontrol;
            }
        }


        object PollingSlotcurrentvalue;
        /// <summary>
        /// Method to delegate Polling Slot Property change.
        /// </summary>
        /// <param name="sender">The object which raised the property change.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void PollingSlot_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Definition must be a PollingSlotAssignmentDefinition, otherwise Pollingid is null
            // and the next line throws before any dispatching happens.
            PollingSlotAssignmentDefinition Pollingid = Definition as PollingSlotAssignmentDefinition;
            // The source item is looked up before the thread check, so this runs once on the
            // calling thread and again after marshalling.
            ProLink.Core.Client.DataItem DataItemsour = DeviceWidget.GetOrCreateBindableDataItem(Pollingid.SourceName);


            if (PollingAssignmentGrid.Dispatcher.CheckAccess())
            {
                EnumDataItem dataItem = sender as EnumDataItem;
                if (dataItem != null && DataItemsour != null)
                {
                    // The panel appears only when the source item's value converts to 1; any other
                    // value hides all three rows, including the slot selector.
                    if (dataItem.CurrentEnumDataValue != null && (Convert.ToInt16(DataItemsour.Value) == 1))
                    {
                        PollingcontrolCodeContainer.Visibility = Visibility.Visible;
                        PollingTagContainer.Visibility = Visibility.Visible;
                        PollingSlotContainer.Visibility = Visibility.Visible;
                        // Boxed values are compared by reference, so an equal value in a new box
                        // still reloads both child controls.
                        if (dataItem.Value != PollingSlotcurrentvalue)
                        {
                            string PollingControlCode = string.Empty;
                            string PollingTag = string.Empty;
                            // The slot value must convert to Int16; a non-numeric value throws and
                            // is not caught here.
                            GetControlNames(Convert.ToInt16(dataItem.Value), out PollingControlCode, out PollingTag);
                            // The control code is loaded before the tag, and each load replaces
                            // that container's previous child.
                            LoadControl(PollingControlCode, dataItem, PollingcontrolCodeContainer);
                            LoadControl(PollingTag, dataItem, PollingTagContainer);
                        }
                    }
                    else
                    {
                        PollingcontrolCodeContainer.Visibility = Visibility.Collapsed;
                        PollingTagContainer.Visibility = Visibility.Collapsed;
                        PollingSlotContainer.Visibility = Visibility.Collapsed;
                    }
                }
            }
            else
            {
                // The delegate is invoked synchronously on the grid's dispatcher, with priority
                // Normal, and repeats the source lookup there.
                this.PollingAssignmentGrid.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new PollingSlot_PropertyChangedDelegate(PollingSlot_PropertyChanged), sender, e);
            }
        }

        private delegate void PollingSlot_PropertyChangedDelegate(object sender, System.ComponentModel.PropertyChangedEventArgs e);

        /// <summary>
        /// Method to Close Polling Assignment control..
        /// </summary>
        public void Close()
        {

            // Close runs on Unloaded and needs Context and DeviceWidget to be set; after Dispose
            // it throws.
            Context.Device.RemoveControl(DeviceWidget);
        }

        /// <summary>
        /// Supress property warning..
        /// </summary>
        /// <param name="culture">The culture.</param>
        public void OnCultureChanged(string culture)
        {
        }


        #region Unused Functions

        /// <summary>
        /// Gets or sets the container.
        /// </summary>
        /// <value>The container.</value>
        public Unity.IUnityContainer Container { get; set; }

        /// <summary>
        /// Gets or sets the event aggregator.
        /// </summary>
        /// <value>The event aggregator.</value>
        public Microsoft.Practices.Composite.Events.IEventAggregator EventAggregator
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the control list.
        /// </summary>
        /// <value>The control list.</value>
        public ProLinkControlCollection ControlList { get; set; }

        /// <summary>
        /// Adds the control.
        /// </summary>
        /// <param name="controlDefinition">The control definition.</param>
        public void AddControl(ControlDefinition controlDefinition)
        {
            DeviceControlFactory.CreateControl(DeviceWidget, this, controlDefinition, this);
        }

        /// <summary>
        /// Suppres for insert control.
        /// </summary>
        /// <param name="controlDefinition">The control definition.</param>
        /// <param name="Elementindex">The elementindex.</param>
        public void InsertControl(ControlDefinition controlDefinition, int Elementindex)
        {
        }

        /// <summary>
        /// Removes the control.
        /// </summary>
        /// <param name="name">The name.</param>
        public void RemoveControl(string name)
        {
        }

        #endregion
        #endregion

        #region IDisposable Methods

        /// <summary>
        /// Dispose the Control with free managed and un managed function
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// To Dispose the data from memory garbage collection
        /// </summary>
        /// <param name="isDisposable">true for dispose the item from memory garbage collection</param>
        protected virtual void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                // The slot and source handlers are detached from their data items before the
                // references and Unloaded are released.
                if (this._PollingSlotDataItem != null)
                {
                    this._PollingSlotDataItem.PropertyChanged -= PollingSlot_PropertyChanged;
                    this._PollingSlotDataItem = null;
                }
                if (this._PollingSourceDataItem != null)
                {
                    this._PollingSourceDataItem.PropertyChanged -= PollingSource_PropertyChanged;
                    this._PollingSourceDataItem = null;
                }
                this.DeviceWidget = null;
                this.Context = null;
                this.Definition = null;
                this._ChildControlDefinition = null;
                if (this.ControlList != null)
                {
                    this.ControlList.Dispose();
                    this.ControlList = null;
                }
                this.PollingSlotcurrentvalue = null;
                this.Unloaded -= PollingAssignmentControl_Unloaded;
            }
        }

        #endregion 
    }
}
