/*
 * Data grid widget whose columns come from its definition's children and whose rows come from a
 * view model built in Initialize. Each column binds to a property named ColumnNValues, with N
 * counting from 1 in child order. OnCultureChanged rebuilds the columns to refresh their localized
 * headers, and loading and unloading subscribe and unsubscribe the view model.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.Core;
namespace ProLink.Controls
{
   /// <summary>
   /// Interaction logic for ProLinkDataGridControl.xaml
   /// </summary>
   public partial class ProLinkDataGridControl : ProLinkDataControl
   {
      /// <summary>
      /// Guards against subscribing twice, since Loaded and Unloaded can fire more than once.
      /// </summary>
      private bool isWidgetLoaded;
      /// <summary>
      /// Backed by DataContext; reads as null when the context holds another type.
      /// </summary>
      public ProLinkDataGridModelViewModel ViewModel
      {
         get { return DataContext as ProLinkDataGridModelViewModel; }
         set { DataContext = value; }
      }
      IResourceProvider resourceProvider;
      private StringBuilder PropertyName = new StringBuilder();
      public ProLinkDataGridControl()
      {
         InitializeComponent();
         Unloaded += DataGridControl_Unloaded;
         Loaded += DataGridControl_Loaded;
      }

      private void DataGridControl_Loaded(object sender, RoutedEventArgs e)
      {
         if (!isWidgetLoaded)
         {
            isWidgetLoaded = true;
            ViewModel?.Subscribe();
         }
         // Requires the definition to be a ProLinkDataGridControlDefinition. Margin is
         // "left,top,right,bottom", for example "5,0,5,10", and is parsed with the current
         // culture.
         var widgetdef = Definition as ProLinkDataGridControlDefinition;
         if (!String.IsNullOrEmpty(widgetdef.Margin))
         {
            string[] sMargin = widgetdef.Margin.Split(',');
            ProLinkDataGrid.Margin = new Thickness(Convert.ToDouble(sMargin[0]),
                 Convert.ToDouble(sMargin[1]),
                 Convert.ToDouble(sMargin[2]),
                Convert.ToDouble(sMargin[3]));
         }

      }

      private void DataGridControl_Unloaded(object sender, RoutedEventArgs e)
      {
         if (isWidgetLoaded)
         {
            ViewModel?.UnSubscribe();
            isWidgetLoaded = false;
         }
      }

      public override void Initialize()
      {
         base.Initialize();
         int index = 0;
         // Stored here for OnCultureChanged, so Initialize must run first.
         resourceProvider = Context.Device.ResourceProvider;
         ViewModel = new ProLinkDataGridModelViewModel(resourceProvider, Context.Device, Definition, Context);
         if (ViewModel != null)
         {
            ProLinkDataGrid.ItemsSource = ViewModel.UpdateDateSource();
         }
         ProLinkDataGrid.Columns.Clear();
         Style cellStyle = new Style(typeof(TextBlock));
         cellStyle.Setters.Add(new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap));
         cellStyle.Setters.Add(new Setter(TextBlock.MarginProperty, new Thickness(2, 0, 0, 0)));
         foreach (var item in Definition.Children)
         {
            // Every child must be a ProLinkColumnDefinition or the cast throws.
            var data = (ProLinkColumnDefinition)item;
            index++;
            // Example: the third child binds to Column3Values. The builder is cleared after each
            // column so the names do not run together.
            string propertyName = PropertyName.Append("Column" + index + "Values").ToString();

            var col = new DataGridTextColumn()
            {
               ElementStyle = cellStyle,
               Header = resourceProvider.GetString(data.Header),
               Width = data.Width,
               Binding = new Binding(propertyName)
            };
            ProLinkDataGrid.Columns.Add(col);
            PropertyName.Clear();
         }
         index = 0;
      }

      public override void OnCultureChanged(string culture)
      {
         base.OnCultureChanged(culture);
         ProLinkDataGrid.Columns.Clear();
         int index = 0;
         Style cellStyle = new Style(typeof(TextBlock));
         cellStyle.Setters.Add(new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap));
         // Cells here get a left margin of 3, where Initialize uses 2.
         cellStyle.Setters.Add(new Setter(TextBlock.MarginProperty, new Thickness(3, 0, 0, 0)));

         foreach (var item in Definition.Children)
         {
            var data = (ProLinkColumnDefinition)item;
            index++;
            string propertyName = PropertyName.Append("Column" + index + "Values").ToString();
            var col = new DataGridTextColumn()
            {
               ElementStyle = cellStyle,
               Header = resourceProvider.GetString(data.Header),
               Width = data.Width,
               Binding = new Binding(propertyName)
            };
            ProLinkDataGrid.Columns.Add(col);
            PropertyName.Clear();
         }
         index = 0;
      }
   }
}
