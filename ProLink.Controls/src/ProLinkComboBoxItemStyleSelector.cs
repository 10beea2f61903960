/*
 * Chooses one item style for a combo box from the state of a single enum data item, and recolors
 * the combo box background along the way. A data item that is not hot gets the "DefaultItemStyle"
 * resource; a hot one gets "ComboBoxItemStyle". For the item named "SensorModelType", a
 * "LookSensor" value paints the box red in both cases; otherwise the box is transparent when not
 * hot and yellow when hot. DataItem and Combo must be set before WPF calls SelectStyle.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ProLink.Controls
{
    public class ProLinkComboBoxItemStyleSelector : StyleSelector
    {
        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        public Style DefaultStyle { get; set; }

        Style CurrentDeviceItemStyle { get; set; }

        public ProLink.Core.Client.EnumDataItem DataItem
        {
            get;
            set;
        }

        public System.Windows.Controls.ComboBox Combo
        {
            get;
            set;
        }

        /// <summary>
        /// The item and container arguments are ignored, so every item in the list gets the same
        /// style. Null DataItem, Name or Value yields null, leaving WPF's default container style.
        /// </summary>
        public override Style SelectStyle(object item, System.Windows.DependencyObject container)
        {
            try
            {
                if (DataItem != null && DataItem.Name != null && DataItem.Value != null)
                {
                
                    if (!DataItem.IsHot)
                    {
                        if (DataItem.Name == "SensorModelType")
                        {
                            if (DataItem.Value.ToString() == "LookSensor")
                            {
                                Combo.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(245, 54, 47));
                            }
                            else
                            {
                                Combo.Background = System.Windows.Media.Brushes.Transparent;
                            }
                        }
                        // FindResource searches upward from Combo and throws if the key is
                        // missing; the catch below then logs the error and returns null.
                        DefaultStyle = Combo.FindResource("DefaultItemStyle") as Style;
                        return DefaultStyle;
                    }
                    else
                    {
                        if (DataItem.Name == "SensorModelType")
                        {
                            if (DataItem.Value.ToString() == "LookSensor")
                            {
                                Combo.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(245, 54, 47));
                            }
                            else
                            {
                                Combo.Background = System.Windows.Media.Brushes.Yellow;
                            }
                        }
                        CurrentDeviceItemStyle = Combo.FindResource("ComboBoxItemStyle") as Style;
                        return CurrentDeviceItemStyle;
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured in Select Style", ex);
            }

            return null;
        }
    }
}
