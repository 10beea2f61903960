/*
 * Backs the DDC screen of a device widget by building five DDCStatusControl tiles, decoding the
 * device value DDCGlobalTriggerStatus into one status code per tile, and loading the process
 * variables offered for data logging. CreatStatusControls must run before either status update
 * method, since both index the first five tiles. AllTriggerStatusUpdate pushes only codes that
 * changed since its last call, while a language change re-applies every tile so its text is
 * fetched in the new culture. The language subscription made in the constructor stays until
 * UnSubscribeLanguageChanged is called.
 */
using System.Linq;
using System.Windows.Controls;
using Unity;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.Core.Util;
using System;
using NLog;
using System.ComponentModel;
using System.Collections.ObjectModel;
using ProLink.Infrastructure.Events;
using ProLink.Core.Client;
using System.Threading;

namespace ProLink.DeviceUI
{
    public class DDCViewModel : DeviceWidget, INotifyPropertyChanged
    {
        private readonly IDDCScreen _View;
        private readonly IUnityContainer _container;
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        private ObservableCollection<ProcessVariableMap> _PVItemCollection = new ObservableCollection<ProcessVariableMap>();
        /// <summary>
        /// Last code applied to each trigger; the start value 5 matches no real code, so the first
        /// update applies every trigger whose code is 0 to 4.
        /// </summary>
        private readonly int[] _StatusValue = new int[] { 5, 5, 5, 5, 5 };
        private ObservableCollection<DDCStatusControl> _StatusCollection = new ObservableCollection<DDCStatusControl>();

        public event PropertyChangedEventHandler PropertyChanged;

        #region Constructor

        public DDCViewModel(IDeviceContext context, IUnityContainer container, IDDCScreen View)
            : base(context)
        {
            _container = container;
            ResourceProvider = _container.Resolve<IResourceProvider>();
            Definition = new WidgetDefinition { Name = ResourceProvider.GetString("DDCScreen") };
            _View = View;
            Device = Context.Device;
            ResourceProvider.LanguageChanged += ResourceProvider_LanguageChanged;
        }

        #endregion Constructor

        #region Private Methods
        private void ResourceProvider_LanguageChanged(string culture)
        {
            AllTriggerStatusUpdateOnlangChanged();
        }

        public void AllTriggerStatusUpdateOnlangChanged()
        {
            try
            {
                // A fresh all-5 array rather than _StatusValue, so every tile is re-applied with
                // text in the new language while _StatusValue is left unchanged.
                int[] oldstatus = new int[] { 5, 5, 5, 5, 5 };
                int triggerStatus = Device.ReadValue<int>("DDCGlobalTriggerStatus");
                for (int i = 0; i < 5; i++)
                {
                    _StatusCollection[i].ResetButtonContent = ResourceProvider.GetString("Reset");
                    // Each trigger takes three bits, trigger i using bits 3i to 3i+2. For example
                    // 17 (binary 010 001) gives code 1 for trigger 1, then after the shift code 2
                    // for trigger 2 and 0 for the rest.
                    int newstatus = triggerStatus & 7;
                    if (oldstatus[i] != newstatus)
                    {
                        _StatusCollection[i].SetTriggerStatus(newstatus);
                        oldstatus[i] = newstatus;
                        OnPropertyChanged("StatusCollection");
                    }
                    triggerStatus = triggerStatus >> 3;
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }

        public override void OnSubscribe(SubscriptionEvent eventArgs)
        {
            _View.SetScreenVariables();
            base.OnSubscribe(eventArgs);
        }

        #endregion Private Methods

        #region Public Member

        public ObservableCollection<ProcessVariableMap> PVItemCollection
        {
            get
            {
                return _PVItemCollection;
            }
            set
            {
                _PVItemCollection = value;
                OnPropertyChanged("PVItemCollection");
            }
        }

        public void RefreshProcessVariables()
        {
            var list = new ObservableCollection<ProcessVariableMap>();
            // The cast requires Device to be a ProLink.Core.Device; when the enumeration is
            // missing, the current list is kept.
            var e = ((ProLink.Core.Device)Device).NDDADeviceConfiguration.GetEnumeration("ProcVar_to_DataLogEnumeration");
            if (null == e)
            {
                return;
            }
            try
            {
                foreach (var enumItem in e.Children.OfType<EnumItemDefinition>())
                {
                    int value = System.Convert.ToInt32(enumItem.Value);
                    var newitem = new ProcessVariableMap
                    {
                        Name = enumItem.Name,
                        Label = ResourceProvider.GetString(enumItem.Label),
                        PVCode = value
                    };

                    string IncludeIf = enumItem.IncludeIf;
                    // Items whose IncludeIf condition does not match the device feature set are
                    // left out; an empty condition includes the item.
                    if (!string.IsNullOrEmpty(IncludeIf) && !Device.IsFeatureSetMatch(IncludeIf))
                        continue;
                    if (!list.Contains(newitem))
                    {
                        list.Add(newitem);
                    }

                }
                // Assigning through the property raises PropertyChanged; if an item value cannot
                // be converted to an int, the exception is logged and the previous list stays.
                PVItemCollection = new ObservableCollection<ProcessVariableMap>(list.OrderBy(variable => variable.Label));
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }

        public ObservableCollection<DDCStatusControl> StatusCollection
        {
            get
            {
                return _StatusCollection;
            }
            set
            {
                _StatusCollection = value;
                OnPropertyChanged("StatusCollection");
            }
        }

        /// <summary>
        /// Calling this again appends five more tiles, while the update methods only touch the
        /// first five.
        /// </summary>
        public void CreatStatusControls()
        {
            for (int i = 0; i < 5; i++)
            {
                // Names are the localized word "Trigger" followed by 1 to 5, fixed at creation, so
                // a later language change does not rename them.
                var statusControl = new DDCStatusControl(ResourceProvider.GetString("Trigger") + (i + 1).ToString(), _container);
                statusControl.ItemsControl = _View.GetStatusControl();
                StatusCollection.Add(statusControl);
            }


        }

        public void AllTriggerStatusUpdate()
        {
            try
            {
                int triggerStatus = Device.ReadValue<int>("DDCGlobalTriggerStatus");
                for (int i = 0; i < 5; i++)
                {
                    _StatusCollection[i].ResetButtonContent = ResourceProvider.GetString("Reset");
                    int newstatus = triggerStatus & 7;
                    // Only a changed code updates the tile and raises StatusCollection; a code of
                    // 5 to 7 is stored but leaves the tile as it was.
                    if (_StatusValue[i] != newstatus)
                    {
                        _StatusCollection[i].SetTriggerStatus(newstatus);
                        _StatusValue[i] = newstatus;
                        OnPropertyChanged("StatusCollection");
                    }
                    triggerStatus = triggerStatus >> 3;
                }
            }
            catch(Exception ex)
            {
                log.Error("Exception Captured", ex);
            }

        }
        #endregion Public Member

        #region Local Variables
        /// <summary>
        /// Dispatches like DDCStatusControl: a synchronous Send on the caller's context if it has
        /// one, otherwise on UIThreadContext.UIContext, with handler exceptions logged.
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
        #endregion LocalVariables
        /// <summary>
        /// Removes the handler added in the constructor, so the resource provider no longer calls
        /// into this view model on a language change.
        /// </summary>
        internal void UnSubscribeLanguageChanged()
        {
            ResourceProvider.LanguageChanged -= ResourceProvider_LanguageChanged;
        }
    }
}
