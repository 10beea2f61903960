/*
 * Provides the code-behind for a device screen that sets up a trigger, picks up to 32 process
 * variables to store in device slots, and exports or imports those settings as an INI file.
 * Initialize builds a view model, fills the variable list from the device's storage slots, applies
 * localized labels and subscribes to updates; Unloaded, Close and Dispose undo that wiring. User
 * edits collect as hot items in the view model. The Apply and Export paths write the slot table,
 * the storage rate and then the remaining hot items to the device. SetScreenVariables recomputes
 * derived values on the UI thread, and callers on other threads are marshalled to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;
using SWF = System.Windows.Forms;
using System.IO;
using ProLink.Core.Util;
using System.Text.RegularExpressions;
using NLog;
using System.Windows.Threading;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Interaction logic for DDCUserControl.xaml
    /// </summary>
    public partial class DDCUserControl : ProLinkWidgetControl,IDDCScreen
    {

        /// <summary>
        /// Created in CreateDeviceWidget and used by almost every method here, so it must exist
        /// before Initialize or any event handler runs.
        /// </summary>
        private DDCViewModel _ViewModel;
        /// <summary>
        /// Trace Logger
        /// </summary>
        private Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Fixed culture used when writing and parsing INI values, so a saved number reads back the
        /// same whatever the user's UI culture is.
        /// </summary>
        private System.Globalization.CultureInfo _EnglishCultureInfo = new System.Globalization.CultureInfo("en-US");




        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="DDCUserControl"/> class.
        /// </summary>
        public DDCUserControl()
        {
            // Builds the XAML tree first, so the named controls exist before any handler that
            // touches them is attached.
            this.InitializeComponent();
            
            // The Loaded and Unloaded handlers pair the layout tweaks and the teardown with the
            // control's time in the visual tree.
            this.Loaded += new RoutedEventHandler(DDCUserControl_Loaded);
            this.Unloaded += new RoutedEventHandler(DDCUserControl_Unloaded);
            
            
            
            
        }

        #endregion

        #region Events

        void DDCUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Repeats the operator control's width and icon settings from Initialize, so they are
            // set again each time the control is loaded.
            TriggerOperatorCode.SetWidth(60);
            TriggerOperatorCode.StatusIconVisibility(Visibility.Collapsed);
        }

        void DDCUserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Tears down view model subscriptions and the execution-state request started in
            // Initialize, then detaches the control's selection and checkbox handlers.
            _ViewModel.UnSubscribe();
            ThreadExecutionState.ThreadExecutionStop();

            TriggerIndex.SelectionChanged -= TriggerIndex_SelectionChanged;
            TriggerEventCode_A.SelectionChanged -= new SelectionChangedDelegate(TriggerEventCode_A_SelectionChanged);
            TriggerEventCode_B.SelectionChanged -= new SelectionChangedDelegate(TriggerEventCode_B_SelectionChanged);
            LstDDCVariables.SelectionChanged -= new SelectionChangedEventHandler(LstDDCVariables_SelectionChanged);
            TriggerIndex.DataContextChanged -= new DependencyPropertyChangedEventHandler(TriggerIndex_DataContextChanged);
            ChkTriggerOnceCode.Checked -= new RoutedEventHandler(TriggerOnceCode_Checked);
            ChkTriggerOnceCode.Unchecked -= new RoutedEventHandler(TriggerOnceCode_Unchecked);
            // Device-side cleanup is guarded because the context or device can be missing at
            // unload; without the guard the removal would throw.
            if (base.Context != null && base.Context.Device != null)
            {
                base.Context.Device.RemoveControl(DeviceWidget);
                base.Context.ResourceProvider.LanguageChanged -= new LanguageChangedDelegate(ResourceProvider_LanguageChanged);
                _ViewModel.UnSubscribeLanguageChanged();

            }

        }

       

        #endregion

        #region Public Methods - Overrides

        /// <summary>
        /// Creates the device widget.
        /// </summary>
        /// <returns></returns>
        protected override ProLink.Core.Client.IDeviceWidget CreateDeviceWidget()
        {
            // The view model is also the device widget, so the same object serves as data context,
            // hot-item store and device binding.
            _ViewModel = new DDCViewModel(this.Context, base.Container, this);
            return _ViewModel;
        }

        public override void Initialize()
        {
            // The base initialization runs first, and the view model must already exist because
            // the next line calls into it.
            base.Initialize();

            _ViewModel.Initialize();

            // The variable list and status controls are filled before the data context is set, and
            // the selection step comes after that so it matches against a filled collection.
            _ViewModel.RefreshProcessVariables();
            _ViewModel.CreatStatusControls();
            DDCPanel.DataContext = _ViewModel;
            // Reads each device storage slot and selects the matching entries in the list; this
            // issues up to 64 device calls.
            InitializeSelectedPVList();

            ApplyLabel();
            // Subscribes only after labels are applied, so incoming updates land on a fully set-up
            // screen.
            _ViewModel.Subscribe();


            // Set TextBox Width
            PercentAfterTrigger.SetTextBoxWidth(100);
            TriggerOnceCode.SetTextBoxWidth(100);
            TriggerOperatorCode.SetWidth(60);
            TriggerOperatorCode.StatusIconVisibility(Visibility.Collapsed);
            SampleEvery.SetTextBoxWidth(100);
            NumSamplesInBuffer.SetTextBoxWidth(100);
            TotalTriggerTime.SetTextBoxWidth(100);
            SampleEvery.SetTextBoxWidth(100);
            TriggerBufferMemoryTotal.SetTextBoxWidth(100);
            TriggerBufferMemoryFree.SetTextBoxWidth(100);
            TriggerEstimatedSize.SetTextBoxWidth(100);
            StorageSampleTaken.SetTextBoxWidth(100);
            // The count-of-triggered-events field is shown only when the device defines that data
            // item; otherwise it is hidden.
            if (Context.Device.GetDataItemDefinition("DDCTriggerCountofTriggeredEvents") != null)
            {
                DDCTriggerCountofTriggeredEvents.Visible = true;
                DDCTriggerCountofTriggeredEvents.SetTextBoxWidth(100);
            }
            else {
                DDCTriggerCountofTriggeredEvents.Visible = false;
            }



            // Paired with the removals in Unloaded, Close and Dispose; without those removals the
            // provider would keep calling this control after it is gone.
            Context.ResourceProvider.LanguageChanged += new LanguageChangedDelegate(ResourceProvider_LanguageChanged);

            // Paired with ThreadExecutionStop in Unloaded and Close.
            ThreadExecutionState.ThreadExecutionStart();

        }


        #endregion

        #region Public Methods - ResourceProvider
        /// <summary>
        /// 
        /// </summary>
        /// <param name="culture"></param>
        private void ResourceProvider_LanguageChanged(string culture)
        {
            // Re-runs the whole label pass so every header and button follows the new language.
            ApplyLabel();
        }
        #endregion

        #region Public Methods - Localization

        private void ApplyLabel()
        {


            // Each text is looked up by resource key at call time, so this method can run again on
            // each language change.
            GrpBoxTriggerStatus.Header = base.Context.ResourceProvider.GetString("TriggerStatus");
            GrpBoxTriggerConfig.Header = base.Context.ResourceProvider.GetString("TriggerConfiguration");
            BtnApply.Content = base.Context.ResourceProvider.GetString("Apply");
            BtnExport.Content = base.Context.ResourceProvider.GetString("ExportTrigger");
            LblWhen.Content = base.Context.ResourceProvider.GetString("When");
            GbEventA.Header = base.Context.ResourceProvider.GetString("EventA");
            GbEventB.Header = base.Context.ResourceProvider.GetString("EventB");
            GbTriggerSettings.Header = base.Context.ResourceProvider.GetString("UserTrigger");
            GrpBoxTriggerMemory.Header = base.Context.ResourceProvider.GetString("TriggerMemory");
            GrpBoxStatus.Header = base.Context.ResourceProvider.GetString("TriggerStatus");
            GrpBoxDeviceData.Header = base.Context.ResourceProvider.GetString("DeviceData");
            BtnClearAll.Content = base.Context.ResourceProvider.GetString("ClearAll");
            BtnReadCopletedData.Content = base.Context.ResourceProvider.GetString("ReadCompletedData");
            BtnImportConfig.Content = base.Context.ResourceProvider.GetString("ImportTriggerConfig");
            TxtBlkTriggerOnce.Text = base.Context.ResourceProvider.GetString("OnlyTriggerOnce");



        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Sets which Event A inputs are visible from the numeric value of the chosen condition.
        /// Values 0 and 1 show the PV code and PV value and hide the fixed value. Values 3 and 8
        /// show only the fixed value. Values 4 to 7 and 9 hide all three. Value 2 and any value not
        /// listed leave the current visibility as it is.
        /// </summary>
        private void ShowOrHideEventAItems(int Value)
        {
            switch (Value)
            {
                case 0:

                    TriggerValue_A.Visibility = Visibility.Collapsed;
                    TriggerPVCode_A.Visibility = Visibility.Visible;
                    TriggerPVValue_A.Visibility = Visibility.Visible;
                    break;
                case 1:
                    TriggerValue_A.Visibility = Visibility.Collapsed;
                    TriggerPVCode_A.Visibility = Visibility.Visible;
                    TriggerPVValue_A.Visibility = Visibility.Visible;

                    break;
                case 2:
                    break;
                case 3:
                    TriggerValue_A.Visibility = Visibility.Visible;
                    TriggerPVCode_A.Visibility = Visibility.Collapsed;
                    TriggerPVValue_A.Visibility = Visibility.Collapsed;
                    break;
                case 4:
                    TriggerPVCode_A.Visibility = Visibility.Collapsed;
                    TriggerPVValue_A.Visibility = Visibility.Collapsed;
                    TriggerValue_A.Visibility = Visibility.Collapsed;

                    break;
                case 5:
                    TriggerPVCode_A.Visibility = Visibility.Collapsed;
                    TriggerPVValue_A.Visibility = Visibility.Collapsed;
                    TriggerValue_A.Visibility = Visibility.Collapsed;
                    break;
                case 6:
                    TriggerPVCode_A.Visibility = Visibility.Collapsed;
                    TriggerPVValue_A.Visibility = Visibility.Collapsed;
                    TriggerValue_A.Visibility = Visibility.Collapsed;
                    break;
                case 7:
                    TriggerPVCode_A.Visibility = Visibility.Collapsed;
                    TriggerPVValue_A.Visibility = Visibility.Collapsed;
                    TriggerValue_A.Visibility = Visibility.Collapsed;


                    break;
                case 8:
                    TriggerValue_A.Visibility = Visibility.Visible;
                    TriggerPVCode_A.Visibility = Visibility.Collapsed;
                    TriggerPVValue_A.Visibility = Visibility.Collapsed;

                    break;
                case 9:
                    TriggerPVCode_A.Visibility = Visibility.Collapsed;
                    TriggerPVValue_A.Visibility = Visibility.Collapsed;
                    TriggerValue_A.Visibility = Visibility.Collapsed;
                    break;

            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="Value"></param>
        private void ShowOrHideEventBItems(int Value)
        {
            // Sets the Event B inputs' visibility with the same value-to-visibility table as Event
            // A. For example, value 3 shows only TriggerValue_B, and value 5 hides all three
            // inputs.
            switch (Value)
            {
                case 0:

                    TriggerValue_B.Visibility = Visibility.Collapsed;
                    TriggerPVCode_B.Visibility = Visibility.Visible;
                    TriggerPVValue_B.Visibility = Visibility.Visible;
                    break;
                case 1:
                    TriggerValue_B.Visibility = Visibility.Collapsed;
                    TriggerPVCode_B.Visibility = Visibility.Visible;
                    TriggerPVValue_B.Visibility = Visibility.Visible;

                    break;
                case 2:
                    break;
                case 3:
                    TriggerValue_B.Visibility = Visibility.Visible;
                    TriggerPVCode_B.Visibility = Visibility.Collapsed;
                    TriggerPVValue_B.Visibility = Visibility.Collapsed;
                    break;
                case 4:
                    TriggerPVCode_B.Visibility = Visibility.Collapsed;
                    TriggerPVValue_B.Visibility = Visibility.Collapsed;
                    TriggerValue_B.Visibility = Visibility.Collapsed;

                    break;
                case 5:
                    TriggerPVCode_B.Visibility = Visibility.Collapsed;
                    TriggerPVValue_B.Visibility = Visibility.Collapsed;
                    TriggerValue_B.Visibility = Visibility.Collapsed;
                    break;
                case 6:
                    TriggerPVCode_B.Visibility = Visibility.Collapsed;
                    TriggerPVValue_B.Visibility = Visibility.Collapsed;
                    TriggerValue_B.Visibility = Visibility.Collapsed;
                    break;
                case 7:
                    TriggerPVCode_B.Visibility = Visibility.Collapsed;
                    TriggerPVValue_B.Visibility = Visibility.Collapsed;
                    TriggerValue_B.Visibility = Visibility.Collapsed;


                    break;
                case 8:
                    TriggerValue_B.Visibility = Visibility.Visible;
                    TriggerPVCode_B.Visibility = Visibility.Collapsed;
                    TriggerPVValue_B.Visibility = Visibility.Collapsed;

                    break;
                case 9:
                    TriggerPVCode_B.Visibility = Visibility.Collapsed;
                    TriggerPVValue_B.Visibility = Visibility.Collapsed;
                    TriggerValue_B.Visibility = Visibility.Collapsed;
                    break;

            }
        }


        #endregion

        #region Events

        /// <summary>
        /// Event motive's when the selection is changed in TriggerEventCode_A Control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TriggerEventCode_A_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // The selected item's Value is converted to an int; a null selection, as during a list
            // reset, changes nothing.
            EnumItem selecteditem = (sender as ComboBox).SelectedItem as EnumItem;
            if (selecteditem != null)
            {
                ShowOrHideEventAItems(Convert.ToInt32(selecteditem.Value));
            }

        }

        /// <summary>
        /// Event motive's when the selection is changed in TriggerEventCode_B Control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void TriggerEventCode_B_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            EnumItem selecteditem = (sender as ComboBox).SelectedItem as EnumItem;
            if (selecteditem != null)
            {
                // Uses the same table as Event A, applied to the Event B controls.
                ShowOrHideEventBItems(Convert.ToInt32(selecteditem.Value));

            }
        }

        /// <summary>
        /// Event motive's when the selection is changed in TriggerIndex Control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TriggerIndex_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Takes the new index from the view model rather than from the combo box, then writes
            // it to the device at once instead of waiting for Apply.
            int triggerIndexValue = Convert.ToInt32(_ViewModel.GetItemValue("TriggerIndex").Value);

            {
                StatusCode result;

                ItemValue itemvalue = new ItemValue();
                itemvalue.Name = "TriggerIndex";
                itemvalue.Value = triggerIndexValue;

                // On rejection a stop box shows the rejection text, the device's write-protection
                // message and the current time; the item keeps its hot state.
                if (StatusCode.IsError(result = WriteToDevice(itemvalue)))
                {
                    ProlinkMessageBox.Show(base.Context.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + base.Context.ResourceProvider.GetString(base.Context.Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString() +"\n" + base.Context.ResourceProvider.GetString("DeviceDataCaptureContext"),
                                            base.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Stop);
                }
                else
                {


                    DataItem dataItem = _ViewModel.GetItem("TriggerIndex");
                    if (dataItem != null)
                    {
                        // On success the item is marked as matching the device, so a later Apply
                        // does not write it again.
                        dataItem.IsHot = false;
                        dataItem.Status = IOStatus.Current;
                    }

                }

            }
            // Switching the trigger index changes which slot table the device reports, so the
            // variable selection is rebuilt from the device.
            InitializeSelectedPVList();

            // Index values of 2 or below disable the event and settings groups; for example 1
            // disables them and 3 enables them.
            if (triggerIndexValue > 2)
            {
                EnableOrDisableControls(true);
            }
            else
            {
                EnableOrDisableControls(false);
            }

            SetScreenVariables();
            if (TriggerIndex.SelectedItem != null)
            {
                // The settings group header becomes the selected index's text plus the localized
                // word for settings.
                GbTriggerSettings.Header = TriggerIndex.SelectedItem.ToString() + " " + base.Context.ResourceProvider.GetString("Settings");
            }

        }


        /// <summary>
        /// Disable TriggerSettings group box when user select "OFF" item in the TriggerIndex Control
        /// </summary>
        /// <param name="isEnable"></param>
        private void EnableOrDisableControls(bool isEnable)
        {
            // The operator selector is switched separately from the three group boxes.
            GbEventA.IsEnabled = isEnable;
            GbEventB.IsEnabled = isEnable;
            GbTriggerSettings.IsEnabled = isEnable;
            TriggerOperatorCode.IsEnabled = isEnable;
        
        }

        
        #endregion


        #region Public Mehtods

        /// <summary>
        /// Get Status control from StatusControl
        /// </summary>
        /// <returns></returns>
        public ItemsControl GetStatusControl()
        {
            return LstStuts;
        }

        /// <summary>
        /// May be called from any thread. Off the UI thread it re-invokes itself through the
        /// dispatcher and blocks until that call finishes.
        /// </summary>
        public void SetScreenVariables()
        {
            if (this.Dispatcher.CheckAccess())
            {
                try
                {

                    // Total time is storage rate times 10, times the sample count, divided by 1000
                    // in integer arithmetic. For example, rate 5 with 1000 samples gives 50000 /
                    // 1000 = 50, and rate 3 with 10 samples gives 300 / 1000 = 0.
                    int SampleEveryValue = base.Context.Device.ReadValue<int>("StorageRate");
                    int NoOfSamples = base.Context.Device.ReadValue<int>("NumSamplesInBuffer");
                    int TriggerTotalTime = (SampleEveryValue * 10) * NoOfSamples / 1000;

                    DataItem dataItem = _ViewModel.GetItem(NumSamplesInBuffer.Name);

                    // The sample count from the device replaces the view model value only when the
                    // user has no pending edit, so an unapplied change is not overwritten.
                    if ((dataItem != null) && (!dataItem.IsHot))
                    {

                        _ViewModel.SetValue(NumSamplesInBuffer.Name, NoOfSamples);
                    }

                    _ViewModel.SetValue(TotalTriggerTime.Name, TriggerTotalTime);
                    // Device read errors are logged and leave the earlier values as they were.
                    _ViewModel.AllTriggerStatusUpdate();
                }
                catch (Exception ex)
                {
                    log.Error("Device Data Capture Screen", ex);

                }
            }
            else {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new SetScreenVariablesDelegate(SetScreenVariables));
            }


        }

        #region delegate
        /// <summary>
        /// Used only to marshal SetScreenVariables onto the dispatcher thread.
        /// </summary>
        delegate void SetScreenVariablesDelegate();
        #endregion 


        private void InitializeSelectedPVList()
        {
            int storageRate = base.Context.Device.ReadValue<int>("StorageRate");
            // The screen shows ten times the device storage rate; ApplyChangesToTransmitter
            // divides by 10 again when writing it back.
            _ViewModel.SetValue(SampleEvery.Name, storageRate * 10);
            _ViewModel.PVItemCollection.Clear();
            _ViewModel.RefreshProcessVariables();
            LstDDCVariables.Items.Refresh(); // I do not know why this is required, but we need to refresh the items, otherwise Selected property won't get applied

            try
            {
                // For each of the 32 slots, the slot number is written to the index item, then the
                // code it holds is read from the value item. The first matching process variable
                // is selected in the list. Slots whose index write fails, and codes with no
                // matching entry, add nothing.
                int pvCode = -1;

                for (int i = 0; i < 32; i++)
                {

                    ItemValue itemValue = new ItemValue();
                    itemValue.Name = "TriggerStorageTypeIndex";
                    itemValue.Value = i;


                    if (StatusCode.IsGood(WriteToDevice(itemValue)))
                    {

                        pvCode = Context.Device.ReadValue<int>("TriggerStorageTypeValue");

                        // If several entries share a code, only the first one is selected.
                        ProcessVariableMap pvMap = _ViewModel.PVItemCollection.Where(r => r.PVCode == pvCode).FirstOrDefault();
                        if (pvMap != null)
                        {
                            LstDDCVariables.SelectedItems.Add(pvMap);
                        }

                    }

                }
            }
            catch (Exception ex)
            {
                // An exception stops the loop, so only the slots read before it are selected.
                log.Error("Error while populating process variable to select list", ex);
            }
        }

        /// <summary>
        /// Writes one item with a new operation context and returns only its status; the item
        /// result and diagnostics are discarded.
        /// </summary>
        public StatusCode WriteToDevice(ItemValue itemToWrite)
        {
            ItemResult result;
            DiagnosticInfo diagnostic;
            StatusCode status;


            status = base.Context.Device.Write(new OperationContext(), itemToWrite, out result, out diagnostic);


            return status;

        }

        /// <summary>
        ///  Define Event when there is selection change in ProcessVariable List
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void LstDDCVariables_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // When the selection exceeds 32 items, the most recent one is removed.
            if (LstDDCVariables.SelectedItems.Count > 32)
            {
                // Limits the selection to the 32 storage slots that SetStorageVariables writes.
                LstDDCVariables.SelectedItems.RemoveAt(LstDDCVariables.SelectedItems.Count - 1);
            }
        }

        /// <summary>
        /// An event raised when LstDDCVariables is loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LstDDCVariables_Loaded(object sender, RoutedEventArgs e)
        {

        }
        
        private void TriggerIndex_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            
        }

        /// <summary>
        /// Writes the list selection into the device's 32 storage slots in selection order. Slot i
        /// gets the code of the i-th selected item, and slots past the selection get 251. For
        /// example, with three selections slots 0 to 2 get their codes and slots 3 to 31 get 251.
        /// If a selected entry is not a ProcessVariableMap, the slot repeats the previous slot's
        /// code.
        /// </summary>
        private void SetStorageVariables()
        {
            int selectedItemPVCode = 251;
            int totalSelectedItemCount = LstDDCVariables.SelectedItems.Count;
            try
            {
                for (int i = 0; i < 32; i++)
                {

                    if (i < totalSelectedItemCount)
                    {
                        ProcessVariableMap item = LstDDCVariables.SelectedItems[i] as ProcessVariableMap;
                        if (item != null)
                        {
                            selectedItemPVCode = item.PVCode;
                        }
                    }
                    else
                    {
                        selectedItemPVCode = 251;
                    }


                    // The slot's value is written only after the slot index is accepted; if the
                    // index write fails, that slot is left unchanged.
                    if (StatusCode.IsGood(Context.Device.Write("TriggerStorageTypeIndex", i)))
                    {
                        Context.Device.Write("TriggerStorageTypeValue", selectedItemPVCode);
                    }


                }
            }
            catch (Exception ex)
            {
                // An exception stops the loop, so later slots keep whatever the device already
                // had.
                log.Debug("Error while setting process variables to device", ex);
            }

        }

        /// <summary>
        /// Write all Hot Items to Transmitter
        /// </summary>
        /// <param name="valueCollection"></param>
        private StatusCode ApplyChangesToTransmitter(ItemValueCollection valueCollection)
        {

            // The slot table is written first, then the storage rate, then the remaining hot
            // items. A failed storage-rate write skips the hot items and shows the rejection box.
            SetStorageVariables();

            // Reverses the times-10 display scaling with integer division, so for example 55
            // becomes 5 and the remainder is lost.
            int storageRate = _ViewModel.GetValue<int>("SampleEvery") / 10;
            StatusCode status = WriteToDevice(new ItemValue() { Name = "StorageRate", Value = storageRate });


            if (StatusCode.IsGood(status))
            {

                DataItem dataItem = _ViewModel.GetItem("SampleEvery");
                if (dataItem != null)
                {
                    dataItem.IsHot = false;
                    dataItem.Status = IOStatus.Current;
                    // The sample interval has just been written as the storage rate, so it is
                    // removed and WriteHotItems does not write it as well.
                    if (valueCollection.Contains(dataItem.Name))
                    {
                        valueCollection.Remove(dataItem.Name);
                    }

                }

                try
                {
                    // When no other hot items remain, the status of the storage-rate write becomes
                    // the result.
                    if (valueCollection != null && valueCollection.Count > 0)
                    {

                        status = _ViewModel.WriteHotItems(valueCollection);

                    }
                }
                catch (Exception ex)
                {
                    log.Error("Error while writing to device in DDC", ex); ;
                }

                if (StatusCode.IsGood(status))
                {

                    // Only a fully good write clears all hot items and the trigger-once highlight.
                    // A partial failure keeps them for another try and shows the rejection box.
                    _ViewModel.ClearAllHotItems();
                    TxtBlkTriggerOnce.Background = null;

                }
                else
                {

                    ProlinkMessageBox.Show(base.Context.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + base.Context.ResourceProvider.GetString(base.Context.Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString() + "\n" + base.Context.ResourceProvider.GetString("DeviceDataCaptureContext"),
                           base.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Stop);

                }

            }
            else
            {
                
                ProlinkMessageBox.Show(base.Context.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + base.Context.ResourceProvider.GetString(base.Context.Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString() + "\n" + base.Context.ResourceProvider.GetString("DeviceDataCaptureContext"),
                           base.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Stop);
            }

            return status;
        }

        /// <summary>
        /// Does nothing when there are no hot items or when the user declines the warning. After a
        /// write, the derived screen values are recomputed from the device.
        /// </summary>
        private void ApplyHotItems()
        {
            ItemValueCollection collection = _ViewModel.GetHotItems();
            if (collection.Count != 0)
            {
                if (DeathByStupidity())
                {
                    ApplyChangesToTransmitter(collection);
                    SetScreenVariables(); 
                }
            }
        }

        /// <summary>
        /// Apply Button click event Handler, All Hot Item will be written to Device on clicking Apply button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnApply_Click(object sender, RoutedEventArgs e)
        {
            // ApplyHotItems only warns and writes when hot items exist. The storage slots are
            // written here when there are none, so a change to only the variable list is still sent.
            bool hasHotItems = _ViewModel.GetHotItems().Count != 0;
            // hasHotItems is taken before this call because a successful apply clears the hot
            // items, which would otherwise cause a second slot write below.
            ApplyHotItems();
            if (!hasHotItems)
            {
                SetStorageVariables();
            }
        }


        /// <summary>
        /// Returns true only when the user answers Yes to the localized warning; No or closing the
        /// box gives false.
        /// </summary>
        private bool DeathByStupidity()
        {
            bool isYesClicked = false;

            if (ProlinkMessageBox.Show(base.Context.ResourceProvider.GetString("DDCWarningMessage"), base.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Warning) == MessageBoxResults.Yes)
            {
                isYesClicked = true;
            }

            return isYesClicked;
        }

        /// <summary>
        /// Sets 0 when there are no hot items, 2 when the user answers Yes to applying them, and 1
        /// for No or Cancel.
        /// </summary>
        private void CheckforHotItems(out int HotItemsCount)
        {
            if (_ViewModel.GetHotItems().Count > 0)
            {
                if(ProlinkMessageBox.Show(base.Context.ResourceProvider.GetString("DDCExportWarningMessage"), base.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNoCancel, MessageBoxImage.Warning)==MessageBoxResults.Yes)
                {
                    HotItemsCount = 2;
                    
                }
                else
                {
                    HotItemsCount = 1;
                   
                }
                    
            }
            else
            {
                HotItemsCount = 0;
            }
        }

        private void BtnExport_Click(object sender, RoutedEventArgs e)
        {
            // On 2 the user is asked again, the changes are applied and the export stops if the
            // write fails. On 1 the export is cancelled, and on 0 it goes straight to the file
            // dialog.
            int hotv;
            CheckforHotItems(out hotv);
            if(hotv==2)
            {
                if(DeathByStupidity())
                {
                    ItemValueCollection collection = _ViewModel.GetHotItems();
                    if (!StatusCode.IsGood(ApplyChangesToTransmitter(collection)))
                    { return; }
                    SetScreenVariables();
                }
                else
                {
                    return;
                }
                
            }
            if (hotv == 1)
            {
                return;
            }
          


            SWF.SaveFileDialog myDialog = new SWF.SaveFileDialog();
            // Each run of characters other than ASCII letters, digits and spaces becomes one
            // underscore, so a date separator or "a.-b" turns into "_" or "a_b".
            String fileName = base.Context.ResourceProvider.GetString("DDC") + " " + base.Context.Device.DeviceName + " " + DateTime.Now.ToShortDateString();
            myDialog.FileName = (Regex.Replace(fileName, @"[^a-zA-Z0-9 ]+", "_"));
            myDialog.DefaultExt = "ini";
            myDialog.Filter = "INI file (*.ini)|*.ini";

            // Starts in the application's startup folder with the INI filter; the default
            // extension is added if the user types none.
            myDialog.InitialDirectory = SWF.Application.StartupPath;

            myDialog.FilterIndex = 0;
            try
            {
                if (myDialog.ShowDialog() == SWF.DialogResult.OK)
                {
                    // The working directory is reset before the file is used because the dialog
                    // may change it. It is reset again after the try block, so cancel and error
                    // paths also restore it.
                    Directory.SetCurrentDirectory(ProLinkPath.ApplicationPath);

                    FileInfo filePath = new FileInfo(myDialog.FileName);

                    // A write failure inside is logged there and not shown to the user.
                    WriteConfigurationSettings(filePath.FullName);
                }
                else
                {
                    myDialog.Dispose();
                    myDialog = null;
                }

            }
            catch (Exception ex)
            {
                log.Debug("Error while Exporting screen items to file", ex);
            }

            Directory.SetCurrentDirectory(ProLinkPath.ApplicationPath);
        }

        /// <summary>
        /// Defines Clear All Button Click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnClearAll_Click(object sender, RoutedEventArgs e)
        {
            // Clears the list without writing to the device; the slots change only on the next
            // Apply or import.
            ClearAllSelectedVariables(); 
        }

        private void ClearAllSelectedVariables()
        {
            // Empties the shared collection and refills it from the view model, so the list shows
            // fresh entries.
            _ViewModel.PVItemCollection.Clear();
            _ViewModel.RefreshProcessVariables();
        }

        private void BtnReadCopletedData_Click(object sender, RoutedEventArgs e)
        {
            // Opens a modal window that shares this screen's device and resource provider; this
            // screen waits until it closes.
            ReadCompletedView readCompletedView = new ReadCompletedView(base.Context.Device, base.Context.ResourceProvider);
            readCompletedView.ShowDialog();
        }

        /// <summary>
        /// Reset Button, event motive when reset button clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            // Writes to the device at once with no confirmation, and the returned status is not
            // checked.
            base.Context.Device.Write("TriggerStatusCode", 1);


        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="path"></param>
        private void WriteConfigurationSettings(string path)
        {
            // Writes the trigger settings from the view model, not from the device, so unapplied
            // edits are exported. Values use the fixed English culture, and each selected variable
            // is written under the SelectedPV section keyed by its name, with its code as the
            // value.
            try
            {

                IniFile ini = new IniFile(path);

                // Convert.ToString with the English culture keeps decimal points as periods so
                // ImportSettingFormFile can parse them back.
                ini.WriteValue("Settingsfile", "TriggerNumber", Convert.ToString(_ViewModel.GetItem(TriggerIndex.Name).Value, _EnglishCultureInfo));

                ini.WriteValue("Settingsfile", "EventACondition", Convert.ToString(_ViewModel.GetItem(TriggerEventCode_A.Name).Value, _EnglishCultureInfo));

                ini.WriteValue("Settingsfile", "EventAPV", Convert.ToString(_ViewModel.GetItem(TriggerPVCode_A.Name).Value, _EnglishCultureInfo));

                ini.WriteValue("Settingsfile", "EventAValue", Convert.ToString(_ViewModel.GetItem(TriggerPVValue_A.Name).Value, _EnglishCultureInfo));

                ini.WriteValue("Settingsfile", "EventBCondition", Convert.ToString(_ViewModel.GetItem(TriggerEventCode_B.Name).Value, _EnglishCultureInfo));

                ini.WriteValue("Settingsfile", "EventBPV", Convert.ToString(_ViewModel.GetItem(TriggerPVCode_B.Name).Value, _EnglishCultureInfo));

                ini.WriteValue("Settingsfile", "EventBValue", Convert.ToString(_ViewModel.GetItem(TriggerPVValue_B.Name).Value, _EnglishCultureInfo));

                ini.WriteValue("Settingsfile", "LogicIndex", Convert.ToString(_ViewModel.GetItem(TriggerOperatorCode.Name).Value, _EnglishCultureInfo));

                ini.WriteValue("Settingsfile", "SampleEveryName", Convert.ToString(_ViewModel.GetItem(SampleEvery.Name).Value, _EnglishCultureInfo));

                ini.WriteValue("Settingsfile", "PercentTrigger", Convert.ToString(_ViewModel.GetItem(PercentAfterTrigger.Name).Value, _EnglishCultureInfo));

                ini.WriteValue("Settingsfile", "NoofSample", Convert.ToString(_ViewModel.GetItem(NumSamplesInBuffer.Name).Value, _EnglishCultureInfo));

                // A checkbox with no checked state writes an empty value, which the import step
                // skips.
                ini.WriteValue("Settingsfile", "Triggeronce", Convert.ToString(ChkTriggerOnceCode.IsChecked, _EnglishCultureInfo));

                for (int i = 0; i < LstDDCVariables.SelectedItems.Count; i++)
                {
                    ProcessVariableMap item = LstDDCVariables.SelectedItems[i] as ProcessVariableMap;
                    if (item != null)
                    {
                        ini.WriteValue("SelectedPV", item.Name, item.PVCode.ToString());
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception stops the export, so keys after the failing one are not written,
                // and it is only logged.
                log.Debug("Error while writing to file", ex);
            }
        }

       

        /// <summary>
        /// 
        /// </summary>
        /// <param name="path"></param>
        private void ImportSettingFormFile(string path)
        {
            // Writes most settings straight to the device one by one without confirmation and does
            // not check their statuses. Only the sample interval goes into the view model, where
            // it waits for Apply. A malformed number throws to the caller's catch, and by then the
            // earlier writes have already been sent.
            IniFile ini = new IniFile(path);

            base.Context.Device.Write(TriggerIndex.Name, ini.ReadValue("Settingsfile", "TriggerNumber"));

            base.Context.Device.Write(TriggerEventCode_A.Name, ini.ReadValue("Settingsfile", "EventACondition"));

            base.Context.Device.Write(TriggerPVCode_A.Name, ini.ReadValue("Settingsfile", "EventAPV"));

            // The event value is parsed with the English culture and written as text with five
            // decimal places, for example 1.5 as 1.50000.
            base.Context.Device.Write(TriggerPVValue_A.Name, (Convert.ToDouble(Convert.ToString(ini.ReadValue("Settingsfile", "EventAValue")), _EnglishCultureInfo)).ToString("0.00000"));

            base.Context.Device.Write(TriggerEventCode_B.Name, ini.ReadValue("Settingsfile", "EventBCondition"));

            base.Context.Device.Write(TriggerPVCode_B.Name, ini.ReadValue("Settingsfile", "EventBPV"));

            base.Context.Device.Write(TriggerPVValue_B.Name, (Convert.ToDouble(Convert.ToString(ini.ReadValue("Settingsfile", "EventBValue")), _EnglishCultureInfo)).ToString("0.00000"));

            base.Context.Device.Write(TriggerOperatorCode.Name, ini.ReadValue("Settingsfile", "LogicIndex"));

            _ViewModel.SetValue(SampleEvery.Name, ini.ReadValue("Settingsfile", "SampleEveryName"));

            base.Context.Device.Write(PercentAfterTrigger.Name, ini.ReadValue("Settingsfile", "PercentTrigger"));

            base.Context.Device.Write(NumSamplesInBuffer.Name, ini.ReadValue("Settingsfile", "NoofSample"));

            // The selection is rebuilt from the file: for each known variable name found in the
            // SelectedPV section, the entry whose code equals the stored code is selected.
            ClearAllSelectedVariables();
            foreach (ProcessVariableMap pvMap in _ViewModel.PVItemCollection)
            {
                String SelectedPVCode = ini.ReadValue("SelectedPV", pvMap.Name);
                if (!string.IsNullOrWhiteSpace(SelectedPVCode))
                {
                    ProcessVariableMap map = _ViewModel.PVItemCollection.Where(r => r.PVCode == Convert.ToInt32(SelectedPVCode)).FirstOrDefault();
                    if (map != null)
                    {
                        LstDDCVariables.SelectedItems.Add(map);
                    }
                }
            }

            // The trigger-once state is set on the checkbox and written to the device. If the
            // device rejects it, the text is highlighted yellow to mark a pending difference.
            String Checked = ini.ReadValue("Settingsfile", "Triggeronce");
            if (!string.IsNullOrWhiteSpace(Checked))
            {
                ChkTriggerOnceCode.IsChecked = Convert.ToBoolean(Checked);
                TxtBlkTriggerOnce.Background = null;
                int status = Convert.ToBoolean(Checked) ? 1 : 0;
                if (StatusCode.IsGood(base.Context.Device.Write("TriggerOnceCode", status)) == false)
                {
                    TxtBlkTriggerOnce.Background = new SolidColorBrush(Colors.Yellow);
                }
            }

            
            // Writes the imported selection into the 32 storage slots, the same way Apply does
            // when there are no hot items.
            SetStorageVariables();
        }

        private void BtnImportConfig_Click(object sender, RoutedEventArgs e)
        {
            SWF.OpenFileDialog myDialog = new SWF.OpenFileDialog();
            String fileName = base.Context.ResourceProvider.GetString("DDC") + " " + base.Context.Device.DeviceName + " " + DateTime.Now.ToShortDateString();
            myDialog.DefaultExt = "ini";
            myDialog.FileName = fileName;
            myDialog.Filter = "INI file (*.ini)|*.ini";

           // Uses the same dialog setup and working-directory restore as export. Parse or device
           // errors while importing are caught below and only logged.
           myDialog.InitialDirectory = SWF.Application.StartupPath;
            
            myDialog.FilterIndex = 0;
            try
            {
                if (myDialog.ShowDialog() == SWF.DialogResult.OK)
                {
                    Directory.SetCurrentDirectory(ProLinkPath.ApplicationPath);

                    FileInfo filePath = new FileInfo(myDialog.FileName);

                    ImportSettingFormFile(filePath.FullName);
                }
                else
                {
                    myDialog.Dispose();
                    myDialog = null;
                }
            }
            catch (Exception ex)
            {
                log.Debug("Error while opening the screen items file", ex);
            }

            Directory.SetCurrentDirectory(ProLinkPath.ApplicationPath);
        }

        #endregion  

        #region Close
        /// <summary>
        /// Close
        /// </summary>
        public override void Close()
        {
            // Does the same teardown as the Unloaded handler but also calls the base Close. The
            // language handler is removed again, which has no effect if Unloaded already removed
            // it.
            _ViewModel.UnSubscribe();
            base.Context.Device.RemoveControl(DeviceWidget);
            base.Close();
            ThreadExecutionState.ThreadExecutionStop();

            base.Context.ResourceProvider.LanguageChanged -= new LanguageChangedDelegate(ResourceProvider_LanguageChanged);
            _ViewModel.UnSubscribeLanguageChanged();
        }
        #endregion
        
        private void TriggerOnceCode_Checked(object sender, RoutedEventArgs e)
        {
            // Marks the trigger-once item hot with value 1 and highlights the text. If the device
            // already holds 1, the item is marked not hot and the highlight is cleared, so
            // toggling back to the device value leaves nothing to apply.
            DataItem item = this.DeviceWidget.GetOrCreateBindableDataItem("TriggerOnceCode");
            if (item != null)
            {
                
                    item.Value = 1;
                    item.IsHot=true;
                    TxtBlkTriggerOnce.Background = new SolidColorBrush(Colors.Yellow);
                    if (Convert.ToInt32(item.Value) == Convert.ToInt32(item.DeviceValue))
                    {
                        item.IsHot = false;
                        TxtBlkTriggerOnce.Background = null;
                        
                    }

               
            }
            
        }

        private void TriggerOnceCode_Unchecked(object sender, RoutedEventArgs e)
        {
            // Mirrors the checked handler with value 0. For example, if the device holds 0,
            // unchecking clears the hot state and the highlight at once.
            DataItem item = this.DeviceWidget.GetOrCreateBindableDataItem("TriggerOnceCode");
            if (item != null)
            {
                item.Value = 0;
                item.IsHot = true;
                TxtBlkTriggerOnce.Background = new SolidColorBrush(Colors.Yellow);
                if (Convert.ToInt32(item.Value) == Convert.ToInt32(item.DeviceValue))
                {
                    item.IsHot = false;
                    TxtBlkTriggerOnce.Background = null;
                }
            }

        }

        private void ProLinkWidgetControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        #region Dispose

        protected override void Dispose(bool isDisposable)
        {
            // Managed cleanup runs only for an explicit dispose. It detaches the handlers wired by
            // the control and releases the view model's collections before the base disposal.
            if (isDisposable)
            {
                this.Loaded -= new RoutedEventHandler(DDCUserControl_Loaded);

                if (base.Context != null && base.Context.ResourceProvider != null)
                {
                    base.Context.ResourceProvider.LanguageChanged -= new LanguageChangedDelegate(ResourceProvider_LanguageChanged);
                }
                
                
                TriggerIndex.SelectionChanged -= TriggerIndex_SelectionChanged;
                TriggerEventCode_A.SelectionChanged -= new SelectionChangedDelegate(TriggerEventCode_A_SelectionChanged);
                TriggerEventCode_B.SelectionChanged -= new SelectionChangedDelegate(TriggerEventCode_B_SelectionChanged);
                LstDDCVariables.SelectionChanged -= new SelectionChangedEventHandler(LstDDCVariables_SelectionChanged);
                TriggerIndex.DataContextChanged -= new DependencyPropertyChangedEventHandler(TriggerIndex_DataContextChanged);
                ChkTriggerOnceCode.Checked -= new RoutedEventHandler(TriggerOnceCode_Checked);
                ChkTriggerOnceCode.Unchecked -= new RoutedEventHandler(TriggerOnceCode_Unchecked);

                // The collections are cleared and then set to null, so any later use of them after
                // dispose fails rather than reading stale entries.
                if (_ViewModel != null)
                {
                    if (_ViewModel.PVItemCollection != null)
                    {
                        _ViewModel.PVItemCollection.Clear();
                        _ViewModel.PVItemCollection = null;
                    }
                    if (_ViewModel.StatusCollection != null)
                    {
                        _ViewModel.StatusCollection.Clear();
                        _ViewModel.StatusCollection = null;
                    }


                }


            }
            // The base disposal runs on both the explicit and the finalizer path.
            base.Dispose(isDisposable);
        }
        #endregion
    }
}
