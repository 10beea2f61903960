/*
 * Hosts one device control inside a thin WPF border built from a BorderLayoutDefinition.
 * Initialize styles the border, builds the single child through DeviceControlFactory, then applies
 * width, margin and background from the definition and hooks mouse-move to show help and label
 * text through DeviceWidget. Definition, DeviceWidget and Context must be set before Initialize,
 * Close or the mouse handler run, since all three read them without null checks. Dispose disposes
 * the child, unhooks the handler and drops the service and definition references.
 */
using System;
using System.Text;
using System.Windows.Controls;
using Gigasoft.ProEssentials;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.Infrastructure;
using DataOrientation = Gigasoft.ProEssentials.Enums.DataOrientation;
using Director = Gigasoft.ProEssentials.Enums.Director;
using GraphingMethod = Gigasoft.ProEssentials.Enums.GraphingMethod;
using GridStyle = Gigasoft.ProEssentials.Enums.GridStyle;
using LegendPosition = Gigasoft.ProEssentials.Enums.LegendPosition;
using MeasuredTimeRange = Gigasoft.ProEssentials.Enums.MeasuredTimeRange;
using PointerCursor = Gigasoft.ProEssentials.Enums.PointerCursor;
using PointerDetail = Gigasoft.ProEssentials.Enums.PointerDetail;
using PointerFocus = Gigasoft.ProEssentials.Enums.PointerFocus;
using PointerStyle = Gigasoft.ProEssentials.Enums.PointerStyle;
using PwRuntimeDataMode = Gigasoft.ProEssentials.Enums.PwRuntimeDataMode;
using RegionControl = Gigasoft.ProEssentials.Enums.RegionControl;
using RulerMode = Gigasoft.ProEssentials.Enums.RulerMode;
using StatisticsType = Gigasoft.ProEssentials.Enums.StatisticsType;
using TrackingMode = Gigasoft.ProEssentials.Enums.TrackingMode;
using XYPhysicalData = Gigasoft.ProEssentials.XYPhysicalData;
using XYScaling = Gigasoft.ProEssentials.XYScaling;
using System.Windows.Markup;
using PeFM =Gigasoft.ProEssentials.Enums.Fill.Mode;
using System.Windows.Input;
using System.ComponentModel;
using ProLink.Core.UI;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using NLog;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;
using Unity;


namespace ProLink.Controls
{
   public class ProLinkBorderLayout : Border, IProLinkControl, IDisposable, IProLinkContainerControl, IProLinkControlEx, ILocalizable
    {
        public ProLinkBorderLayout()
        {
            ControlList = new ProLinkControlCollection();
            
        }

      public IUnityContainer Container { get; set; }

        public IEventAggregator EventAggregator { get; set; }

        public ControlDefinition Definition { get; set; }

        public IDevice Device { get; set; }

        public IDeviceWidget DeviceWidget { get; set; }

        public IDeviceContext Context { get; set; }

