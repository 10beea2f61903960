/*
 * Shows a status tile whose image, background, text colour and label follow a named state from its
 * StatusBoxDefinition. Initialize reads the size and action source from the definition and loads
 * an animated GIF into the progress image. SetStatusImage runs on the UI thread, looks up the
 * ImageStateInfoDefinition for the state and applies its visuals; failure states also reset the
 * inner text. A mouse press, when an action source is set, asks the "MeasurementConfidenceWidget"
 * widget to bind and select that source. Dispose releases the loaded GIF before base disposal.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using System.Windows;
using System.Windows.Input;
using ProLink.Core.Util;
using System.Windows.Media.Imaging;
using System.IO;
using System.Windows.Media;
using NLog;


namespace ProLink.Controls
{
    public partial class StatusBox : ProLinkDataControl
    {
        /// <summary>
        /// The action widget
        /// </summary>
        String ActionWidget;
        /// <summary>
        /// The logger
        /// </summary>
        private readonly NLog.Logger log = LogManager.GetCurrentClassLogger();


        /// <summary>
        /// The image
        /// </summary>
        System.Drawing.Image image;

        /// <summary>
        /// Initializes a new instance of the <see cref="StatusBox"/> class.
        /// </summary>
        public StatusBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
              
              // The as-cast yields null when Definition is another type; then sizing, ActionWidget
              // and DataContext are skipped.
              StatusBoxDefinition stBox = Definition as StatusBoxDefinition;
              // The animation loads before the definition check, so it happens whatever the
              // definition type is.
              InitializeInProgressANimation();
            if (stBox != null)
            {
                ActionWidget = stBox.ActionSource;
                box.Height = (double)stBox.Height;
                box.Width = (double)stBox.Width;
                // Only a matching definition makes this control the binding source for its XAML.
                DataContext = this;
            }
        }
        /// <summary>
        /// Initializes the in progress a nimation.
        /// </summary>
        void InitializeInProgressANimation()
        {
            try
            {
                // FromFile throws on a missing or unreadable file; the catch below logs it and
                // leaves image null. The field keeps the image so Dispose can release it.
                image = System.Drawing.Image.FromFile(ProLinkPath.GetAbsoultePath("Images\\LoadingAlerts.gif"));
                if (image != null)
                {
                    // FromFile returns a Bitmap for GIF files, so the cast holds for this path;
                    // any exception still reaches the catch.
                    ImgProgress.LoadImage((System.Drawing.Bitmap)image);
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }
        /// <summary>
        /// Called when [culture changed].
        /// </summary>
        /// <param name="culture">The culture.</param>
        public override void OnCultureChanged(string culture)
        {
            base.OnCultureChanged(culture);
            // The label is fetched again so the text follows the new language.
            TxtBlkStatus.Text = DeviceWidget.ResourceProvider.GetString(Definition.Label);
        }
        /// <summary>
        /// Closes this instance.
        /// </summary>
        public override void Close()
        {
            base.Close();
        }
        /// <summary>
        /// Sets the status.
        /// </summary>
        /// <param name="status">The status.</param>
        public override void SetStatus(IOStatus status)
        {
            base.SetStatus(status);
          
        }
        /// <summary>
        /// The set status delegate
        /// </summary>
        public delegate void SetStatusDelegate(String state, String type);

        /// <summary>
        /// Sets the status image.
        /// </summary>
        /// <param name="state">The state.</param>
        /// <param name="type"></param>
        public void SetStatusImage(String state, String type = null) 
        {
            try
            {
                // Off the UI thread, the else branch re-invokes this method synchronously on the
                // dispatcher with the same arguments.
                if (Dispatcher.CheckAccess())
                {
                    StatusBoxDefinition stBox = Definition as StatusBoxDefinition;
                    ImageStateInfoDefinition imageState = null;

                    if (stBox != null)
                    {
                        // The state must exist as an element for any visuals to apply, but when
                        // type is given the visuals come from the type element. For example, state
                        // "Warning" with type "WarningDetail" needs "Warning" to exist and applies
                        // "WarningDetail".
                        if (stBox.ContainsElement(state))
                        {
                            if (type != null)
                                imageState = stBox.GetElement(type) as ImageStateInfoDefinition;
                            else
                                imageState = stBox.GetElement(state) as ImageStateInfoDefinition;

                            if (imageState != null)
                            {
                                string path = ProLinkPath.GetAbsoultePath(imageState.ImageSource);
                                // A missing image file leaves the previous Source in place.
                                if (File.Exists(path))
                                {
                                    StImage.Source = new BitmapImage(new Uri(path));
                                }

                                if (imageState.Background != null)
                                {
                                    BrushConverter b = new BrushConverter();
                                    // ConvertFromString accepts names such as "Red" or hex such as
                                    // "#FF0000"; an invalid string throws, the catch logs it and
                                    // the remaining steps are skipped.
                                    Brush bg = (Brush)b.ConvertFromString(imageState.Background);
                                    box.Background = bg;
                                }
                                if (DeviceWidget != null && DeviceWidget.ResourceProvider != null)
                                {
                                    // Each call resets the text to the definition's label.
                                    TxtBlkStatus.Text = DeviceWidget.ResourceProvider.GetString(stBox.Label);
                                }
                                if (imageState.Foreground != null)
                                {
                                    TxtBlkStatus.Foreground = (Brush)new BrushConverter().ConvertFromString(imageState.Foreground);
                                }
                                if (imageState.DataItem == "FRFailure")
                                {
                                    // Hidden hides the image but keeps its layout space.
                                    StImage.Visibility = System.Windows.Visibility.Hidden;
                                }
                            }
                        }
                        // This is a substring test run even when the state is not an element, so
                        // both "FRFailure" and "CommFailure" match.
                        if (state.Contains("Failure"))
                        {
                            if (stBox.Name.Equals("MCFlowStatus"))
                            {
                                // For the "MCFlowStatus" box the image takes no height, the inner
                                // text shows the "FlowStatusGray" string, and both text blocks get
                                // an 8-unit bottom margin.
                                StImage.Height = 0d;
                                InnerStatus.Text = DeviceWidget.ResourceProvider.GetString("FlowStatusGray");
                                InnerStatus.Margin = TxtBlkStatus.Margin = new Thickness(0d, 0d, 0d, 8d);
                            }
                            else
                            {
                                InnerStatus.Text = string.Empty;
                    }
                        }
                    }
                }
                else
                {
                    Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new SetStatusDelegate(SetStatusImage), state, type);
                }
            }
            catch (System.Exception ex)
            {
                log.Error(ex.Message + "occurred in" + this.Name+ " while changing backgrd color");
                
            }
        }
        /// <summary>
        /// Boxes the mouse down.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void box_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Any press, single or repeated, passes the count test; nothing happens unless the
            // definition supplied an action source.
            if (e.ClickCount >= 1 && ActionWidget != null)
            {
                // If the widget with that name is absent or its Widget is not a
                // Gen5MeasurementConfidence, the press is ignored.
                var w = DeviceWidget.Context.GetWidget("MeasurementConfidenceWidget");
                if (w != null)
                {
                    var widget = w.Widget as Gen5MeasurementConfidence;
                    if (widget != null)
                    {
                        widget.WidgetBind(ActionWidget);
                        widget.FindAndSelect(ActionWidget);
                    }
                }
            }
        }

        /// <summary>
        /// Disposes the specified disposable.
        /// </summary>
        /// <param name="disposable">if set to <c>true</c> [disposable].</param>
        protected override void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (image != null)
                {
                    // The GIF is released here, before base disposal.
                    image.Dispose();
                    image= null;
                }
        }
            base.Dispose(disposable);
        }
    }
}
