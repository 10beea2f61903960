/*
 * Base user control for ProLink controls. Its dependency properties (name, label, width, style,
 * init flag and IncludeIf) are set in XAML and feed CreateControlDefinition, which
 * ControlInitialize calls only when ControlInitializeRequired is true. Initialize subscribes
 * OnCultureChanged to the context resource provider's LanguageChanged event, and Close and Dispose
 * unsubscribe it. ApplyControlState is a layout hook that runs on Loaded and, for LabelControl
 * instances, whenever ControlType changes. The Enabled, Visible and HideorShowVisibility setters,
 * and Dispose, run their work synchronously on the dispatcher thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ProLink.Controls
{
    using ProLink.Core.UI;
    using ProLink.Core.Client;
    using ProLink.Core;
    using Microsoft.Practices.Composite.Events;
    using Unity;
    using ProLink.Core.Configuration;
    using System.ComponentModel;


    public class ProLinkControl : UserControl, IProLinkControl, IDisposable, IProLinkDataControl, IProLinkControlEx, ILocalizable, IBindControl, INotifyPropertyChanged
    {
        public static readonly DependencyProperty ControlNameProperty =
            DependencyProperty.Register("ControlName", typeof(string), typeof(ProLinkControl), new UIPropertyMetadata());

        public static readonly DependencyProperty ControlWidthProperty =
            DependencyProperty.Register("ControlWidth", typeof(int), typeof(ProLinkControl), new UIPropertyMetadata());

        public static readonly DependencyProperty ControlLabelProperty =
            DependencyProperty.Register("ControlLabel", typeof(string), typeof(ProLinkControl), new UIPropertyMetadata());

        public static readonly DependencyProperty ControlInitializeRequiredProperty =
            DependencyProperty.Register("ControlInitializeRequired", typeof(bool), typeof(ProLinkControl), new UIPropertyMetadata(false));

        /// <summary>
        /// Defaults to Wave, so assigning Wave to a fresh control raises no change callback.
        /// </summary>
        public static readonly DependencyProperty ControlTypeProperty =
           DependencyProperty.Register("ControlType", typeof(ControlStyle), typeof(ProLinkControl), new UIPropertyMetadata(ControlStyle.Wave, ControlStyleChangedCallback));

        public static readonly DependencyProperty IncludeIfProperty =
           DependencyProperty.Register("IncludeIf", typeof(string), typeof(ProLinkControl), new UIPropertyMetadata());

        private bool _Visible = true;

        private bool _HideorShowVisibility = true;

        /// <summary>
        /// Backing delegate for the custom PropertyChanged accessors below, so subclasses can also
        /// reach the handlers.
        /// </summary>
        protected PropertyChangedEventHandler _PropertyChanged;

        public ProLinkControl() : base()
        {
            this.Loaded += new RoutedEventHandler(ProLinkControl_Loaded);
        }

        public void Dispose()
        {
            // Dispose touches event handlers and other dispatcher-bound state, so it runs on the
            // UI thread; Invoke blocks the caller until that work is done.
            if (this.Dispatcher.CheckAccess())
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }
            else
            {
                this.Dispatcher.Invoke((Action)(() =>
                {
                    this.Dispose(true);
                    GC.SuppressFinalize(this);
                }));
            }
        }

        protected virtual void Dispose(bool disposable)
        {
            if (disposable)
            {
                // Removal works with a new delegate instance because delegate equality compares
                // target and method.
                this.Loaded -= new RoutedEventHandler(ProLinkControl_Loaded);

                if (this.Context != null && this.Context.Device != null && this.Context.Device.ResourceProvider != null)
                    this.Context.Device.ResourceProvider.LanguageChanged -= OnCultureChanged;

                this.Container = null;

                // The definition is disposed and then cleared, so a second Dispose skips it.
                if (this.Definition != null)
                {
                    this.Definition.Dispose();
                    this.Definition = null;
                }

                this.DeviceWidget = null;
                this.EventAggregator = null;
                this.DeviceWidget = null;
            }
        }

        /// <summary>
        /// ControlInitializeRequired defaults to false, and in that case Definition is left as it
        /// is.
        /// </summary>
        public void ControlInitialize()
        {
            if (this.ControlInitializeRequired)
            {
                this.Definition = CreateControlDefinition();
            }
        }

        private void ProLinkControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.ApplyControlState();
        }

        public virtual ControlDefinition CreateControlDefinition()
        {
            var def = new ControlDefinition();
            def.Name = this.ControlName;
            def.Label = this.ControlLabel;
            // 0 is the value of an unset int property, so the definition's own Width is kept.
            if (this.ControlWidth != 0)
            {
                def.Width = this.ControlWidth;
            }

            return def;
        }

        public IUnityContainer Container { get; set; }
        public IEventAggregator EventAggregator { get; set; }
        public virtual void OnCultureChanged(string culture)
        {
        }

        public ControlDefinition Definition { get; set; }

        public IDeviceWidget DeviceWidget { get; set; }

        public ProLink.Core.UI.IDeviceContext Context { get; set; }

        public virtual bool Enabled
        {
            get
            {
                return this.IsEnabled;
            }
            set
            {
                // Invoke is synchronous, so the new state is applied before the setter returns.
                this.Dispatcher.Invoke((Action)(() => { this.IsEnabled = value; }));
            }
        }

        /// <summary>
        /// False collapses the control so it takes no layout space; HideorShowVisibility below
        /// hides it but keeps its space.
        /// </summary>
        public bool Visible {
            get { return _Visible; }
            set
            {
                // Visible and HideorShowVisibility both write Visibility, so the last setter
                // called wins while the other backing field keeps its own value.
                this.Dispatcher.Invoke((Action)(() =>
                { 
                    _Visible = value; 
                    this.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                }));                  
            }
        }

        public bool HideorShowVisibility
        {
            get { return _HideorShowVisibility; }
            set
            {
                this.Dispatcher.Invoke((Action)(() =>
                {
                    _HideorShowVisibility = value;
                    this.Visibility = value ? Visibility.Visible : Visibility.Hidden;                   
                }));
            }
        }   
        
        public virtual void SetWriteStatus(ItemResult result)
        {
        }

        public virtual void SetWriteStatus(StatusCode statusCode)
        {

        }

        /// <summary>
        /// Needs Context and its ResourceProvider to be non-null; each call adds one more
        /// subscription.
        /// </summary>
        public virtual void Initialize()
        {
            this.Context.ResourceProvider.LanguageChanged += OnCultureChanged;
        }

        public virtual void Close()
        {
            // Checks ResourceProvider for null but still requires Context.
            if (this.Context.ResourceProvider != null)
            {
                this.Context.ResourceProvider.LanguageChanged -= OnCultureChanged;
            }
        }

        public string ControlName
        {
            get { return (string)GetValue(ControlNameProperty);  }
            set { SetValue(ControlNameProperty, value); }
        }

        public int ControlWidth
        {
            get { return (int)GetValue(ControlWidthProperty); }
            set { SetValue(ControlWidthProperty, value); }
        }

        public string ControlLabel
        {
            get { return (string)GetValue(ControlLabelProperty); }
            set { SetValue(ControlLabelProperty, value); }
        }

        public bool ControlInitializeRequired
        {
            get { return (bool)GetValue(ControlInitializeRequiredProperty); }
            set { SetValue(ControlInitializeRequiredProperty, value); }
        }

        public ControlStyle ControlType
        {
            get { return (ControlStyle)GetValue(ControlTypeProperty); }
            set { SetValue(ControlTypeProperty, value); }
        }

        public string IncludeIf
        {
            get { return (string)GetValue(IncludeIfProperty); }
            set { SetValue(IncludeIfProperty, value); }
        }

        /// <summary>
        /// Only LabelControl instances react; other subclasses get ApplyControlState only on
        /// Loaded.
        /// </summary>
        public static void ControlStyleChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as LabelControl;
            if (control != null)
            {
                control.ApplyControlState();
            }
        }

        /// <summary>
        /// Layout hook that subclasses override; it does nothing here.
        /// </summary>
        protected virtual void ApplyControlState()
        {
        }

        #region INotifyPropertyChanged Implementation
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._PropertyChanged += value; }
            remove { this._PropertyChanged -= value; }
        }

        /// <summary>
        /// Raises on the caller's thread, and only when there are subscribers.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this._PropertyChanged != null)
            {
                _PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
