/*
 * Builds a two-column table of radio-button rows, one row per member of the enumeration linked to
 * this control's data item definition, and binds it to the list view. Initialize reads the
 * device's current integer value for the definition and resolves the enumeration through
 * GetEnumDataItem. It then marks as checked the row whose enumeration value equals that reading. A
 * member gets a row only when the control's definition also holds a row definition element of the
 * same name.
 */
using System;
using System.Data;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using ProLink.Core.Client;
using ProLink.Core;
using ProLink.Core.Configuration;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for ProlinkDataTable.xaml
    /// </summary>
    public partial class ProlinkDataTable : ProLinkDataControl
    {

        /// <summary>
        /// Hold the localized label and radio group name of the row most recently added by
        /// Initialize, so after the loop they reflect the last matching row.
        /// </summary>
        private String _equationHeader = String.Empty;
        private String _groupName = string.Empty;


        public string EquationHeader
        {
            get { return _equationHeader; }
            set { _equationHeader = value; }
        }

        public string GroupName
        {
            get { return _groupName; }
            set { _groupName = value; }
        }

        private bool _isChecked;
        public bool isChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; }
        }

        private string _imagesource;
        public string imageSource
        {
            get { return _imagesource; }
            set { _imagesource = value; }
        }

        /// <summary>
        /// Reassigned for each enumeration member during Initialize, so afterwards it holds the
        /// lookup result for the last member, which is null when that member has no row definition.
        /// </summary>
        public static readonly DependencyProperty DataTableRowDefinitionProperty = DependencyProperty.Register("DataTableRowDefinition", typeof(DataTableRowDefinition), typeof(ProlinkDataTable), new UIPropertyMetadata());
        public DataTableRowDefinition DataTableRowDefinition
        {
            get
            {
                return (DataTableRowDefinition)GetValue(DataTableRowDefinitionProperty);
            }
            set
            {
                SetValue(DataTableRowDefinitionProperty, value);
            }
        }

         
        public System.Windows.Controls.RadioButton button = new RadioButton();
        /// <summary>
        /// Enumeration resolved by GetEnumDataItem during Initialize; it stays null when any link
        /// in that lookup is missing.
        /// </summary>
        EnumerationDefinition EnumdataItem;
        public DataTable table = new DataTable();
         

        public ProlinkDataTable()
        {
            InitializeComponent();
        }
        public override void Initialize()
        {
            base.Initialize();
            // Without a data item there is nothing to subscribe to, so the table and list view are
            // left untouched.
            if (DataItem == null) { return; }

            // A fresh table on each call keeps rows from an earlier Initialize from accumulating.
            table = new DataTable();
            table.Columns.Add("EquationLabel");
            table.Columns.Add("IsChecked", typeof(bool));
            DataItem.PropertyChanged += DataItem_PropertyChanged;

            // Current device reading compared against each member's value below; e.g. a reading of
            // 2 with members valued 1 and 2 yields rows (first label, false) and (second label,
            // true).
            int val = DeviceWidget.Device.ReadValue<int>(Definition.Name);
            EnumdataItem = GetEnumDataItem();
            if (EnumdataItem != null)
            {
                foreach (IConfigurationElement child in EnumdataItem.Children)
                {
                    EnumItemDefinition item = (EnumItemDefinition)child;
                    // Members without a row definition of the same name are skipped and produce no
                    // row.
                    DataTableRowDefinition = Definition.GetElement(item.Name) as DataTableRowDefinition;
                    if (DataTableRowDefinition != null)
                    {
                        this.EquationHeader = DeviceWidget.ResourceProvider.GetString(DataTableRowDefinition.Label);
                        // This local button hides the public field of the same name and is never
                        // added to the visual tree. The checked state set below reaches the radio
                        // buttons in the list through the row's IsChecked column.
                        RadioButton button = new RadioButton();
                        button.GroupName = DataTableRowDefinition.GroupName;
                        GroupName = DataTableRowDefinition.GroupName;
                        int entityValue = EnumdataItem.GetItemValue(item.Name);
                        if (val == entityValue)
                        {
                            button.IsChecked = true;
                        }
                        else
                        {
                            button.IsChecked = false;
                        }
                        // The row holds the localized label ("EquationLabel") and the checked
                        // state ("IsChecked"), which the XAML cell template binds to.
                        table.Rows.Add(this.EquationHeader, button.IsChecked);
                    }
                }

                // Bound only when the enumeration was found; otherwise the list view keeps
                // whatever source it had.
                DataTableListView.ItemsSource = table.DefaultView;
            }
        }
        void DataItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Follows the definition name to its data item definition, then to that definition's
        /// "Enum" property, then to the enumeration named by the property's value in the device
        /// configuration, returning null as soon as any step is absent.
        /// </summary>
        EnumerationDefinition GetEnumDataItem()
        {
            if (Definition != null)
            {
                DataItemDefinition itemDefinitin = DeviceWidget.Device.GetDataItemDefinition(Definition.Name);

                if (itemDefinitin != null && itemDefinitin.ContainsElement("Enum"))
                {
                    PropertyDefinition property = itemDefinitin.GetElement("Enum") as PropertyDefinition;
                    if (property != null)
                    {
                        EnumerationDefinition enumerationDef = (DeviceWidget.Device as Device).NDDADeviceConfiguration.GetEnumeration(property.Value);
                        if (enumerationDef != null)
                        {
                            return enumerationDef;
                        }
                    }
                }
            }
            return null;
        }
    }
}
