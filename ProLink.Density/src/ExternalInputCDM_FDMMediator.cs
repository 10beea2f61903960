/*
 * Drives a device configuration widget for external temperature input. It picks which of two
 * temperature checkboxes is visible from the device's feature set, and it shows two device boolean
 * flags as inverted checkbox states. It also shows, hides and enables items and four polling-slot
 * layout groups according to the temperature source and polling slot. Device data reaches the
 * widget from the initial item read and from device change events; user edits to the checkboxes go
 * back to the device as inverted writes. EnableDisable_TempSource and
 * EnableDisable_PollingSlotGroup run after every item read and every device change, so the layout
 * follows the current source (0, 1 or 2) and slot (0 to 3).
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using NLog;

namespace ProLink.Density
{
	/// <summary>
	/// All reads, writes and visibility changes go through the inherited _DeviceWidget and Device
	/// members; the class itself keeps only name constants and a logger.
	/// </summary>
	public class ExternalInputCDM_FDMMediator : WidgetMediatorBase
	{
		#region Constructors


		public ExternalInputCDM_FDMMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
			: base(name, dataConfiguration, widgetDefinition)
		{
		}

		#endregion Constructors

		public override void InitializeSubscription()
		{
			// Base setup runs first. After it, at most one temperature checkbox is visible: API
			// wins when both the API and ED features are enabled, and with neither feature both
			// checkboxes are hidden.
			base.InitializeSubscription();

			//#3421 Based on the feature set CDM/FDM controls should be shown
			var apiWidget = _DeviceWidget.GetControl("TemperatureAPI");
			var cmWidget = _DeviceWidget.GetControl("TemperatureCM");
			if (Device.IsFeatureEnabled("API"))
			{
				_DeviceWidget.HideControl(cmWidget);
				_DeviceWidget.ShowControl(apiWidget);
			}
			else if (Device.IsFeatureEnabled("ED"))
			{
				_DeviceWidget.HideControl(apiWidget);
				_DeviceWidget.ShowControl(cmWidget);
			}
			else
			{
				_DeviceWidget.HideControl(apiWidget);
				_DeviceWidget.HideControl(cmWidget);
			}
		}

		#region WidgetMediatorBase Members
		public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
		{
			// The base handles the read first. The layout is then refreshed before the checkbox
			// values are set, so a failure in the try block below still leaves the visibility
			// current.
			base.AfterReadItems(source, eventArgs);

			EnableDisable_TempSource();
			EnableDisable_PollingSlotGroup();

            #region credverification
            try
            {
                // Each flag prefers the value in the batch that was just read. If the collection
                // is null or lacks the item, the flag is read directly from the device at low
                // priority instead.
                bool useTemperatureForDensityCalib = false;
                if (eventArgs.ItemValueResultCollection != null && eventArgs.ItemValueResultCollection.Contains("EnableUseExternalTempForCalcs"))
                {
                    useTemperatureForDensityCalib = System.Convert.ToBoolean(eventArgs.ItemValueResultCollection["EnableUseExternalTempForCalcs"].Value);
                }
                else
                {
                    useTemperatureForDensityCalib = Device.ReadValue<bool>("EnableUseExternalTempForCalcs", new OperationContext(IOPriority.Low));
                }

                bool enableExtModCompensation = false;
                if (eventArgs.ItemValueResultCollection != null && eventArgs.ItemValueResultCollection.Contains("EnableExternalTempModulusComp"))
                {
                    enableExtModCompensation = System.Convert.ToBoolean(eventArgs.ItemValueResultCollection["EnableExternalTempModulusComp"].Value);
                }
                else
                {
                    enableExtModCompensation = Device.ReadValue<bool>("EnableExternalTempModulusComp", new OperationContext(IOPriority.Low));
                }
                // Checkboxes are the inverse of the device flag: EnableUseExternalTempForCalcs
                // true clears a box and false checks it. When the flag is true, only one box is
                // written (API if that feature is on, else CM). When it is false, both boxes are
                // checked if both features are enabled.
                if (useTemperatureForDensityCalib)
                {
                    if (Device.IsFeatureEnabled("API"))
                    {
                        _DeviceWidget.SetValue("TemperatureAPI", false);
                    }
                    else
                    {
                        _DeviceWidget.SetValue("TemperatureCM", false);
                    }
                }
                else
                {
                    if (Device.IsFeatureEnabled("API"))
                    {
                        _DeviceWidget.SetValue("TemperatureAPI", true);
                    }
                    if (Device.IsFeatureEnabled("ED"))
                    {
                        _DeviceWidget.SetValue("TemperatureCM", true);
                    }
                }

                // Same inversion for modulus compensation: EnableExternalTempModulusComp true
                // leaves TemperatureModulousCompensation unchecked.
                if (enableExtModCompensation)
                {
                    _DeviceWidget.SetValue("TemperatureModulousCompensation", false);
                }
                else
                {
                    _DeviceWidget.SetValue("TemperatureModulousCompensation", true);
                }

            }
            catch (Exception e)
            {
                // Conversion or read failures are logged and swallowed, so the widget keeps
                // whatever values were already set.
                log.Error("TemperatureSourceMediator.cs :: ExternalInputCDM_FDMMediator : AfterReadItems() - " + e.Message);
            }
			#endregion
		}

		public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
		{
			// The checkbox updates below run only for the named items and only when the item
			// carries a non-null value, but both layout refreshes at the end run for every device
			// change.
			base.DeviceValueChanged(sender, eventArgs);

			try
			{
                if (eventArgs.Item.Name == "EnableExternalTempModulusComp" && eventArgs.Item.Value != null)
                {
                    // The modulus flag is re-read from the device rather than taken from
                    // eventArgs, then shown inverted on the checkbox.
                    bool enableExtModCompensation = Device.ReadValue<bool>("EnableExternalTempModulusComp");
                    bool useTemperatureForDensityCalib = Device.ReadValue<bool>("EnableUseExternalTempForCalcs");
                    if (enableExtModCompensation)
                    {
                        _DeviceWidget.SetValue("TemperatureModulousCompensation", false);
                    }
                    else
                    {
                        _DeviceWidget.SetValue("TemperatureModulousCompensation", true);
                    }
                }

				// A change to FeatureKeyCode goes through SetCheckBoxValue as well, because a new
				// feature set can switch which of the API and CM checkboxes should be visible.
				if (eventArgs.Item.Name == "EnableUseExternalTempForCalcs" || eventArgs.Item.Name == "FeatureKeyCode")
				{
					if (eventArgs.Item.Value != null)
						SetCheckBoxValue();
				}

				EnableDisable_TempSource();
				EnableDisable_PollingSlotGroup();
			}
			catch (Exception e)
			{
				log.Error("TemperatureSourceMediator.cs :: ExternalInputCDM_FDMMediator : DeviceValueChanged() - " + e.Message);
			}
		}

		public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
		{
			// Handles edits made in the widget. Source and slot edits only re-layout, and checkbox
			// edits are written straight to the device. There is no try/catch here, so a failing
			// Convert call or write propagates to the caller.
			base.UserValueChanged(sender, eventArgs);
			switch (eventArgs.Item.Name)
			{
				case "TemparatureSourceExt":
					{
						EnableDisable_TempSource();
						break;
					}
				case "TemperaturePollingSlotExt":
					{
						EnableDisable_PollingSlotGroup();
						break;
					}
			}
            if (eventArgs.Item.Name == "TemperatureModulousCompensation")
            {

                // Inverted write: checking TemperatureModulousCompensation (true) stores false in
                // EnableExternalTempModulusComp, and unchecking it stores true.
                if (Convert.ToBoolean(eventArgs.Item.Value))
                {
                    Device.Write("EnableExternalTempModulusComp", false);
                }
                else
                {
                    Device.Write("EnableExternalTempModulusComp", true);
                }
            }
			// Both checkboxes share one device flag, so toggling whichever one is visible writes
			// EnableUseExternalTempForCalcs with the same inversion.
			if (eventArgs.Item.Name == "TemperatureAPI" || eventArgs.Item.Name == "TemperatureCM")
			{
				if (Convert.ToBoolean(eventArgs.Item.Value))
				{
					Device.Write("EnableUseExternalTempForCalcs", false);
				}
				else
				{
					Device.Write("EnableUseExternalTempForCalcs", true);
				}
			}
		}

		#endregion WidgetMediatorbase Members

        /// <summary>
        /// Sets visibility and value together. API takes precedence over ED, as in
        /// InitializeSubscription, and the visible box gets the inverse of
        /// EnableUseExternalTempForCalcs. With neither feature enabled, both boxes are hidden and
        /// no value is set.
        /// </summary>
        private void SetCheckBoxValue()
        {
            bool isEnable = Device.ReadValue<bool>("EnableUseExternalTempForCalcs");
            bool enableExtModCompensation = Device.ReadValue<bool>("EnableExternalTempModulusComp");
            var apiWidget = _DeviceWidget.GetControl("TemperatureAPI");
            var cmWidget = _DeviceWidget.GetControl("TemperatureCM");

            if (isEnable)
            {
                if (Device.IsFeatureEnabled("API"))
                {
                    _DeviceWidget.HideControl(cmWidget);
                    _DeviceWidget.ShowControl(apiWidget);
                    _DeviceWidget.SetValue("TemperatureAPI", false);

                }
                else if (Device.IsFeatureEnabled("ED"))
                {
                    _DeviceWidget.HideControl(apiWidget);
                    _DeviceWidget.ShowControl(cmWidget);
                    _DeviceWidget.SetValue("TemperatureCM", false);
                }
                else
                {
                    _DeviceWidget.HideControl(apiWidget);
                    _DeviceWidget.HideControl(cmWidget);
                }
            }
            else
            {
                if (Device.IsFeatureEnabled("API"))
                {
                    _DeviceWidget.HideControl(cmWidget);
                    _DeviceWidget.ShowControl(apiWidget);
                    _DeviceWidget.SetValue("TemperatureAPI", true);

                }
                else if (Device.IsFeatureEnabled("ED"))
                {
                    _DeviceWidget.HideControl(apiWidget);
                    _DeviceWidget.ShowControl(cmWidget);
                    _DeviceWidget.SetValue("TemperatureCM", true);

                }
                else
                {
                    _DeviceWidget.HideControl(apiWidget);
                    _DeviceWidget.HideControl(cmWidget);
                }
            }
        }

		/// <summary>
		/// Switches on the string form of the TemparatureSourceExt value. A missing item, a null
		/// value, or any value other than "0", "1" or "2" changes nothing. Steps under a !IsHot
		/// guard run only when the source item is not hot; in cases 0 and 1 the checkbox enabling
		/// runs either way.
		/// </summary>
		private void EnableDisable_TempSource()
		{
			var _API_TemperatureChkBox = _DeviceWidget.GetControl("TemperatureAPI");
			var _TempModulus_CChkBox = _DeviceWidget.GetControl("TemperatureModulousCompensation");
			var _CMTemperatureChkBox = _DeviceWidget.GetControl("TemperatureCM");
			var _tempSource = _DeviceWidget.GetItem("TemparatureSourceExt");
			if (_tempSource != null)
			{
                if (_tempSource.Value != null)
                {
                    switch (_tempSource.Value.ToString())
                    {
                        // Source 0 shows the external input and the unit code and hides the slot
                        // item and all four polling groups. It also sets the slot to -1, which
                        // EnableDisable_PollingSlotGroup matches to no group.
                        case "0":
                            {
                                if (!_tempSource.IsHot)
                                {
                                    _DeviceWidget.ShowItem(ExternalTemperatureInput);
                                    _DeviceWidget.ShowItem("TemperatureUnitCode");
                                    _DeviceWidget.HideItem("TemperaturePollingSlotExt");
                                    _DeviceWidget.HideLayout(ExternalPolling1Group);
                                    _DeviceWidget.HideLayout(ExternalPolling2Group);
                                    _DeviceWidget.HideLayout(ExternalPolling3Group);
                                    _DeviceWidget.HideLayout(ExternalPolling4Group);
                                    _DeviceWidget.SetValue("TemperaturePollingSlotExt", -1);
                                }
                                _DeviceWidget.EnableControl(_API_TemperatureChkBox);
                                _DeviceWidget.EnableControl(_TempModulus_CChkBox);
                                _DeviceWidget.EnableControl(_CMTemperatureChkBox);
                                break;
                            }
                        case "1":
                            {
                                if (!_tempSource.IsHot)
                                {
                                    _DeviceWidget.ShowItem("TemperatureUnitCode");
                                }
                                // Source 1 always shows the slot item and hides the direct input,
                                // whether or not the source item is hot.
                                _DeviceWidget.ShowItem("TemperaturePollingSlotExt");
                                _DeviceWidget.HideItem(ExternalTemperatureInput);

                                _DeviceWidget.EnableControl(_API_TemperatureChkBox);
                                _DeviceWidget.EnableControl(_TempModulus_CChkBox);
                                _DeviceWidget.EnableControl(_CMTemperatureChkBox);
                                if (_tempSource.IsHot)
                                {
                                    // When the source item is hot and no slot is chosen yet (null
                                    // or -1), a default is taken from GetAvailableDefaultSlot. If
                                    // that returns -1 the slot falls back to 0, so the slot item
                                    // always ends at 0 to 3 and is marked hot.
                                    if (_DeviceWidget.GetItem("TemperaturePollingSlotExt").Value == null || Convert.ToInt16(_DeviceWidget.GetItem("TemperaturePollingSlotExt").Value) == -1)
                                    {
                                        var defaultSlot = GetAvailableDefaultSlot();
                                        _DeviceWidget.SetValue("TemperaturePollingSlotExt", defaultSlot);
                                        if (defaultSlot != -1) { _DeviceWidget.SetHotItem("TemperaturePollingSlotExt"); }
                                        else { _DeviceWidget.SetValue("TemperaturePollingSlotExt", 0); _DeviceWidget.SetHotItem("TemperaturePollingSlotExt"); }
                                    }
                                }
                                if (!_tempSource.IsHot)
                                {
                                    // Outside simulation and offline mode, a slot that already
                                    // polls temperature replaces the current choice. For example,
                                    // if only DEN_PolledVariable_Code3 polls temperature, the slot
                                    // becomes 2. When no slot polls temperature, the current slot
                                    // value is kept, and the polling groups are then refreshed to
                                    // match.
                                    if (!Device.IsFeatureEnabled("IsSimulation") && !Device.IsFeatureEnabled("IsOffline"))
                                    {
                                        int tempSlot = GetTempAvaialableSlot();
                                        if (tempSlot != -1)
                                        {
                                            _DeviceWidget.SetValue("TemperaturePollingSlotExt", tempSlot);
                                        }
                                    }
                                    EnableDisable_PollingSlotGroup();
                                }
                                break;
                            }
                        case "2":
                            {
                                // Source 2 hides every source-related item and group, disables the
                                // three checkboxes and resets the slot to -1. If the source item
                                // is hot, this case leaves everything unchanged.
                                if (!_tempSource.IsHot)
                                {
                                    _DeviceWidget.HideItem(ExternalTemperatureInput);
                                    _DeviceWidget.HideItem("TemperaturePollingSlotExt");
                                    _DeviceWidget.HideLayout(ExternalPolling1Group);
                                    _DeviceWidget.HideLayout(ExternalPolling2Group);
                                    _DeviceWidget.HideLayout(ExternalPolling3Group);
                                    _DeviceWidget.HideLayout(ExternalPolling4Group);
                                    _DeviceWidget.DisableControl(_API_TemperatureChkBox);
                                    _DeviceWidget.DisableControl(_TempModulus_CChkBox);
                                    _DeviceWidget.DisableControl(_CMTemperatureChkBox);
                                    _DeviceWidget.SetValue("TemperaturePollingSlotExt", -1);
                                    _DeviceWidget.HideItem("TemperatureUnitCode");
                                }
                                break;
                            }
                    }
                }
            }
		}

		/// <summary>
		/// When the source is "1", shows exactly one polling group: slot n shows group n+1 and
		/// hides the other three. A null or out-of-range slot such as -1 leaves the groups as they
		/// were. Any other non-null source hides all four groups, and a missing or null source
		/// changes nothing.
		/// </summary>
		private void EnableDisable_PollingSlotGroup()
		{
			var _tempSource = _DeviceWidget.GetItem("TemparatureSourceExt");
			if (_tempSource != null)
			{
                if (_tempSource.Value != null)
                {
                    if ((_tempSource.Value).ToString() == "1")
                    {
                        var _tempSlot = _DeviceWidget.GetItem("TemperaturePollingSlotExt");
                        if (_tempSlot != null)
                        {
                            if (_tempSlot.Value != null)
                            {
                                switch (_tempSlot.Value.ToString())
                                {
                                    case "0":
                                        {
                                            _DeviceWidget.ShowLayout(ExternalPolling1Group);
                                            _DeviceWidget.HideLayout(ExternalPolling2Group);
                                            _DeviceWidget.HideLayout(ExternalPolling3Group);
                                            _DeviceWidget.HideLayout(ExternalPolling4Group);
                                            break;
                                        }
                                    case "1":
                                        {
                                            _DeviceWidget.HideLayout(ExternalPolling1Group);
                                            _DeviceWidget.ShowLayout(ExternalPolling2Group);
                                            _DeviceWidget.HideLayout(ExternalPolling3Group);
                                            _DeviceWidget.HideLayout(ExternalPolling4Group);
                                            break;
                                        }
                                    case "2":
                                        {
                                            _DeviceWidget.HideLayout(ExternalPolling1Group);
                                            _DeviceWidget.HideLayout(ExternalPolling2Group);
                                            _DeviceWidget.ShowLayout(ExternalPolling3Group);
                                            _DeviceWidget.HideLayout(ExternalPolling4Group);
                                            break;
                                        }
                                    case "3":
                                        {
                                            _DeviceWidget.HideLayout(ExternalPolling1Group);
                                            _DeviceWidget.HideLayout(ExternalPolling2Group);
                                            _DeviceWidget.HideLayout(ExternalPolling3Group);
                                            _DeviceWidget.ShowLayout(ExternalPolling4Group);
                                            break;
                                        }
                                }
                            }
                        }

                    }
                    else
                    {
                        _DeviceWidget.HideLayout(ExternalPolling1Group);
                        _DeviceWidget.HideLayout(ExternalPolling2Group);
                        _DeviceWidget.HideLayout(ExternalPolling3Group);
                        _DeviceWidget.HideLayout(ExternalPolling4Group);
                    }
                }
			}
		}

		/// <summary>
		/// Returns the 0-based index of the first slot whose DeviceValue equals PVC_TEMPERATURE,
		/// checking slots 1 to 4 in order, or -1 if none does. Items that are missing are skipped,
		/// and a null DeviceValue converts to 0.
		/// </summary>
		private int GetTempAvaialableSlot()
		{
			var slot1 = _DeviceWidget.GetItem("PolledVariableCode1");
			if (slot1 != null)
			{
				if (Convert.ToInt32(slot1.DeviceValue) == (int)PolledVariableCodes.PVC_TEMPERATURE) { return 0; }
			}
			var slot2 = _DeviceWidget.GetItem("PolledVariableCode2");
			if (slot2 != null)
			{
				if (Convert.ToInt32(slot2.DeviceValue) == (int)PolledVariableCodes.PVC_TEMPERATURE) { return 1; }
			}
			// Slots 3 and 4 are read from the DEN_-prefixed item names, while slots 1 and 2 use
			// the PolledVariableCode names; GetAvailableDefaultSlot uses the same four names.
			var slot3 = _DeviceWidget.GetItem("DEN_PolledVariable_Code3");
			if (slot3 != null)
			{
				if (Convert.ToInt32(slot3.DeviceValue) == (int)PolledVariableCodes.PVC_TEMPERATURE) { return 2; }
			}
			var slot4 = _DeviceWidget.GetItem("DEN_PolledVariable_Code4");
			if (slot4 != null)
			{
				if (Convert.ToInt32(slot4.DeviceValue) == (int)PolledVariableCodes.PVC_TEMPERATURE) { return 3; }
			}
			return -1;

		}

		/// <summary>
		/// Returns the 0-based index of the first slot suitable as a default, or -1. Every slot
		/// accepts 251 or 250. Earlier slots win, so slot 1
		/// holding 250 beats slot 3 holding 251.
		/// </summary>
		private int GetAvailableDefaultSlot()
		{
			// Compares DeviceValue rather than Value, like GetTempAvaialableSlot, so an unsent
			// user edit to a polled variable code does not affect the choice.
			var slot1 = _DeviceWidget.GetItem("PolledVariableCode1");
			if (slot1 != null)
			{
				if (Convert.ToInt32(slot1.DeviceValue) == 251) { return 0; }
                else if (Convert.ToInt32(slot1.DeviceValue) == 250) { return 0; }
			}
			var slot2 = _DeviceWidget.GetItem("PolledVariableCode2");
			if (slot2 != null)
			{
				if (Convert.ToInt32(slot2.DeviceValue) == 251) { return 1; }
                else if (Convert.ToInt32(slot2.DeviceValue) == 250) { return 1; }
			}
			var slot3 = _DeviceWidget.GetItem("DEN_PolledVariable_Code3");
			if (slot3 != null)
			{
				if (Convert.ToInt32(slot3.DeviceValue) == 251) { return 2; }
                else if (Convert.ToInt32(slot3.DeviceValue) == 250) { return 2; }
			}
			var slot4 = _DeviceWidget.GetItem("DEN_PolledVariable_Code4");
			if (slot4 != null)
			{
				if (Convert.ToInt32(slot4.DeviceValue) == 251) { return 3; }
                else if (Convert.ToInt32(slot4.DeviceValue) == 250) { return 3; }
			}
			return -1;
		}

		/// <summary>
		/// Layout names for the four polling groups. A slot index n (0 to 3) maps to
		/// ExternalPollingGroup n+1 in EnableDisable_PollingSlotGroup.
		/// </summary>
		const string ExternalPolling1Group = "TempExternalPolling1";
		const string ExternalPolling2Group = "TempExternalPolling2";
		const string ExternalPolling3Group = "TempExternalPolling3";
		const string ExternalPolling4Group = "TempExternalPolling4";
		/// <summary>
		/// Item name shown only for source 0 and hidden for sources 1 and 2.
		/// </summary>
		const string ExternalTemperatureInput = "ExternalTemperatureInput";
		/// <summary>
		/// Used by the catch blocks in AfterReadItems and DeviceValueChanged.
		/// </summary>
		private readonly Logger log = LogManager.GetCurrentClassLogger();
	}


}
