/*
 * Holds the display state of one trigger status tile (icon, background image, status text, reset
 * button label and visibility) and raises PropertyChanged so bound views update. SetTriggerStatus
 * maps a status code to a set of images and a localized message. It writes the backing fields
 * directly and then refreshes the assigned ItemsControl so the new values are read. Change
 * notifications are sent synchronously through the current SynchronizationContext, or through
 * UIThreadContext.UIContext when the calling thread has none. ItemsControl must be assigned before
 * SetTriggerStatus is called.
 */
using System.ComponentModel;
using Unity;
using ProLink.Core;
using ProLink.Core.Util;
using System.Windows.Controls;
using NLog;
using System.Threading;
using System;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// One instance per trigger; DDCViewModel creates five and keeps them in its StatusCollection.
    /// </summary>
    public class DDCStatusControl : INotifyPropertyChanged
    {
        private readonly IUnityContainer _container;
        /// <summary>
        /// Resolved only when a container is given; when it stays null, SetTriggerStatus leaves
        /// StatusText at its previous value.
        /// </summary>
        private readonly IResourceProvider _stringProvider;
        private string _ResetButtonContent;
        private string _ImagePath;
        private string _BackgroundImagePath;
        private string _StatusText;
        /// <summary>
        /// Holds a visibility name as text, "Hidden" or "Visible", rather than an enum value.
        /// </summary>
        private string _ButtonVisibility;
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public event PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// controlName becomes ControlName, such as "Trigger1"; a null container is accepted and
        /// leaves the string provider unset.
        /// </summary>
        public DDCStatusControl(string controlName, IUnityContainer Container)
        {
            _container = Container;
            if (_container != null)
                _stringProvider = _container.Resolve<IResourceProvider>();

            ControlName = controlName;

        }

        public string ResetButtonContent
        {
            get
            {
                return _ResetButtonContent;
            }
            set
            {
               _ResetButtonContent=value;
                OnPropertyChanged("ResetButtonContent");
            }
        }

        public string ControlName { get; set; }

        public string ImagePath
        {
            get
            {
                return _ImagePath;
            }
            set
            {
                _ImagePath = value;
                OnPropertyChanged("ImagePath");
            }
        }
        public string BackgroundImagePath
        {
            get
            {
                return _BackgroundImagePath;
            }
            set
            {
                _BackgroundImagePath = value;
                OnPropertyChanged("BackgroundImagePath");
            }
        }
        public string StatusText
        {
            get
            {
                return _StatusText;
            }
            set
            {
                _StatusText = value;
                OnPropertyChanged("StatusText");
            }
        }
        public string ButtonVisibility
        {
            get
            {
                return _ButtonVisibility;
            }
            set
            {
                _ButtonVisibility = value;
                OnPropertyChanged("ButtonVisibility");
            }
        }
        /// <summary>
        /// The items control that shows this tile; SetTriggerStatus refreshes it and throws
        /// NullReferenceException if it was never assigned.
        /// </summary>
        public ItemsControl ItemsControl { get; set; }

        /// <summary>
        /// Codes 0 to 4 select the failed, awaiting, complete, complete-and-awaiting and
        /// taking-data states; any other value, such as 5, changes nothing. The fields are set
        /// without raising PropertyChanged, so the Items.Refresh call is what makes the view pick
        /// up the new image, text and button state.
        /// </summary>
        public void SetTriggerStatus(int userBit)
        {
            switch (userBit)
            {
                case 0:
                    _ImagePath = ProLinkPath.GetAbsoultePath("Images/device_failed_Icon.gif");
                    _BackgroundImagePath = ProLinkPath.GetAbsoultePath("Images/device_failed_BG.gif");
                    if (_stringProvider != null)
                        _StatusText = _stringProvider.GetString("InSufficientMemory");
                    // The reset button is shown only for the two complete states, codes 2 and 3.
                    _ButtonVisibility = "Hidden";
                    ItemsControl.Items.Refresh();
                    break;
                case 1:
                    _ImagePath = ProLinkPath.GetAbsoultePath("Images/device_good_Icon.gif");
                    _BackgroundImagePath = ProLinkPath.GetAbsoultePath("Images/device_good_BG.gif");
                    if (_stringProvider != null)
                        _StatusText = _stringProvider.GetString("AwaitingNextTrigger");
                    _ButtonVisibility = "Hidden";
                    ItemsControl.Items.Refresh();
                    break;
                case 2:
                    _ImagePath = ProLinkPath.GetAbsoultePath("Images/device_good_Icon.gif");
                    _BackgroundImagePath = ProLinkPath.GetAbsoultePath("Images/device_good_BG.gif");
                    if (_stringProvider != null)
                        _StatusText = _stringProvider.GetString("TriggerComplete");
                    _ButtonVisibility = "Visible";
                    ItemsControl.Items.Refresh();
                    break;
                case 3:
                    _ImagePath = ProLinkPath.GetAbsoultePath("Images/device_good_Icon.gif");
                    _BackgroundImagePath = ProLinkPath.GetAbsoultePath("Images/device_good_BG.gif");
                    if (_stringProvider != null)
                        _StatusText = _stringProvider.GetString("CompleteAwaitingNextTrigger");
                    _ButtonVisibility = "Visible";
                    ItemsControl.Items.Refresh();
                    break;
                case 4:
                    _ImagePath = ProLinkPath.GetAbsoultePath("Images/device_advisory_Icon.gif");
                    _BackgroundImagePath = ProLinkPath.GetAbsoultePath("Images/device_advisory_BG.gif");
                    if (_stringProvider != null)
                        _StatusText = _stringProvider.GetString("TriggerTakingData");
                    _ButtonVisibility = "Hidden";
                    ItemsControl.Items.Refresh();
                    break;
            }
        }

        /// <summary>
        /// Send blocks until the handler has run on the target context; an exception thrown by a
        /// handler is logged rather than passed back to the setter that raised it.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (null != PropertyChanged)
            {
                try
                {
                    if (SynchronizationContext.Current != null)
                        SynchronizationContext.Current.Send(state => PropertyChanged(this, new PropertyChangedEventArgs(propertyName)), null);
                    else if (null != PropertyChanged)
                        UIThreadContext.UIContext.Send(state => PropertyChanged(this, new PropertyChangedEventArgs(propertyName)), null);
                }
                catch (Exception ex)
                {
                    log.Error("Exception Captured", ex);
                }
            }
        }
    }
}
