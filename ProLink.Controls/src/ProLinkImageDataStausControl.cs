/*
 * Shows one device value as an image state. Initialize subscribes to the data item named by the
 * definition, and each non-null Value change is passed to SetStatus as a string. SetStatus runs on
 * the UI thread, maps "0" and "1" to "False" and "True", picks the matching state element from the
 * ImageStateDefinition and publishes its localized label through LocalizedText. After a state is
 * set, moving the mouse over the control sends that state's help text and label to the owning
 * widget. Definition, DeviceWidget and Context must be set before Initialize.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using ProLink.Core.Client;
using ProLink.Core.UI;
using Unity;
using Microsoft.Practices.Composite.Events;
using ProLink.Core.Configuration;
using System.ComponentModel;
using ProLink.Core;
using System.Windows.Input;
using System.Resources;

namespace ProLink.Controls
{
    public class ProLinkImageDataStausControl : Grid, ProLink.Core.UI.IProLinkControl, IDisposable, ProLink.Core.UI.IProLinkDataControl, IProLinkStatusControl, IProLinkControlEx, ProLink.Core.ILocalizable
    {
        #region Data
        #region Properties

        public Unity.IUnityContainer Container { get; set; }

        public Microsoft.Practices.Composite.Events.IEventAggregator EventAggregator { get; set; }

        public ProLink.Core.ControlDefinition Definition { get; set; }

        public ProLink.Core.Client.IDeviceWidget DeviceWidget { get; set; }

        public ProLink.Core.UI.IDeviceContext Context { get; set; }

        public bool Enabled { get; set; }


        /// <summary>
        /// Always returns an empty string; this control reports its state through LocalizedText and
        /// CurrentStateDefinition, not through GetStatus.
        /// </summary>
        public string GetStatus()
        {
            return string.Empty;
        }

        public bool _Visible;

        /// <summary>
        /// Set visiblity for control. Hide control if false
        /// </summary>
        public bool Visible
        {
            get
            {
                return _Visible;
            }
            set
            {
                _Visible = value;
                // Dispatcher.Invoke is synchronous, so the setter can be called from any thread
                // and returns only after Visibility has changed on the UI thread.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.Visibility = (value ? Visibility.Visible : Visibility.Collapsed);
                }));
            }
        }
        #endregion
        #endregion

        #region IProLinkDataControl Members

        #region Properties

        public DataItem DataItem { get; set; }


        public ImageStateInfoDefinition CurrentStateDefinition
        {
            get { return (ImageStateInfoDefinition)GetValue(CurrentStateDefinitionProperty); }
            set { SetValue(CurrentStateDefinitionProperty, value); }

        }

        /// <summary>
        /// SetStatus sets this property to the chosen state; the mouse-move handler reads its
        /// Description and Label.
        /// </summary>
        public static readonly DependencyProperty CurrentStateDefinitionProperty =
            DependencyProperty.Register("CurrentStateDefinition", typeof(ImageStateInfoDefinition), typeof(ProLinkImageDataStausControl), new UIPropertyMetadata());

        #endregion

        #region Methods

        public void Initialize()
        {
            // If no data item comes back, no subscription is made and the control keeps its
            // initial look, since SetStatus is never called.
            DataItem = DeviceWidget.GetOrCreateBindableDataItem(Definition.Name);
            var control = Definition as ImageStateDefinition;

            #region dataitem events
            
            if (DataItem!=null)
                DataItem.PropertyChanged += DataItem_PropertyChanged;

            #endregion

            // Margin is read as four comma-separated numbers in left, top, right, bottom order;
            // for example "5,0,5,2" gives Thickness(5, 0, 5, 2).
            if (!string.IsNullOrWhiteSpace(control.Margin))
            {
                string[] margin = Definition.Margin.Split(',');
                this.Margin = new Thickness(Convert.ToDouble(margin[0]), Convert.ToDouble(margin[1]), Convert.ToDouble(margin[2]), Convert.ToDouble(margin[3]));
            }
        
        }


        #endregion

        #endregion
        #region Event handler
        private void ProLinkImageDataStausControl_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // The help and label keys come from the current state, so the hover text changes with
            // the state, and both are resolved through the resource provider for localization.
            DeviceWidget.ShowControlHelp(Context.ResourceProvider.GetString(CurrentStateDefinition.Description));
            DeviceWidget.ShowControlLabel(Context.ResourceProvider.GetString(CurrentStateDefinition.Label));
        }   
        #endregion

        #region Dataitem events
       

        /// <summary>
        /// setting dataitem valuechanged to input text label
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void DataItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Value changes matter; a null Value leaves the previous state shown.
            if (e.PropertyName is "Value" && DataItem.Value != null)
            {
                // For example, a Value of 1 becomes "1" here, which SetStatus then turns into
                // "True".
                SetStatus(DataItem.Value.ToString());
            }
        } 
        #endregion

        #region Set led status
        public void SetStatus(string state)
        {
            // Off the UI thread, the else branch reinvokes SetStatus through the dispatcher, so
            // everything inside this branch always runs on the UI thread.
            if (this.Dispatcher.CheckAccess()) 
            {
                var control = Definition as ImageStateDefinition;
                if (control != null)
                {
                    // Numeric flags are mapped to boolean names so one definition whose elements
                    // are named "True" and "False" also matches 0 and 1 values; every other string
                    // is looked up unchanged.
                    if (state == "0")
                    {
                        state = "False";
                    }
                    else if (state == "1")
                    {
                        state = "True";
                    }

                    // A state with no matching element leaves the previous state and label on
                    // screen.
                    if (control.ContainsElement(state))
                    {
                        CurrentStateDefinition = control.GetElement(state) as ImageStateInfoDefinition;
                        if (CurrentStateDefinition != null)
                        {
                            // The handler is removed before it is added, so repeated SetStatus
                            // calls keep exactly one subscription instead of stacking duplicates.
                            this.PreviewMouseMove -= new MouseEventHandler(ProLinkImageDataStausControl_PreviewMouseMove);
                            this.PreviewMouseMove += new MouseEventHandler(ProLinkImageDataStausControl_PreviewMouseMove);
                            this.LocalizedText = Context.ResourceProvider.GetString(CurrentStateDefinition.Label);
                        }
                        // Setting DataContext to the control itself lets the XAML bind to
                        // CurrentStateDefinition and LocalizedText.
                        this.DataContext = this;
                    }
                }

            }
            else
            {
                // Runs at Normal priority and blocks the calling thread until the UI thread has
                // applied the state.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new SetStatusDelegate(SetStatus), state); 
            }
                
        }

        public delegate void SetStatusDelegate(string state);
         
        #endregion

        #region ILocalizable Members

        /// <summary>
        /// Dependency property to set the text on the label.
        /// This needs to be bind in the UI so that localization will work
        /// </summary>
        public static readonly DependencyProperty LocalizedTextProperty = DependencyProperty.Register("LocalizedText",
                                                                                              typeof (string), typeof (ProLinkImageDataStausControl),new UIPropertyMetadata());
        public string LocalizedText
        {
            get { return (string)GetValue(LocalizedTextProperty); }
            set { SetValue(LocalizedTextProperty, value); }
        }
        #endregion

        #region IProLinkControlEx Members

        public bool HideorShowVisibility { get; set; }

        #endregion

        #region IProLinkControl Members

        public void Close()
        {
            // Asks the device to remove the whole owning widget, not just this control.
            Context.Device.RemoveControl(DeviceWidget);
        }

        #endregion

        #region ILocalizable Members
        /// <summary>
        /// Invoked from the container so that UI can be translated
        /// based on the language
        /// </summary>
        /// <param name="culture">new culture, i.e en-us, zh-cn</param>
        public void OnCultureChanged(string culture)
        {
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// General clean-up routine to free up memory reference
        /// Dispose widgets here
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Actual cleanup here
        /// </summary>
        /// <param name="isDisposable"></param>
        protected virtual void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                // Clearing CurrentStateDefinition and LocalizedText empties any XAML bound to
                // them, and the nulled references make later calls to SetStatus or Close fail.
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
