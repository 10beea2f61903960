/*
 * Shows a data item's unit text in a single TextBox and keeps it updated. Initialize, which needs
 * DeviceWidget, Definition and Context already set, fetches the bindable data item, applies size,
 * margin and visibility from the definition, and subscribes to the item's PropertyChanged. Changes
 * from an EnumDataItem flow through SetText, which moves to the UI thread when needed. Mouse
 * movement or a left click on the TextBox shows the definition's help and label, and Dispose
 * detaches all these handlers before the base class cleans up.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows;

using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Windows.Input;

using System.Linq.Expressions;
using Unity;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;

using ProLink.Core;
using ProLink.Core.UI;
using ProLink.Core.Client;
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
using ProLink.Core.Configuration;


namespace ProLink.Controls
{
    public partial class UnitTextControl : ProLinkDataControl
    {
        public UnitTextControl()
        {
            InitializeComponent();
            
            // These handlers are hooked in the constructor, before Initialize, and read
            // DeviceWidget and Definition without guards, so both must be set before the user can
            // point at the TextBox.
            Textbox.PreviewMouseMove += Textbox_PreviewMouseMove;
            Textbox.PreviewMouseLeftButtonDown += Textbox_PreviewMouseLeftButtonDown;
            
            
        }

        private void Textbox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            

            DeviceWidget.ShowControlHelp(DeviceWidget.ResourceProvider.GetString(Definition.Description));
            DeviceWidget.ShowControlLabel(DeviceWidget.ResourceProvider.GetString(Definition.Label));
        }

        private void Textbox_PreviewMouseMove(object sender, MouseEventArgs e)
        {

            DeviceWidget.ShowControlHelp(DeviceWidget.ResourceProvider.GetString(Definition.Description));
            DeviceWidget.ShowControlLabel(DeviceWidget.ResourceProvider.GetString(Definition.Label));
        }

        public bool DefaultValue { get; set; }
       
        public override void Initialize()
        {
            // A null data item skips all the setup below, leaving size, margin, visibility and
            // updates at their defaults.
            DataItem = DeviceWidget.GetOrCreateBindableDataItem(Definition.DataItem);
            

			if (DataItem != null)
			{
				DataContext = DataItem;
				// Only a FixedUnitDataItem gets its text copied here, once; other items show text
				// only after a PropertyChanged arrives.
				if (DataItem.Definition.TypeOf == "FixedUnitDataItem")
				{
					Textbox.Text = DataItem.Text;
				}
				if(Definition.Width != -1)
				{
				   Textbox.Width = Definition.Width;
				}
				if (Definition.Height != -1)
				{
				   Textbox.Height = Definition.Height;
				}
				// A Definition that is not a UnitLineTextDefinition yields null here, and the
				// Margin read then throws.
				var unittextlinedefinition = Definition as UnitLineTextDefinition;
				if(!string.IsNullOrWhiteSpace(unittextlinedefinition.Margin))
				{
					// RemoveEmptyEntries drops blank parts, so "1,,2,3,4" still gives four values;
					// fewer than four values throws.
					string[] sMargin = unittextlinedefinition.Margin.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

					Margin = new Thickness(Convert.ToDouble(sMargin[0]), Convert.ToDouble(sMargin[1]), Convert.ToDouble(sMargin[2]), Convert.ToDouble(sMargin[3]));
				}

				DataItem.PropertyChanged += DataItem_PropertyChanged;

				Textbox.Visibility = Definition.Visible ? Visibility.Visible : Visibility.Collapsed;

				// A non-matching IncludeIf feature set hides the TextBox even when
				// Definition.Visible is true.
				if (!string.IsNullOrWhiteSpace(Definition.IncludeIf))
				{
					if (!Context.Device.IsFeatureSetMatch(Definition.IncludeIf))
					{
						Textbox.Visibility = Visibility.Collapsed;
					}
				}
			}

        }

        private void DataItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
          // Any property change from an EnumDataItem refreshes the whole text; senders of other
          // types are ignored.
          EnumDataItem eDateItem = sender as EnumDataItem;
          if (eDateItem != null && eDateItem.CurrentEnumDataValue != null)
            {
                // The value is compared by its string form; when it equals "253" the item's
                // formatted text is shown instead of the enum entry's text.
                if (eDateItem.CurrentEnumDataValue.Value.ToString() == "253")
                {
                    SetText(eDateItem.GetFormatedText());
                    return;
                }
                
                SetText(eDateItem.CurrentEnumDataValue.Text);
            }
        }

        private void SetText(string text)
        {
            if (Dispatcher.CheckAccess())
            {
                Textbox.Text = text;
            }
            else
            {
                // Invoke blocks until the UI thread runs SetText again, where CheckAccess passes
                // and the text is written.
                Dispatcher.Invoke(DispatcherPriority.Normal, new SetUnitTextDelegate(SetText), text);
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Handlers are removed before base.Dispose so no event reaches a control that is being
        /// torn down.
        /// </summary>
        protected override void Dispose(bool disposable)
        {
            if (disposable)
            {
                Container = null;
                EventAggregator = null;

                Textbox.PreviewMouseMove -= Textbox_PreviewMouseMove;
                Textbox.PreviewMouseLeftButtonDown -= Textbox_PreviewMouseLeftButtonDown;
                
                if (DataItem != null)
                {
                    DataItem.PropertyChanged -= DataItem_PropertyChanged;
                }
            }

            base.Dispose(disposable);
        }
        #endregion

        #region Delegates

        private delegate void SetUnitTextDelegate(string text);

        #endregion
    }
}
