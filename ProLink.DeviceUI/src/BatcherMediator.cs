/*
 * Drives the enabled state of discrete batch controls on one screen and keeps a derived unit label
 * in step with how presets are configured. After items are read, and after each user or device
 * value change, EnableDisableControls re-applies all of its rules against the current widget
 * values and ends by calling UpdateDynamicUnit to rewrite the unit text. Before the rules run
 * after a read, AfterReadItems removes the "ThreePositionAnalog" option from the stage-count list.
 * UpdateDynamicUnit also runs on its own after subscription, and every call sets the device's
 * IsBatchFlowPercent flag to true.
 */
using System;
using System.Linq;
using System.Text;
using ProLink.Core;
using ProLink.Core.Client;
using NLog;
namespace ProLink.DeviceUI
{
    /// <summary>
    /// This mediator for a particular screen applies the logic for enabling and disabling controls within a particular screen
    /// </summary>
	public class BatcherMediator : WidgetMediatorBase
	{
		/// <summary>
		/// Value compared against the ignore-source-alarms, end-warning and overrun toggles; each
		/// toggle gates one dependent field.
		/// </summary>
		private const int ENABLEDISCRETEBATCHER = 1;
		/// <summary>
		/// PRESET2 to PRESET6 form the match set for DiscreteBatchPresetConfigIndex; index 0 is not
		/// in the set.
		/// </summary>
		private const int PRESET2 = 1;
		private const int PRESET3 = 2;
		private const int PRESET4 = 3;
		private const int PRESET5 = 4;
		private const int PRESET6 = 5;
		/// <summary>
		/// Stage count that the Modbus branch compares against to gate the open and close fields.
		/// </summary>
		private const int TWOSTAGEDISCRETE = 2;

		private readonly Logger log = LogManager.GetCurrentClassLogger();

		public BatcherMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
		{
		}

        /// <summary>
        /// The base read runs first so that the stage enumeration and widget values are filled in
        /// before pruning and rule evaluation.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
		{
            base.AfterReadItems(source, eventArgs);           

			// The as cast yields null when the item is missing or is not an enumeration item, and
			// pruning is then skipped.
			EnumDataItem item = _DeviceWidget.GetItem("DiscreteBatchNumberOfStages") as EnumDataItem;
			if (item != null)
			{
                var threepositionanalog = item.GetEnumItem("ThreePositionAnalog");

                // An option is removed only while it is still listed, so a later read of the same
                // items leaves the list as it is.
                if (item.Enumeration.Contains(threepositionanalog))
				{
					item.RemoveEnumItem(threepositionanalog);
				}
			}

            EnableDisableControls();
	        // Runs after EnableDisableControls, which outside Modbus writes a device value into
	        // this item, so that write does not stay marked hot.
	        _DeviceWidget.ClearHotItem("DiscreteBatchPresetXEnable");
        }

        /// <summary>
        /// Every user edit re-applies all of the rules, not only those that depend on the edited
        /// item.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
		{
            base.UserValueChanged(sender, eventArgs);
            EnableDisableControls();

	        // Only a change of preset index clears the hot marker on DiscreteBatchPresetXEnable;
	        // other edits leave it marked.
	        if (eventArgs.Item.Name == "DiscreteBatchPresetConfigIndex")
	        {
	            _DeviceWidget.ClearHotItem("DiscreteBatchPresetXEnable");
	        }
		}

		private void EnableDisableControls()
		{
            _DeviceWidget.EnableOrDisableIfValueEqualsTo<int>("EnableDiscreteBatchIgnoreSourceAlarms", ENABLEDISCRETEBATCHER, new string[] { "DiscreteBatchAlarmTimeout" });
            // The preset enable item is gated by whether the selected index is one of 1 to 5.
            _DeviceWidget.EnableOrDisableIfValueMatchOne<int>("DiscreteBatchPresetConfigIndex", new int[] { PRESET2, PRESET3, PRESET4, PRESET5, PRESET6 }, new string[] { "DiscreteBatchPresetXEnable" });
            //MODBUS
            if (Device.IsFeatureEnabled("IsModbus"))
            {
                // The Modbus branch gates three open and close fields on a stage count of exactly
                // 2.
                _DeviceWidget.EnableOrDisableIfValueEqualsTo<int>("DiscreteBatchNumberOfStages", TWOSTAGEDISCRETE, new string[] {
                    "DiscreteBatchPresetXOpenPrimary",
                    "DiscreteBatchPresetXOpenSecondary",
                    "DiscreteBatchPresetXClosePrimary"
                });
                // For device type code 70 this end-warning rule is skipped, and the item keeps
                // whatever state it already had.
                if (Device.Identity.DeviceTypeCode != 70)
                    _DeviceWidget.EnableOrDisableIfValueEqualsTo<int>("EnableDiscreteBatchEndWarning", ENABLEDISCRETEBATCHER, new string[] { "DiscreteBatchPresetXEndWarning" });
                _DeviceWidget.EnableOrDisableIfValueEqualsTo<int>("EnableDiscreteBatchOverrun", ENABLEDISCRETEBATCHER, new string[] { "DiscreteBatchPresetXOverrun" });
            }
            else
                _DeviceWidget.SetValue("DiscreteBatchPresetXEnable", Device.ReadValue<bool>("DiscreteBatchPresetXEnable"));

            // Flow source codes compared below; any other value turns the density curve field off.
            int flowSource = _DeviceWidget.GetValue<int>("DiscreteBatchFlowSource");
            int FS_MassFlow = 23;
            int FS_MassFlow_standard = 26;
            int FS_MassFlow_Net = 29;

            // Both the ED feature and a matching source are needed; for example, source 26 with ED
            // on enables the field, and source 26 with ED off disables it.
            bool enabledistcurve = Device.IsFeatureEnabled("ED") && (flowSource == FS_MassFlow || flowSource == FS_MassFlow_standard || flowSource == FS_MassFlow_Net);
            _DeviceWidget.EnableOrDisableItems(enabledistcurve, new string[] { "DiscreteBatchPresetXDensityCurve" });

            // Runs last so the unit text matches the values that the rules above have just read.
            UpdateDynamicUnit();
		}

