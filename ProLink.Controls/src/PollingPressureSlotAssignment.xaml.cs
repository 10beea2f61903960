/*
 * Edits the settings of one polling slot, showing a slot selector and, for the chosen slot,
 * editors for its control code and tag. Initialize builds the slot selector and subscribes to both
 * the slot item and the polling source item. A change to either one runs the slot handler. The
 * handler shows all three containers and loads the editors picked by the slot index only while the
 * source value is 0 and the slot has a current enum value. Otherwise it collapses the three
 * containers. Dispose detaches both handlers and drops references, and unloading calls Close.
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
    /// Interaction logic for PollingPressureSlotAssignmentControl.xaml
    /// </summary>
    public partial class PollingPressureSlotAssignment : UserControl, IProLinkControl,IDisposable, IProLinkControlEx, ILocalizable, IProLinkContainerControl
    {
        /// <summary>
        /// Slot value for which the code and tag editors were last loaded; a change event whose
        /// value is the same object leaves the editors as they are.
        /// </summary>
        private object PollingSlotcurrentvalue;
        /// <summary>
        /// Kept so the source handler can re-run the slot handler and so Dispose can detach its
        /// handler.
        /// </summary>
        private DataItem PollingSlotDataItem;
        /// <summary>
        /// Kept only so Dispose can detach the source handler.
        /// </summary>
        private DataItem PollingSourceDataItem;
        public PollingPressureSlotAssignment()
        {
            InitializeComponent();
            // Created here so that Dispose always has a collection to release.
            ControlList = new ProLinkControlCollection();
            this.Unloaded += new RoutedEventHandler(PollingAssignmentControl_Unloaded);

        }

        private void PollingAssignmentControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Close only removes the widget from the device; the data item handlers stay attached
            // until Dispose runs.
            Close();
        }
        #region Implement IProLinkContainerControl methods

        /// <summary>
        /// Gets or sets the control definition used by this control. The control populates itself based on the
        /// definition passed in.
        /// </summary>
        public ControlDefinition Definition { get; set; }

        /// <summary>
        /// Gets or sets the device pane that controls are assigned to.
        /// </summary>
        public IDeviceWidget DeviceWidget { get; set; }
        /// <summary>
        /// Gets or sets the ProLink client that controls use
        /// </summary>
        public IDeviceContext Context { get; set; }
        /// <summary>
        /// Gets or sets the control's enabled state
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets the control's visibility state
        /// </summary>
        public bool Visible { get; set; }

        /// <summary>
        /// command to set for wrapped panels
        /// </summary>
        public bool HideorShowVisibility{ get; set; }

        /// <summary>
        /// gets the childControlDefinition
        /// </summary>
        private ElementDefinition _ChildControlDefinition;
        public ElementDefinition ChildControlDefinition
        {
            get { return _ChildControlDefinition;}
        }
        /// <summary>
        /// Fills the presentation control based on the definition provided.
        /// </summary>
        public void Initialize()
        {
            // Unlike the alert variant, this selector is not AutoWrite.
            LineSelectDefinition PollingSlot = new LineSelectDefinition();
            PollingSlot.Name = Definition.Name;
            PollingSlot.Label = Definition.Label;
            PollingSlot.TypeOf = "LineSelect";
            PollingSlot.Description = Definition.Description;
            UIElement PollingSlotAssignment = DeviceControlFactory.CreateControl(DeviceWidget, null, PollingSlot, this);
            PollingSlotContainer.Content = PollingSlotAssignment;
            // The slot item is bound once here; its PropertyChanged drives loading of the code and
            // tag editors.
            DataItem dataItem = DeviceWidget.GetOrCreateBindableDataItem(Definition.Name);
            if (dataItem != null)
            {
                PollingSlotDataItem = dataItem;
                dataItem.PropertyChanged += new PropertyChangedEventHandler(PollingSlotHandler_PropertyChanged);
            }
            // Changes of the polling on/off item re-evaluate the slot settings.
            PollingPressureSlotAssignmentDefinition sourcedef = Definition as PollingPressureSlotAssignmentDefinition;
            // The source item is watched only when the definition carries a SourceName, that is,
            // when it is a PollingPressureSlotAssignmentDefinition.
            if (sourcedef != null)
            {
                PollingSourceDataItem = DeviceWidget.GetOrCreateBindableDataItem(sourcedef.SourceName);
                if (PollingSourceDataItem != null)
                {
                    PollingSourceDataItem.PropertyChanged += new PropertyChangedEventHandler(PollingSourceHandler_PropertyChanged);
                }
            }
        }

        private void PollingSourceHandler_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (PollingSlotDataItem != null)
            {
                // Passes the slot item as sender so the slot handler sees an EnumDataItem and
                // re-checks visibility against the new source value.
                PollingSlotHandler_PropertyChanged(PollingSlotDataItem, e);
            }
        }
        /// <summary>
        /// Maps a slot index to the names of its control-code and tag data items, so 1 yields
        /// PollingControlCode2 and PollingTag2_Str8; any value outside 0 to 3 leaves both names
        /// empty.
        /// </summary>
        private void GetControlNames(int CurrentValue, out string PollingControlCode, out string PollingTag)
        {
            PollingControlCode=string.Empty;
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
                default:
                    break;
            }
        }
        /// <summary>
        /// Builds an editor for the named item and places it in the given container: a line-select
        /// for enum-typed items, otherwise a line-text. It also records the passed item's value,
        /// which callers give as the slot item, as the slot value last loaded.
        /// </summary>
        private void LoadControl(string ControlName, DataItem dataItem, ContentControl ContentControl)
        {
            DataItemDefinition PollingControlDef = Context.Device.GetDataItemDefinition(ControlName);
            if (PollingControlDef.TypeOf == "EnumDataItem")
            {
                LineSelectDefinition def = new LineSelectDefinition();
                def.Name = PollingControlDef.Name;
                def.Label = PollingControlDef.Label;
                def.TypeOf = "LineSelect";
                def.Description = PollingControlDef.Description;
                UIElement pollingcontrol = DeviceControlFactory.CreateControl(DeviceWidget, null, def, this);
                ContentControl.Content = pollingcontrol;
                PollingSlotcurrentvalue = dataItem.Value;
                
            }
            else
            {
                LineTextDefinition def = new LineTextDefinition();
                def.Name = PollingControlDef.Name;
                def.Label = PollingControlDef.Label;
                def.TypeOf = "LineText";
                def.Description = PollingControlDef.Description;
                // A text editor is capped at 8 characters only when the item's data type is
                // "String".
                if (PollingControlDef.DataType == "String")
                    def.MaxLength = 8;
                PollingSlotcurrentvalue = dataItem.Value;
                UIElement pollingcontrol = DeviceControlFactory.CreateControl(DeviceWidget, null, def, this);
                ContentControl.Content = pollingcontrol;

            }
        }

        private delegate void PollingSlot_PropertyChangedHandlerDelegate(object sender, PropertyChangedEventArgs e);
        private void PollingSlotHandler_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The source item is fetched again on every event, so this handler relies on
            // Definition being a PollingPressureSlotAssignmentDefinition.
            PollingPressureSlotAssignmentDefinition pollingslotdef = Definition as PollingPressureSlotAssignmentDefinition;
            DataItem sourceitem = DeviceWidget.GetOrCreateBindableDataItem(pollingslotdef.SourceName);
            // Off the UI thread, the handler re-invokes itself synchronously through the
            // dispatcher with the same arguments.
            if (PollingAssignmentGrid.Dispatcher.CheckAccess())
            {
                EnumDataItem PollingSlotvalue = sender as EnumDataItem;
                if (PollingSlotvalue != null && sourceitem != null)
                {
                    // With a source value of 0 and slot 2 selected, the containers are shown and
                    // editors for DEN_HARTPollControlCode3 and DEN_HARTPollingTag3 are loaded;
                    // with a source value of 1, all three containers are collapsed instead.
                    if (PollingSlotvalue.CurrentEnumDataValue != null && Convert.ToInt16(sourceitem.Value) == 0)
                    {
                        PollingcontrolCodeContainer.Visibility = Visibility.Visible;
                        PollingTagContainer.Visibility = Visibility.Visible;
                        PollingSlotContainer.Visibility = Visibility.Visible;
                        // A reference comparison of boxed objects. Collapsing does not reset the
                        // recorded slot value, so a return to source 0 with the same value object
                        // shows the earlier editors again without rebuilding them.
                        if (PollingSlotvalue.Value != PollingSlotcurrentvalue)
                        {
                            string PollingControlCode = string.Empty;
                            string PollingTag = string.Empty;
                            GetControlNames(Convert.ToInt16(PollingSlotvalue.Value), out PollingControlCode, out PollingTag);
                            // Both loads record the same slot value, so the order of these two
                            // calls does not change the recorded value.
                            LoadControl(PollingControlCode, PollingSlotvalue, PollingcontrolCodeContainer);
                            LoadControl(PollingTag, PollingSlotvalue, PollingTagContainer);
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        // The slot selector is hidden as well, so the whole panel disappears
                        // whenever the source value is not 0 or the slot has no current enum
                        // value.
                        PollingcontrolCodeContainer.Visibility = Visibility.Collapsed;
                        PollingTagContainer.Visibility = Visibility.Collapsed;
                        PollingSlotContainer.Visibility = Visibility.Collapsed;
                    }
                }
            }
            else
            {
                PollingAssignmentGrid.Dispatcher.Invoke(DispatcherPriority.Normal, new PollingSlot_PropertyChangedHandlerDelegate(PollingSlotHandler_PropertyChanged), sender, e);
            }
        }
        /// <summary>
        /// Cleans up any resources being used.
        /// </summary>
        public void Close()
        {
            // Removes the widget from the device; it does not detach the data item handlers.
            Context.Device.RemoveControl(DeviceWidget);
        }

        /// <summary>
        /// Update the label and description as appropriate for the device
        /// </summary>
        /// <param name="culture"></param>
        public void OnCultureChanged(string culture)
        {
        }
        #endregion

        #region Implement IProLinkControl methods

        public IUnityContainer Container { get; set; }
        public IEventAggregator EventAggregator { get; set; }

        public ProLinkControlCollection ControlList
        {
            get; set;
        }
        public void AddControl(ControlDefinition controlDefinition)
        {
            // The new control is created with this control as its container; InsertControl and
            // RemoveControl do nothing.
            DeviceControlFactory.CreateControl(DeviceWidget, this, controlDefinition, this);
        }
        public void InsertControl(ControlDefinition controlDefinition, int Elementindex)
        {
        }
        public void RemoveControl(string name)
        {
        }
        #endregion

        #region Implement IDisposable methods
        
        public void Dispose()
        {
            Dispose(true);
        }
        /// <summary>
        /// Disposes of used resources.
        /// </summary>
        /// <param name="isDisposable"></param>
        protected virtual void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                if (PollingSlotDataItem != null)
                {
                    // Removing a newly built delegate works because delegates with the same target
                    // and method compare equal.
                    PollingSlotDataItem.PropertyChanged -= new PropertyChangedEventHandler(PollingSlotHandler_PropertyChanged);
                    PollingSlotDataItem = null;
                }
                if (PollingSourceDataItem != null)
                {
                    PollingSourceDataItem.PropertyChanged -= new PropertyChangedEventHandler(PollingSourceHandler_PropertyChanged);
                    PollingSourceDataItem = null;
                }
                this.DeviceWidget = null;
                this.Context = null;
                this.Definition = null;
                this._ChildControlDefinition = null;

                if (ControlList != null)
                {
                    ControlList.Dispose();
                    ControlList = null;
                }

                // Detaches the unload handler so a later unload does not call Close on the cleared
                // references.
                this.Unloaded -= new RoutedEventHandler(PollingAssignmentControl_Unloaded);
            }

        }
        #endregion
    }
}
