/*
 * Shows a data item's current state as an animated image plus either a plain label or a hyperlink,
 * taken from the ImageStateInfoDefinition whose name matches that state. UpdateStatus selects the
 * state from the data item's current enum value and runs whenever the item's Value changes,
 * SetStatus selects it from a caller-supplied name, and mouse movement selects it to show label
 * and help text. UpdateData first brings the enum value in line with a boolean device reading,
 * then refreshes. The status paths marshal to the UI thread, store the chosen definition in
 * CurrentStateDefinition for GetStatus to read back, and replace one loaded image that Dispose
 * finally releases.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Core.Util;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for ProlinkImageHyperlinkData.xaml
    /// </summary>
    public partial class ProlinkImageHyperlinkData : ProLinkDataControl, IProLinkStatusControl
    {

        #region Dependency Properties

        /// <summary>
        /// Holds the state definition most recently chosen by UpdateStatus, SetStatus or a mouse
        /// move; GetStatus reports its name.
        /// </summary>
        public static readonly DependencyProperty CurrentStateDefinitionProperty = DependencyProperty.Register("CurrentStateDefinition", typeof(ImageStateInfoDefinition), typeof(ProlinkImageHyperlinkData), new UIPropertyMetadata());

        public ImageStateInfoDefinition CurrentStateDefinition
        {
            get { return (ImageStateInfoDefinition)GetValue(CurrentStateDefinitionProperty); }
            set { SetValue(CurrentStateDefinitionProperty, value); }
        }

        #endregion

        readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Image currently shown by the animated image control, replaced on each status update
        /// whose state has an image source.
        /// </summary>
        System.Drawing.Image image;


        /// <summary>
        /// These delegate types let UpdateData, UpdateStatus and SetStatus re-invoke themselves
        /// through the dispatcher when called off the UI thread.
        /// </summary>
        public delegate void UpdateDataDelegate();
        public delegate void UpdateStatusDelegate();
        public delegate void SetStatusDelegate(string state);
        public delegate string GetStatusDelegate();


        public ProlinkImageHyperlinkData()
        {
            InitializeComponent();
        }
        public override void Initialize()
        {
            // Initialize binds to the data item itself first; UpdateStatus and SetStatus later
            // switch DataContext to this control.
            DataItem = DeviceWidget.GetOrCreateBindableDataItem(Definition.DataItem);

            DataContext = DataItem;
            DataItem.PropertyChanged += DataItem_PropertyChanged;

            // Margin must hold four comma-separated numbers in left, top, right, bottom order,
            // parsed with the current culture; "4,0,4,2" gives left 4, top 0, right 4, bottom 2,
            // and fewer than four parts makes the indexing throw.
            if (!string.IsNullOrWhiteSpace(Definition.Margin))
            {
                string[] values = Definition.Margin.Split(',');

                Margin = new Thickness(Convert.ToDouble(values[0]),
                    Convert.ToDouble(values[1]), Convert.ToDouble(values[2]),
                    Convert.ToDouble(values[3]));
            }

            //invoke on hyperlink click
            HyperLinkOperation.Click += HyperLinkOperation_Click;
            PreviewMouseMove += ProlinkImageHyperlinkData_PreviewMouseMove;
          


        }

        /// <summary>
        /// Sets CurrentStateDefinition from the data item's current enum value and shows that
        /// state's localized label and description through the widget. Nothing happens when the
        /// definition is not an image state definition or has no element matching the value's name.
        /// </summary>
        void ProlinkImageHyperlinkData_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            
            ImageStateDefinition imageDef = Definition as ImageStateDefinition;
            if (imageDef != null)
            {
                EnumDataItem edi = DataItem as EnumDataItem;
                if (edi != null && edi.CurrentEnumDataValue != null)
                {
                    if (imageDef.ContainsElement(edi.CurrentEnumDataValue.Name))
                    {
                        CurrentStateDefinition = imageDef.GetElement(edi.CurrentEnumDataValue.Name) as ImageStateInfoDefinition;

                        if(CurrentStateDefinition!=null)
                        {
                            DeviceWidget.ShowControlLabel(DeviceWidget.ResourceProvider.GetString(CurrentStateDefinition.Label));
                            DeviceWidget.ShowControlHelp(DeviceWidget.ResourceProvider.GetString(CurrentStateDefinition.Description));
                        }
                    }
                }
            }

        }


        #region IProLinkStatusControl

        public string GetStatus()
        {
            string currentStatus = string.Empty;

            // The dependency property is read on the application dispatcher, synchronously, and
            // the captured name is returned; with no state selected the result is an empty string.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                if (CurrentStateDefinition != null)
                {
                    currentStatus = CurrentStateDefinition.Name;
                }
                return;
            }));
         

            return currentStatus;

           
        }
        #endregion


        #region Clickhyperlink Event
       void HyperLinkOperation_Click(object sender, RoutedEventArgs e)
        {
             // The tag holds the definition name set by UpdateStatus or SetStatus, and the widget
             // runs the operation of that name.
             Hyperlink link = sender as Hyperlink;
            if (link.Tag != null)
            {
                DeviceWidget.ExecuteOperation(link.Tag.ToString());
            }

            // For vendor code 38 and the listed widgets, the click also launches the use case
            // named by the definition's Action, after the operation above has run.
            if (Context.Device.Identity.VendorCode == 38|| DeviceWidget.Name == "AdvancePhaseMeasurementPropertyGridWidget" || DeviceWidget.Name == "ContractPeriodTotalsPropertyGridWidget" || DeviceWidget.Name == "ExternalInputPropertyGridWidget" || DeviceWidget.Name == "SensorInformationalParametersConfigurationPropertyGridWidget" || DeviceWidget.Name == "ZeroCalibrationPropertyGridWidget")
            {
                ImageStateDefinition imageDef = Definition as ImageStateDefinition;
                if ((DeviceWidget != null) && (imageDef.Action != null))
                {
                    DeviceWidget.Context.UseCaseController.LaunchUseCase(imageDef.Action);
                }
            }

        }
        #endregion

        void DataItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            
            // Only changes to Value refresh the display; other property notifications are ignored.
            if (e.PropertyName == "Value")
            {
                UpdateStatus();
            }

        }

        /// <summary>
        /// Brings the enum data item in line with the device by reading the item's value as a bool.
        /// When that differs from the current enum value converted to bool, it passes the bool's
        /// string form to SetEnumCurrentDataItem and refreshes. E.g. current value "False" while
        /// the device reads true gives SetEnumCurrentDataItem("True") followed by UpdateStatus.
        /// </summary>
        public void UpdateData()
        {
            // Off the UI thread the call is re-dispatched synchronously and this invocation does
            // nothing else; UpdateStatus and SetStatus follow the same pattern.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, new UpdateDataDelegate(this.UpdateData));
            }
            else
            {


                ImageStateDefinition imageDef = Definition as ImageStateDefinition;
                if (imageDef != null)
                {
                    EnumDataItem edi = DataItem as EnumDataItem;
                    if (edi != null && edi.CurrentEnumDataValue != null)
                    {

                        if (imageDef.ContainsElement(edi.CurrentEnumDataValue.Name))
                        {

                            bool dataItemValue = DeviceWidget.Device.ReadValue<bool>(DataItem.Name);

                            if (Convert.ToBoolean(edi.CurrentEnumDataValue.Value) != dataItemValue)
                            {
                                edi.SetEnumCurrentDataItem(dataItemValue.ToString());
                                UpdateStatus();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Selects the state definition named by the current enum value and rebuilds the visuals
        /// from it: which text block is visible, the image and its size, the hyperlink text, the
        /// label and the hyperlink tag. It returns without changes when the definition, the enum
        /// value or a matching element is missing.
        /// </summary>
        public void UpdateStatus()
        {
            
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, new UpdateStatusDelegate(this.UpdateStatus));
            }
            else
            {
                ImageStateDefinition imageDef = Definition as ImageStateDefinition;
                if (imageDef != null)
                {
                    EnumDataItem edi = DataItem as EnumDataItem;
                    if (edi != null && edi.CurrentEnumDataValue != null)
                    {
                        if (imageDef.ContainsElement(edi.CurrentEnumDataValue.Name))
                        {
                            CurrentStateDefinition = imageDef.GetElement(edi.CurrentEnumDataValue.Name) as ImageStateInfoDefinition;
                            if (CurrentStateDefinition != null)
                            {
                                // Hyperlink states show the hyperlink block and all others the
                                // plain text block, so exactly one of the two is visible.
                                if(CurrentStateDefinition.IsHyperlink)
                                {
                                    txtBlock.Visibility = Visibility.Collapsed;
                                    Hyperlinkblk.Visibility = Visibility.Visible;
                                }
                                else
                                {
                                    txtBlock.Visibility = Visibility.Visible;
                                    Hyperlinkblk.Visibility = Visibility.Collapsed;
                                }

                                
                               
                                if (!string.IsNullOrWhiteSpace(CurrentStateDefinition.ImageSource))
                               {

                                    // Each call loads a new image into the field. The previous one
                                    // is disposed once the new one is loaded, and the last loaded
                                    // image is released in Dispose.
                                    System.Drawing.Image previous = image;
                                    image = System.Drawing.Image.FromFile(ProLinkPath.GetAbsoultePath(CurrentStateDefinition.ImageSource));
                                    // A size of -1 leaves the control's current width or height in
                                    // place, whereas SetStatus substitutes 16.
                                    if(CurrentStateDefinition.Width!=-1)
                                    {
                                        AnimateImage.Width = CurrentStateDefinition.Width;
                                    }

                                    if (CurrentStateDefinition.Height != -1)
                                    {
                                        AnimateImage.Height = CurrentStateDefinition.Height;
                                    }
                                    

                                     if (image != null)
                                    {
                                        try
                                        {
                                            AnimateImage.Visibility = Visibility.Visible;
                                            // LoadImage takes a Bitmap; a failed cast or load is
                                            // logged, and the rest of the update continues.
                                            AnimateImage.LoadImage((Bitmap)image);
                                        }
                                        catch (Exception ex)
                                        {
                                            log.Error("Failed to Load Animate Image on UpdateStatus() in ProlinkImageHyperlinkData class", ex);
                                        }
                                    }

                                     else
                                     {
                                         AnimateImage.Visibility = Visibility.Collapsed;
                                     }
                                    if (previous != null && previous != image)
                                    {
                                        previous.Dispose();
                                    }
                                    
                                }
                               else
                                {
                                 // With no image source the image control is hidden, while the
                                 // previously loaded image stays in the field until the next load
                                 // or Dispose.
                                 AnimateImage.Visibility = Visibility.Collapsed;
                                }
                                
                               // Hyperlink text is the state's own label for vendor code 38 and
                               // for two named widgets, a fixed OutOfLimits resource for the line
                               // compressibility widget, and the Troubleshoot resource otherwise.
                               if (Context.Device.Identity.VendorCode == 38)
                               {
                                   Hyperlinktxtbloxk.Text = DeviceWidget.ResourceProvider.GetString(CurrentStateDefinition.Label);
                               }
                               else if (DeviceWidget.Name == "LineCompressibilityConfigurationPropertyGridWidget")
                               {
                                   Hyperlinktxtbloxk.Text = DeviceWidget.ResourceProvider.GetString("OutOfLimits");
                               }
                               else if (DeviceWidget.Name == "AdvancePhaseMeasurementPropertyGridWidget")
                               {
                                   Hyperlinktxtbloxk.Text = DeviceWidget.ResourceProvider.GetString(CurrentStateDefinition.Label);
                               }
                               else if (DeviceWidget.Name == "ContractPeriodTotalsPropertyGridWidget")
                               {
                                   Hyperlinktxtbloxk.Text = DeviceWidget.ResourceProvider.GetString(CurrentStateDefinition.Label);
                               }
                               else
                               {
                                   Hyperlinktxtbloxk.Text = DeviceWidget.ResourceProvider.GetString("Troubleshoot");
                               }
                               
                               
                               txtBlock.Text = DeviceWidget.ResourceProvider.GetString(CurrentStateDefinition.Label);
                               HyperLinkOperation.Tag = imageDef.Name;
                                // Replaces the data item set in Initialize as binding source with
                                // the control itself, so bindings resolve against members such as
                                // CurrentStateDefinition.
                                this.DataContext = this;
                            }

                        }
                        
                    }
                }
            }

        }

        /// <summary>
        /// Shows a state chosen by name rather than by the data item's value; a name with no
        /// matching element leaves the display unchanged. Any exception, including a failed file
        /// load, is logged by the outer handler and skips the rest of the update.
        /// </summary>
        public void SetStatus(string state)
        {
            try
            {
                if (!this.Dispatcher.CheckAccess())
                {
                    // The state argument travels with the re-dispatched call so the UI-thread
                    // invocation selects the same element.
                    this.Dispatcher.Invoke(DispatcherPriority.Normal,
                        new SetStatusDelegate(this.SetStatus), state);
                }
                else
                {

                    ImageStateDefinition imageDef = Definition as ImageStateDefinition;
                    if (imageDef != null && imageDef.ContainsElement(state))
                    {
                        CurrentStateDefinition = imageDef.GetElement(state) as ImageStateInfoDefinition;
                        if (CurrentStateDefinition != null)
                        {
                            
                            if(CurrentStateDefinition.IsHyperlink)
                                    {
                                        txtBlock.Visibility = Visibility.Collapsed;
                                        Hyperlinkblk.Visibility = Visibility.Visible;
                                    }
                                    else
                                    {
                                        txtBlock.Visibility = Visibility.Visible;
                                        Hyperlinkblk.Visibility = Visibility.Collapsed;
                                    }
                            if (!string.IsNullOrWhiteSpace(CurrentStateDefinition.ImageSource))
                            {

                                System.Drawing.Image previous = image;
                                image = System.Drawing.Image.FromFile(ProLinkPath.GetAbsoultePath(CurrentStateDefinition.ImageSource));

                                if (image != null)
                                {
                                    try
                                    {
                                        // A -1 size becomes 16 and is written back into the state
                                        // definition object, so later calls using that object,
                                        // UpdateStatus included, see 16 instead of -1.
                                        if(CurrentStateDefinition.Height == -1)
                                        {
                                            CurrentStateDefinition.Height = 16;
                                        }
                                        if (CurrentStateDefinition.Width == -1)
                                        {
                                            CurrentStateDefinition.Width = 16;
                                        }
                                        AnimateImage.Height = CurrentStateDefinition.Height;
                                        AnimateImage.Width = CurrentStateDefinition.Width;
                                        AnimateImage.Visibility = Visibility.Visible;
                                        AnimateImage.LoadImage((Bitmap)image);
                                        
                                    }
                                    catch (Exception ex)
                                    {
                                        log.Error("Failed to Load Animate Image on SetStatus() in ProlinkImageHyperlinkData class", ex);
                                    }
                                }

                                else
                                {
                                    AnimateImage.Visibility = Visibility.Collapsed;
                                }
                                if (previous != null && previous != image)
                                {
                                    previous.Dispose();
                                }

                            }
                            else
                            {
                                AnimateImage.Visibility = Visibility.Collapsed;
                            }
                            
                                // This check covers more widgets than UpdateStatus does: vendor
                                // code 38 and five named widgets all use the state's own label as
                                // hyperlink text.
                                if (Context.Device.Identity.VendorCode == 38 || DeviceWidget.Name == "AdvancePhaseMeasurementPropertyGridWidget" || DeviceWidget.Name == "ContractPeriodTotalsPropertyGridWidget" || DeviceWidget.Name == "ExternalInputPropertyGridWidget" || DeviceWidget.Name == "SensorInformationalParametersConfigurationPropertyGridWidget" || DeviceWidget.Name == "ZeroCalibrationPropertyGridWidget")
                               {
                                   Hyperlinktxtbloxk.Text = DeviceWidget.ResourceProvider.GetString(CurrentStateDefinition.Label);
                               }
                                else if (DeviceWidget.Name == "LineCompressibilityConfigurationPropertyGridWidget")
                               {
                                   Hyperlinktxtbloxk.Text = DeviceWidget.ResourceProvider.GetString("OutOfLimits");
                               }
                               else
                               {
                                   Hyperlinktxtbloxk.Text = DeviceWidget.ResourceProvider.GetString("Troubleshoot");
                               }

                                txtBlock.Text = DeviceWidget.ResourceProvider.GetString(CurrentStateDefinition.Label);
                                // The click handler runs the operation named by this tag.
                                HyperLinkOperation.Tag = imageDef.Name;
                                this.DataContext = this;
                        }
                    }
                
                }
            }
            catch (Exception ex)
           {
               log.Error("Failed on SetStatus() in ProlinkImageHyperlinkData class", ex);
            }
        }


        /// <summary>
        /// The last loaded image is released only when disposable is true, and clearing the field
        /// keeps a repeated call from disposing it twice.
        /// </summary>
        protected override void Dispose(bool disposable)
        {
            if (disposable && image != null)
            {
                image.Dispose();
                image = null;
            }

            base.Dispose(disposable);
        }

    }
}