		public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
		{
			base.AfterSubscribe(sender, eventArgs);

			UpdateDynamicUnit();
		}

        /// <summary>
        /// UpdateDynamicUnit runs here and again at the end of EnableDisableControls, so it runs
        /// twice for each device change.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
		{
            base.DeviceValueChanged(sender, eventArgs);
			UpdateDynamicUnit();
            EnableDisableControls();
		}

        /// <summary>
		/// This method will update the unit value respective to the Source selection and enables or disables the widget items
		/// </summary>
		private void UpdateDynamicUnit()
		{
			// Percentage mode applies only when DiscreteBatchConfigurePresetsBy converts to 0; a
			// missing item or a null value falls through to the slash-split branch.
			bool _enabled = false;
			_DeviceWidget.Device.IsBatchFlowPercent = true;
			DataItem DiscreteBatchConfigurePresetsByItem = _DeviceWidget.GetItem("DiscreteBatchConfigurePresetsBy");
			if (DiscreteBatchConfigurePresetsByItem != null && DiscreteBatchConfigurePresetsByItem.Value != null)
			{
				_enabled = (Convert.ToInt32(DiscreteBatchConfigurePresetsByItem.Value) == 0);
			}
			if (_enabled)
			{
				DataItem dynamicItem = _DeviceWidget.GetItem("FlowSource_ConfigurePresetsByUnit");
				dynamicItem.Text = StringProvider.GetString("PERCENTAGE");
				dynamicItem.SetValue(StringProvider.GetString("PERCENTAGE"));
			}
			else
			{
				// Outside percentage mode the unit value becomes the text before the first slash;
				// for example, "kg/min" gives "kg", and with RemoveEmptyEntries "/min" gives
				// "min".
				DataItem unitItem = _DeviceWidget.GetItem("FlowSource_ConfigurePresetsByUnit");
				// If the text is just "/", the split returns an empty array and indexing it
				// throws; the exception is logged here and the value stays unchanged.
				try
				{
					if (unitItem != null && !string.IsNullOrWhiteSpace(unitItem.Text))
					{
						var splittedString = unitItem.Text.Split(new[] { "/" }, System.StringSplitOptions.RemoveEmptyEntries);
						if (!string.IsNullOrWhiteSpace(splittedString[0]))
						{
							unitItem.SetValue(splittedString[0]);
						}
					}
				}
				catch (Exception e)
				{
					log.Error("Exception Captured", e);
				}
			}
			// Read again after either branch, and the leading segment is copied into
			// fillTargetUnit; in percentage mode the source text is the localized PERCENTAGE
			// string.
			DataItem item = _DeviceWidget.GetItem("FlowSource_ConfigurePresetsByUnit");
			try
			{
				if (item != null && !string.IsNullOrWhiteSpace(item.Text))
				{
					var splittedString = item.Text.Split(new[] { "/" }, System.StringSplitOptions.RemoveEmptyEntries);
					if (!string.IsNullOrWhiteSpace(splittedString[0]))
					{
						// fillTargetUnit is optional; when it is absent, only the unit item is
						// updated.
						DataItem fillTargetUnit = _DeviceWidget.GetItem("fillTargetUnit");
						if (fillTargetUnit != null)
						{
							fillTargetUnit.SetValue(splittedString[0]);
						}
					}
				}
			}
			catch (Exception e)
			{
				log.Error("Exception Captured", e);
			}
		}
	}
}
