/*
 * Builds a WPF grid of device controls from a GridDefinition and holds it as a container for those
 * controls. Initialize must run after Definition, Context and DeviceWidget are assigned: it
 * applies the margin and then calls BuildLayout. BuildLayout creates each child through
 * DeviceControlFactory and places it with a row and column cursor. Prepend, Span and Append move
 * that cursor, and a child marked IsLast starts a new row. The Enabled and Visible setters store a
 * flag and then apply it on the UI thread. Dispose disposes the child controls, clears the
 * children on the UI thread and drops the held references.
 */
namespace ProLink.Controls
{
    using ColumnDefinition = System.Windows.Controls.ColumnDefinition;
    using RowDefinition = System.Windows.Controls.RowDefinition;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Microsoft.Practices.Composite.Events;
    using Unity;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.UI;

    public class ProLinkGridLayout : Grid, IProLinkControl, IDisposable, IProLinkContainerControl, IProLinkControlEx, ILocalizable
    {
        /// <summary>
        /// These backing fields start true, so the grid reports itself enabled and visible before
        /// either setter runs.
        /// </summary>
        public bool _Enabled = true;
        public bool _Visible = true;
        public ProLinkGridLayout()
        {
            ControlList = new ProLinkControlCollection();
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(ProLinkGrid_DataContextChanged);
        }

