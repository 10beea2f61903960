using System.Windows;

// ProLinkButton's, ProLinkHyperLinkButton's and ProlinkNavigationWindow's default styles are in Themes/Generic.xaml
// of this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
