/*
 * Binds a device data item to the control's display, adding a unit and label item when the
 * definitions name them, and detaches the widget from its device on close or unload.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for ProLinkDigitalControl.xaml
    /// </summary>
    public partial class ProLinkDigitalControl: ProLinkDataControl
    {
        public ProLinkDigitalControl()
        {
            InitializeComponent();

            // Unloading runs Close, so the widget leaves the device when its window closes.
            Unloaded += ProLinkDigitalControl_Unloaded;
        }

       /* Listener that will get called when you close widget window*/
        void ProLinkDigitalControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Close();
        }

        public override void Close()
        {
            Context.Device.RemoveControl(DeviceWidget);
            base.Close();
        }

        private void Guage_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var guage = sender as CircularGauge;
            if (guage != null)
            {
                var context = guage.DataContext;

            }
        }

        public override void Initialize()
        {
            // If no data item results, Initialize stops before text, unit, label and DataContext
            // are set.
            SetDataItem(Definition.DataItem);

            if (DataItem == null)
                return;


            UpdateText();
            if (Definition != null)
            {
                // The unit comes from the data item's own definition, while the label comes from
                // this control's definition.
                if (!String.IsNullOrWhiteSpace(DataItem.Definition.Unit))
                    SetUnitDataItem(DataItem.Definition.Unit);

                if (!string.IsNullOrWhiteSpace(Definition.LabelItem))
                    SetLabelDataItem(Definition.LabelItem);
            }
            DataContext = this;
        }
        protected override void Dispose(bool disposable)
        {
            if (disposable)
            {
                // Detaching on dispose stops a later Unloaded from calling Close again.
                Unloaded -= ProLinkDigitalControl_Unloaded;
            }
            
            base.Dispose(disposable);
        }
    }

}
