using System;
using System.Collections.Generic;
using System.ComponentModel;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.UI;
using IDeviceContext = ProLink.Core.UI.IDeviceContext;
using IWidget = ProLink.UI.IWidget;
using Unity;
using Microsoft.Practices.Composite.Events;

namespace ProLink.Controls
{
    
    /// <summary>
    /// A navigation window that acts as a widget and container. Its template may supply a close
    /// button "btnClose" and a drag border "bd".
    /// </summary>
    public class ProlinkNavigationWindow:NavigationWindow, IWidget, IDisposable, IProLinkControl, IProLinkContainerControl, IProLinkControlEx, INotifyPropertyChanged
    {
        protected Border bd;
#region Subscribed Events


        /// <summary>
        /// Event is fired when a control on the page requests that the page be closed.
        /// </summary>
        public event RequestCloseWidgetDelegate RequestCloseWidget
        {
            // The accessors discard the handler, so subscribing has no effect and this event is
            // never raised.
            add { }
            remove { }
        }

#endregion
#region Event Handlers


        /// <summary>
        /// Event is fired to notify the page that it has been closed.
        /// </summary>
        /// <remarks>
        /// This event is subscribed to by the device at the time this widget is activated.
        /// </remarks>
        public event WidgetClosedDelegate WidgetClosed
        {
            // The handler is discarded here too, so WidgetClosed never reaches subscribers.
            add { }
            remove { }
        }

#endregion

        #region Constructor, Destructor
        static ProlinkNavigationWindow()
        {
            // Makes WPF use the default style keyed to this type, which is where the "btnClose"
            // and "bd" template parts come from.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ProlinkNavigationWindow),
                        new FrameworkPropertyMetadata(typeof(ProlinkNavigationWindow)));
        }

        protected void OnPropertyChanged(string propertyName)
        {
             // Errors thrown by PropertyChanged handlers are logged and swallowed, so a failing
             // subscriber cannot break the property setter that raised it.
             try
             {
                 if (PropertyChanged!=null)
                 {
                     PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                 }
             }
             catch (Exception ex)
             {
                 log.Error("Exception Captured in ProlinkNavigationWindow:: OnPropertyChanged(): " +ex.Message); 
             }
        }

        public bool HideorShowVisibility { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Constructs an instance of this Widget page
        /// </summary>
        Logger log = LogManager.GetCurrentClassLogger(); 
        public ProlinkNavigationWindow()
        {
            // Both collections start non-null and stay non-null until Dispose sets them to null.
            ControlList = new ProLink.Core.UI.ProLinkControlCollection();
            IncludeIfCollection = new List<string>();
        }

        #endregion

        #region Eventhandlers

        /// <summary>
        /// Handles IWidget.ActivateWidget.
        /// </summary>
        /// <remarks>
        /// This is optional for the Widget when the ProLink application activates the widget page.
        /// The widget page may subscribe to events from the device so that it is updated
        /// correctly while active.
        /// </remarks>
        public virtual void ActivateWidget()
        {
            //  Do nothing.  Derived classes should subscribe to any needed device events
            //  (By Subscribing to events from the DeviceWidget object)
        }

        /// <summary>
        /// Handles IWidget.DeactivateWidget.
        /// </summary>
        /// <remarks>
        /// This is optional for the Widget when the ProLink application de-activates the widget page.
        /// This method should unsubscribe from any device events.
        /// </remarks>
        public virtual void DeactivateWidget()
        {
            //  Do nothing.  Derived classes should unsubscribe from any device events.
            //  (By Subscribing to events from the DeviceWidget object)
        }
        public void OnCultureChanged(string culture)
        {
            //  Do nothing.  Not yet supported.
        }
        /// <summary>
        /// Handles IWidget.Save.
        /// </summary>
        /// <remarks>
        /// If the Widget has a Save feature (a button that saves changes) then this method
        /// can be implemented by derived classes to perform the save.
        /// </remarks>
        public bool Save()
        {
            return true;
        }

        public void CancelChanges()
        {
            //  Do nothing.
        }



        public bool IsDirty
        {
            get { return true; }
        }
        #endregion

        #region Methods
        
        public override void OnApplyTemplate()
        {
            // Template children exist only after the base call. GetTemplateChild returns null for
            // a missing part, so each part is optional.
            base.OnApplyTemplate();
            Button btnClose = this.GetTemplateChild("btnClose") as Button;
            if (btnClose != null)
            {
                btnClose.Click += new RoutedEventHandler(btnClose_Click);
            }
            bd = this.GetTemplateChild("bd") as Border;
            if (bd != null)
            {
                bd.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(bd_PreviewMouseLeftButtonDown);
            }
        }
        void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Hosted content that is an IProLinkControl is closed first, then the window itself.
            IProLinkControl win = Content as IProLinkControl;
            if (win != null)
            {
                win.Close();
            }
            Close();
        }

