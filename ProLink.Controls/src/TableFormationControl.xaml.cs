/*
 * Widget control showing a grid with one row of fixed values, with column headers and a note text
 * localized through the device's resource provider. Initialize runs the base setup, applies the
 * labels, then binds a list holding a single TableItem. When the table is loaded, its visibility
 * comes from the defaults of a newly created TableControlDefinition.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Util;
using System;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for TableFormationControl.xaml
    /// </summary>
    public partial class TableFormationControl : ProLinkWidgetControl
    {
        public ClientNDDADevice Device {get;set;}
        public bool _Visible;
        public string VersionDetails = string.Empty;
        public TableFormationControl()
        {
            InitializeComponent();
        }

        #region ILocalizable Support
        public bool Visible
        {
            get { return _Visible; }
            set
            {
                // Dispatcher.Invoke blocks the caller until the UI thread has stored the flag;
                // false collapses the control.
                Dispatcher.Invoke(new Action(() => { _Visible = value; this.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }));
            }
        }
        #endregion

        public override void Initialize()
        {
            base.Initialize();
            // ApplyLabels dereferences the device's ResourceProvider, so Context.Device must be
            // set before Initialize.
            ApplyLabels(Context.Device);

            List<TableItem> items = new List<TableItem>();
            // The property names match the resource keys used for the headers in ApplyLabels; for
            // example, ECP_800 holds "3.52".
            items.Add(new TableItem { ECP_800 = "3.52", SA_2400 = "3.12", SD_2400 = "2.12", SP_2400 = "1.32", SAIC_1700 = "6.00", SA_3500 = "8.00", FF_2700 = "6.00", PA_2700 = "3.20", C_5700 = "ALL" });
            dataGrid.ItemsSource = items;
        }
        void ApplyLabels(ClientNDDADevice _device)
        {
            NoteStatictext.Text = _device.ResourceProvider.GetString("FieldBaseLineFirmwareVersion_label");
            Device_1.Header = _device.ResourceProvider.GetString("ECP_800");
            Device_2.Header = _device.ResourceProvider.GetString("SA_2400");
            Device_3.Header = _device.ResourceProvider.GetString("SD_2400");
            Device_4.Header = _device.ResourceProvider.GetString("SP_2400");
            Device_5.Header = _device.ResourceProvider.GetString("SAIC_1700");
            Device_6.Header = _device.ResourceProvider.GetString("SA_3500");
            Device_7.Header = _device.ResourceProvider.GetString("FF_2700");
            Device_8.Header = _device.ResourceProvider.GetString("PA_2700");
            Device_9.Header = _device.ResourceProvider.GetString("C_5700");
        }

        private void TableLayout_Loaded(object sender, RoutedEventArgs e)
        {
            // The definition is newly constructed rather than taken from the control, so the
            // branch depends only on TableControlDefinition's defaults.
            TableControlDefinition TableDefinition = new TableControlDefinition();
            if (!TableDefinition.Visible)
            {
                // Hidden keeps layout space, sized by the definition's width.
                TableLayout.Visibility = Visibility.Hidden;
                TableLayout.Width = (double)TableDefinition.Width;
            }
            else
            {
                TableLayout.Visibility = Visibility.Visible;
            }
        }
    }
    /// <summary>
    /// Row type for the grid; each string property holds the value for one column.
    /// </summary>
    public class TableItem 
    {
        public string ECP_800 { get; set; }
        public String SA_2400 { get; set; }
        public String SD_2400 { get; set; }
        public String SP_2400 { get; set; }
        public String SAIC_1700 { get; set; }
        public String SA_3500 { get; set; }
        public String FF_2700 { get; set; }
        public String PA_2700 { get; set; }
        public String C_5700 { get; set; }

    }
}
