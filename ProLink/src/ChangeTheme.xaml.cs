/*
 * Shows a window where the user picks a named theme and applies it to the whole application. The
 * constructor maps each theme's display name to a relative path of its XAML file. On the button
 * click, the selected combo item's text is looked up in that map. The result is merged between a
 * shared resource file and a control-styles file, and the merged dictionary replaces the
 * application resources.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace ProLink.Shell
{
	/// <summary>
	/// Interaction logic for ChangeTheme.xaml
	/// </summary>
    public partial class ChangeTheme : ProLink.Controls.ProLinkWindow
    {
       
        /// <summary>
        /// Keys must match the combo items' Content strings exactly, because the indexer throws
        /// KeyNotFoundException for an unknown name.
        /// </summary>
        private Dictionary<string, string> ThemeDictionary = new Dictionary<string, string>();

        ResourceDictionary currentResourceDict;
        private List<Theme> Themes = new List<Theme>();
		/// <summary>
		/// Initializes a new instance of the ChangeTheme class.
		/// </summary>
		public ChangeTheme()
		{

			this.InitializeComponent();
		    ThemeDictionary["ProLink Theme"] = "\\ProLink.Themes;component/Themes/ProLinkBlue.xaml";
            ThemeDictionary["Office Blue Theme"] = "\\ProLink.Themes;component/Themes/Office2010Blue.xaml";
            ThemeDictionary["Maya Design Style"] = "\\ProLink.Themes;component/Themes/ProLinkMayaWieredDesign.xaml";
            ThemeDictionary["Aero Normal"]          = "\\ProLink.Themes;component/Themes/Aero.NormalColor.xaml";
            ThemeDictionary["Luna Normal"]          = "\\ProLink.Themes;component/Themes/Luna.NormalColor.xaml";
            ThemeDictionary["Royale Normal"]        = "\\ProLink.Themes;component/Themes/Royale.NormalColor.xaml";
		}


        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The "as" cast yields null when nothing is selected or the item is not a
            // ComboBoxItem, so the theme change is skipped.
            ComboBoxItem currentSelectedItem = themeCombo.SelectedItem as ComboBoxItem;
            if (currentSelectedItem != null)
            {
                // just overide current resource dic
                Application.Current.Resources.Clear();

                string ThemeName = currentSelectedItem.Content as string;
                // If Content is not a string, ThemeName is null and the indexer throws
                // ArgumentNullException.
                string ThemePath = ThemeDictionary[ThemeName];
                ResourceDictionary ThemeDict = new ResourceDictionary();
                ResourceDictionary ThemeDict2 = new ResourceDictionary();
                ResourceDictionary ThemeDict3 = new ResourceDictionary();
               ResourceDictionary ThemeDict4 = new ResourceDictionary();

                // Merge order matters: on duplicate keys the later dictionary wins, so Styles.xaml
                // overrides the theme, and the theme overrides ProLinkResources.
                ThemeDict.Source = new Uri("\\ProLink.Themes;component/ProLinkResources.xaml", UriKind.RelativeOrAbsolute);
                ThemeDict4.MergedDictionaries.Add(ThemeDict);
                ThemeDict2.Source = new Uri(ThemePath, UriKind.RelativeOrAbsolute);
                ThemeDict4.MergedDictionaries.Add(ThemeDict2);
                ThemeDict3.Source = new Uri("\\ProLink.Controls;component/Themes/Styles.xaml", UriKind.RelativeOrAbsolute);
                ThemeDict4.MergedDictionaries.Add(ThemeDict3);

                // DynamicResource references re-resolve against the new dictionary, but values
                // already taken by StaticResource stay as they were.
                Application.Current.Resources = ThemeDict4;
            }
            // The window closes whether or not a theme was applied.
            this.Close();
        }
	}

    /// <summary>
    /// Pairs a theme's display name with its resource path.
    /// </summary>
    public class Theme
    {
        public Theme() { }
        public Theme(string name, string path)
        {
            Name = name;
            Path = path;
        }
        public string Name { get; set; }
        public string Path { get; set; }
    }
}
