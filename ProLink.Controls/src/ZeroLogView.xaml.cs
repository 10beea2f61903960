/*
 * Hosts the zero log grid as a widget and keeps it in step with the device. Initialize creates the
 * view model, applies localized headers and starts a background load. When the load ends, the view
 * model calls UpdatedataSource, which moves to the UI thread, binds the list and swaps the loading
 * animation for the grid. Changes to the density or temperature unit codes, or to the selected
 * sensor, relabel the headers and reload the log unless a load is already running. The Unloaded
 * handler removes the subscriptions made in Initialize, and Dispose releases the animation image.
 */
using ProLink.Core;
using ProLink.Core.Configuration;
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using ProLink.Controls.Properties;
using Application = System.Windows.Application;
using Integer = System.Int32;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for ZeroLogView.xaml
    /// </summary>
    public partial class ZeroLogView : ProLinkWidgetControl
    {
        /// <summary>
        /// Created in Initialize and left null when there is no context or device; ApplyLabels and
        /// the unit handler check it before use.
        /// </summary>
        ZeroLogViewModel zeroLogViewModel;
        IValueContainer DensityUnitValueContainer;
        IValueContainer TempUnitValueContainer;

        /// <summary>
        /// Set only for service port, simulation or offline devices; otherwise it stays null and no
        /// sensor subscription is made.
        /// </summary>
        IValueContainer SensorIndexValueContainer;
        /// <summary>
        /// GDI image behind the loading animation, kept in a field so Dispose can release it.
        /// </summary>
        System.Drawing.Image image;

        public ZeroLogView()
        {
            this.InitializeComponent();
        }


        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // Without a context or device nothing is created or subscribed, so the view model
            // stays null and the grid stays empty.
            if (this.Context == null || this.Context.Device == null)
                return;

            //Initialise In progress animation
            this.InitializeInProgressAnimation();
            
            //Initialise the view model.
            this.zeroLogViewModel = new ZeroLogViewModel(this.Context.Device, this);
            // Must follow the view model's creation, because ApplyLabels does nothing while the
            // view model is null.
            this.ApplyLabels();
            
            //Set the data context.
            if (this.zeroLogViewModel != null)
            {
                this.DataContext = this.zeroLogViewModel;
                // Returns at once; the device read runs on a worker thread and fills the grid
                // later through UpdatedataSource.
                this.zeroLogViewModel.LoadCollection();
            }
            
            this.Context.ResourceProvider.LanguageChanged += new LanguageChangedDelegate(resourceProvider_LanguageChanged);

            //Initialising value containers.
            if ((this.Context.Device.IsFeatureEnabled("IsServicePort")) || (this.Context.Device.IsFeatureSetMatch("IsSimulation Or IsOffline")))
            {
                // The sensor index is watched only in these modes; a change in it retitles the
                // window and reloads the log.
                this.SensorIndexValueContainer = Context.Device.GetOrCreateValueContainer("SensorIndexSP");

                if (this.SensorIndexValueContainer != null)
                {
                    this.SensorIndexValueContainer.ValueChanged += new ValueChangedDelegate(this.SensorContainer_ValueChanged);
                }
            }

            this.DensityUnitValueContainer = Context.Device.GetOrCreateValueContainer("DensityUnitCode");
            this.TempUnitValueContainer = Context.Device.GetOrCreateValueContainer("TemperatureUnitCode");

            // Neither unit container is subscribed unless both exist, so with one missing a unit
            // change does not reload the log.
            if (this.DensityUnitValueContainer != null && this.TempUnitValueContainer != null)
            {
                this.DensityUnitValueContainer.ValueChanged += new ValueChangedDelegate(this.UnitValueContainer_ValueChanged);
                this.TempUnitValueContainer.ValueChanged += new ValueChangedDelegate(this.UnitValueContainer_ValueChanged);
            }

            // Unloaded is where the resource provider and value container subscriptions made above
            // are removed.
            this.Unloaded += new RoutedEventHandler(ZeroLog_Unloaded);
           
        }


        void ZeroLog_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.Context != null)
            {
                // Removing a freshly created delegate still detaches the handler, because
                // delegates compare equal by target and method.
                this.Context.ResourceProvider.LanguageChanged -= new LanguageChangedDelegate(resourceProvider_LanguageChanged);
            }
            if (this.DensityUnitValueContainer != null && this.TempUnitValueContainer != null)
            {
                this.DensityUnitValueContainer.ValueChanged -= new ValueChangedDelegate(this.UnitValueContainer_ValueChanged);
                this.TempUnitValueContainer.ValueChanged -= new ValueChangedDelegate(this.UnitValueContainer_ValueChanged);
            }

            if (this.SensorIndexValueContainer != null)
            {
                this.SensorIndexValueContainer.ValueChanged -= new ValueChangedDelegate(this.SensorContainer_ValueChanged);
            }
        }

        /// <summary>
        /// Applies the labels.
        /// </summary>
        void ApplyLabels()
        {
            if (this.zeroLogViewModel != null)
            {
                this.txtZeroLogIndex.Text = this.Context.ResourceProvider.GetString("ZeroLogIndex");
                this.txtZeroLogValue.Text = this.Context.ResourceProvider.GetString("ZeroLogAutoZeroValue");

                // Each header is the localized item name plus a bracketed unit line. Time and
                // drive gain use fixed unit keys, while the other columns take the unit the device
                // reports, so their headers follow unit code changes.
                this.txtZeroLogTime.Text = zeroLogViewModel.AttachUnitString("ZeroLogAutoZeroTime", "Days:Hours:Minutes");
                this.txtMaxTemp.Text = zeroLogViewModel.AttachUnitString("ZeroLogMaxTemperature", string.Empty);
                this.txtMinTemp.Text = zeroLogViewModel.AttachUnitString("ZeroLogMinTemperature", string.Empty);
                this.txtMaxDensity.Text = zeroLogViewModel.AttachUnitString("ZeroLogMaxDensity", string.Empty);
                this.txtMinDensity.Text = zeroLogViewModel.AttachUnitString("ZeroLogMinDensity", string.Empty);
                this.txtMaxDriveGain.Text = zeroLogViewModel.AttachUnitString("ZeroLogMaxDriveGain", "PERCENTAGE");
                this.txtMinDriveGain.Text = zeroLogViewModel.AttachUnitString("ZeroLogMinDriveGain", "PERCENTAGE");

                // The status text is reset to the loading message each time labels are applied,
                // including before every reload.
                this.TxtStatus.Text = this.Context.ResourceProvider.GetString("ZeroLogLoading");
                this.BtnCloseZerLog.Content = this.Context.ResourceProvider.GetString("CloseLog");
            }
        }


        /// <summary>
        /// Resource provider language changed.
        /// </summary>
        private void resourceProvider_LanguageChanged(string culture)
        {
            ApplyLabels();
        }


        /// <summary>
        /// Value Container event 
        /// fired on sensor container value change 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        void SensorContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                // A value of "0" selects Sensor1 and any other value selects Sensor2. The window
                // title becomes the device name, sensor label, trimmed sensor type and widget name
                // joined by hyphens.
                string strTitle = (args.Value.ToString() == "0") ? "Sensor1" : "Sensor2";
                string strSensorType = Context.Device.ReadValue<string>("SensorType_Str16");
                Application.Current.MainWindow.Title = Context.Device.DisplayName 
                                                        + "-" + Context.ResourceProvider.GetString(strTitle)
                                                        + "-" + strSensorType.Trim() 
                                                        + "-" + Context.ResourceProvider.GetString(this.Definition.Name);
                // A sensor switch also reloads the log through the unit handler.
                UnitValueContainer_ValueChanged(sender, args);
            }
        }

        /// <summary>
        /// Container value changed event.
        /// If change happens,reloads the log by applying the updated units.
        /// </summary>
        void UnitValueContainer_ValueChanged(object sender, EventArgs args)
        {
             // Skipped while a load runs (looping true), so a change during a load starts no
             // second reader thread; the headers are not refreshed in that case either.
             if (this.zeroLogViewModel != null && !this.zeroLogViewModel.looping)
             {
                this.ApplyLabels();
                this.InitializeInProgressAnimation();
                this.grdZeroLog.Visibility = Visibility.Hidden;
                // The grid is detached before the reload because the view model clears and refills
                // the same list instance on its worker thread.
                this.grdZeroLog.ItemsSource = null;
                this.grdZeroLog.Items.Clear();
                this.grdZeroLog.Items.Refresh();
                this.zeroLogViewModel.LoadCollection();
             }
        }


        /// <summary>
        /// Initializes the  in progress animation.
        /// </summary>
        void InitializeInProgressAnimation()
        {
            // Resolves the animation file against the application path; if the file is missing, no
            // progress indicator is shown.
            var filePath = ProLink.Core.Util.ProLinkPath.GetAbsoultePath(@"Images\LoadingAlerts.gif");
            if (System.IO.File.Exists(filePath))
            {
                this.image = System.Drawing.Image.FromFile(filePath);
                if (this.image != null)
                { 
                    // The image and the status text become visible together, and UpdatedataSource
                    // hides them together.
                    this.ImgProgress.Visibility = this.TxtStatus.Visibility = Visibility.Visible;
                    this.ImgProgress.LoadImage((Bitmap)this.image);
                }
            }
        }


        public void UpdatedataSource()
        {
            // LoadZeroLog calls this from its worker thread, so the call is re-posted
            // synchronously to the UI thread and the worker waits until the grid is bound.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new UpdatedataSourceDelegate(UpdatedataSource));
            }
            else
            {
                // Rebinds the view model's list and refreshes it so that the rows added during the
                // load appear.
                this.grdZeroLog.ItemsSource = zeroLogViewModel.lstZerLog;
                this.grdZeroLog.Items.Refresh();
                this.ImgProgress.Visibility = this.TxtStatus.Visibility = Visibility.Hidden;
                this.grdZeroLog.Visibility = Visibility.Visible;
            }
        }
        
      private delegate void UpdatedataSourceDelegate();
        


        /// <summary>
        /// Closes the zero log.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void CloseZerLog_Click(object sender, RoutedEventArgs e)
        {
          this.Close();
        }

        /// <summary>
        /// Disposes managed resource.
        /// </summary>
        /// <param name="isDisposable">The is disposable.</param>
        protected override void Dispose(bool isDisposable)
        {
            // Only the managed dispose path releases the image, and the field is cleared so a
            // second call does nothing.
            if (isDisposable && this.image != null)
            {
                this.image.Dispose();
                this.image = null;
            }

            base.Dispose(isDisposable);
        }

    }
}
