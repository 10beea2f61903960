/*
 * A WPF user control that shows gauge header text through four string dependency properties, each
 * defaulting to an empty string. The host assigns Context, DeviceWidget, Container and
 * EventAggregator. When the control leaves the visual tree, its Unloaded handler calls Close,
 * which removes DeviceWidget from the context's device. Dispose drops those references, disposes
 * Definition and detaches the Unloaded handler. After Dispose, Context is null, so a later Close
 * does nothing.
 */
namespace ProLink.Controls
{
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.Configuration;
    using ProLink.Core.UI;
    using Microsoft.Practices.Composite.Events;
    using Unity;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.CodeDom.Compiler;
    using System.ComponentModel;

    /// <summary>
    /// Interaction logic for GaugeHeader
    /// </summary>
    public partial class GaugeHeader : UserControl, IProLinkControl, IDisposable
    {
        public IDeviceContext Context { get; set; }
        public IDeviceWidget DeviceWidget { get; set; }
        public IUnityContainer Container { get; set; }
        public IEventAggregator EventAggregator { get; set; }

        private ClientNDDADevice _Device { get; set; }

        /// <summary>
        /// The "" default means bindings read an empty string rather than null until a value is
        /// set.
        /// </summary>
        public static readonly DependencyProperty AssignmentProperty =
                DependencyProperty.Register("Assignment", typeof(string), typeof(GaugeHeader),
                        new UIPropertyMetadata(""));

        public string Assignment
        {
            get { return (string)GetValue(AssignmentProperty); }
            set { SetValue(AssignmentProperty, value); }
        }

        public static readonly DependencyProperty TagNameProperty =
                DependencyProperty.Register("TagName", typeof(string), typeof(GaugeHeader),
                        new UIPropertyMetadata(""));

        public string TagName
        {
            get { return (string)GetValue(TagNameProperty); }
            set { SetValue(TagNameProperty, value); }
        }

        public static readonly DependencyProperty TitleProperty =
                DependencyProperty.Register("Title", typeof(string), typeof(GaugeHeader),
                        new UIPropertyMetadata(""));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public static readonly DependencyProperty ItemLabelProperty =
                DependencyProperty.Register("ItemLabel", typeof(string), typeof(GaugeHeader),
                        new UIPropertyMetadata(""));

        public string ItemLabel
        {
            get { return (string)GetValue(ItemLabelProperty); }
            set { SetValue(ItemLabelProperty, value); }
        }

        public GaugeHeader()
            : base()
        {
            this.InitializeComponent();
            // Ties the removal of the widget from the device to the control being unloaded.
            this.Unloaded += new RoutedEventHandler(GaugeHeader_Unloaded);
        }

        private void GaugeHeader_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        public void Close()
        {
            // Context is null before the host assigns it and after Dispose; Context.Device itself
            // is not checked.
            if (this.Context != null)
            {
                this.Context.Device.RemoveControl(this.DeviceWidget);
            }
        }

        #region IProLinkControl
        public ControlDefinition Definition { get; set; }
        public bool Enabled { get; set; }
        public bool Visible { get; set; }

        /// <summary>
        /// No setup happens here; all state comes from properties set from outside.
        /// </summary>
        public void Initialize()
        {

        }

        public bool HideorShowVisibility { get; set; }
        #endregion

        #region IDisposable
        public void Dispose()
        {
            this.Dispose(true);
            // No finalizer needs to run once references are released here.
            System.GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposable)
        {
            // With false nothing is done, since only managed references are held.
            if (isDisposable == true)
            {
                this._Device = null;
                this.DeviceWidget = null;
                this.Context = null;

                // Setting Definition to null after disposing it keeps a second Dispose call from
                // disposing it again.
                if (this.Definition != null)
                {
                    this.Definition.Dispose();
                    this.Definition = null;
                }

                this.Container = null;
                this.EventAggregator = null;

                // Removal works with a new delegate instance because delegates compare equal when
                // they share a target and a method.
                this.Unloaded -= new RoutedEventHandler(GaugeHeader_Unloaded);
            }
        }
        #endregion
    }
}
