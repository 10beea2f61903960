/*
 * Window that shows a prebuilt stiffness chart image with localized legend labels. The constructor
 * only keeps the resource provider. UpdateGraph then fills the labels and loads
 * MVReportChartSub.png from the application folder. A missing or unreadable file is logged, and
 * the image source is set to null.
 */
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Util;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.IO;

namespace ProLink.DeviceUI 
{
    /// <summary>
    /// Interaction logic for StiffnessIntervalGraph.xaml
    /// </summary>
    public partial class StiffnessIntervalGraph : Window
    {
        /// <summary>
        /// Logger for image load failures in GetICon.
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        private IResourceProvider _ResourceProvider;
        public StiffnessIntervalGraph(IResourceProvider resourceProvider, ClientNDDADevice device)
        {
            _ResourceProvider = resourceProvider;
            this.InitializeComponent();
        }

        public void UpdateGraph()
        {
            ApplyLables();
            PegoChartSource.Source = GetICon(ProLinkPath.ApplicationPath + "\\" + "MVReportChartSub.png");
        }

        /// <summary>
        /// Loads an image file into a frame and returns null for an empty path or on any error,
        /// which is logged.
        /// </summary>
        private BitmapFrame GetICon(string iconFilePath)
        {
            if (string.IsNullOrEmpty(iconFilePath))
                return null;
            try
            {
                using (Stream stream2 = File.Open(iconFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    if (stream2 == null)
                        return null;
                    // OnLoad reads the whole image now, so the frame stays usable after the using
                    // block closes the file.
                    return BitmapFrame.Create(stream2, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                }
            }
            catch (Exception exception)
            {
                log.Error("StiffnessIntervalGraph.cs :: StiffnessIntervalGraph : GetICon() " + exception);
                return null;
            }
        }

        /// <summary>
        /// Fills the legend text blocks from resource keys; UpdateGraph calls it before loading the
        /// image.
        /// </summary>
        public void ApplyLables()
        {
            RPODevice.Text = _ResourceProvider.GetString("ProLinkInitiatedOutletStiffness");
            RPOProLink.Text = _ResourceProvider.GetString("DeviceInitiatedOutletStiffness");

            LPODevice.Text = _ResourceProvider.GetString("ProLinkInitiatedInletStiffness");
            LPOProLink.Text = _ResourceProvider.GetString("DeviceInitiatedInletStiffness");

            DPAbort.Text = _ResourceProvider.GetString("Abort");
        }
    }
}