        void bd_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held down, which is always the case inside this
            // handler. Using the Preview event lets the whole border act as a drag handle even
            // over its children.
            DragMove();
        }
        #endregion

        #region Subscribed Events


        /// <summary>
        /// Indicates whether the page can be closed by the operator
        /// </summary>
        public bool EnableCloseWidget { get; set; }
        public void OnRequestCloseDeviceWidget()
        {
            //  Do nothing.
        }

        #endregion
        
        #region Membe Variables

        /// <summary>
        /// This is the widget definition that creates this widget, and from which
        /// several other values are accessed (such as Name).
        /// </summary>
        /// <value></value>
        /// <returns>
        /// <see cref="ControlDefinition"/>
        /// </returns>
        public ControlDefinition Definition { get; set; }

        public IDeviceWidget DeviceWidget { get; set; }

        public IDeviceContext Context { get; set; }

        public bool Enabled { get; set; }

        /// <summary>
        /// The default always allows closing; override this to veto a close.
        /// </summary>
        public virtual bool PrepareToClose() 
        {
            return true; 
        }

        public bool Visible { get; set; }

        /// <summary>
        /// Both explicit Close implementations go to Window.Close, so closing through IWidget or
        /// IProLinkControl has the same effect.
        /// </summary>
        void IWidget.Close()
        {
            this.Close();
        }

        void IProLinkControl.Close()
        {
            this.Close();
        }

        /// <summary>
        /// Initializes this control.
        /// <remarks>
        /// This is where the derived classes can perform control initialization that cannot be performed in the constructor.
        /// </remarks>
        /// </summary>
        public virtual void Initialize()
        {
        }

        /// <summary>
        /// Return a designated header for the page to be displayed.  Return 
        /// a string if a text message is to be displayed.
        /// </summary>
        /// <returns></returns>
        public virtual object GetWidgetHeader()
        {
            // An empty string by default. Derived classes can return text or other header content.
            return string.Empty;
        }

#endregion

#region Implementation of ICOntrol


        /// <summary>
        ///   Control List contained in Control List
        /// </summary>
        public ProLinkControlCollection ControlList { get; set; }

        public void InsertControl(ControlDefinition controlDefinition, int Elementindex)
        {
        }

        public void AddControl(ControlDefinition controlDefinition)
        {
        }

        public void RemoveControl(string name)
        {
        }

    #endregion

        #region IProLinkControlEx Implementation

        /// <summary>
        /// Gets or sets the container.
        /// </summary>
        /// <value>The container.</value>
        public IUnityContainer Container { get; set; }
        /// <summary>
        /// Gets or sets the event aggregator.
        /// </summary>
        /// <value>The event aggregator.</value>
        public IEventAggregator EventAggregator { get; set; }
        /// <summary>
        /// Performs checks to determine if calibration activity can be terminated.
        /// </summary>
        /// <returns>true, if calibration activity can be terminated; otherwise, false.</returns>
        public virtual bool IsItSafeToClose(ref string status)
        {
            // The default allows closing and leaves status unchanged.
            return true;
        }


        #endregion

        #region IWidget Members
        public void HideWidget()
        {
        }

        public void ShowWidget()
        {
        }
        /// <summary>
        /// Handles IWidget.IsWidgetSubscriptionActive.
        /// </summary>
        /// <remarks>
        /// Returns true if the device widget is instantiated and if the widget subscription
        /// is active.  Otherwise false.
        /// </remarks>
        public bool IsWidgetSubscriptionActive
        {
            // False whenever no device widget is attached. The && check stops WidgetSubscription
            // from being read on null.
            get { return DeviceWidget != null && DeviceWidget.WidgetSubscription.IsActive; }
        }
        #endregion

        #region Dispose


        /// <summary>
        /// Performs a safe dispose of this instance.
        /// </summary>
        public void Dispose()
        {
            // This type has no finalizer, so only this call ever runs the release path.
            Dispose(true);
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        /// <param name="isDisposable">if set to <c>true</c> [is disposable].</param>
        protected virtual void Dispose(bool isDisposable)
        {
            // Only managed references are released. Passing false does nothing.
            if (isDisposable)
            {
                DeviceWidget = null;
                Context = null;
                Definition = null;

                // The null checks make a repeated Dispose a no-op for these collections.
                if (IncludeIfCollection != null)
                {
                    IncludeIfCollection.Clear();
                    IncludeIfCollection = null;
                }

                if (ControlList != null)
                {
                    // The window disposes ControlList, including any collection assigned through
                    // the setter. Callers should not keep using a list they handed in.
                    ControlList.Dispose();
                    ControlList = null;
                }
            }
        }


        #endregion

        public List<string> IncludeIfCollection { get; set; }
    }
}
