/*
 * Controls which gas-composition source items a device widget shows as the user changes each
 * source selection: CO2, N2, H2, CO and diagnostic input density. UserValueChanged sends the
 * changed item, by name, to a handler for that source. Each handler reads the source value and
 * shows or hides the matching items and groups. When the external option "1" is chosen on a hot
 * item and no polling slot is set yet, the handler fills the slot from GetAvailableDefaultSlot.
 * That helper checks the four polled-variable codes in order and returns the index of the first
 * one that polls a PTZ parameter, or -1 if none does.
 */
using System;
using System.IO.Ports;
using ProLink.DeviceUI;
using ProLink.Core.Client;
using ProLink.Core;

namespace ProLink.Density
{
    /// <summary>
    /// Holds no state of its own and works only through the inherited _DeviceWidget and its items.
    /// </summary>
    public class PTZDensityMediators : WidgetMediatorBase
    {
        #region constructor
        public PTZDensityMediators(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// Method for Reading Value
        /// </summary>
        /// <param name="source"></param>
        /// <param name="eventArgs"></param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            // Only the base read handling runs here; the source-dependent layout is applied from
            // UserValueChanged instead.
            base.AfterReadItems(source, eventArgs);


        }

        /// <summary>
        /// notified by the device when the item value has changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // The base handler runs first. The source handlers then read their items back from the
            // widget instead of using eventArgs.
            base.UserValueChanged(sender, eventArgs);

