using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Controls;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for TotalizerAssignmentControl.xaml
    /// </summary>
    public partial class TotalizerAssignmentControl : UserControl, IProLinkControl, IProLinkControlEx, IProLinkContainerControl
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="TotalizerAssignmentControl"/> class.
        /// </summary>
        public TotalizerAssignmentControl()
        {
            InitializeComponent();
            ControlList = new ProLinkControlCollection();
            // Unloading closes the control, which removes the widget from the device, so the
            // control is not reused after it leaves the visual tree.
            Unloaded += TotalizerAssignmentControl_Unloaded;

        }

        /// <summary>
        /// Event raised when the control is unloaded.
        /// </summary>
        /// <param name="sender">The object sending the event.</param>
        /// <param name="e">Event args.</param>
        private void TotalizerAssignmentControl_Unloaded(object sender, RoutedEventArgs e)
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
        /// Gets or sets a value indicating whether this <see cref="TotalizerAssignmentControl"/> is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        public bool Enabled { get; set; }
   
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="TotalizerAssignmentControl"/> is visible.
        /// </summary>
        /// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
        public bool Visible { get; set; }



        /// <summary>
        /// Gets a value indicating whether [hide or show visibility].
        /// </summary>
        /// <value><c>true</c> if [hide or show visibility]; otherwise, <c>false</c>.</value>
        public bool HideorShowVisibility { get; set; }

        /// <summary>
        /// Initializes the TotalizerAssignment controls
        /// </summary>
        public void Initialize()
        {
            ProLink.Core.Client.DataItem DataItem = DeviceWidget.GetOrCreateBindableDataItem(Definition.Name);
            if (DataItem != null)
            {
                // The handler is removed before it is added, so calling Initialize again leaves
                // exactly one subscription.
                DataItem.PropertyChanged -= TotalizerdataItem_PropertyChanged;
                DataItem.PropertyChanged += TotalizerdataItem_PropertyChanged;
            }
        }

        /// <summary>
        /// Method to delegate Totalizerdata item_ property change.
        /// </summary>
        /// <param name="sender">The object which raised the property change.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void TotalizerdataItem_PropertyChanged(object sender, System.EventArgs e)
        {
            // Off the UI thread the call is re-dispatched synchronously with the same arguments
            // and runs this branch again.
            if (this.TotalizerAssignmentGrid.Dispatcher.CheckAccess())
            {
                EnumDataItem dataItem = sender as EnumDataItem;
                if (dataItem != null && dataItem.CurrentEnumDataValue != null)
                {
                    // Reference comparison on boxed values: an equal value in a new box still
                    // reloads the child control.
                    if (dataItem.Value != currentvalue)
                    {
                        // if pv is not blank
                        if (Definition != null)
                        {
                            // A value of 231 leaves the previous flow-rate control in place and
                            // does not record the value as current.
                            if (dataItem.Value.ToString() != "231")
                            {
                                LoadPVTextControl(dataItem); 
                            }
                        }
                    }
                }
            }
            else
            {
                // The delegate type declares PropertyChangedEventArgs, so e must be that type at
                // run time or the invoke fails.
                this.TotalizerAssignmentGrid.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new TotalizerdataItem_PropertyChangedDelegate(TotalizerdataItem_PropertyChanged), sender, e);
            }
        }

        private delegate void TotalizerdataItem_PropertyChangedDelegate(object sender, System.ComponentModel.PropertyChangedEventArgs e);

        object currentvalue;

        /// <summary>
        /// Method to load PV text control.
        /// </summary>
        /// <param name="DataItem">The data item.</param>
        private void LoadPVTextControl(EnumDataItem DataItem)
        {
            // The alternate name of the selected enum entry names the data item that the flow-rate
            // field binds to.
            var name =DataItem.CurrentEnumDataValue.EnumItemDefinition.AlternateName;

            // Added this to Reduce Time to Load Control
            LineTextDefinition def = new LineTextDefinition()
            {
                Name = name,
                Label = "FlowRate",
                Description = this.Definition.Description,
                TypeOf = "LineText",
                Enabled = false
            };
            // The value is recorded before the child is built, so a repeat notification for the
            // same boxed value does not rebuild it.
            currentvalue = DataItem.Value;

            // Each selection builds a new child control and replaces the previous one as the
            // container's content.
            var childControl = DeviceControlFactory.CreateControl(DeviceWidget, null, def, this);

            TotalizerAssignmentContainer.Content = childControl;
        }

        /// <summary>
        /// Method to Close Totalizer Assignment control..
        /// </summary>
        public void Close()
        {
            // Close relies on Context and DeviceWidget still being set; after Dispose clears them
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
        /// Removes the control.
        /// </summary>
        /// <param name="name">The name.</param>
        public void RemoveControl(string name)
        {
        }

        /// <summary>
        /// Supress for IProLink control ex..
        /// </summary>
        /// <param name="controlDefinition">The control definition.</param>
        /// <param name="Elementindex">The elementindex.</param>
        public void InsertControl(ControlDefinition controlDefinition, int Elementindex)
        {
        }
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
                // References are cleared but the data item handler stays attached, so the item
                // keeps this control reachable.
                this.DeviceWidget = null;
                this.Context = null;
                this.Definition = null;
                this.Container = null;
                this.EventAggregator = null;
                if (this.ControlList != null)
                {
                    this.ControlList.Dispose();
                    this.ControlList = null;
                }
                this.Unloaded -= TotalizerAssignmentControl_Unloaded;
            }
        }

        #endregion 

    }
}
