/*
 * Shows a group of device controls as one expandable tree row whose only item is a vertical panel
 * holding the child controls. Initialize builds the header from localized resources, then walks
 * the definition's children. It puts a collapsed placeholder in the slot of each child whose
 * include rule fails and a factory-built control at the element index of each other child. Insert,
 * remove, label and enable/visibility calls go through the control's dispatcher, so callers on
 * other threads can use them. The header is rebuilt on language changes, and Close or Dispose drop
 * that subscription.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Practices.Composite.Events;
using Unity;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
namespace ProLink.Controls
{
    public class ProLinkGroupControl : TreeViewItem, IProLinkControl, IDisposable, IProLinkContainerControl, IProLinkControlEx, ILocalizable
    {
        public IUnityContainer Container { get; set; }
        public IEventAggregator EventAggregator { get; set; }
        readonly Logger log = LogManager.GetCurrentClassLogger();
        StackPanel stackpanel = new StackPanel();
        /// <summary>
        /// Starts true; only the Enabled setter changes it, and that setter also pushes the value
        /// to IsEnabled.
        /// </summary>
        public bool _Enabled = true;
        /// <summary>
        /// Starts false whatever the real Visibility is, and changes only when the Visible setter
        /// is used.
        /// </summary>
        public bool _Visible;

        public ProLinkGroupControl()
        {
                this.ControlList=new ProLinkControlCollection();
                stackpanel.Background = new SolidColorBrush(Colors.White);
                stackpanel.Orientation = Orientation.Vertical;
                stackpanel.HorizontalAlignment = HorizontalAlignment.Left;
                // The panel is the TreeViewItem's only item, so child controls render inside one
                // expandable row instead of as separate tree nodes; Dispose clears this item
                // again.
                this.Items.Add(this.stackpanel);
        }

        public ProLinkControlCollection ControlList { get; set; }
        public ControlDefinition Definition { get; set; }

        public bool HideorShowVisibility { get; set; }

        public IDeviceWidget DeviceWidget { get; set; }
        public IDeviceContext Context { get; set; }

        public bool Enabled {
            get
            {
                return _Enabled;
            }
            set
            {
                _Enabled = value;
                // Invoke runs synchronously on the UI thread, so the setter can be called from any
                // thread and returns only after IsEnabled is updated.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.IsEnabled = value;
                }));
            }
        }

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
                    // False maps to Collapsed rather than Hidden, so a hidden group also gives up
                    // its layout space.
                    this.Visibility = (value == true) ? Visibility.Visible : Visibility.Collapsed; ;


                }));
            }
        }

        /// <summary>
        /// Builds a fresh header from the localized Label and adds the localized unit in
        /// parentheses when UnitItem is set, e.g. "Speed" with unit "rpm" gives "Speed(rpm)". It
        /// runs from Initialize, on language change and from OnCultureChanged, with no dispatcher
        /// call of its own.
        /// </summary>
        private void ApplyLabels()
        {
            TextBlock _textBlock = new TextBlock();
            _textBlock.FontWeight = FontWeights.SemiBold;
            _textBlock.FontSize = 12;

            _textBlock.Text = Context.ResourceProvider.GetString(Definition.Label);
            if (!String.IsNullOrEmpty(Definition.UnitItem))
                _textBlock.Text += ("(" + Context.ResourceProvider.GetString(Definition.UnitItem) + ")");
            Header = _textBlock;
        }

        public void Initialize()
        {
            // Subscribing here lets a later language switch rebuild the header; Close and Dispose
            // remove this handler.
            Context.ResourceProvider.LanguageChanged+=new LanguageChangedDelegate(ResourceProvider_LanguageChanged);
            ApplyLabels();
            //for TreeView
            int counter=-1;
            int visibleCount = 0;
           foreach (ControlDefinition _controlDefinition in this.Definition.Children)
           {
                try
                {
                     counter++;
                 // A child without an explicit index gets its list position and priority 0, e.g.
                 // the third child gets ElementIndex 2.
                 if (_controlDefinition.ElementIndex < 0)
                 {
                     _controlDefinition.ElementIndex = counter;
                     _controlDefinition.Priority = 0;
                 }
                    
                        if (!String.IsNullOrWhiteSpace(_controlDefinition.IncludeIf))
                        {
                            // Registration comes before the match test, so the device learns the
                            // rule even for children that start out excluded.
                            this.Context.Device.RegisterControlWithIncludeRule(this, _controlDefinition, DeviceWidget);
                            if (!this.Context.Device.IsFeatureSetMatch(_controlDefinition.IncludeIf))
                            {
                                // An excluded child still takes its slot with a collapsed
                                // placeholder, which keeps later indexes aligned: with children A
                                // (excluded) and B, the placeholder sits at 0 and B at 1.
                                // Placeholders are not counted in visibleCount.
                                UIElement _tempUIElement = new UIElement();
                                _tempUIElement.Visibility = Visibility.Collapsed;
                                this.stackpanel.Children.Insert(counter, _tempUIElement);
                                continue;
                            }
                        }
                    //TreeView Margin Addded
                        GroupControlDefinition groupCtrDef = this.Definition as GroupControlDefinition;
                        if (!String.IsNullOrWhiteSpace(groupCtrDef.Margin))
                        {
                            string[] margin= groupCtrDef.Margin.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                            this.Margin = new  System.Windows.Thickness(Convert.ToDouble(margin[0]),Convert.ToDouble(margin[1]),Convert.ToDouble(margin[2]),Convert.ToDouble(margin[3]));                        
                        }
                     this.InsertControl(_controlDefinition, _controlDefinition.ElementIndex);
                    // InsertControl catches its own failures, so a child is counted here even if
                    // its control could not be created.
                    visibleCount ++;
                   
                }

                catch (Exception e)
                {
                    log.Error("Exception Captured", e);
                }
            }
                // After the loop the group opens expanded, and local tab navigation keeps Tab
                // moving among its children.
                IsExpanded = true;
                KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.Local);
                // When no child reached insertion, the definition is marked invisible.
                if (visibleCount == 0)
                    Definition.Visible = false;
            }
   

        void ResourceProvider_LanguageChanged(string culture)
        {
            ApplyLabels();
        }

        public void AddControl(ControlDefinition controlDefinition)
        {
            // Appends to the end of the panel with no index handling or dispatcher call, so it
            // must be called on the UI thread.
            UIElement newControl = DeviceControlFactory.CreateControl(DeviceWidget, this, controlDefinition, this);
            this.stackpanel.Children.Add(newControl);
        }

        private delegate void GroupInsertControlDelegate(ControlDefinition controlDefinition,int Elementindex);
        public void InsertControl(ControlDefinition controlDefinition,int Elementindex)
        {
            // Off the UI thread the method calls itself again through the dispatcher,
            // synchronously and with the same arguments.
            if (this.Dispatcher.CheckAccess())
            {

                try
                {
                    UIElement newControl = DeviceControlFactory.CreateControl(DeviceWidget, this, controlDefinition, this);
                    // An index past the end is clamped so the control is appended, e.g. with 2
                    // children an ElementIndex of 5 inserts at 2; creation or insert failures are
                    // only logged.
                    if (stackpanel.Children.Count < Elementindex)
                        Elementindex = stackpanel.Children.Count;
                    this.stackpanel.Children.Insert(Elementindex, newControl);


                }

                catch (Exception e)
                {
                    log.Error("Exception captured in ProLinkGroupControl::  InsertControl(): " + e.Message);
                }
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal,
                        new GroupInsertControlDelegate(InsertControl), controlDefinition, Elementindex);
            }
        }

        /// <summary>
        /// Replaces the header with the localized text for the given key, without the unit suffix
        /// that ApplyLabels adds; the next language change brings back the definition's label.
        /// </summary>
        public void SetLabel(string Label)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                TextBlock _textBlock = new TextBlock();
                _textBlock.FontWeight = FontWeights.SemiBold;
                _textBlock.FontSize = 12;

                _textBlock.Text = Context.ResourceProvider.GetString(Label);
                Header = _textBlock;
            }));
        }
        

        /// <summary>
        /// Uses the text as given, with no resource lookup.
        /// </summary>
        public void SetLabelText(string text)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                TextBlock _textBlock = new TextBlock();
                _textBlock.FontWeight = FontWeights.SemiBold;
                _textBlock.FontSize = 12;
                _textBlock.Text = text;
                Header = _textBlock;
            }));


        }

        private delegate void RemoveControlDelegate(string name);
        public void RemoveControlHandler(string name)
        {
            // Does nothing unless the name is in ControlList and its element is really in the
            // panel. Removal goes panel, item refresh, unsubscribe, ControlList, then
            // DeviceWidget, so the widget is told last.
            if (this.ControlList.Contains(name))
            {
                UIElement uiElementToRemove = this.ControlList[name] as UIElement;
                if(uiElementToRemove != null && stackpanel.Children.Contains(uiElementToRemove))
                {
                    stackpanel.Children.Remove(uiElementToRemove);                
                    this.Items.Refresh();
                    DeviceWidget.UnsubscribeItem(name);
                    ControlList.Remove(name);
                    IProLinkControl control = uiElementToRemove as IProLinkControl;
                    this.DeviceWidget.RemoveControl(control);
                }
            }
        }

        /// <summary>
        /// Removes a ProlinkControl based on Name.
        /// </summary>
        public void RemoveControl(String name)
        {

            // Invoke blocks until the handler has run on the UI thread.
            this.Dispatcher.Invoke(new RemoveControlDelegate(RemoveControlHandler), name);

     
        }
      
        public void Close()
        {
            // Detaches the device widget from the device and drops the language subscription.
            Context.Device.RemoveControl(this.DeviceWidget);
            Context.ResourceProvider.LanguageChanged -= new LanguageChangedDelegate(ResourceProvider_LanguageChanged);
        }

        public void OnCultureChanged(string culture)
        {
            ApplyLabels();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);

        }

        protected virtual void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
              if (Context.ResourceProvider != null)
              {
                  // Removing a new delegate instance works because delegates with the same target
                  // and method compare equal.
                  Context.ResourceProvider.LanguageChanged -= new LanguageChangedDelegate(ResourceProvider_LanguageChanged);
              }
                DeviceWidget = null;
                if (Definition != null)
                {
                    Definition.Dispose();
                    Definition = null;
                }
                Container = null; 
                EventAggregator = null;
                // Clearing Items detaches the panel before the field is nulled; ControlList is
                // disposed as well as released.
                Items.Clear();
                stackpanel = null;
                if (ControlList != null)
                 {
                     ControlList.Dispose();
                     ControlList = null; 
                 }
            }
        }
    }
}