            // Only the five source items trigger work. Changes to any other item, including the
            // polling slot items, reach the default case and do nothing.
            switch (eventArgs.Item.Name)
            {
                case "CO2Source":
                    EnableDisable_СO2Source();
                    break;
                case "PercentN2Source":
                    EnableDisable_N2Source();
                    break;
                case "PercentH2Source":
                    EnableDisable_H2Source();
                    break;
                case "PercentCOSource":
                    EnableDisable_COSource();
                    break;
                case "DiagnosticInputDensitySource":
                    EnableDisable_DiagnosticInputDensitySource();
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Shows the CO2 items for the selected source and assigns a default
        /// polling slot when the external source is chosen.
        /// </summary>
        private void EnableDisable_СO2Source()
        {
            // A missing item or a null value skips all changes. The value is compared as a string,
            // so only "0" and "1" act here; unlike the other sources, CO2 has no "2" branch.
            DataItem item = this._DeviceWidget.GetItem("CO2Source");
            if (item != null && item.Value != null)
            {
                switch (item.Value.ToString())
                {
                    // Selection 0 shows the source and the entered percentage and hides nothing in
                    // this handler.
                    case "0":
                        this._DeviceWidget.ShowItem("CO2Source");
                        this._DeviceWidget.ShowItem("DEN_PercentCO2");
                        break;
                    case "1":
                        this._DeviceWidget.ShowItem("CO2PollingSlot");
                        this._DeviceWidget.ShowItem("CO2Source");

                        // A default slot is assigned only when the source item is hot. Otherwise
                        // the slot is shown with whatever value it already has.
                        if (item.IsHot)
                        {
                            // A null slot or -1 counts as unassigned. Any other slot value is
                            // kept, so a slot that is already set is not overwritten.
                            if (this._DeviceWidget.GetItem("CO2PollingSlot").Value == null ||
                                    Convert.ToInt16(this._DeviceWidget.GetItem("CO2PollingSlot").Value) == -1)
                            {
                                // Example: PolledVariableCode1 polls neither PTZ parameter and
                                // PolledVariableCode2 polls PTZ1Pt. This call returns 1, and the
                                // slot is set to 1 and marked hot.
                                int availableSlot = GetAvailableDefaultSlot();
                                this._DeviceWidget.SetValue("CO2PollingSlot", availableSlot);

                                if (availableSlot != -1)
                                {
                                    this._DeviceWidget.SetHotItem("CO2PollingSlot");
                                }
                                else
                                {
                                    // No PTZ poll was found, so the -1 written just above is
                                    // replaced by slot 0, which is still marked hot. The slot
                                    // therefore ends up assigned in both branches.
                                    this._DeviceWidget.SetValue("CO2PollingSlot", 00);
                                    this._DeviceWidget.SetHotItem("CO2PollingSlot");
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Shows or hides the N2 percent items for the selected source and assigns a default
        /// polling slot when the external source is chosen.
        /// </summary>
        private void EnableDisable_N2Source()
        {
            // Follows the same pattern as the CO2 handler. For N2, selections "0" and "2" also
            // hide the four PercentN2Polling groups.
            DataItem item = this._DeviceWidget.GetItem("PercentN2Source");
            if (item != null && item.Value != null)
            {
                switch (item.Value.ToString())
                {
                    // Selection 0 shows the source and the entered percentage and hides all four
                    // polling groups.
                    case "0":
                        this._DeviceWidget.ShowItem("PercentN2Source");
                        this._DeviceWidget.ShowItem("DEN_PercentN2");
                        this._DeviceWidget.HideGroup("PercentN2Polling1");
                        this._DeviceWidget.HideGroup("PercentN2Polling2");
                        this._DeviceWidget.HideGroup("PercentN2Polling3");
                        this._DeviceWidget.HideGroup("PercentN2Polling4");
                        break;
                    // Selection 1 shows the slot item but does not show any polling group. It only
                    // assigns a default slot when the conditions below hold.
                    case "1":
                        this._DeviceWidget.ShowItem("PercentN2PollingSlot");
                        this._DeviceWidget.ShowItem("PercentN2Source");

                        // The hot check and the unassigned-slot check are joined in one condition,
                        // and both must hold.
                        if (item.IsHot && (this._DeviceWidget.GetItem("PercentN2PollingSlot").Value == null ||
                                Convert.ToInt16(this._DeviceWidget.GetItem("PercentN2PollingSlot").Value) == -1))
                        {
                            int availableSlot = GetAvailableDefaultSlot();
                            this._DeviceWidget.SetValue("PercentN2PollingSlot", availableSlot);

                            if (availableSlot != -1)
                            {
                                this._DeviceWidget.SetHotItem("PercentN2PollingSlot");
                            }
                            else
                            {
                                // No PTZ poll matched, so the -1 just written is overwritten with
                                // slot 0 before the item is marked hot.
                                this._DeviceWidget.SetValue("PercentN2PollingSlot", 0);
                                this._DeviceWidget.SetHotItem("PercentN2PollingSlot");
                            }
                        }
                        break;
                    // Selection 2 only hides the polling groups. It neither shows nor hides the
                    // source or percentage items.
                    case "2":
                        this._DeviceWidget.HideGroup("PercentN2Polling1");
                        this._DeviceWidget.HideGroup("PercentN2Polling2");
                        this._DeviceWidget.HideGroup("PercentN2Polling3");
                        this._DeviceWidget.HideGroup("PercentN2Polling4");

                        break;

                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Shows or hides the H2 percent items for the selected source and assigns a default
        /// polling slot when the external source is chosen.
        /// </summary>
        private void EnableDisable_H2Source()
        {
            // Follows the N2 handler step for step, using the PercentH2ExternalPolling groups and
            // the PercentH2PollingSlot item.
            DataItem item = this._DeviceWidget.GetItem("PercentH2Source");
            if (item != null && item.Value != null)
            {
                switch (item.Value.ToString())
                {
                    case "0":
                        this._DeviceWidget.ShowItem("PercentH2Source");
                        this._DeviceWidget.ShowItem("DEN_PercentH2");
                        this._DeviceWidget.HideGroup("PercentH2ExternalPolling1");
                        this._DeviceWidget.HideGroup("PercentH2ExternalPolling2");
                        this._DeviceWidget.HideGroup("PercentH2ExternalPolling3");
                        this._DeviceWidget.HideGroup("PercentH2ExternalPolling4");
                        break;
                    case "1":
                        this._DeviceWidget.ShowItem("PercentH2PollingSlot");
                        this._DeviceWidget.ShowItem("PercentH2Source");

                        // A default slot is assigned only when the source item is hot and the slot
                        // is null or -1.
                        if (item.IsHot && (this._DeviceWidget.GetItem("PercentH2PollingSlot").Value == null ||
                                Convert.ToInt16(this._DeviceWidget.GetItem("PercentH2PollingSlot").Value) == -1))
                        {
                            int availableSlot = GetAvailableDefaultSlot();
                            this._DeviceWidget.SetValue("PercentH2PollingSlot", availableSlot);

                            if (availableSlot != -1)
                            {
                                this._DeviceWidget.SetHotItem("PercentH2PollingSlot");
                            }
                            else
                            {
                                // No PTZ poll matched, so slot 0 replaces the -1 and is marked
                                // hot.
                                this._DeviceWidget.SetValue("PercentH2PollingSlot", 0);
                                this._DeviceWidget.SetHotItem("PercentH2PollingSlot");
                            }
                        }
                        break;
                    // Selection 2 hides the four H2 polling groups and nothing else.
                    case "2":
                        this._DeviceWidget.HideGroup("PercentH2ExternalPolling1");
                        this._DeviceWidget.HideGroup("PercentH2ExternalPolling2");
                        this._DeviceWidget.HideGroup("PercentH2ExternalPolling3");
                        this._DeviceWidget.HideGroup("PercentH2ExternalPolling4");

                        break;

                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Shows or hides the CO percent items for the selected source and assigns a default
        /// polling slot when the external source is chosen.
        /// </summary>
        private void EnableDisable_COSource()
        {
            // Follows the same three-way pattern, using the PercentCOExternalPolling groups and
            // the PercentCOPollingSlot item.
            DataItem item = this._DeviceWidget.GetItem("PercentCOSource");
            if (item != null && item.Value != null)
            {
                switch (item.Value.ToString())
                {
                    case "0":
                        this._DeviceWidget.ShowItem("PercentCOSource");
                        this._DeviceWidget.ShowItem("DEN_PercentCO");
                        this._DeviceWidget.HideGroup("PercentCOExternalPolling1");
                        this._DeviceWidget.HideGroup("PercentCOExternalPolling2");
                        this._DeviceWidget.HideGroup("PercentCOExternalPolling3");
                        this._DeviceWidget.HideGroup("PercentCOExternalPolling4");
                        break;
                    case "1":
                        this._DeviceWidget.ShowItem("PercentCOPollingSlot");
                        this._DeviceWidget.ShowItem("PercentCOSource");

                        // The hot source item and an unset slot (null or -1) must both hold before
                        // a slot is assigned.
                        if (item.IsHot && (this._DeviceWidget.GetItem("PercentCOPollingSlot").Value == null ||
                                Convert.ToInt16(this._DeviceWidget.GetItem("PercentCOPollingSlot").Value) == -1))
                        {
                            int availableSlot = GetAvailableDefaultSlot();
                            this._DeviceWidget.SetValue("PercentCOPollingSlot", availableSlot);

                            if (availableSlot != -1)
                            {
                                this._DeviceWidget.SetHotItem("PercentCOPollingSlot");
                            }
                            else
                            {
                                // With no match found, slot 0 replaces the -1 and is marked hot.
                                this._DeviceWidget.SetValue("PercentCOPollingSlot", 0);
                                this._DeviceWidget.SetHotItem("PercentCOPollingSlot");
                            }
                        }
                        break;
                    // Selection 2 hides the four CO polling groups and nothing else.
                    case "2":
                        this._DeviceWidget.HideGroup("PercentCOExternalPolling1");
                        this._DeviceWidget.HideGroup("PercentCOExternalPolling2");
                        this._DeviceWidget.HideGroup("PercentCOExternalPolling3");
                        this._DeviceWidget.HideGroup("PercentCOExternalPolling4");

                        break;

                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Shows the diagnostic input density items for the selected source and assigns a default
        /// polling slot when the external source is chosen.
        /// </summary>
        private void EnableDisable_DiagnosticInputDensitySource()
        {
            // Matches the CO2 handler for selections 0 and 1, and adds a selection 2 that hides
            // its four external polling groups. Selection 0 does not hide those groups here.
            DataItem item = this._DeviceWidget.GetItem("DiagnosticInputDensitySource");
            if (item != null && item.Value != null)
            {
                switch (item.Value.ToString())
                {
                    case "0":
                        this._DeviceWidget.ShowItem("DiagnosticInputDensitySource");
                        this._DeviceWidget.ShowItem("DiagnosticInputDensity");

                        break;
                    case "1":
                        this._DeviceWidget.ShowItem("DiagnosticInputDensityPollingSlot");
                        this._DeviceWidget.ShowItem("DiagnosticInputDensitySource");

                        // A slot is assigned only for a hot source item whose slot is null or -1.
                        if (item.IsHot && (this._DeviceWidget.GetItem("DiagnosticInputDensityPollingSlot").Value == null ||
                                Convert.ToInt16(this._DeviceWidget.GetItem("DiagnosticInputDensityPollingSlot").Value) == -1))
                        {
                            int availableSlot = GetAvailableDefaultSlot();
                            this._DeviceWidget.SetValue("DiagnosticInputDensityPollingSlot", availableSlot);

                            if (availableSlot != -1)
                            {
                                this._DeviceWidget.SetHotItem("DiagnosticInputDensityPollingSlot");
                            }
                            else
                            {
                                // With no match found, slot 0 replaces the -1 and is marked hot.
                                this._DeviceWidget.SetValue("DiagnosticInputDensityPollingSlot", 0);
                                this._DeviceWidget.SetHotItem("DiagnosticInputDensityPollingSlot");
                            }
                        }
                        break;
                    // Selection 2 hides the four diagnostic input density polling groups and
                    // nothing else.
                    case "2":
                        this._DeviceWidget.HideGroup("DiagnosticInputDensityExternalPolling1");
                        this._DeviceWidget.HideGroup("DiagnosticInputDensityExternalPolling2");
                        this._DeviceWidget.HideGroup("DiagnosticInputDensityExternalPolling3");
                        this._DeviceWidget.HideGroup("DiagnosticInputDensityExternalPolling4");

                        break;

                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Returns the index (0 to 3) of the first polled-variable code that polls a PTZ parameter,
        /// checking codes 1 to 4 in order, or -1 if none matches. Codes 1 and 2 accept PTZ4Pt or
        /// PTZ1Pt; codes 3 and 4 accept only PTZ4Pt. The result depends only on these codes, so
        /// every source handler gets the same answer from the same settings.
        /// </summary>
        private int GetAvailableDefaultSlot()
        {
            // A missing item skips that code. DeviceValue, not the edited Value, is compared.
            DataItem polledVarCode1 = this._DeviceWidget.GetItem("PolledVariableCode1");
            if (polledVarCode1 != null)
            {
                if (Convert.ToInt32(polledVarCode1.DeviceValue) == (int)Parameter.PTZ4Pt || Convert.ToInt32(polledVarCode1.DeviceValue) == (int)Parameter.PTZ1Pt)
                {
                    return 0;
                }
            }
            DataItem polledVarCode2 = this._DeviceWidget.GetItem("PolledVariableCode2");
            if (polledVarCode2 != null)
            {
                if (Convert.ToInt32(polledVarCode2.DeviceValue) == (int)Parameter.PTZ4Pt || Convert.ToInt32(polledVarCode2.DeviceValue) == (int)Parameter.PTZ1Pt)
                {
                    return 1;
                }
            }
            DataItem polledVarCode3 = this._DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            if (polledVarCode3 != null)
            {
                // Codes 3 and 4 accept only PTZ4Pt, so a code 3 that polls PTZ1Pt does not yield
                // slot 2.
                if (Convert.ToInt32(polledVarCode3.DeviceValue) == (int)Parameter.PTZ4Pt)
                {
                    return 2;
                }
            }
            DataItem polledVarCode4 = this._DeviceWidget.GetItem("DEN_PolledVariable_Code4");
            if (polledVarCode4 != null)
            {
                if (Convert.ToInt32(polledVarCode4.DeviceValue) == (int)Parameter.PTZ4Pt)
                {
                    return 3;
                }
            }
            // -1 tells the callers that no slot matched; each caller then writes 0 in its place.
            return -1;
        }

        #endregion
    }
}