        bool _Enabled;
        public bool Enabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                _Enabled = value;
                // Dispatcher.Invoke runs the update synchronously on the UI thread, so this setter
                // can be called from a worker thread; _Enabled is stored first so the getter
                // already returns the new value.
                this.Dispatcher.Invoke(() =>
                {
                    IsEnabled = value;
                    // The disabled state gets one fixed border color and the enabled state
                    // another, replacing the black brush that Initialize sets.
                    if (!IsEnabled)
                    {
                        Color c = (Color)ColorConverter.ConvertFromString("#FF787878");
                        this.BorderBrush = new SolidColorBrush(c);

                    }
                    else
                    {
                        Color c = (Color)ColorConverter.ConvertFromString("#04000D");
                        this.BorderBrush = new SolidColorBrush(c);

                    }

                });
            }
        }

        public bool Visible { set; get; }

        public bool HideorShowVisibility { get; set; }

        public void Initialize()
        {
            // Transparent is the starting background; it is replaced below only when
            // Definition.Background is set.
            this.Background = new SolidColorBrush(Colors.Transparent);
            this.BorderBrush = new SolidColorBrush(Colors.Black);
            this.BorderThickness = new System.Windows.Thickness(.5d, .5d, .5d, .5d);

            // The as-cast yields null when Definition is not a BorderLayoutDefinition, and
            // BuildLayout then throws on layout.Children.
            var layout = Definition as BorderLayoutDefinition;
            BuildLayout(layout);

            // A width of -1 marks it as unset, so WPF sizes the border automatically.
            if (Definition.Width != -1)
            {
                this.Width = Definition.Width;
            }

            if (!string.IsNullOrWhiteSpace(Definition.Margin))
            {
                // Margin is read as left,top,right,bottom, so "2,4,2,4" gives left 2, top 4, right
                // 2 and bottom 4; fewer than four parts throws IndexOutOfRangeException and
                // non-numeric text throws FormatException.
                string[] sMargin = Definition.Margin.Split(',');
                this.Margin = new System.Windows.Thickness(Convert.ToDouble(sMargin[0]), Convert.ToDouble(sMargin[1]), Convert.ToDouble(sMargin[2]), Convert.ToDouble(sMargin[3]));
            }
            if (!string.IsNullOrEmpty(Definition.Background))
            {
                // BrushConverter accepts any WPF brush string, such as a named color or an
                // #AARRGGBB value; text it cannot parse throws.
                var bc = new BrushConverter();
                var b = (Brush)bc.ConvertFrom(Definition.Background);
                
                this.Background = b;
            }

            // Navigation mode None keeps the Tab key from moving focus among this border's
            // contents.
            KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.None);

            this.MouseMove += ProLinkBorderLayout_MouseMove;

        }

        private void ProLinkBorderLayout_MouseMove(object sender, MouseEventArgs e)
        {
             // Description and Label are used as resource keys, and the lookups run again on every
             // mouse move over the border.
             DeviceWidget.ShowControlHelp(DeviceWidget.ResourceProvider.GetString(Definition.Description));
                    DeviceWidget.ShowControlLabel(DeviceWidget.ResourceProvider.GetString(Definition.Label));
        }
        private void BuildLayout(BorderLayoutDefinition layout)
        {
            // Only the first child definition is used; indexing an empty Children list throws.
            var cdf = layout.Children[0] as ControlDefinition; ;
            // This border is passed both as the container and as the parent; the null check below
            // allows for a null result.
            var element = DeviceControlFactory.CreateControl(DeviceWidget, this, cdf, this);


            // An invisible definition keeps the child in the tree but Collapsed, so it takes no
            // layout space.
            if (!Definition.Visible && element != null)
            {
                element.Visibility = Visibility.Collapsed;
            }

            // The child is attached only when the layout reports at least one element; otherwise
            // the created element is dropped.
            if (layout.GetElementCount() > 0)
            {
                Child = element;
            }
        }

      private readonly Logger log = LogManager.GetCurrentClassLogger();
        public void AddControl(ControlDefinition controlDefinition)
        {
            log.Info("ProlinkBorderLayout.cs :: AnalogOutputMediator.cs : AddControl()");
        }

        public void RemoveControl(string name)
        {
            log.Info("ProlinkBorderLayout.cs :: AnalogOutputMediator.cs : RemoveControl()");
        }

        public ProLinkControlCollection ControlList { get; set; }


        public void Close()
        {
            // Close asks the device to remove this border's widget; it does not dispose this
            // control.
            Context.Device.RemoveControl(this.DeviceWidget);
        }

      public void InsertControl(ControlDefinition controlDefinition, int Elementindex)
        {
        }

        #region ILocalizable Members

        public void OnCultureChanged(string culture)
        {

        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Dispose(false) does nothing; with true the child is disposed first, and the handler is
        /// detached before DeviceWidget and Definition are nulled so a late mouse move cannot reach
        /// null references.
        /// </summary>
        protected virtual void Dispose(bool disposable)
        {
            if (disposable)
            {
                IProLinkControl childControl = this.Child as IProLinkControl;

                if (childControl != null)
                {
                    childControl.Dispose();
                    childControl = null;
                }
                if (ControlList != null)
                {
                    ControlList.Clear();
                    ControlList = null;
                }

                this.MouseMove -= ProLinkBorderLayout_MouseMove;
                Device = null;
                DeviceWidget = null;
                Context = null;
                Definition = null;
                Container = null;
                EventAggregator = null;
            }

        }
        #endregion
    }
}
