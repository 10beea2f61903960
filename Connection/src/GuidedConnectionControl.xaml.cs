/*
 * Code-behind for a connection form that captures a GuidedConnectionViewModel from its DataContext
 * and forwards Connect and Cancel clicks to it. Button labels come from an IResourceProvider that
 * Initialize resolves from the Unity container, so Container must be set before Initialize runs.
 * On Connect, the view model composes a list of connection strings, and the control passes that
 * list straight back to the view model's ConnectDevice.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using Connection.View;
using Microsoft.Practices.Composite.Events;
using Unity;
using ProLink.Core;
using System.Windows.Input;

namespace Connection
{

    public partial class GuidedConnectionControl : UserControl
    {
        private IResourceProvider _StringProvider;
        public IUnityContainer Container { get; set; }
        public IGuidedConnection ParentView { get; set; }
        public IEventAggregator EventAggregator { get; set; }
        /// <summary>
        /// Set only by the DataContextChanged handler and null until a GuidedConnectionViewModel
        /// becomes the DataContext; the button handlers use it without a null check.
        /// </summary>
        private GuidedConnectionViewModel _gudedConnectToDeviceModel;

        public GuidedConnectionControl()
        {
            InitializeComponent();
            this.DataContextChanged+=new DependencyPropertyChangedEventHandler(GuidedConnectionControl_DataContextChanged);
        }

        private void GuidedConnectionControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The "as" cast yields null for any other DataContext type, which clears a previously
            // captured model.
            _gudedConnectToDeviceModel = e.NewValue as GuidedConnectionViewModel;
        }

        /// <summary>
        /// This constructor also hooks DataContextChanged, so the view model is captured
        /// through it.
        /// </summary>
        public GuidedConnectionControl(IUnityContainer unityContainer, IEventAggregator eventAggregator)
        {
            Container = unityContainer;
            InitializeComponent();
            this.DataContextChanged+=new DependencyPropertyChangedEventHandler(GuidedConnectionControl_DataContextChanged);

        }

        private void ApplyLabels()
        {
            rbAddress.Content = _StringProvider.GetString("Address");
            rbTag.Content = _StringProvider.GetString("Tag");
            txtTimeRemaining.Text = _StringProvider.GetString("TimeRemaining");
            btnConnect.Content = _StringProvider.GetString("Connect");
            btnCancel.Content = _StringProvider.GetString("Cancel");
        }
        internal void Initialize()
        {
            // Container must already be set, for example by the two-argument constructor, or this
            // call fails.
            _StringProvider = Container.Resolve<IResourceProvider>();
            ApplyLabels();
        }

        /// <summary>
        /// If any character is not a digit, the whole input chunk is rejected, and marking it
        /// Handled stops the text from reaching the box. An empty chunk passes because All is true
        /// on an empty sequence.
        /// </summary>
        private void tbAddress_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            //Digits only
            if (!e.Text.All(char.IsDigit))
                e.Handled = true;
        }
        List<string> GetComposeConenctionString()
        {
           return _gudedConnectToDeviceModel.ComposeConnectionString();
        }

        private void btnConnect_Click(object sender, RoutedEventArgs e)
        {
            List<string> connectionString = GetComposeConenctionString();
            _gudedConnectToDeviceModel.ConnectDevice(connectionString);
        }
        
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            _gudedConnectToDeviceModel.StopConnection();
        }

       

    }
}
