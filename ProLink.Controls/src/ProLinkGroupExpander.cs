/*
 * Hosts a set of device controls as a collapsible tree item whose children are kept sorted by
 * their localized label. Initialize builds the header and creates one child for each
 * ControlDefinition in Definition.Children through DeviceControlFactory. It records each created
 * element in ControlDictionary, then rebuilds Items in label order, and a language change repeats
 * that sort. Methods that touch Items check the Dispatcher and, when called off the UI thread,
 * re-invoke themselves on it synchronously. Initialize must run after Definition, DeviceWidget and
 * Context are set, and Close undoes its language subscription.
 */
namespace ProLink.Controls
{
    #region Imports
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;
    using Microsoft.Practices.Composite.Events;
    using Unity;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.Configuration;
    using ProLink.Core.UI;
    using NLog;
    #endregion
    /// <summary>
    /// Represents a group of related controls such as a table or collection of
    /// labels or button to present read only data or help control the function
    /// of a device.
    /// </summary>
    public class ProLinkGroupExpander : TreeViewItem, IProLinkControl, System.IDisposable, IProLinkContainerControl, IProLinkControlEx, ILocalizable
    {
        #region Constructor

        public ProLinkGroupExpander()
        {
            ControlList = new ProLinkControlCollection();
        }
        #endregion

        #region Delegate Methods

        /// <summary>
        /// Signatures mirror InsertControl, LoadAlphabeticalOrder, RemoveControlHandler and
        /// EnableDisableGroup so Dispatcher.Invoke can call those methods again on the UI thread.
        /// </summary>
        private delegate void InsertControlDelegate(ControlDefinition controlDefinition, int Elementindex);
        private delegate void LoadControlAlphabeticalOrderDelegate();
        private delegate void RemoveGroupControlDelegate(string name);
        private delegate void SetEnableDisableGroupDelegate(bool IsEnabled);
        #endregion

        #region Private Members
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Maps each definition to the element created for it. LoadAlphabeticalOrder looks elements
        /// up here by a control's Definition, so every control in ControlList needs its definition
        /// as a key or the rebuild throws KeyNotFoundException.
        /// </summary>
        private System.Collections.Generic.Dictionary<ControlDefinition, UIElement> ControlDictionary = new System.Collections.Generic.Dictionary<ControlDefinition, UIElement>();
        #endregion

        #region IProLinkControl Members

        public ControlDefinition Definition { get; set; }
        public IDeviceWidget DeviceWidget { get; set; }
        public IDeviceContext Context { get; set; }
        public bool Enabled { get; set; }
        public bool Visible { get; set; }
        public bool HideorShowVisibility { get; set; }
        public ProLinkControlCollection ControlList { get; set; }
        public IUnityContainer Container { get; set; }
        public IEventAggregator EventAggregator { get; set; }
        #endregion

