/*
 * Keeps a device configuration wizard's items enabled or disabled in step with the data it reads,
 * writes and edits, and scales one value just before it is written. After each read and each
 * write, items are re-enabled based on the device type code and, for type 61, on the current
 * Signal_Processing_mode value. When the user changes an item, the items that depend on it are
 * disabled while the changed item is hot and enabled again once it is not, so unit items and flow
 * limit items lock each other out during an edit. Before a write, flow_tube_size is replaced by
 * its value times 100 as a short.
 */
using System;
using System.Linq;
using ProLink.Core.Client;
using ProLink.Core;
using ProLink.DeviceUI;
namespace Pelvato.Device
{
    /// <summary>
    /// The class keeps no state of its own besides the logger; every handler works out enable
    /// states again from the current item values held by the inherited _DeviceWidget and Device.
    /// </summary>
    public class ConfigureUnitRelation_WizardMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Used only by GetConvertedValue, to record a conversion failure before the exception is
        /// rethrown.
        /// </summary>
        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        public ConfigureUnitRelation_WizardMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void AfterWriteItems(object source, ResultItemsEventArgs eventArgs)
        {
            // The base handler runs first, so the enable and disable calls below are the last to
            // change item states in this handler.
            base.AfterWriteItems(source, eventArgs);
            // Looked up by name on every call; it is null when the widget has no such item, which
            // matters only for type 61 below.
            DataItem Signal_Processing_mode = this._DeviceWidget.GetItem("Signal_Processing_mode");
            // For type 61, the averaging time, noise factor and scan time items are usable only in
            // mode "5". For any other type, the status, samples, percent, limit and coil frequency
            // items are enabled without any check.
            if (Device.Identity.DeviceTypeCode == 61)
            {
                // When there is no mode item or it has no value, a type 61 device gets no enable
                // or disable call, so every item keeps its earlier state.
                if (Signal_Processing_mode != null && Signal_Processing_mode.Value != null)
                {
                    // ToString lets an integer 5 and the string "5" match alike; any other text,
                    // such as "05", takes the else branch.
                    if (Signal_Processing_mode.Value.ToString().Equals("5"))
                    {
                        _DeviceWidget.EnableItems(new string[] { "signal_processing_Averaging_Time", "signal_processing_Process_Noise_Factor", "signal_processing_Scan_Time", "signal_processing_limit", "coil_drive_frequency" });
                    }
                    else
                    {
                        // Outside mode "5", the three mode-specific items are switched off, but
                        // the limit and coil frequency items stay available.
                        _DeviceWidget.DisableItems(new string[] { "signal_processing_Averaging_Time", "signal_processing_Process_Noise_Factor", "signal_processing_Scan_Time" });
                        _DeviceWidget.EnableItems(new string[] { "signal_processing_limit", "coil_drive_frequency" });
                    }
                }
            }
            else
            {

                this._DeviceWidget.EnableItems(new string[] { "signal_processing_status", "signal_processing_samples", "signal_processing_percent", "signal_processing_limit", "coil_drive_frequency" });

            }

        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            DataItem Signal_Processing_mode = this._DeviceWidget.GetItem("Signal_Processing_mode");

            // The mode rule is the same as after a write, but these lists also enable the flow
            // limit, low-flow cutoff and FlowUnits items, which UserValueChanged may have disabled
            // during an edit.
            if (Device.Identity.DeviceTypeCode == 61)
            {
               if (Signal_Processing_mode != null && Signal_Processing_mode.Value != null)
               {
                   if (Signal_Processing_mode.Value.ToString().Equals("5"))
                   {
                       _DeviceWidget.EnableItems(new string[] { "signal_processing_Averaging_Time", "signal_processing_Process_Noise_Factor", "signal_processing_Scan_Time", "flow_lim_1_hi", "LowFlowCutoffSetting", "FlowUnits", "flow_lim_1_lo", "flow_lim_2_hi", "flow_lim_2_lo", "flow_lim_hysteresis" });
                   }
                   else
                   {
                       _DeviceWidget.DisableItems(new string[] { "signal_processing_Averaging_Time", "signal_processing_Process_Noise_Factor", "signal_processing_Scan_Time" });
                       _DeviceWidget.EnableItems(new string[] { "signal_processing_limit", "coil_drive_frequency", "flow_lim_1_hi", "LowFlowCutoffSetting", "FlowUnits", "flow_lim_1_lo", "flow_lim_2_hi", "flow_lim_2_lo", "flow_lim_hysteresis" });
                   }
               }
            }
            else
            {

             // For other types, a read re-enables the flow and temperature unit items and leaves
             // the signal processing items as they were.
             this._DeviceWidget.EnableItems(new string[] {"flow_lim_1_hi",
                                                        "LowFlowCutoffSetting","FlowUnits","flow_lim_1_lo",
                                                         "flow_lim_2_hi","flow_lim_2_lo","flow_lim_hysteresis","ProcessTemperatureUnits" });


            }
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // Fetched once here so that the operate_mode and Signal_Processing_mode cases in both
            // switches can check it.
            DataItem Signal_Processing_mode = this._DeviceWidget.GetItem("Signal_Processing_mode");

            // The two ifs split on IsHot: the hot pass disables the items that depend on the
            // changed one, and the non-hot pass enables them again. Any name that is not listed
            // falls through both switches with no effect.
            if (eventArgs.Item.IsHot)
            {

                switch (eventArgs.Item.Name)
                {
                    // A change to any unit item locks the flow limit and hysteresis items, so they
                    // cannot be edited while that unit item is hot.
                    case "MassFlowUnits":
                    case "VolumeFlowUnits":
                    case "ProcessTemperatureUnits":
                    case "VelocityFlowUnits":
                    case "FlowUnits":
                        this._DeviceWidget.DisableItem("flow_lim_1_hi");
                        this._DeviceWidget.DisableItem("flow_lim_1_lo");
                        this._DeviceWidget.DisableItem("flow_lim_2_hi");
                        this._DeviceWidget.DisableItem("flow_lim_2_lo");
                        this._DeviceWidget.DisableItem("flow_lim_hysteresis");

                        // On type 87, the low-flow cutoff stays editable while a unit item is hot.
                        if(Device.Identity.DeviceTypeCode != 87)
                        {
                            this._DeviceWidget.DisableItem("LowFlowCutoffSetting");
                        }
                       
                                      
                        break;
                    case "flow_lim_1_hi":
                    case "flow_lim_1_lo":
                    case "flow_lim_2_hi":
                    case "flow_lim_2_lo":
                    case "flow_lim_hysteresis": 
                    case "LowFlowCutoffSetting":
                    case "flow_value":
                        // This is the reverse lock: a hot limit, cutoff or flow_value item
                        // disables FlowUnits. On type 87, a hot LowFlowCutoffSetting enables
                        // FlowUnits instead. The mass, volume, temperature and velocity unit items
                        // are not touched in this pass.
                        if (Device.Identity.DeviceTypeCode == 87 && eventArgs.Item.Name == "LowFlowCutoffSetting")
                        {
                            this._DeviceWidget.EnableItem("FlowUnits");

                        }
                        else {

                            this._DeviceWidget.DisableItems(new string[] { "FlowUnits" });

                        }
                       
                       
                        break;

                    case "operate_mode":


                        // While operate_mode is hot on type 61, the three mode-specific items are
                        // disabled whenever a mode value exists, whatever that value is. Other
                        // types disable the status, samples, percent, limit and coil frequency
                        // items instead.
                        if (Device.Identity.DeviceTypeCode == 61)
                        {

                            if (Signal_Processing_mode != null && Signal_Processing_mode.Value != null)
                            {
                                this._DeviceWidget.DisableItems(new string[] { "signal_processing_Averaging_Time", "signal_processing_Process_Noise_Factor", "signal_processing_Scan_Time" });
                            }
                        }
                        else {

                            this._DeviceWidget.DisableItems(new string[] {  "signal_processing_status",
                        "signal_processing_samples","signal_processing_percent","signal_processing_limit","coil_drive_frequency" });


                        }
                        break;

                    case "Signal_Processing_mode":
                        // Applies the same disabling as the operate_mode case, this time while the
                        // mode item itself is hot.
                        if (Device.Identity.DeviceTypeCode == 61)
                        {

                            if (Signal_Processing_mode != null && Signal_Processing_mode.Value != null)
                            {
                                this._DeviceWidget.DisableItems(new string[] { "signal_processing_Averaging_Time", "signal_processing_Process_Noise_Factor", "signal_processing_Scan_Time" });
                            }
                        }
                        else {
                            this._DeviceWidget.DisableItems(new string[] {  "signal_processing_status",
                        "signal_processing_samples","signal_processing_percent","signal_processing_limit","coil_drive_frequency" });


                        }
                        break;




                }
            }
            if (!eventArgs.Item.IsHot)
            {

                switch (eventArgs.Item.Name)
                {
                    case "MassFlowUnits":
                    case "VolumeFlowUnits":
                    case "ProcessTemperatureUnits":
                    case "VelocityFlowUnits":
                    case "FlowUnits":
                        // Once the unit item is no longer hot, all six dependent items are
                        // enabled, including LowFlowCutoffSetting on every device type.
                        this._DeviceWidget.EnableItem("flow_lim_1_hi");
                        this._DeviceWidget.EnableItem("flow_lim_1_lo");
                        this._DeviceWidget.EnableItem("flow_lim_2_hi");
                        this._DeviceWidget.EnableItem("flow_lim_2_lo");
                        this._DeviceWidget.EnableItem("flow_lim_hysteresis");
                        this._DeviceWidget.EnableItem("LowFlowCutoffSetting");
                        
                        break;
                    case "flow_lim_1_hi":
                    case "flow_lim_1_lo":
                    case "flow_lim_2_hi":
                    case "flow_lim_2_lo":
                    case "flow_lim_hysteresis":
                    case "LowFlowCutoffSetting":
                    case "flow_value":

                        // Enables all five unit items, although the hot pass disabled only
                        // FlowUnits.
                        this._DeviceWidget.EnableItems(new string[] {"MassFlowUnits","VolumeFlowUnits",
                                                                    "ProcessTemperatureUnits","VelocityFlowUnits",
                                                                     "FlowUnits" });
                        break;

                    case "operate_mode":

                        // Once operate_mode is no longer hot, type 61 applies the mode "5" rule
                        // again, as after a write. Other types re-enable the five items that the
                        // hot pass disabled.
                        if (Device.Identity.DeviceTypeCode == 61)
                        {

                            if (Signal_Processing_mode != null && Signal_Processing_mode.Value != null)
                            {
                                if (Signal_Processing_mode.Value.ToString().Equals("5"))
                                {
                                    this._DeviceWidget.EnableItems(new string[] { "signal_processing_Averaging_Time", "signal_processing_Process_Noise_Factor", "signal_processing_Scan_Time", "signal_processing_limit", "coil_drive_frequency" });
                                }
                                else
                                {
                                    this._DeviceWidget.DisableItems(new string[] { "signal_processing_Averaging_Time", "signal_processing_Process_Noise_Factor", "signal_processing_Scan_Time" });
                                    this._DeviceWidget.EnableItems(new string[] { "signal_processing_limit", "coil_drive_frequency" });
                                }
                            }
                        }
                        else {

                            this._DeviceWidget.EnableItems(new string[] {  "signal_processing_status",
                        "signal_processing_samples","signal_processing_percent","signal_processing_limit","coil_drive_frequency" });


                        }
                        break;

                    case "Signal_Processing_mode":
                        // This branch matches the operate_mode branch, so both items restore the
                        // same state when they stop being hot.
                        if (Device.Identity.DeviceTypeCode == 61)
                        {

                            if (Signal_Processing_mode != null && Signal_Processing_mode.Value != null)
                            {
                                if (Signal_Processing_mode.Value.ToString().Equals("5"))
                                {
                                    this._DeviceWidget.EnableItems(new string[] { "signal_processing_Averaging_Time", "signal_processing_Process_Noise_Factor", "signal_processing_Scan_Time", "signal_processing_limit", "coil_drive_frequency" });
                                }
                                else
                                {
                                    this._DeviceWidget.DisableItems(new string[] { "signal_processing_Averaging_Time", "signal_processing_Process_Noise_Factor", "signal_processing_Scan_Time" });
                                    this._DeviceWidget.EnableItems(new string[] { "signal_processing_limit", "coil_drive_frequency" });
                                }
                            }
                        }
                        else {

                            this._DeviceWidget.EnableItems(new string[] {  "signal_processing_status",
                        "signal_processing_samples","signal_processing_percent","signal_processing_limit","coil_drive_frequency" });


                        }
                        break;


                }
            }

        }

