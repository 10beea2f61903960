/*
 * Keeps the gas standard volume density controls in step with each other. The EnableGasStdVolCalcs
 * flag enables the density source and density-for-calculation items and shows or hides a note.
 * Density source 0 hides polling, sets the slot to -1 and turns polling off. Source 1 turns
 * polling on, shows the slot, picks a slot and shows the polling layout for slot 0 or 1. Reads and
 * device-side changes rerun every refresh, while a user change reruns only the refresh tied to the
 * changed item.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class GSVSourceLegacyExternalinputsMediator : WidgetMediatorBase
    {
        private const string ExternalPolling1Group = "GasDensityPolling1Layout";
        private const string ExternalPolling2Group = "GasDensityPolling2Layout";
        
        public GSVSourceLegacyExternalinputsMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            var proLinkStatusControl = _DeviceWidget.GetControl("GSVLink") as ProLink.Core.UI.IProLinkStatusControl;
            proLinkStatusControl?.SetStatus(true.ToString());
        }
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
            // Runs before values arrive as well, so enable state follows whatever values the
            // widget already holds.
            EnableDisableGasDensityGroup();
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            EnableDisableGasDensityGroup();
            EnableDisable_GasDensitySource();
            EnableDisable_PollingSlotGroup();
            ShowComparedtoWaterNote();
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            EnableDisableGasDensityGroup();
            EnableDisable_GasDensitySource();
            EnableDisable_PollingSlotGroup();
            ShowComparedtoWaterNote();
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            switch (eventArgs.Item.Name)
            {
                case "GasDensitySource":
                    EnableDisable_GasDensitySource();
                    break;
                case "GasDensityPollingSlot":
                    EnableDisable_PollingSlotGroup();
                    break;
            }
        }

        private void EnableDisable_GasDensitySource()
        {
            var item = _DeviceWidget.GetItem("GasDensitySource");
            if (item?.Value != null)
            {
                switch (item.Value.ToString())
                {
                    case "0":
                        _DeviceWidget.ShowItem("GasDensitySource");
                        _DeviceWidget.HideItem("GasDensityPollingSlot");
                        _DeviceWidget.HideLayout(ExternalPolling1Group);
                        _DeviceWidget.HideLayout(ExternalPolling2Group);
                        // The slot is set to -1, the same no-slot value the slot finders return.
                        // The polling flag is marked hot only when the source item itself is hot.
                        _DeviceWidget.SetValue("GasDensityPollingSlot", -1);
                        _DeviceWidget.SetValue("EnableGasDensityPolling", 0);
                        if (item.IsHot)
                        {
                            _DeviceWidget.SetHotItem("EnableGasDensityPolling");
                        }
                        break;
                    case "1":
                        _DeviceWidget.ShowItem("GasDensitySource");
                        _DeviceWidget.ShowItem("GasDensityPollingSlot");
                        _DeviceWidget.SetValue("EnableGasDensityPolling", 1);
                        if (item.IsHot)
                        {
                            // A slot is chosen only for a hot source with no slot yet (null or
                            // -1). If the default finder returns -1, slot 0 is written instead, so
                            // this branch always leaves a hot slot of 0 or 1. For example,
                            // PolledVariableCode1 at 100 and PolledVariableCode2 at 250 gives slot
                            // 1.
                            if (_DeviceWidget.GetItem("GasDensityPollingSlot").Value == null || Convert.ToInt16(_DeviceWidget.GetItem("GasDensityPollingSlot").Value) == -1)
                            {
                                var slot = GetAvailableDefaultSlot();      
                                _DeviceWidget.SetHotItem("EnableGasDensityPolling");
                                _DeviceWidget.SetValue("GasDensityPollingSlot", slot);
                                if (slot != -1)
                                {
                                    _DeviceWidget.SetHotItem("GasDensityPollingSlot");                        //Making the new polling slot as hot
                                }
                                else
                                {
                                    _DeviceWidget.SetValue("GasDensityPollingSlot", 0);
                                    _DeviceWidget.SetHotItem("GasDensityPollingSlot");
                                }
                            } 
                        }
                        
                        // For a source that is not hot, outside simulation and offline modes, the
                        // slot follows the first polled variable whose value is 178. With no match
                        // (-1) the existing slot stays.
                        if (!item.IsHot && !(Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline")))
                        {
                            var availSlot = GetPressureAvaialableSlot();
                            if (availSlot != -1)
                            {
                                _DeviceWidget.SetValue("GasDensityPollingSlot", availSlot);
                            }
                        }
                        // The layouts are refreshed here because the slot may have just changed.
                        EnableDisable_PollingSlotGroup();
                        break;
                }
                // Runs for any non-null source value, including values other than 0 and 1.
                EnableDisableGSVDensityCal();
            }
        }

        private void EnableDisable_PollingSlotGroup()
        {
            var item = _DeviceWidget.GetItem("GasDensitySource");           
            if (item?.Value != null)
            {
                if (item.Value.ToString() == "1")
                {
                    var gdPollingItem = _DeviceWidget.GetItem("GasDensityPollingSlot");
                    if (gdPollingItem?.Value != null)
                    {
                        // A slot value other than 0 or 1 leaves both layouts as they were.
                        switch (gdPollingItem.Value.ToString())
                        {
                            case "0":
                                _DeviceWidget.ShowLayout(ExternalPolling1Group);
                                _DeviceWidget.HideLayout(ExternalPolling2Group);
                                return;
                            case "1":
                                _DeviceWidget.HideLayout(ExternalPolling1Group);
                                _DeviceWidget.ShowLayout(ExternalPolling2Group);
                                return;
                        }
                    }
                }
                else
                {
                    // Any source other than 1 hides both polling layouts.
                    _DeviceWidget.HideLayout(ExternalPolling1Group);
                    _DeviceWidget.HideLayout(ExternalPolling2Group);
                }
            }
        }
        
        /// <summary>
        /// Slot 0 wins when both polled variables match, because PolledVariableCode1 is checked
        /// first. The match compares DeviceValue against 250 and 251, while
        /// GetPressureAvaialableSlot compares Value.
        /// </summary>
        private int GetAvailableDefaultSlot()
        {                        
           var item = _DeviceWidget.GetItem("PolledVariableCode1");
           if (item?.Value != null)
           {              
               if (Convert.ToInt32(item.DeviceValue) == 251 || Convert.ToInt32(item.DeviceValue) == 250)
               {                    
                   return 0;
               }
           }

           var item2 = _DeviceWidget.GetItem("PolledVariableCode2");
           if (item2?.Value != null)
           {
               if (Convert.ToInt32(item2.DeviceValue) == 251 || Convert.ToInt32(item2.DeviceValue) == 250)
               {
                   return 1;
               }  
           }
           return -1;
        }
        private int GetPressureAvaialableSlot()
        {
            var item = _DeviceWidget.GetItem("PolledVariableCode1");
            if (item?.Value != null)
            {
                if (Convert.ToInt32(item.Value) == 178)
                {
                    return 0;
                }
            }
            var item2 = _DeviceWidget.GetItem("PolledVariableCode2");
            if (item2?.Value != null)
            {
                if (Convert.ToInt32(item2.Value) == 178)
                {
                    return 1;
                }
            }
            return -1;
        }
        private void EnableDisableGasDensityGroup()
        {
            var item = _DeviceWidget.GetItem("EnableGasStdVolCalcs");
            var note = _DeviceWidget.GetControl("EnableGSVNote");
            if (item?.Value != null)
            {
                // The note is shown only while the calculations are off.
                if (Convert.ToBoolean(item.Value))
                {
                    _DeviceWidget.EnableOrDisableItems(true, "GasDensitySource", "GSVDensityForCalculation");
                    if (note != null)
                    {
                        _DeviceWidget.HideControl(note);
                    }
                }
                else
                {
                    _DeviceWidget.EnableOrDisableItems(false, "GasDensitySource", "GSVDensityForCalculation");
                    if (note != null)
                    {
                        _DeviceWidget.ShowControl(note);
                    }                                       
                }                
                // The enable above ignores the density source, so this follow-up disables the
                // density-for-calculation item again unless the source is 0.
                EnableDisableGSVDensityCal();
            }
        }

        /// <summary>
        /// The density-for-calculation item ends enabled only when calculations are on and the
        /// source is 0. With calculations on and a null source it is left unchanged, and a null
        /// flag changes nothing.
        /// </summary>
        private void EnableDisableGSVDensityCal()
        {
            var gsvCheckBox = _DeviceWidget.GetItem("EnableGasStdVolCalcs");
            var item = _DeviceWidget.GetItem("GasDensitySource");
            if (gsvCheckBox?.Value != null)
            {
                if (Convert.ToBoolean(gsvCheckBox.Value))
                {
                    if (item?.Value != null)
                    {
                        if (item.Value.ToString() == "0")
                        {
                            _DeviceWidget.EnableItem("GSVDensityForCalculation");
                            return;
                        }                        
                        _DeviceWidget.DisableItem("GSVDensityForCalculation");
                    }
                }
                else
                {
                    _DeviceWidget.DisableItem("GSVDensityForCalculation");
                }
            }
            
        }

        private void ShowComparedtoWaterNote()
        {
            // The unit code is read from the device, not the widget; the note is visible only for
            // unit code 90.
            int densityUnits = Device.ReadValue<int>("DensityUnitCode");
            var note = _DeviceWidget.GetControl("SGUComparedtoWater");           
            if (note != null)
            {
                note.Visible = densityUnits == 90 ? true : false;
            }
        }
    }
}
