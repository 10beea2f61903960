/*
 * Wraps one control definition of a device screen as a grid item model, binding it lazily to a
 * bindable data item, plus an optional unit data item, obtained from the widget. Definition must
 * be assigned before Name is read or Update is called. Change notifications from the bound items
 * are re-raised under this model's own property names, so grid bindings see Value, IsHot, Visible,
 * Enabled and Unit change.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace ProLink.Controls
{
    /// <summary>
    /// This class represents a model for a data item to be displayed in a DataGrid.
    /// We don't want to simply place Data Item in the DataGrid because this particular layout had been changed from 
    /// time to time.
    /// </summary>
    public class GridItemModel : INotifyPropertyChanged
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(GridItemModel));
        private ClientNDDADevice _Device;
        /// <summary>
        /// Assigned by the caller after construction; Name and Update dereference it, so it must be
        /// set first.
        /// </summary>
        public ControlDefinition Definition;

        private IDeviceWidget _Widget;
        private IResourceProvider _StringProvider;
        private bool _ButtonEnabled;
        public GridItemModel(IDeviceWidget widget, ClientNDDADevice device, IResourceProvider StringProvider)
        {
            _Widget = widget;
            _Device = device;
            _StringProvider = StringProvider;
        }
        public int Row { get; set; }
        public int Column { get; set; }
        public string Name
        {
            get
            {
                // The label is a resource key resolved through the string provider, so the shown
                // name follows the provider's current strings.
                return _StringProvider.GetString(Definition.Label);
            }
        }
        private DataItem DataItem
        {
            get;
            set;
        }
        private DataItem LabelDataItem
        {
            get;
            set;
        }
        private DataItem UnitDataItem
        {
            get;
            set;
        }
        /// <summary>
        /// Binds the model to its data items on the first call only; once DataItem is set, later
        /// calls return early, though the configuration lookup before that check still runs. Any
        /// exception is logged and swallowed, so the properties keep reporting their unbound
        /// defaults.
        /// </summary>
        public void Update()
        {
            try
            {
                // Button definitions have no data item, so their Value, IsHot and Enabled stay at
                // the unbound defaults.
                if (Definition is ButtonDefinition) return;
                DataItemDefinition dataItemDef = _Device.NDDADeviceConfiguration.GetDataItemTag(Definition.Name);
                if (DataItem != null) return;
                DataItem = _Widget.GetOrCreateBindableDataItem(Definition.Name);
                // Initial visibility and enabled state come from the definition and overwrite the
                // item's current state.
                DataItem.Visible = Definition.Visible;
                DataItem.Enabled = Definition.Enabled;
                DataItem.PropertyChanged += new PropertyChangedEventHandler(DataItem_PropertyChanged);
                // Only definitions whose configuration names a unit element get a unit; otherwise
                // Unit stays null.
                if(dataItemDef.UnitElement != null)
                {              
                    UnitDataItem = _Widget.GetOrCreateBindableDataItem(dataItemDef.UnitElement.Value);
                    UnitDataItem.PropertyChanged += new PropertyChangedEventHandler(UnitDataItem_PropertyChanged);
                    this.Unit = UnitDataItem.Text;
                    OnPropertyChanged("Unit");
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured",ex);
            }
        }
        /// <summary>
        /// Re-raises these four names from the value item unchanged; any other property change on
        /// it is not forwarded.
        /// </summary>
        void DataItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Value":
                    OnPropertyChanged("Value");
                    break;
                case "IsHot":
                    OnPropertyChanged("IsHot");
                    break;
                case "Visible":
                    OnPropertyChanged("Visible");
                    break;
                case "Enabled":
                    OnPropertyChanged("Enabled");
                    break;
            }
        }
        void UnitDataItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ProLink.Core.Client.DataItem dataitem = sender as ProLink.Core.Client.DataItem;
            switch (e.PropertyName)
            {
                case "Value":
                    // Unit is first filled when Update binds the unit item, and refreshed here on
                    // each change.
                    this.Unit = dataitem.Text;
                    OnPropertyChanged("Unit");
                    break;
                // A hot change on the unit item raises IsHot here, but the IsHot getter still
                // reads only the value item.
                case "IsHot":
                    OnPropertyChanged("IsHot");
                    break;
            }
        }
        public ProLink.Core.Client.Enumeration Enumeration
        {
            get
            {
                if (DataItem != null && DataItem is ProLink.Core.Client.EnumDataItem)
                {
                    return (DataItem as ProLink.Core.Client.EnumDataItem).Enumeration;
                }
                return null;
            }
        }
        public object Value
        {
            // Returns the item's display text rather than a raw value, and null before Update has
            // bound an item.
            get
            {
                if (DataItem != null)
                    return DataItem.Text;
                else
                {
                    return null;
                }
            }
            set
            {
                // Null writes and writes made before binding are dropped silently.
                if (value != null && DataItem != null)
                {
                    DataItem.SetUserValue(value);
                }
            }
        }
        public bool IsHot
        {
            get
            {
                return (DataItem != null) && DataItem.IsHot;
            }
            set
            {
                if (DataItem != null) DataItem.IsHot = value;
            }
        }

        public bool Enabled
        {
            get
            {
                return DataItem != null && DataItem.Enabled;
            }
  
            set
            {
                if (DataItem != null) DataItem.Enabled = value;
            }
        }
        /// <summary>
        /// A string rather than a bool so it can bind directly to a WPF Visibility property; Hidden
        /// keeps the cell's layout space, unlike Collapsed.
        /// </summary>
        public string Visible
        {
            get
            {
                if (DataItem != null && DataItem.Visible)
                    return "Visible";
                else
                    return "Hidden";
            }
        }

        /// <summary>
        /// Independent of the data item; it is the only setter here that raises its own change
        /// notification.
        /// </summary>
        public bool ButtonEnabled
        {
            get
            {
                return _ButtonEnabled;
            }
            set
            {
                _ButtonEnabled = value;
                OnPropertyChanged("ButtonEnabled");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Setting Unit raises nothing by itself; both places that write it raise Unit explicitly
        /// afterwards.
        /// </summary>
        public string Unit
        {
            get;
            set;
        }
    }
}