        public override void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs)
        {
            base.BeforeWriteItems(source, eventArgs);

            // Only a write that includes flow_tube_size is changed. The new value comes from the
            // widget item of that name through GetConvertedValue, not from the value already in
            // the collection; for example, an item value of 4 is sent as 400.
            if (eventArgs.ItemValueCollection.Contains("flow_tube_size"))
            {
                eventArgs.ItemValueCollection["flow_tube_size"].Value = GetConvertedValue("flow_tube_size");
            }
        }
        /// <summary>
        /// Returns the item value times 100 as a short, for example 2.5 becomes 250. Gives 0 when
        /// the item or its value is missing; a value that cannot be converted is rethrown.
        /// </summary>
        public short GetConvertedValue(string ItemName)
        {
            try
            {
                DataItem item = this._DeviceWidget.GetItem(ItemName);
                // Because the result is a short, only values from -327.68 to 327.67 fit once they
                // are multiplied by 100.
                if (item != null && item.Value != null)
                {
                    // The value is truncated toward zero by the cast, so 1.237 becomes 123.
                    return (short)(long)(Convert.ToDecimal(item.Value) * 100);
                }
            }

            catch (Exception ex)
            {
                // The exception is logged and rethrown, so no 0 is written in its place.
                log.Error(" Error while executing Event notification's Methods", ex);
                throw;

            }
            return 0;
        }
    }
}
