/*
 * Builds a WPF Grid from a grid definition. Initialize applies an optional four-part margin, then
 * BuildLayout turns the semicolon-separated column and row specs into ColumnDefinitions and
 * RowDefinitions. BuildLayout then creates each child control through DeviceControlFactory and
 * places it by the child's Column, Row and Span, putting a collapsed placeholder wherever a child
 * is excluded by an include rule or not created. Definition, Context and DeviceWidget must be set
 * before Initialize, because BuildLayout reads all three. The Enabled and Visible setters push
 * their values to the WPF properties through the dispatcher, Close removes the DeviceWidget from
 * the device, and the add, insert and remove members have empty bodies.
 */
using ColumnDefinition = System.Windows.Controls.ColumnDefinition;
using RowDefinition = System.Windows.Controls.RowDefinition;
using Microsoft.Practices.Composite.Events;
using Unity;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace ProLink.Controls
{
    /// <summary>
    /// Represents control that's used to layout inner controls in a grid-like fashion
    /// </summary>
    public class ProLinkGridLayoutEx : Grid, IProLinkControl, IProLinkContainerControl,IProLinkControlEx
    {
        public IUnityContainer Container { get; set; }
        public IEventAggregator EventAggregator { get; set; }
        public ControlDefinition Definition { get; set; }
        public IDevice Device { get; set; }
        public IDeviceWidget DeviceWidget { get; set; }
        public IDeviceContext Context { get; set; }

        /// <summary>
        /// Backing value for Enabled; it is a public field, so writing it directly does not change
        /// IsEnabled.
        /// </summary>
        public bool _Enabled = true;
        public bool Enabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                _Enabled = value;
                // Dispatcher.Invoke runs synchronously on the UI thread, so the setter can be
                // called from any thread and returns only after IsEnabled has changed.
                this.Dispatcher.Invoke(new Action(() => { this.IsEnabled = value; }));
            }
        }

        public bool HideorShowVisibility { get; set; }


        public bool _Visible = true;
        public bool Visible
        {
            get
            {
                return _Visible;
            }
            set
            {
                _Visible = value;
                // Collapsed rather than Hidden, so a grid that is not visible also gives up its
                // layout space.
                this.Dispatcher.Invoke(new Action(() => { this.Visibility = _Visible ? Visibility.Visible : Visibility.Collapsed; }));
            }
        }

        public ProLinkControlCollection ControlList { get; set; }

        public ProLinkGridLayoutEx()
        {
            ControlList = new ProLinkControlCollection();
            DataContextChanged += ProLinkGrid_DataContextChanged;
        }

        public void Initialize()
        {
            // initialize top-level properties
            if (!string.IsNullOrWhiteSpace(Definition.Margin))
            {
                // Margin is read as four comma-separated numbers in left, top, right, bottom
                // order, such as "5,10,5,0", each parsed with the current culture; fewer than four
                // parts makes the indexing throw.
                var marginParams = Definition.Margin.Split(',');
                this.Margin = new Thickness(Convert.ToDouble(marginParams[0]), Convert.ToDouble(marginParams[1]), Convert.ToDouble(marginParams[2]), Convert.ToDouble(marginParams[3]));
            }

            // initialize layout
            BuildLayout(Definition as GridDefinitionEx);

            // set keyboard navigation mode
            KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.Local);
        }

        private void BuildLayout(GridDefinitionEx gridDefinition)
        {
            // extract col & row def by column and row spec pretty much the same as a standard grid
            List<string> cols = gridDefinition.Columns.Split(';').Select(p => p.Substring(p.IndexOf('=') + 1)).ToList();
            // Each spec entry keeps only the text after its first '=', so Columns
            // "a=Auto;b=*;c=120" gives ["Auto", "*", "120"]; an entry without '=' is kept whole
            // because IndexOf returns -1. MinColumnWidth is read the same way when present.
            List<string> minwidth = new List<string>();

            bool IsMinWidthEnabled = false;
            if (!string.IsNullOrEmpty(gridDefinition.MinColumnWidth))
            {
                IsMinWidthEnabled = true;
                minwidth = gridDefinition.MinColumnWidth.Split(';').Select(p => p.Substring(p.IndexOf('=') + 1)).ToList();
            }
            List<string> rows = gridDefinition.Rows.Split(';').Select(p => p.Substring(p.IndexOf('=') + 1)).ToList();

            var colCount = cols.Count;
            var rowCount = rows.Count;

            // A NaN width lets the grid take its size from its container and content instead of a
            // fixed value.
            this.Width = double.NaN;

            for (int i = 0; i < colCount; i++)
            {
                var colDef = new ColumnDefinition();
                var width = cols[i];

                // Only the exact strings "Auto" and "*" are special, and "*" always means one star
                // share; any other text is parsed as a pixel width, so "120" becomes a 120-pixel
                // column.
                switch (width)
                {
                    case "Auto":
                        colDef.Width = GridLength.Auto;
                        break;
                    case "*":
                        colDef.Width = new GridLength(1, GridUnitType.Star);
                        break;
                    default:
                        colDef.Width = new GridLength(Convert.ToDouble(width), GridUnitType.Pixel);
                        break;
                }

                // Minimum widths are matched to columns by position, so MinColumnWidth needs at
                // least as many entries as Columns.
                if (IsMinWidthEnabled)
                {
                    var minWidth = minwidth[i];
                    colDef.MinWidth = Convert.ToDouble(minWidth);
                }

                ColumnDefinitions.Add(colDef);
            }

            for (int i = 0; i < rowCount; i++)
            {
                var rowDef = new RowDefinition();
                var height = rows[i];

                switch (height)
                {
                    case "Auto":
                        rowDef.Height = GridLength.Auto;
                        break;
                    case "*":
                        rowDef.Height = new GridLength(1, GridUnitType.Star);
                        break;
                    default:
                        rowDef.Height = new GridLength(Convert.ToDouble(height), GridUnitType.Pixel);
                        break;
                }

                RowDefinitions.Add(rowDef);
            }

            // Children are visited in definition order, and only ControlDefinition entries are
            // considered.
            foreach (ControlDefinition child in gridDefinition.Children.OfType<ControlDefinition>())
            {

                UIElement control;
                if (!string.IsNullOrWhiteSpace(child.IncludeIf))
                {
                    // The include rule is registered before it is tested, so the device knows
                    // about this child whether or not it is currently included.
                    Context.Device.RegisterControlWithIncludeRule(this, child, DeviceWidget);
                    if (!Context.Device.IsFeatureSetMatch(child.IncludeIf))
                    {
                        // The excluded child is represented by a collapsed element that takes no
                        // space in the grid.
                        UIElement TempCtrl = new UIElement() { Visibility = Visibility.Collapsed };
                        this.Children.Add(TempCtrl);
                        continue;
                    }
                }

                control = DeviceControlFactory.CreateControl(DeviceWidget, this, child, this);

                // CreateControl may return null; a collapsed placeholder then takes its place so
                // the Children order still matches the definition list.
                if (control == null)
                {
                    this.Children.Add(new UIElement() { Visibility = Visibility.Collapsed });
                    continue;
                }

                // A definition marked not visible still gets its control created and positioned;
                // the control is only collapsed.
                if (!child.Visible && control != null)
                {
                    control.Visibility = Visibility.Collapsed;
                }

                // Column and Row index into the definitions built above, and Span widens the
                // control across columns only.
                SetColumn(control, child.Column);
                SetRow(control, child.Row);
                SetColumnSpan(control, child.Span);

                Children.Add(control);
            }
        }
        
        public void AddControl(ControlDefinition controlDefinition)
        {
        }

        private void ProLinkGrid_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            object newValue = e.NewValue;
        }

        public void RemoveControl(string name)
        {
        }

        /// <summary>
        /// Close detaches only this grid's DeviceWidget from the device; the child controls are not
        /// closed here.
        /// </summary>
        public void Close()
        {
            Context.Device.RemoveControl(DeviceWidget);
        }

        public void InsertControl(ControlDefinition controlDefinition, int Elementindex)
        {
        }

        public void OnCultureChanged(string culture)
        {

        }

        public void Dispose()
        {

        }
    }
}
