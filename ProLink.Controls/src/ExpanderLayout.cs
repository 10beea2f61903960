/*
 * Builds a collapsible WPF group from a ControlDefinition. Initialize reads the definition's
 * label, margin and width, then creates one element per child definition through
 * DeviceControlFactory and stacks them in an inner Grid that becomes the expander's content.
 * Children whose IncludeIf rule does not match the device's feature set are registered with the
 * device but not created. Created elements are tracked in a dictionary keyed by definition, so
 * RemoveControlHandler can later take them out of the grid. Methods that touch UI elements check
 * the Dispatcher and, when called from another thread, re-invoke themselves synchronously on the
 * UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.IO.Ports;
using System.Diagnostics.CodeAnalysis;

using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;

using Microsoft.Practices.Composite.Logging;
using Unity;

using NLog;
using Microsoft.Practices.Composite;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;
namespace ProLink.Controls
{
    /// <summary>
    /// Expander that lays out the child controls of a group definition in a grid.
    /// </summary>
    public class ExpanderLayout : Expander, IProLinkControl, IDisposable, IProLinkContainerControl, IProLinkControlEx, ILocalizable
    {
        #region Members
        /// <summary>
        /// Class-scoped NLog logger, used for per-child failures in Initialize and InsertControl so
        /// that one bad definition does not stop the rest.
        /// </summary>
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Inner Grid, whatever its name suggests, that receives every element created by
        /// InsertControl and is assigned as the expander's Content at the end of Initialize.
        /// </summary>
        private readonly Grid stackpanel = new Grid();
        /// <summary>
        /// Maps each child definition to the element the factory built for it. AddControl and
        /// InsertControl fill it, RemoveControlHandler reads it, and Dispose sets it to null.
        /// </summary>
        private Dictionary<ControlDefinition, UIElement> ControlDictionary = new Dictionary<ControlDefinition, UIElement>();
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor with NO parameters needed by XAML
        /// </summary>
        public ExpanderLayout()
        {
            // Starts as an empty collection, so ControlList is not null before Dispose.
            this.ControlList = new ProLinkControlCollection();
            // Both handlers use DeviceWidget and Definition, which are assigned after
            // construction, so those must be set before the user can expand or collapse the group.
            // Dispose removes both subscriptions.
            this.Expanded += new System.Windows.RoutedEventHandler(OnExpandedItems);
            this.Collapsed += new System.Windows.RoutedEventHandler(OnCollapsedItems);
        }
        #endregion
        /// <summary>
        /// Backing field for Visible. Because it is public, writing it directly changes the
        /// reported value without updating Visibility.
        /// </summary>
        public bool _Visible;
        #region Properties

        /// <summary>
        /// Gets or sets the group definition
        /// </summary>
        public ControlDefinition Definition { get; set; }
        /// <summary>
        /// Gets or sets the provider
        /// </summary>
        public IDeviceWidget DeviceWidget { get; set; }
        /// <summary>
        ///  Gets or sets device context for this operations
        /// </summary>
        public IDeviceContext Context { get; set; }
        public bool Enabled { get; set; }
        /// <summary>
        /// The setter records the flag, then runs synchronously on the UI thread. False maps to
        /// Collapsed rather than Hidden, so the group gives up its layout space.
        /// </summary>
        public bool Visible
        {
            get { return _Visible; }
            set
            {
                this._Visible = value;
                this.Dispatcher.Invoke
             (
                    new Action(() =>
                    {
                        if (value)
                        {
                            this.Visibility = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            this.Visibility = System.Windows.Visibility.Collapsed;
                        }
                    })
             );
            }
        }
        public bool HideorShowVisibility { get; set; }
        /// <summary>
        /// Gets or sets the child controls
        /// </summary>

        public ProLinkControlCollection ControlList
        { get; set; }
        /// <summary>
        /// Gets or sets the Unity Container
        /// </summary>
        public IUnityContainer Container { get; set; }
        /// <summary>
        /// Gets or sets the Unity EventAggregator
        /// </summary>
        public IEventAggregator EventAggregator { get; set; }


        #endregion
        /// <summary>
        /// Called when a new collection of child controls needs to be expanded
        /// </summary>
        private void OnExpandedItems(object sender, RoutedEventArgs e)
        {
            // Looks up a control by this fixed name through the widget. Nothing happens unless
            // that control exists and is a ProLinkGroupExpander.
            IProLinkControl control = DeviceWidget.GetControl("AdvancedSettingsShowFactoryValues");
            if (control != null)
            {
               
                ProLinkGroupExpander groupExpander = control as ProLinkGroupExpander;
                if (groupExpander != null)
                {
                    // Mirrors this expander's open state onto that group, then reapplies width and
                    // margin from the definition.
                    groupExpander.IsExpanded = true;
                    this.Width =System.Convert.ToDouble(Definition.Width);
                    string[] arrValues = Definition.Margin.Split(new char[] { ',' });
                    this.Margin = new Thickness(System.Convert.ToDouble(arrValues[0]), System.Convert.ToDouble(arrValues[1]), System.Convert.ToDouble(arrValues[2]), System.Convert.ToDouble(arrValues[3]));
                }
            }
        }

        /// <summary>
        /// Called when a new collection of child controls needs to be collapsed
        /// </summary>
        private void OnCollapsedItems(object sender, RoutedEventArgs e)
        {
            IProLinkControl control = DeviceWidget.GetControl("AdvancedSettingsShowFactoryValues");
            if (control != null)
            {
                ProLinkGroupExpander groupExpander = control as ProLinkGroupExpander;
                if (groupExpander != null)
                {
                    // Same as the expanded handler, except IsExpanded is set to false; width and
                    // margin are recomputed identically.
                    groupExpander.IsExpanded = false;
                    this.Width = System.Convert.ToDouble(Definition.Width);
                    string[] arrValues = Definition.Margin.Split(new char[] { ',' });
                    this.Margin = new Thickness(System.Convert.ToDouble(arrValues[0]), System.Convert.ToDouble(arrValues[1]), System.Convert.ToDouble(arrValues[2]), System.Convert.ToDouble(arrValues[3]));
                }
            }
        }
        #region Methods

       /// <summary>
        /// Initializes the user control prior to display
        /// </summary>
        public void Initialize()
        {
            stackpanel.HorizontalAlignment = HorizontalAlignment.Left;
            ExpanderDefinition expdefs = new ExpanderDefinition { Name = Definition.Name };
            // Header becomes the localized string for the definition's Label key, so it holds a
            // plain string, not a control.
            this.Header = Context.ResourceProvider.GetString(Definition.Label);
            this.FontWeight = FontWeights.Bold;

            expdefs.Description = Definition.Description;
            expdefs.Access = Definition.Access;
            
            // Apply margin from control definition
            string[] arrValues = Definition.Margin.Split(new char[] { ',' });
            this.Margin = new Thickness(System.Convert.ToDouble(arrValues[0]), System.Convert.ToDouble(arrValues[1]), System.Convert.ToDouble(arrValues[2]), System.Convert.ToDouble(arrValues[3]));
            // Starts at -1 so the first child's ordinal becomes 0. It counts every child,
            // including ones later skipped by IncludeIf or ones that throw.
            var elementIndex = -1;
            foreach (var controlDefinition in Definition.Children.OfType<ControlDefinition>())
            {

                try
                {
                   
                    elementIndex++;
                    // A negative ElementIndex marks a definition with no position yet; it gets its
                    // ordinal among the children and priority 0. For example, a third child with
                    // ElementIndex -1 is set to 2. Definitions that already hold an index keep it.
                    if (controlDefinition.ElementIndex < 0)
                    {
                        controlDefinition.ElementIndex = elementIndex;
                        controlDefinition.Priority = 0;
                    }

                    // Registration happens before the feature-set test, so a control skipped now
                    // is still registered with the device under its include rule.
                    if (!string.IsNullOrWhiteSpace(controlDefinition.IncludeIf))
                    {
                        //register include rules for each control
                        Context.Device.RegisterControlWithIncludeRule(this, controlDefinition, DeviceWidget);
                        // When the rule does not match, no element is created or added to the
                        // grid, and the loop moves on.
                        if (!Context.Device.IsFeatureSetMatch(controlDefinition.IncludeIf))
                        {
                            // create blank item
                            var blank = new UIElement { Visibility = Visibility.Collapsed };
                            continue;
                        } 
                    }
                    // Passes the definition's stored index, which may be the one just assigned
                    // above.
                    InsertControl(controlDefinition, controlDefinition.ElementIndex);
                }
                catch (Exception ex)
                {
                    // Logs and continues, so one failing child leaves the others in place.
                    log.Error("Exception Captured", ex);
                }
            }

            // Content is set only after all children have been added to the grid.
            this.Content = stackpanel;
            // FindResource throws if no resource with the key StatusGroupEx is in scope.
            this.Style = this.FindResource("StatusGroupEx") as Style;
            // Apply width from control definition
            this.Width =System.Convert.ToDouble(Definition.Width);
            IsExpanded = false;
            // Local mode scopes the children's TabIndex values to this expander.
            KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.Local);
        }
        /// <summary>
        /// Applies one enabled state to the header, when it is an IProLinkControl, and to
        /// qualifying child controls.
        /// </summary>
        public void EnableDisableGroup(bool IsEnabled)
        {
            if (this.Dispatcher.CheckAccess())
            {
                // Initialize sets Header to a string, so this branch acts only when Header holds
                // an IProLinkControl instead.
                var control = this.Header as IProLinkControl;

                if (control != null)
                {
                    control.Enabled = IsEnabled;
                }

                foreach (var controlDefinition in Definition.Children.OfType<ControlDefinition>())
                {
                    // Children are found by name through the widget, not through
                    // ControlDictionary.
                    var childControl = (IProLinkControl)DeviceWidget.GetControl(controlDefinition.Name);

                    // A child is updated when its access is "ReadWrite" or its definition is
                    // marked Enabled. Other children keep their current state.
                    if (childControl != null && controlDefinition.Access == "ReadWrite")
                    {
                        childControl.Enabled = IsEnabled;
                    }
                    if (childControl != null && controlDefinition.Enabled)
                    {
                        childControl.Enabled = IsEnabled;
                    }
                }
            }
            else
            {
                // Off the UI thread, the call is re-queued to the Dispatcher at Normal priority
                // and waits for completion.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new SetEnableDisableGroupDelegate(EnableDisableGroup), IsEnabled);
            }
        }

        public void Close()
        {
            // Removes the whole widget from the device; this group's own children are not disposed
            // here.
            Context.Device.RemoveControl(DeviceWidget);
        }
        /// <summary>
        /// Adds a control inside the group
        /// </summary>
        /// <param name="controlDefinition">Control for control definition</param>
        public void AddControl(ControlDefinition controlDefinition)
        {
            // Unlike InsertControl, this keeps the element in the dictionary and as a logical
            // child but does not add it to the grid, so this layout does not display it.
            var newControl = DeviceControlFactory.CreateControl(DeviceWidget, this, controlDefinition, this);
            ControlDictionary[controlDefinition] = newControl;
            this.AddLogicalChild(newControl);
        }
        public void RemoveControl(string name)
        {
            // Invoke blocks until RemoveControlHandler has run on the UI thread.
            this.Dispatcher.Invoke(new RemoveGroupControlDelegate(RemoveControlHandler), name);
        }

        /// <summary>
        /// These typed delegates let Dispatcher.Invoke re-enter the matching method with its
        /// arguments.
        /// </summary>
        private delegate void InsertControlDelegate(ControlDefinition controlDefinition, int Elementindex);
        private delegate void RemoveGroupControlDelegate(string name);
        private delegate void SetEnableDisableGroupDelegate(bool IsEnabled);
        /// <summary>
        /// Method for inserting new control inside group
        /// </summary>
        public void InsertControl(ControlDefinition controlDefinition, int Elementindex)
        {
            if (this.Dispatcher.CheckAccess())
            {
                try
                {
                    var newControl = DeviceControlFactory.CreateControl(DeviceWidget, this, controlDefinition, this);

                    // Definitions marked not Visible still get an element, but it starts
                    // collapsed.
                    if (!controlDefinition.Visible && newControl != null)
                    {
                        newControl.Visibility = Visibility.Collapsed;
                    }
                    // Indexer assignment replaces the existing entry if the same definition is
                    // inserted twice.
                    ControlDictionary[controlDefinition] = newControl;

                    // Clamps the requested position to the current visual child count.
                    if (this.VisualChildrenCount < Elementindex)
                    {
                        Elementindex = this.VisualChildrenCount; // append to end of list
                    }

                    var grid = newControl;
                    // Add appends to the grid's children, so an element's place follows the order
                    // of InsertControl calls.
                    stackpanel.Children.Add(grid);
                    // Reapplies the group-wide enabled state using this child's Enabled flag. Each
                    // insert therefore resets every qualifying child to the value of the latest
                    // inserted definition.
                    EnableDisableGroup(controlDefinition.Enabled);
                    Elementindex++;
                }
                catch (Exception ex)
                {
                    this.log.Error("Exception captured in ExpanderLayout::  InsertControl(): " + ex.Message);
                }
            }
            else
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new InsertControlDelegate(InsertControl), controlDefinition, new object[] { Elementindex });
            }
        }

        public void OnCultureChanged(string culture)
        {
            // Only logs; the header and child labels are not refreshed here.
            log.Info("ExpanderLayout.cs :: ILocalizable.cs : OnCultureChanged()");
        }


        /// <summary>
        /// Set the Label for the group defined header
        /// </summary>
        /// <param name="Label">Resource string to use as a label</param>
        public void SetLabel(string Label)
        {
            // SetLabel and SetLabelText act only when Header is a SelectControl. With the string
            // header set by Initialize, they do nothing.
            SelectControl control = this.Header as SelectControl;

            if (control != null)
            {
                control.SetLabel(Label);
            }
        }
        public void SetLabelText(string text)
        {
            SelectControl control = this.Header as SelectControl;

            if (control != null)
            {
                control.SetLabelText(text);
            }
        }
        /// <summary>
        /// Method for removing controls from the control list.
        /// </summary>
        public void RemoveControlHandler(string name)
        {
            // Names that are not in ControlList are ignored.
            if (this.ControlList.Contains(name))
            {
                IProLinkControl control = this.ControlList[name];
                this.ControlList.Remove(control);
                // FirstOrDefault over a dictionary yields a pair with a null Key when nothing
                // matches, which the next check relies on. Only the first definition with that
                // name is removed.
                var entry = this.ControlDictionary.FirstOrDefault(p => p.Key != null && p.Key.Name == name);
                if (entry.Key != null)
                {
                    if (entry.Value != null)
                    {
                        // Taking the element out of the grid is what removes it from the screen.
                        this.stackpanel.Children.Remove(entry.Value);
                    }
                    this.ControlDictionary.Remove(entry.Key);
                }
                      RemoveControl(name);
                // Forces a layout pass right away after the removal.
                this.UpdateLayout();
            }
        }
        public void Dispose()
        {
            Dispose(true);
        }
        /// <summary>
        /// Implementation to dispose all the UI elements
        /// </summary>
        /// <param name="isDisposable"></param>
        protected virtual void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                 // Each grid child that is an IProLinkControl is disposed directly. A ScrollViewer
                 // is unwrapped, and its content is disposed if it is one; other elements are left
                 // as they are.
                 if (this.stackpanel.Children != null)
                    {
                        foreach (UIElement element in this.stackpanel.Children)
                        {
                            if (element != null)
                            {
                                IProLinkControl control = null;
                                if (element is IProLinkControl)
                                {
                                    control = element as IProLinkControl;
                                }
                                else if (element is System.Windows.Controls.ScrollViewer)
                                {
                                    System.Windows.Controls.ScrollViewer scrollView = element as System.Windows.Controls.ScrollViewer;
                                    if (scrollView != null)
                                    {
                                        control = scrollView.Content as IProLinkControl;
                                    }
                                }
                                if (control != null)
                                {
                                    ((IDisposable)control).Dispose();
                                    control = null;
                                }
                            }
                        }
                        // Clearing the grid's children has to happen on the UI thread, so the call
                        // is marshalled there when needed.
                        if (this.Dispatcher.CheckAccess())
                        {
                            this.stackpanel.Children.Clear();
                        }
                        else
                        {
                            this.Dispatcher.Invoke(new Action(() => { this.stackpanel.Children.Clear(); }));
                        }
                    }
                // Dispose must be the last call on this instance: afterwards ControlDictionary and
                // ControlList are null.
                if (this.ControlDictionary != null)
                {
                    this.ControlDictionary.Clear();
                    this.ControlDictionary = null;
                }
                if (this.ControlList != null)
                {
                    this.ControlList.Dispose();
                    this.ControlList = null;
                }
                // Removing a new delegate instance works because delegates compare equal by target
                // and method, matching the ones added in the constructor.
                this.Expanded -= new System.Windows.RoutedEventHandler(OnExpandedItems);
                this.Collapsed -= new System.Windows.RoutedEventHandler(OnCollapsedItems);
                // Dropping these references releases the group's ties to the widget, device
                // context, container and event aggregator.
                this.DeviceWidget = null;
                this.Context = null;
                this.Definition = null;
                this.Container = null;
                this.EventAggregator = null;
                this.ControlList = null;
            }
        }
        #endregion

    }
}
