/*
 * A modal dialog that edits three search settings in ProLinkSettings.Search: word highlighting,
 * the highlight color and the result scope. _controlNames lists the setting keys, and GetControl
 * maps each key to its control. SetSearchOptions uses this mapping to load labels and values, and
 * SaveSearchOptions uses it to write the values back. The caller must set _stringProvider and call
 * SetSearchOptions before showing the dialog. Settings change only when OK is pressed.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CustomWPFColorPicker;
using NLog;
using ProLink.Core;
using ProLink.StringProvider;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for SearchOptions_Search.xaml
    /// </summary>
    public partial class SearchOptions_Search : Window
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// The order matters: SetSearchOptions handles these keys in turn, so an exception on the
        /// color stops the loop before the scope radio buttons are set.
        /// </summary>
        string[] _controlNames = { "HighlightTheWords", "HighlightColor", "SearchType" };

        public ResourceProvider _stringProvider;
            
        public SearchOptions_Search()
        {
            InitializeComponent();
            // FindResource throws when the key is missing, so the icon lookup is guarded. The
            // window then keeps its default icon and the failure is logged.
            try
            {
                this.Icon = Application.Current.FindResource("ApplicationIcon") as ImageSource;
            }
            catch (Exception E)
            {
                log.Error("Exception Captured", E);
                return;
            }
        }

        /// <summary>
        /// Dereferences _stringProvider without a null check. It is called from inside
        /// SetSearchOptions' try block, so a missing provider is logged there instead of escaping.
        /// </summary>
        private void ApplyLabels()
        {
            btnOk.Content = _stringProvider.GetString("ok");
            btnCancel.Content = _stringProvider.GetString("Cancel");

            chkSearch_opt3.Content = _stringProvider.GetString("HighlightWords");
            lblHighlightColor.Content = _stringProvider.GetString("HighlightColor");
            GrpBoxSearch.Header=_stringProvider.GetString("Search");
            GrpBoxSearchPane.Header = _stringProvider.GetString("InstantSearchPane");
            lblSearchInfo.Content = _stringProvider.GetString("ShowResultsFrom");

            rbtnOption1.Content = _stringProvider.GetString("DeviceRecentFocus");
            rbtnOption2.Content = _stringProvider.GetString("AllConnectedDevice");

            Title = _stringProvider.GetString("AdvancedSearchOptions");
        }

        /// <summary>
        /// Looks up each control by its own Name within Layout. Unknown keys return null and are
        /// skipped by both callers. "SearchType" maps only to rbtnOption2, because its checked
        /// state alone decides the scope.
        /// </summary>
        public Control GetControl(string ItemName)
        {
            object control = null;

            if (ItemName == "HighlightTheWords")
                control = Layout.FindName(chkSearch_opt3.Name);
            if (ItemName == "HighlightColor")
                control = Layout.FindName(color.Name);
            if (ItemName == "SearchType")
                control = Layout.FindName(rbtnOption2.Name);


            return control as Control;

        }

        /// <summary>
        /// OK saves, then closes. Cancel closes without saving, leaving the settings untouched.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            SaveSearchOptions();
            this.Close();
        }

        public void SaveSearchOptions()
        {
            foreach (string ControlName in _controlNames)
            {
                Control itemControl = GetControl(ControlName);
                if (itemControl != null)
                {
                    if (itemControl is CheckBox)
                    {
                        ProLinkSettings.Search.HighlightTheWords = Convert.ToBoolean((itemControl as CheckBox).IsChecked);
                    }
                    else if (itemControl is RadioButton)
                    {
                         // Convert.ToInt32 turns true into 1, and false or an unset state into 0.
                         // So a checked "all connected devices" button stores "1" and anything
                         // else stores "0", which matches the values SearchControl compares
                         // against.
                         ProLinkSettings.Search.SearchType = Convert.ToInt32((itemControl as RadioButton).IsChecked).ToString();
                    }
                    else if (itemControl is ColorPickerControlView)
                    {
                        // Color.ToString gives the "#AARRGGBB" form, which BrushConverter parses
                        // back in SetSearchOptions.
                        ProLinkSettings.Search.HighlightColor = (itemControl as ColorPickerControlView).CurrentColor.Color.ToString();
                    }

                }
            }
        }

        public void SetSearchOptions()
        {
            try
            {
                ApplyLabels();

                foreach (string name in _controlNames)
                {
                    var controlType = GetControl(name);
                    var localValue = string.Empty;

                    if (controlType != null && name != null)
                    {
                        if (controlType is CheckBox)
                        {
                            var chkItem = controlType as CheckBox;
                            // The saved flag is applied only when the checkbox is not in its
                            // indeterminate state.
                            if (chkItem.IsChecked.HasValue)
                            {
                                localValue = ProLinkSettings.Search.HighlightTheWords.ToString();
                                if (localValue.Length > 0)
                                {
                                    chkItem.IsChecked = Convert.ToBoolean(localValue);
                                }
                            }
                        }

                        else if (controlType is RadioButton)
                        {
                            var rbtnItem = controlType as RadioButton;
                            if (rbtnItem.IsChecked.HasValue)
                            {
                                localValue = ProLinkSettings.Search.SearchType;

                                // Both radio buttons are set explicitly, so the dialog reflects
                                // the stored scope whatever the buttons were set to in XAML. "1"
                                // selects all connected devices, and any other value selects the
                                // recently focused device.
                                if (localValue == "1")
                                {
                                    rbtnOption1.IsChecked = false;
                                    rbtnItem.IsChecked = true;
                                }
                                else
                                {
                                    rbtnOption1.IsChecked = true;
                                    rbtnItem.IsChecked = false;
                                }
                            }
                        }

                        else if (controlType is ColorPickerControlView)
                        {
                            // If the stored color string cannot be parsed, ConvertFromString
                            // throws. The catch below logs the error and abandons the remaining
                            // controls.
                            var SolidColorBrush = new BrushConverter();
                            localValue = ProLinkSettings.Search.HighlightColor;
                            color.CurrentColor = SolidColorBrush.ConvertFromString(localValue) as SolidColorBrush;
                        }
                    }
                }

            }
            catch (Exception E)
            {
                log.Error("Exception Captured", E);
                return;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
   
}
