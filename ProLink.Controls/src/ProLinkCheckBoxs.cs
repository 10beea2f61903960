namespace ProLink.Controls
{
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

    /// <summary>
    /// ProLinkCheckBox is a proprietary checkbox control.
    /// </summary>
    public class ProLinkCheckBoxs : CheckBox, IProLinkControl, IDisposable, IProLinkDataControl, IProLinkControlEx, ILocalizable
    {
        /// <summary>
        /// Lets a call from a worker thread be marshalled back into the same method on the UI
        /// thread.
        /// </summary>
        private delegate void SetDataItemCheckedDelegate(bool value);

        private delegate void SetDataItemEnabledDelegate(bool value);

        public bool _Enabled;

        public bool _Visible;

        /// <summary>
        /// Gets or sets the UI factory.
        /// </summary>
        /// <value>The UI factory.</value>
        public IUnityContainer Container
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the event aggregator.
        /// </summary>
        /// <value>The event aggregator.</value>
        public IEventAggregator EventAggregator
        {
            get;
            set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProLinkCheckBoxs"/> class.
        /// </summary>
        public ProLinkCheckBoxs()
        {
            // Both handlers push user edits into the data item; SetDataItemChecked also raises
            // these events when it changes IsChecked.
            this.Checked += ProLinkCheckBox_Checked;
            this.Unchecked += ProLinkCheckBox_Unchecked;
        }

        /// <summary>
        /// Handles the Unchecked event of the ProLinkCheckBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        void ProLinkCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            OnDataChanged();
        }

        /// <summary>
        /// Handles the Checked event of the ProLinkCheckBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        void ProLinkCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            OnDataChanged();
        }

        /// <summary>
        /// Gets or sets HideorShowVisibility.
        /// </summary>
        /// <value>HideorShowVisibility.</value>
        public bool HideorShowVisibility
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the data item.
        /// </summary>
        /// <value>The data item.</value>
        public DataItem DataItem
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the control definition which is a <see cref="ControlDefinition"/> instance.
        /// </summary>
        /// <value>The definition.</value>
        public ControlDefinition Definition
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the device widget.
        /// </summary>
        /// <value>The device widget.</value>
        public IDeviceWidget DeviceWidget
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        /// <value>The context.</value>
        public IDeviceContext Context
        {
            get;
            set;
        }

        #region IControlDefinition

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ProLink.Controls.ProLinkCheckBoxs"/> is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        public bool Enabled
        {
            get
            {
                return this._Enabled;
            }

            set
            {
                this._Enabled = value;
                this.Dispatcher.Invoke(() =>
                {
                    this.IsEnabled = value;
                });
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ProLink.Controls.ProLinkCheckBoxs"/> is visible.
        /// </summary>
        /// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
        public bool Visible
        {
            get
            {
                return this._Visible;
            }

            set
            {
                this._Visible = value;
                this.Dispatcher.Invoke(() =>
                    {
                        this.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                    });
            }
        }

        /// <summary>
        /// Gets or sets the default value.
        /// </summary>
        /// <value>The default value.</value>
        public bool DefaultValue
        {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize()
        {
            // Force the data item to get or create from the device.
            this.DataItem = this.DeviceWidget.GetOrCreateBindableDataItem(this.Definition.DataItem);
            // The data item becomes the DataContext so bindings in the style read it and
            // OnDataChanged can find it.
            this.DataContext = this.DataItem;

            this.Content = this.Context.ResourceProvider.GetString(this.Definition.Label);

            this.DataItem.PropertyChanged += this.DataItem_PropertyChanged;

            // Only a hidden definition is applied; otherwise the Visible property is never set,
            // and it keeps its default of false even though the control shows.
            if (!this.Definition.Visible)
            {
                this.Visible = this.Definition.Visible;
            }

            // The box is disabled only when an IncludeIf expression exists and the feature set
            // does not match it.
            if (!string.IsNullOrWhiteSpace(Definition.IncludeIf) && !Context.Device.IsFeatureSetMatch(Definition.IncludeIf))
            {
                Enabled = false;
            }

            // This handler is removed in Dispose.
            this.Context.ResourceProvider.LanguageChanged += this.ResourceProvider_LanguageChanged;
        }

        private void ResourceProvider_LanguageChanged(string culture)
        {
            this.Content = this.Context.ResourceProvider.GetString(this.Definition.Label);
        }

        /// <summary>
        /// Handles the <see cref="PropertyChanged"/> event of the <see cref="DataItem"/>.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void DataItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Device values are mirrored into Checked only; IsChecked is not touched here, so the
            // UI follows only through bindings on Checked.
            if (e.PropertyName == "Value")
            {
                if (this.DataItem.Value != null)
                {
                    // Values are converted with Convert.ToBoolean, so a string other than "True"
                    // or "False" throws here.
                    this.DataItem.Checked = Convert.ToBoolean(this.DataItem.Value);
                }
            }
        }

        /// <summary>
        /// Sets the data item checked. 
        /// </summary>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public void SetDataItemChecked(bool value)
        {
            // Updates the control and both data item fields in one UI-thread step; from other
            // threads it calls itself again through the dispatcher and waits.
            if (this.Dispatcher.CheckAccess())
            {
                // Setting IsChecked raises Checked or Unchecked, which runs OnDataChanged and
                // marks the item hot before Checked and Value are written below.
                this.IsChecked = value;
                this.DataItem.Checked = value;
                this.DataItem.Value = value;
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new SetDataItemCheckedDelegate(this.SetDataItemChecked), value);
            }
        }

        /// <summary>
        /// Sets the data item enabled.
        /// </summary>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public void SetDataItemEnabled(bool value)
        {
            if (this.Dispatcher.CheckAccess())
            {
                this.Enabled = value;
                this.DataItem.Enabled = value;
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new SetDataItemEnabledDelegate(this.SetDataItemEnabled), value);
            }
        }

        /// <summary>
        /// Handles the UI value change event.
        /// </summary>
        private void OnDataChanged()
        {
            // Reads the item from the DataContext, so a control whose DataContext was replaced
            // stops writing back.
            DataItem item = this.DataContext as DataItem;
            if (item != null)
            {
                // IsChecked.Value assumes two-state use; a third, indeterminate state would throw
                // here.
                item.UserValue = this.IsChecked.Value;
                item.Checked = this.IsChecked.Value;
                // Marks the item as edited by the user; the converter shows hot items unformatted.
                item.IsHot = true;
            }
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public void Close()
        {
            this.Context.Device.RemoveControl(this.DeviceWidget);
        }

        /// <summary>
        /// Called when culture changed.
        /// </summary>
        /// <param name="culture">The changed culture.</param>
        public void OnCultureChanged(string culture)
        {
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                // The DataItem.PropertyChanged handler stays attached, so the data item keeps this
                // control alive.
                DeviceWidget = null;
                if (this.Context != null)
                {
                    this.Context.ResourceProvider.LanguageChanged -= this.ResourceProvider_LanguageChanged;
                }

                Context = null;
                Definition = null;
                Container = null;
                EventAggregator = null;
                this.Checked -= this.ProLinkCheckBox_Checked;
                this.Unchecked -= this.ProLinkCheckBox_Unchecked;
            }
        }
    }
}