        #region IProLinkContainerControl Members
        public void Initialize()
        {
            int index;
            // This named group gets a bold, fixed 780-wide layout with a left margin of -60. The
            // other three margin sides come from Definition.Margin split on commas, which
            // therefore needs at least four parts, e.g. "0,5,10,5" gives top 5, right 10, bottom
            // 5.
            if (Definition.Name == "AdvancedSettingsShowFactoryValues")
            {
                ProLinkGroupExpanderDefinition groupExpanderDefinition = new ProLinkGroupExpanderDefinition() { Name = Definition.Name };
                this.FontWeight = System.Windows.FontWeights.Bold;
                groupExpanderDefinition.Description = Definition.Description;
                groupExpanderDefinition.Access = Definition.Access;
                this.Width = System.Convert.ToDouble("780");
                var indexMargin = Definition.Margin.Split(',');
                this.Margin = new Thickness(System.Convert.ToDouble("-60"), System.Convert.ToDouble(indexMargin[1]), System.Convert.ToDouble(indexMargin[2]), System.Convert.ToDouble(indexMargin[3]));
            }
            else
            {
                // Every other group gets a header control built by the factory from a LineSelect
                // definition that copies the group's name, label, description and access and uses
                // a semibold font.
                LineSelectDefinition groupDefinition = new LineSelectDefinition();
                groupDefinition.Name = Definition.Name;
                groupDefinition.Label = Definition.Label;
                groupDefinition.TypeOf = "LineSelect";
                groupDefinition.Description = Definition.Description;
                groupDefinition.Access = Definition.Access;
                groupDefinition.FontWeight = System.Windows.FontWeights.SemiBold.ToString();
                UIElement uiElm = DeviceControlFactory.CreateControl(DeviceWidget, (IProLinkContainerControl)this, (ControlDefinition)groupDefinition, this);
                this.Header = uiElm;
            }
            // Subscribed here and removed in Close, so each Initialize needs a matching Close.
            Context.ResourceProvider.LanguageChanged += ResourceProvider_LanguageChanged;
            // index counts every ControlDefinition child, starting at 0 for the first, so it is
            // the child's position in Definition.Children.
            index = -1;
            foreach (ControlDefinition controlDefinition in Definition.Children.OfType<ControlDefinition>())
            {
                try
                {
                    index++;
                    // A negative ElementIndex means none was given. The child then takes its
                    // position, e.g. the third child gets 2, and priority 0, which also keeps
                    // InsertControl from receiving a negative index.
                    if (controlDefinition.ElementIndex < 0)
                    {
                        controlDefinition.ElementIndex = index;
                        controlDefinition.Priority = 0;
                    }
                    if (!string.IsNullOrWhiteSpace(controlDefinition.IncludeIf))
                    {
                        // Registered before the match check, so the device knows about the control
                        // even while the rule excludes it.
                        Context.Device.RegisterControlWithIncludeRule(this, controlDefinition, DeviceWidget);

                        // When the feature set does not match, a collapsed bare UIElement holds
                        // the slot at index instead of a real control.
                        if (Context.Device.IsFeatureSetMatch(controlDefinition.IncludeIf) == false)
                        {
                            System.Windows.UIElement uiElm = new System.Windows.UIElement();
                            uiElm.Visibility = Visibility.Collapsed;
                            this.Items.Insert(index, uiElm);
                            continue;
                        }
                    }
                    InsertControl(controlDefinition, controlDefinition.ElementIndex);
                }
                catch (System.Exception e)
                {
                    // Each child has its own try, so a failing child is logged and the rest still
                    // load.
                    log.Error("Exception Captured", e);
                }
            }
            // Rebuilds Items from ControlList only, so the result holds just the controls found
            // there, sorted by label.
            LoadAlphabeticalOrder();
            this.IsExpanded = false;
            // Local tab navigation keeps Tab cycling within this group's items.
            System.Windows.Input.KeyboardNavigation.SetTabNavigation(this, System.Windows.Input.KeyboardNavigationMode.Local);


        }

        public void EnableDisableGroup(bool IsEnabled)
        {
            if (this.Dispatcher.CheckAccess())
            {
                // The header may not implement IProLinkControl; then only the children change.
                var uiElm = this.Header as IProLinkControl;
                if (uiElm != null)
                {
                    uiElm.Enabled = IsEnabled;
                }

                foreach (ControlDefinition controlDefinition in Definition.Children.OfType<ControlDefinition>())
                {
                    var control = this.DeviceWidget.GetControl(controlDefinition.Name);
                    // Only ReadWrite children are toggled. Children with other access keep their
                    // Enabled state, and names the widget cannot resolve are skipped.
                    if (control != null && controlDefinition.Access == "ReadWrite")
                    {
                        control.Enabled = IsEnabled;
                    }
                }
            }
            else
            {
                // Invoke blocks until the UI thread has run the method with the same flag.
                this.Dispatcher.Invoke(DispatcherPriority.Normal,
                                                new SetEnableDisableGroupDelegate(EnableDisableGroup),
                                                IsEnabled);
            }
        }

        public void Close()
        {
            Context.Device.RemoveControl(this.DeviceWidget);
            Context.ResourceProvider.LanguageChanged -= ResourceProvider_LanguageChanged;
        }
        /// <summary>
        /// Appends at the end with no sort and no visibility handling, unlike InsertControl.
        /// </summary>
        public void AddControl(ControlDefinition controlDefinition)
        {
            UIElement uiElm = DeviceControlFactory.CreateControl(DeviceWidget, this, controlDefinition, this);
            ControlDictionary[controlDefinition] = uiElm;
            this.Items.Add(uiElm);
        }

