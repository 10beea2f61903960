/*
 * Code-behind for a polling panel that drives a GuidedConnectionViewModel through its Model
 * property. The panel starts and stops polling, connects the devices selected in the found list,
 * and cancels that connect. When the control unloads, it stops polling, the connection and the
 * poll-connect on the model, and logs any exception instead of letting it escape. The panel
 * holding the connect button is shown only while at least one found device is selected.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using log4net;
using Unity;
using ProLink.Core;
using System.Windows.Input;

namespace Connection
{

    public partial class PollingAndConnectionControl : UserControl
    {
        private IResourceProvider _StringProvider;
        /// <summary>
        /// Static, so one logger is shared by every instance of the control.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(PollingAndConnectionControl));
        public IUnityContainer Container { get; set; }
        public PollingAndConnectionControl()
        {
            InitializeComponent();
            this.Unloaded+=new RoutedEventHandler(PollingAndConnectionControl_Unloaded);
        }

        /// <summary>
        /// Assigned from outside. Only the Unloaded and Poll handlers check it for null, and the
        /// other handlers call it directly.
        /// </summary>
        public GuidedConnectionViewModel Model { get; set; }

        private void PollingAndConnectionControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // A throw from one stop call skips the stop calls after it, but the catch below keeps
            // unloading from being interrupted.
            try
            {
                if (Model != null)
                {
                    Model.StopPoll();
                    Model.StopConnection();
                    Model.StopPollConnect();
                }
            }
            catch (Exception ex)
            {
                log.Error("Cught exception: PollingAndConnectionControl_Unloaded", ex);
            }
        }
        private void btnPoll_Click(object sender, RoutedEventArgs e)
        {
            if (Model != null)
            {
                Model.PollDevice();
            }
        }

        private void btnPollStop_Click(object sender, RoutedEventArgs e)
        {
            Model.StopPoll();
        }

        private void btnPollConnect_Click(object sender, RoutedEventArgs e)
        {

            // Each selected item's ToString text becomes one entry, so two selected items give a
            // two-element list.
            List<string> selectedDevices = new List<string>();

            foreach (var selectedDevice in lstDeviceFound.SelectedItems)
            {
                selectedDevices.Add(selectedDevice.ToString());

            }
            // Nothing is sent to the model when no device is selected.
            if (selectedDevices.Count > 0)
            {
                Model.ConnectPolledDevices(selectedDevices);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Model.StopPollConnect();
        }

        /// <summary>
        /// With no items selected the panel is hidden, and Hidden keeps its layout space. With one
        /// or more selected, the panel is shown.
        /// </summary>
        private void grdDeviceFound_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lstDeviceFound.SelectedItems.Count == 0)
            {
                stkPollConnectButton.Visibility = System.Windows.Visibility.Hidden;
            }
            if (lstDeviceFound.SelectedItems.Count > 0)
            {
                stkPollConnectButton.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Any character other than a digit, comma or dash rejects the whole chunk, so "1-3,5"
        /// passes while "1a" is blocked entirely.
        /// </summary>
        private void tbFileName_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            //Digits, dash and comma only
            foreach (char c in e.Text)
                if (!char.IsDigit(c) && !(c == ',') && !(c == '-'))
                    e.Handled = true;
        }

    }
}