        public IUnityContainer Container { get; set; }
        public IEventAggregator EventAggregator { get; set; }
        public ControlDefinition Definition { get; set; }
        public IDevice Device { get; set; }
        public IDeviceWidget DeviceWidget { get; set; }
        public IDeviceContext Context { get; set; }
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
                // called from any thread and returns only after IsEnabled is applied.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.IsEnabled = value;
                }));
     
            }


        }
        public bool HideorShowVisibility { get; set; }
        public bool Visible
        {
            get
            {
                return _Visible;
            }
            set
            {
                _Visible = value;

                this.Dispatcher.Invoke(new Action(() =>
                {
                    // Collapsed rather than Hidden, so a hidden grid takes no layout space.
                    this.Visibility = _Visible ? Visibility.Visible : Visibility.Collapsed;
                }));
            }

        }
        public ProLinkControlCollection ControlList { get; set; }
        public void Initialize()
        {
            // The margin must have four comma-separated numbers in the order left, top, right,
            // bottom, for example "5,0,5,0" gives Thickness(5,0,5,0); fewer parts throw
            // IndexOutOfRangeException.
            if (!string.IsNullOrWhiteSpace(Definition.Margin))
            {
                string[] margin = (Definition.Margin.Split(','));
                this.Margin = new System.Windows.Thickness(Convert.ToDouble(margin[0]), Convert.ToDouble(margin[1]), Convert.ToDouble(margin[2]), Convert.ToDouble(margin[3]));
            }
            // Definition must be a GridDefinition, and Context and DeviceWidget must already be
            // set, because BuildLayout uses all three.
            this.BuildLayout(Definition as GridDefinition);
            // Local mode makes the TabIndex values of the children count relative to this grid.
            KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.Local);
        }

        private void BuildLayout(GridDefinition gridDefinition)
        {
            // Every column is a fixed 20 pixels wide, so a ColumnCount of 12 gives a 240-pixel
            // grid and a child with Span 3 is 60 pixels wide.
            for (int x = 0; x < gridDefinition.ColumnCount; x++)
            {
                ColumnDefinition cd = new ColumnDefinition();
                cd.Width = new GridLength(20, GridUnitType.Pixel);
                ColumnDefinitions.Add(cd);
            }

            // The first row is added before the loop, and Auto height sizes each row to its
            // tallest child.
            RowDefinition rd = new RowDefinition();
            rd.Height = new GridLength(1, GridUnitType.Auto);
            RowDefinitions.Add(rd);
            int row = 0;
            int column = 0;
            
            // Cursor trace: a child with Prepend 2, Span 4 and Append 1 that starts at column 0
            // lands in column 2, spans 4 columns, and leaves the next child starting at column 7.
            foreach (ControlDefinition controlDef in gridDefinition.Children)
            {
                //If control has IncludeIf, check if feature set matches and show command only if macthes
                if (!string.IsNullOrWhiteSpace(controlDef.IncludeIf))
                {
                    // The control is registered with its include rule before the feature set is
                    // tested, so it is registered even when it is then excluded.
                    Context.Device.RegisterControlWithIncludeRule(this, controlDef, DeviceWidget);

                    if (!Context.Device.IsFeatureSetMatch(controlDef.IncludeIf))
                    {
                        // An excluded child leaves a hidden placeholder in Children with no row or
                        // column set, and the cursor does not move, so the next child takes the
                        // cell it would have used.
                        UIElement uiEle = new UIElement();
                        uiEle.Visibility = Visibility.Hidden;
                        Children.Add(uiEle);
                        continue;
                    }
                }

                // CreateControl may return null; an empty element then keeps the cell, so the
                // placement below does not throw and the later children are still built.
                UIElement control = DeviceControlFactory.CreateControl(DeviceWidget, this, controlDef, this) ?? new UIElement();
                // Hidden keeps the cells the control occupies, so the children that follow keep
                // their positions.
                if (!controlDef.Visible)
                {
                    if (control != null)
                        control.Visibility = Visibility.Hidden;
                }
                if (controlDef.Prepend > 0)
                {
                    // The spacer takes Prepend columns, and the control itself starts after them.
                    TextBlock textBlock = new TextBlock();
                    Grid.SetColumn(textBlock, column);
                    Grid.SetRow(textBlock, row);
                    Grid.SetColumnSpan(textBlock, controlDef.Prepend);
                    column += controlDef.Prepend;
                }

                Grid.SetColumn(control, column);
                Grid.SetRow(control, row);
                Grid.SetColumnSpan(control, controlDef.Span);
                Children.Add(control);
                column += controlDef.Span;

                if (controlDef.Append > 0)
                {
                    TextBlock textBlock = new TextBlock();
                    Grid.SetColumn(textBlock, column);
                    Grid.SetRow(textBlock, row);
                    Grid.SetColumnSpan(textBlock, controlDef.Append);
                    column += controlDef.Append;
                }

                // IsLast closes the current row: a new Auto row is added and the cursor returns to
                // column 0.
                if (controlDef.IsLast)
                {
                    RowDefinition rowDefinition = new RowDefinition();
                    rowDefinition.Height = new GridLength(1, GridUnitType.Auto);
                    RowDefinitions.Add(rowDefinition);
                    row++;
                    column = 0;
                }
            }
        }

        #region IProLinkControl Members

        /// <summary>
        /// Children come only from the definition in BuildLayout, so adding or removing controls at
        /// run time throws.
        /// </summary>
        public void AddControl(ControlDefinition controlDefinition)
        {
            throw new NotSupportedException();
        }

        void ProLinkGrid_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        public void RemoveControl(string name)
        {
            throw new NotSupportedException();
        }

        #endregion

        /// <summary>
        /// Unregisters this grid's widget from the device held by the context.
        /// </summary>
        public void Close()
        {
            Context.Device.RemoveControl(DeviceWidget);

        }

        #region IProLinkControlEx members

        public void InsertControl(ControlDefinition controlDefinition, int Elementindex)
        {

        }

        #endregion

        #region ILocalizable members
        public void OnCultureChanged(string culture)
        {

        }
        #endregion

        #region IDisposable members
        /// <summary>
        /// Finalization is suppressed because all cleanup runs here.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (Children != null)
                {
                    // Children that implement IProLinkControl are disposed before the collection
                    // is cleared.
                    foreach (UIElement ctrl in Children)
                    {
                        if (ctrl != null)
                        {
                            IProLinkControl p = ctrl as IProLinkControl;
                            if (p != null)
                                p.Dispose();
                        }
                    }
                }
                // Children can be changed only on the UI thread, so the code clears them directly
                // when it is already there and marshals the call otherwise.
                if (this.Dispatcher.CheckAccess())
                {
                    this.Children.Clear();
                }
                else
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.Children.Clear();

                    }));

                }
            }
            // This step and the ones after it run even when disposing is false.
            if (ControlList != null)
            {
                ControlList.Clear();
                ControlList = null;
            }
            if (Definition != null)
            {
                Definition.Dispose();
                Definition = null;
            }
            // Removing works with a new delegate instance, because delegate equality compares the
            // target and the method.
            this.DataContextChanged -= new DependencyPropertyChangedEventHandler(ProLinkGrid_DataContextChanged);

            DeviceWidget = null;
            Context = null;
            Definition = null;
            Container = null;
            EventAggregator = null;

        }
    
    #endregion
    }
}