        public void LoadAlphabeticalOrder()
        {
            if (this.Dispatcher.CheckAccess())
            {
                // The sort key is the label translated through the widget's resource provider, so
                // the order follows the current language. OrderBy is stable, so equal labels keep
                // their ControlList order.
                var items = ControlList.OrderBy(PC => (DeviceWidget.ResourceProvider.GetString(PC.Definition.Label))).ToList();
                // Clearing first and re-adding through ControlDictionary discards any element not
                // reached from ControlList.
                this.Items.Clear();
                foreach (IProLinkControl s in items)
                {
                    this.Items.Add(ControlDictionary[s.Definition]);
                }
            }
            else
            {

                this.Dispatcher.Invoke(DispatcherPriority.Normal, new LoadControlAlphabeticalOrderDelegate(LoadAlphabeticalOrder));

            }

        }

        public void RemoveControl(string name)
        {
            // Always marshals synchronously, even when already on the UI thread.
            this.Dispatcher.Invoke(new RemoveGroupControlDelegate(RemoveControlHandler), name);
        }

        public void InsertControl(ControlDefinition controlDefinition, int Elementindex)
        {
            if (Dispatcher.CheckAccess())
            {
                try
                {
                    UIElement uiElm = DeviceControlFactory.CreateControl(DeviceWidget, this, controlDefinition, this);
                    // A definition marked not visible still gets an element, only collapsed, so it
                    // keeps its dictionary entry.
                    if (!controlDefinition.Visible && uiElm != null)
                    {
                        uiElm.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    ControlDictionary[controlDefinition] = uiElm;
                    // Clamps an index past the end to the end, e.g. with 3 items an index of 7
                    // inserts at 3. The sort that follows rebuilds Items, so the position holds
                    // only until that call.
                    if (this.Items.Count < Elementindex)
                    {
                        Elementindex = this.Items.Count;
                    }
                    this.Items.Insert(Elementindex, uiElm);
                    LoadAlphabeticalOrder();
                    this.UpdateLayout();
                }
                catch (System.Exception e)
                {
                    log.Error("Exception captured in ProLinkGroupExpander::  InsertControl(): " + e.Message);
                }
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new InsertControlDelegate(InsertControl),
                                                 controlDefinition,
                                                 Elementindex);
            }
        }
        #endregion

        #region IProLinkControlEx Members

        public void OnCultureChanged(string culture)
        {
        }

        public void SetLabel(string Label)
        {
            // Label calls go to the header only when it is a SelectControl; otherwise they do
            // nothing.
            SelectControl selectionControl = this.Header as SelectControl;
            if (selectionControl != null)
            {
                selectionControl.SetLabel(Label);
            }
        }

        public void SetLabelText(string text)
        {
            SelectControl selectionControl = this.Header as SelectControl;
            if (selectionControl != null)
            {
                selectionControl.SetLabelText(text);
            }
        }
        #endregion
        #region Event Handler
        /// <summary>
        /// Re-sorts because translated labels, and so their order, change with the language.
        /// </summary>
        private void ResourceProvider_LanguageChanged(string culture)
        {
            LoadAlphabeticalOrder();
        }
        #endregion
        #region Private Methods

        public void RemoveControlHandler(string name)
        {
            // Removes from both ControlList and Items, and does nothing when no control has that
            // name.
            if (this.ControlList.Contains(name))
            {
                IProLinkControl control = this.ControlList[name];
                this.ControlList.Remove(control);
                this.Items.Remove(control);
                this.UpdateLayout(); // forces layout to recalculate 
            }
        }
        #endregion
        #region IDisposable Members
        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Drops references and disposes ControlList. Members used by Initialize, sorting and
        /// EnableDisableGroup are null afterward, so the group must not be used again.
        /// </summary>
        protected virtual void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                DeviceWidget = null;
                Context = null;
                Definition = null;
                Container = null;
                EventAggregator = null;
                if (ControlList != null)
                {
                    ControlList.Dispose();
                    ControlList = null;
                }
                if (ControlDictionary != null)
                {
                    ControlDictionary.Clear();
                    ControlDictionary = null;
                }
            }
        }
        #endregion
    }
}
