/*
 * Adapts up to three device DataItems into one bindable object: a value item, a unit item and a
 * label item. Each setter subscribes to its item's PropertyChanged. A Value change on the value
 * item is re-raised as a Text notification, while Value changes on the unit and label items copy
 * their Text into Unit and Label, which raise their own notifications. The Unit and Label setters
 * detach from the previous item before attaching to the new one. Notifications go out through
 * OnPropertyChanged to handlers registered via the custom add/remove accessors of PropertyChanged.
 */
using System;
using System.Windows.Media;
using System.ComponentModel;
using ProLink.Core.Client;
using NLog;

namespace ProLink.Controls
{
    public class ProLinkDataItem: INotifyPropertyChanged
    {
        public ProLinkDataItem()
        {
            // All three start null; assigning null through the setters subscribes to nothing.
            this.UnitDataItem = null;
            this.DataItem = null;
            this.LabelDataItem = null;
        }

        private readonly Logger log = LogManager.GetCurrentClassLogger();

        private DataItem _DataItem;

        public DataItem DataItem
        {
            get
            {
                return this._DataItem;
            }

            set
            {
                _DataItem = value;
                if (_DataItem != null)
                {
                    // The subscription is the only link to the item; nothing here reads its value.
                    _DataItem.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_DataItem_PropertyChanged);
                }
            }
        }

        void _DataItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value")
            {
                // Re-raised under the name Text, so bindings to Text on this object refresh when
                // the underlying value changes.
                OnPropertyChanged("Text"); 
            }
        }

        public DataItem _UnitDataItem;

        public DataItem UnitDataItem
        {
            get
            {
                return this._UnitDataItem;
            }

            set
            {
                if (_UnitDataItem != null)
                {
                    // Detaching from the old item first stops a replaced unit item from still
                    // writing Unit. A failure here is logged, and the new item is assigned anyway.
                    try
                    {
                        _UnitDataItem.PropertyChanged -= _UnitDataItem_PropertyChanged;

                    }
                    catch (Exception e)
                    {
                        log.Error("Exception Captured", e);
                    }
                }
                _UnitDataItem = value;
                if (_UnitDataItem != null)
                {
                    _UnitDataItem.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_UnitDataItem_PropertyChanged);
                    // Unit is seeded from the new item only when that item already has a value;
                    // otherwise Unit keeps its previous text until the first Value change.
                    if (_UnitDataItem.Value != null)
                    {
                        this.Unit = _UnitDataItem.Text;
                    }
                }
            }
        }

        void _UnitDataItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value")
            {
                DataItem item = sender as DataItem;
                if (item != null)
                {
                    this.Unit = item.Text;
                }
            }
        }

        private DataItem _LabelDataItem;

        void _LabelDataItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value")
            {
                DataItem item = sender as DataItem;
                if (item != null)
                {
                    this.Label = item.Text;
                }
            }
        }

        public DataItem LabelDataItem
        {
            get
            {
                return this._LabelDataItem;
            }

            set
            {
                if (_LabelDataItem != null)
                {
                    try
                    {
                        _LabelDataItem.PropertyChanged -= _LabelDataItem_PropertyChanged;
                    }
                    catch (Exception e)
                    {
                        log.Error("Exception Captured", e);
                    }
                }
                _LabelDataItem = value;
                if (_LabelDataItem != null)
                {
                    // Unlike UnitDataItem, no initial copy is made, so Label changes only on the
                    // label item's next Value change.
                    _LabelDataItem.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_LabelDataItem_PropertyChanged);
                }
            }
        }

        private string _Label;

        public string Label
        {
            get
            {
                return this._Label;
            }

            set
            {
                _Label = value;
                OnPropertyChanged("Label");
            }
        }

        private string _Unit;

        public string Unit
        {
            get
            {
                return this._Unit;
            }

            set
            {
                _Unit = value;
                OnPropertyChanged("Unit");
            }
        }

        private bool _Checked;

        public bool Checked
        {
            get
            {
                return this._Checked;
            }

            set
            {
                _Checked = value;
                OnPropertyChanged("Checked");
            }
        }

        private Brush _background;

        public Brush background
        {
            get
            {
                return this._background;
            }

            set
            {
                _background = value;
                OnPropertyChanged("background");
            }
        }

        /// <summary>
        /// Backing event for PropertyChanged; because it is protected, derived classes can inspect
        /// or raise it directly.
        /// </summary>
        protected event PropertyChangedEventHandler _PropertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _PropertyChanged += value;
            }

            remove
            {
                _PropertyChanged -= value;
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // The null check skips the call when nothing is subscribed; the raised event carries
            // this object as its sender.
            if (_PropertyChanged != null)
            {
                _PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
