/*
 * A WPF grid that shows one of several named image states from its ImageStateDefinition and
 * exposes the chosen state and its localized label as dependency properties for XAML bindings.
 * Initialize must run after Definition and Context are set: it applies license gating, margin and
 * the default state, then subscribes to language changes, which the Unloaded handler removes
 * again. SetStatus and GetStatus can be called from any thread, since both run their work on the
 * UI dispatcher and block until it is done.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using ProLink.Core;
using System.Windows.Input;
using Core=ProLink.Core;
using ProLink.Core.UI;
using System.Drawing;
using IDeviceContext = ProLink.Core.UI.IDeviceContext;

namespace ProLink.Controls
{
    public class ProLinkImageStateGrid : Grid, IProLinkStatusControl
    {
        public bool _Visible;

		#region Control Interface
		public ControlDefinition Definition { get; set; }
		public Core.Client.IDeviceWidget DeviceWidget { get; set; }
		public IDeviceContext Context { get; set; }
		public bool Enabled { get; set; }
		/// <summary>
		/// When Definition names a license that the license service rejects, the field is forced to
		/// false and Visibility is left as it was; otherwise both change together through a
		/// synchronous Dispatcher.Invoke. Definition and Context must be non-null whenever a value
		/// is assigned.
		/// </summary>
		public bool Visible
        {
			get
            {
				return _Visible;
			}
            set
            {
                if ((!String.IsNullOrWhiteSpace(Definition.LicensedIf)) && !Context.LicenseService.IsValid(Definition.LicensedIf))
                {
                    _Visible = false;
                }
                else
                {
                    _Visible = value;
                    Dispatcher.Invoke(() =>
                    {
                        this.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                    });
                }
            }
		}

        void ProLinkImageStateGrid_Unloaded(object sender, RoutedEventArgs e)
        {
            if (Context != null && Context.ResourceProvider != null)
            {
                Context.ResourceProvider.LanguageChanged -= ResourceProvider_LanguageChanged;
            }
        }

        public void Initialize()
        {
            ImageStateDefinition imageStateGridDefinition = Definition as ImageStateDefinition; 
            if (imageStateGridDefinition != null)
            {
                if (!String.IsNullOrWhiteSpace(Definition.LicensedIf))
                {
                    // The setter repeats this license check, so an invalid license gives false
                    // either way.
                    Visible = Context.LicenseService.IsValid(Definition.LicensedIf);
                }

                if (!String.IsNullOrWhiteSpace(Definition.Margin))
                {
                    string[] thicknessValue = Definition.Margin.Split(',');
                    this.Margin = new Thickness(Convert.ToDouble(thicknessValue[0]), Convert.ToDouble(thicknessValue[1]), Convert.ToDouble(thicknessValue[2]), Convert.ToDouble(thicknessValue[3]));
                }
                if (!String.IsNullOrEmpty(imageStateGridDefinition.DefaultState))
                {
                   // The default state goes through SetStatus, so it gets the same size defaults
                   // and label lookup as any later state.
                   SetStatus(imageStateGridDefinition.DefaultState);
                }
            }

            // This subscription is made even when Definition is not an ImageStateDefinition, so
            // Context.ResourceProvider must already be set.
            Context.ResourceProvider.LanguageChanged +=ResourceProvider_LanguageChanged;
            this.Unloaded += new RoutedEventHandler(ProLinkImageStateGrid_Unloaded);
            
        }


        #endregion

        #region DependencyProperty
        public static readonly DependencyProperty LocalizedTextProperty =DependencyProperty.Register("LocalizedText", typeof(string), typeof(ProLinkImageStateGrid), new UIPropertyMetadata());
        #endregion

        #region Public Properties

        public string LocalizedText
        {
            get { return (string)GetValue(LocalizedTextProperty); }
            set { SetValue(LocalizedTextProperty, value); }
        }

        public static readonly DependencyProperty CurrentStateDefinitionProperty =DependencyProperty.Register("CurrentStateDefinition", typeof(ImageStateInfoDefinition), typeof(ProLinkImageStateGrid), new UIPropertyMetadata());
        public ImageStateInfoDefinition CurrentStateDefinition
        {
            get { return (ImageStateInfoDefinition)GetValue(CurrentStateDefinitionProperty); }
            set { SetValue(CurrentStateDefinitionProperty, value); }
        }

        #endregion

        #region IProLinkStatusControl Interface

        
        void ResourceProvider_LanguageChanged(string culture)
        {
            // Before any state has been chosen there is no label key to translate, so nothing
            // changes.
            if (CurrentStateDefinition != null)
            {
                LocalizedText = Context.ResourceProvider.GetString(CurrentStateDefinition.Label);
            }

        }

        public delegate string GetStatusDelegate();

        public string GetStatus()
        {
            string currentStatus = string.Empty;
            // Invoke blocks until the lambda has run on the UI thread, so currentStatus holds the
            // state's Name, or stays empty when no state is set, by the time it is returned.
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { if (CurrentStateDefinition != null) { currentStatus = CurrentStateDefinition.Name; } }));
            return  currentStatus;
        }

        public delegate void SetStatusDelegate(string state);

        public void SetStatus(string state)
        {
            // Off the UI thread the method re-enters itself through a synchronous
            // Dispatcher.Invoke, so the state is fully applied before the caller continues.
            if (this.Dispatcher.CheckAccess())
            {
                ImageStateDefinition imageStateGridDefinition = Definition as ImageStateDefinition;
                // An unknown state name, or a definition that is not an ImageStateDefinition,
                // leaves the current state and label unchanged.
                if (imageStateGridDefinition != null && Definition.ContainsElement(state))
                {
                    CurrentStateDefinition = Definition.GetElement(state) as ImageStateInfoDefinition;
                    if (CurrentStateDefinition != null)
                    {
                        // A size of -1 is replaced by 16 on the definition object itself, per
                        // dimension; e.g. Height -1 and Width 24 become 16 by 24.
                        if (CurrentStateDefinition.Height == -1)
                        {
                            CurrentStateDefinition.Height = 16;
                        }

                        if (CurrentStateDefinition.Width == -1)
                        {
                            CurrentStateDefinition.Width = 16;
                        }

                        PreviewMouseMove += ProLinkImageDataStausControl_PreviewMouseMove;

                        LocalizedText = Context.ResourceProvider.GetString(CurrentStateDefinition.Label);

                        // With the control as its own DataContext, its XAML can bind directly to
                        // LocalizedText and CurrentStateDefinition.
                        this.DataContext = this;
                    }
                }
            }
            else
            {
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new SetStatusDelegate(SetStatus), state);
            }
        }
        #endregion

       
        #region ProLinkStatusControl Members

        public void Close()
        {
            Context.Device.RemoveControl(DeviceWidget);
        }

        public void OnCultureChanged(string culture)
        {
        }

        #endregion

        #region Handlers
        
        public bool HideorShowVisibility { get; set; }

        void ProLinkImageDataStausControl_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Help and label reach the widget only when both the description and label keys are
            // non-empty, each translated through the resource provider.
            if (!string.IsNullOrEmpty(CurrentStateDefinition.Description) && !string.IsNullOrEmpty(CurrentStateDefinition.Label))
            {
                DeviceWidget.ShowControlHelp(this.Context.ResourceProvider.GetString(CurrentStateDefinition.Description));
                DeviceWidget.ShowControlLabel(this.Context.ResourceProvider.GetString(CurrentStateDefinition.Label));
            }
        }
        #endregion
        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// On the managed path the references to the state, widget, context and definition are
        /// dropped and the localized text is cleared.
        /// </summary>
        protected virtual void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                CurrentStateDefinition = null;
                DeviceWidget = null;
                Context = null;
                Definition = null;
                LocalizedText = null;
            }
        }

        #endregion
    }

}
