/*
 * Holds the state shared by data items: the definition, the owning device, the device and user
 * copies of the value, and UI flags that raise PropertyChanged when set. Value writes pass through
 * the virtual SetValue so derived items can add notifications, while DeviceValue reads and writes
 * the field directly with no event. IsHot drives Status, so a hot item shows an Edit status.
 * Dispose releases the device, the resource provider and the definition.
 */
using System;
using System.ComponentModel;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Util;
using NLog;
using ProLink.Core.Client;

namespace ProLink.Core.Client
{
    public abstract class DataItemBase : IDisposable, INotifyPropertyChanged
    {

        #region Fields
        protected ClientNDDADevice _Device;
        protected IResourceProvider _ResourceProvider { get; set; }
        /// <summary>
        /// IsHot, computed in DataItem, records whether these two values differ.
        /// </summary>
        protected object _DeviceValue;
        protected object _UserValue;
        protected bool _IsChecked = false;
        private bool special = false;
        protected bool _isHot = false;
        /// <summary>
        /// Starts false; DataItem.SetValue toggles it around its notifications, and the Text setter
        /// checks it.
        /// </summary>
        protected bool _TextChangeNotify = false;
        private bool _isHighlight = false;
        #endregion

        #region Fields

        private readonly Logger log = LogManager.GetCurrentClassLogger();

        #endregion

        #region Events

        public event DataItemValueChangedEventDelegate UserChangedDataItem;

        public event DataItemValueChangedEventDelegate DeviceValueChanged;

        private IOStatus _Status = IOStatus.Good;

        protected bool _IsVisible = true;
        protected bool _ShowHideVisibility = true;
        protected bool _IsEnabled = true;

        #endregion

        #region Constructors

        protected DataItemBase(DataItemDefinition dataItemDefinition, ClientNDDADevice device, IResourceProvider stringProvider)
        {
            Definition = dataItemDefinition;
            _Device = device;
            _ResourceProvider = stringProvider;
        }

     
        /// <summary>
        /// Both raisers pass this as the sender, whatever sender argument they receive.
        /// </summary>
        protected void OnDeviceValueChanged(object sender, DataItemEventArgs e)
        {
            if (DeviceValueChanged != null)
            {
                DeviceValueChanged(this, e);
            }
        }

        protected void OnUserValueChanged(object sender, DataItemEventArgs e)
        {
            if (UserChangedDataItem != null)
            {
                UserChangedDataItem(this, e);
            }
        }

        #endregion

        #region Properties

        public DataItemDefinition Definition { get; protected set; }

        public bool IsDeviceItem
        {
            get
            {
                if (Definition == null)
                {
                    return false;
                }
                // Because && binds tighter than ||, this reads as "Device, or neither Application
                // nor Screen". A null or unknown Source therefore counts as a device item; only
                // Application and Screen are excluded.
                if (Definition.Source == "Device" || Definition.Source != "Application" && Definition.Source != "Screen")
                {
                    return true;
                }
                return false;

            }
        }

        /// <summary>
        /// Direct access to the stored device value: it raises no event and does not affect IsHot.
        /// </summary>
        public object DeviceValue
        {
            get
            {
                return _DeviceValue;
            }
            set
            {
                _DeviceValue = value;
            }
        }

        /// <summary>
        /// Assignment is routed through the virtual SetValue. If that throws, the error is logged
        /// and the user value is set to null instead of the exception propagating.
        /// </summary>
        public object Value
        {
            get { return _UserValue; }
            set 
            {
                try
                {
                    SetValue(value);
                }
                catch(Exception ex)
                {
                    log.Error("Terminal Image Could not found",ex);
                    _UserValue = null;
                }
            }
        }

        public bool Checked
        {
            get { return _IsChecked; }
            set
            {
                _IsChecked = value;
                OnPropertyChanged("Checked");
            }
        }

        public IOStatus Status
        {
            get { return _Status; }
            set
            {
                _Status = value;
                OnPropertyChanged("Status");
            }
        }

        public bool Special
        {
            get { return special; }
            set
            {
                special = value;
                OnPropertyChanged("Special");
            }
        }

        /// <summary>
        /// Also overwrites Status, with true giving Edit and false giving Good, replacing any
        /// status set earlier.
        /// </summary>
        public bool IsHot
        {
            get { return _isHot; }
            set
            {
                _isHot = value;
                OnPropertyChanged("IsHot");
                if (value == true)
                {
                    Status = IOStatus.Edit;
                }
                else
                {
                    Status = IOStatus.Good;
                }
            }
        }


        public bool Visible
        {
            get { return _IsVisible; }
            set
            {
                _IsVisible = value;
                OnPropertyChanged("Visible");
            }
        }

        public bool ShowHideVisibility
        {
            get { return _ShowHideVisibility; }
            set
            {
                _ShowHideVisibility = value;
                OnPropertyChanged("ShowHideVisibility");
            }
        }

        public bool Enabled
        {
            get { return _IsEnabled; }
            set
            {
                _IsEnabled = value;
                OnPropertyChanged("Enabled");
            }
        }


        /// <summary>
        /// Exceptions thrown by PropertyChanged handlers are logged here and do not reach the
        /// setter that raised them.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            try
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            catch (Exception ex)
            {
                log.Error("Property changed", ex);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region String Properties Responsible for UI on Alarm and Calibration

        /// <summary>
        /// Name of the Data Item
        /// </summary>
        public string Name
        {
            // Forwards to the definition, so renaming an item also renames its definition. After
            // Dispose the definition is null and this throws.
            get { return Definition.Name; }
            set { Definition.Name = value; }
        }

        #endregion

        private string _label = string.Empty;

        /// <summary>
        /// Builds one read Item, named after it, for each GroupItemDefinition child of the
        /// definition's RelatedItems group. A missing element, a non-group element or a group
        /// without children gives an empty collection, and children of other types are skipped.
        /// </summary>
        public virtual ItemCollection GetRelatedDataItems()
        {
            var items = new ItemCollection();
            if (!Definition.ContainsElement("RelatedItems"))
                return items;
            var group = Definition.GetElement("RelatedItems") as GroupDefinition;
            if (group == null || group.Children == null)
                return items;
            foreach (GroupItemDefinition gr in group.Children.OfType<GroupItemDefinition>())
            {
                var item = new Item();
                item.Name = gr.Name;
                items.Add(item);
            }
            return items;
        }

        public virtual void UpdateRelatedItem(ItemValueResult itemValueResult) { }

        /// <summary>
        /// Stores the value with no notifications; DataItem overrides this to raise them.
        /// </summary>
        public virtual void SetValue(object value)
        {
            _UserValue = value;
        }

        public bool IsHighlight
        {
            get { return _isHighlight; }
            set
            {
                _isHighlight = value;
                OnPropertyChanged("IsHighlight");
            }
        }

        public string Label
        {
            get { return _label; }
            set { _label = value; OnPropertyChanged("Label"); }
        }

        public bool IsDataItemName
        {
            get { return Definition.IsDataItemName; }
            set { Definition.IsDataItemName = value; }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// After this, Name, IsDataItemName and the definition-based methods can no longer be used,
        /// because Definition is null.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {

                UserChangedDataItem -= OnUserValueChanged;
                DeviceValueChanged -= OnDeviceValueChanged;

                _ResourceProvider = null;
                _Device = null;
                if (Definition != null)
                {
                    Definition.Dispose();
                    Definition = null;
                }
            }
        }

        #endregion
    }
}
