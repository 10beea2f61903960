/*
 * Answers HART reads of polled-variable items, mainly temperature and pressure source, from the
 * device's two polled-variable slots instead of from a direct parameter value. Each Read walks the
 * requested items, adds a named result for every one, and fills a value only when the command
 * definition's reply has a tag of that name. Boolean tags get 0 when no slot holds the variable, 1
 * when a slot does, or 2 for temperature when the matching external-temperature enable flag reads
 * false. Other tags get the slot index from GetPollingSlot. The two legacy helper classes read
 * PolledVariableCode1 and PolledVariableCode2 in their constructors, so every lookup within one
 * Read uses the same two codes.
 */
using ProLink.Core;
using ProLink.Core.Util;
using System;

namespace ProLink.DA.HART {
    /// <summary>
    /// Read command for polled-variable items that first checks the external-temperature enable
    /// flags for several temperature-source tags, then falls back to the slot lookup in
    /// PollingVariables.
    /// </summary>
    public class PollingSourceReadCommand : HartCommand {

        public PollingSourceReadCommand()
           : base() {

        }

        /// <summary>
        /// Hands all dependencies to HartCommand; Read later relies on the inherited HartDataSource
        /// and _tag.
        /// </summary>
        public PollingSourceReadCommand(IDataSource dataSource, HartCommandDefinition tag,
           HartConfiguration config, IChannel channel)
           : base(dataSource, tag, config, channel) {

        }

        /// <summary>
        /// Builds values in request order, one result per item, and returns the status of the last
        /// enable-flag read, or Good when no item needed one.
        /// </summary>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead,
           out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo) {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            diagnosticInfo = new DiagnosticInfoCollection();
            // Overwritten by each enable-flag read, so earlier items may have been answered under
            // a different status than the one returned.
            StatusCode tempStatusCode = StatusCode.Good;
            values = new ItemValueResultCollection();
            // One instance serves every item; PollingValue is reassigned for each item before the
            // slot lookup uses it.
            PollingVariables pollingVariables = new PollingVariables(HartDataSource);

            foreach (Item item in itemsToRead) {
                ItemValueResult tempvaluesToBeRead = new ItemValueResult();
                tempvaluesToBeRead.Name = item.Name;
                // Added before the reply lookup so every requested name appears in values; an item
                // with no matching reply tag keeps only its name.
                values.Add(tempvaluesToBeRead);

                HartParameterTag reply = _tag.Reply.Find(item.Name);
                if (reply != null) {
                    // Backward compatibility, reading assignment instead of slot number for booleans.  Polling present?

                    if (reply.DataType == "Bool") {//This is for reading whether the polled variable is assigned to any slot or not
                        // Stays true to run the default slot-assignment check below, and is
                        // cleared once the item has been answered with 2.
                        bool flag = true;

                        //This is for temperature and TemperatureSourceExt tag if any slot is assigned or not
                        //only applies to device that supports external temperature
                        if (item.Name == "TemparatureSource" || item.Name == "TemparatureSource_BaseDen" ||
                            item.Name == "LineTemparatureSource" || item.Name == "RefViscosityTempSource" || item.Name == "TemparatureSource_Gen5") {
                            // Replaced on every such read, so the out diagnostics hold only those
                            // of the latest inner read.
                            diagnosticInfo = new DiagnosticInfoCollection();
                            ItemCollection temptoBeRead = new ItemCollection();

                            temptoBeRead.Add(new Item("EnableUseExternalTempForCalcs"));
                            temptoBeRead.Add(new Item("EnableExternalTempModulusComp"));
                            temptoBeRead.Add(new Item("EnableExternalTemperatureforGasCalc"));
                            temptoBeRead.Add(new Item("EnableExternalTempVisc"));

                            ItemValueResultCollection tempvalues = new ItemValueResultCollection();
                            // Reads the four enable flags with a fresh OperationContext rather
                            // than the caller's context; one read is issued for each matching
                            // item.
                            tempStatusCode = HartDataSource.Read(new OperationContext(), temptoBeRead, out tempvalues, out diagnosticInfo);

                            if (StatusCode.IsGood(tempStatusCode)) {

                                // Contains checks by name but the values are taken by position 0
                                // to 3, which assumes the results come back in the order the items
                                // were added above. If any one flag is present and non-null, all
                                // four are converted, and Convert.ToBoolean on null gives false,
                                // so a missing flag then counts as disabled.
                                if ((tempvalues.Contains("EnableUseExternalTempForCalcs") && tempvalues[0].Value != null) ||
                                    (tempvalues.Contains("EnableExternalTempModulusComp") && tempvalues[1].Value != null) ||
                                    (tempvalues.Contains("EnableExternalTemperatureforGasCalc") && tempvalues[2].Value != null) ||
                                    (tempvalues.Contains("EnableExternalTempVisc") && tempvalues[3].Value != null)) {

                                    bool flag1 = Convert.ToBoolean(tempvalues[0].Value);
                                    bool flag2 = Convert.ToBoolean(tempvalues[1].Value);
                                    bool flag3 = Convert.ToBoolean(tempvalues[2].Value);
                                    bool flag4 = Convert.ToBoolean(tempvalues[3].Value);

                                    // Example: for TemparatureSource with
                                    // EnableUseExternalTempForCalcs false, the value becomes 2 and
                                    // the slot check is skipped.
                                    if (!flag1 && item.Name == "TemparatureSource") {
                                        values[item.Name].Value = 2;
                                        flag = false;
                                    }

                                    if (!flag2 && item.Name == "LineTemparatureSource") {
                                        values[item.Name].Value = 2;
                                        flag = false;
                                    }

                                    if (!flag3 && item.Name == "TemparatureSource_BaseDen") {
                                        values[item.Name].Value = 2;
                                        flag = false;
                                    }

                                    if (!flag4 && item.Name == "RefViscosityTempSource") {
                                        values[item.Name].Value = 2;
                                        flag = false;
                                    }

                                    if (!flag1 && !flag2 && !flag3 && !flag4 && item.Name == "TemparatureSourceExt") {
                                        values[item.Name].Value = 2;
                                        flag = false;
                                    }
                                }
                            }
                        }

                        // default
                        if (flag) {
                            // The reply tag's value is the polled-variable code to look for;
                            // Convert.ToInt16 throws when that value is outside the Int16 range or
                            // not numeric.
                            pollingVariables.PollingValue = Convert.ToInt16(reply.Value);
                            bool value = pollingVariables.PollingAssignedtoAnySlotForTemp();
                            if (value == false) {
                                values[item.Name].Value = 0;
                            }
                            else {
                                values[item.Name].Value = 1;
                            }
                            // The status is set here and in the non-boolean branch; an item
                            // answered with 2 keeps the status it was created with.
                            values[item.Name].StatusCode = tempStatusCode.Code;
                        }
                    }
                    else {
                        // Non-boolean reply tags report which slot holds the code instead of
                        // whether any slot does.
                        pollingVariables.PollingValue = Convert.ToInt16(reply.Value);
                        values[item.Name].Value = pollingVariables.GetPollingSlot();
                        values[item.Name].StatusCode = tempStatusCode.Code;
                    }
                }
            }

            return tempStatusCode;
        }


    }

    /// <summary>
    /// Legacy variant of the same read where only TemparatureSource checks an enable flag and the
    /// slot data comes from PollingTempVariablesLegacy.
    /// </summary>
    public class TemperatureSourceReadCommandLegacy : HartCommand {

        public TemperatureSourceReadCommandLegacy()
           : base() {

        }

        public TemperatureSourceReadCommandLegacy(IDataSource dataSource, HartCommandDefinition tag,
           HartConfiguration config, IChannel channel)
           : base(dataSource, tag, config, channel) {

        }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead,
           out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo) {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            diagnosticInfo = new DiagnosticInfoCollection();
            StatusCode tempStatusCode = StatusCode.Good;
            values = new ItemValueResultCollection();
            // Constructing the helper reads both polled-variable codes from the device once,
            // before any item is processed.
            PollingTempVariablesLegacy pollingVariables = new PollingTempVariablesLegacy(HartDataSource);

            foreach (Item item in itemsToRead) {
                ItemValueResult tempvaluesToBeRead = new ItemValueResult();
                tempvaluesToBeRead.Name = item.Name;
                values.Add(tempvaluesToBeRead);

                // Items without a reply tag of the same name get no value or status.
                HartParameterTag reply = _tag.Reply.Find(item.Name);
                if (reply != null) {
                    // Backward compatibility, reading assignment instead of slot number for booleans.  Polling present?

                    if (reply.DataType == "Bool") {//This is for reading whether the polled variable is assigned to any slot or not
                        bool flag = true;

                        //This is for temperature and TemperatureSourceExt tag if any slot is assigned or not
                        //only applies to device that supports external temperature
                        if (item.Name == "TemparatureSource") {
                            diagnosticInfo = new DiagnosticInfoCollection();
                            ItemCollection temptoBeRead = new ItemCollection();

                            temptoBeRead.Add(new Item("EnableUseExternalTempForCalcs"));

                            ItemValueResultCollection tempvalues = new ItemValueResultCollection();
                            tempStatusCode = HartDataSource.Read(new OperationContext(), temptoBeRead, out tempvalues, out diagnosticInfo);
                            // Gives 2 only when the read is good, the flag is present and
                            // non-null, and it is false; a null flag or a failed read falls
                            // through to the 0 or 1 check, unlike the first command where a null
                            // flag counts as disabled.
                            if (StatusCode.IsGood(tempStatusCode) && tempvalues.Contains("EnableUseExternalTempForCalcs") &&
                                tempvalues[0].Value != null && !Convert.ToBoolean(tempvalues[0].Value) && item.Name == "TemparatureSource") {

                                values[item.Name].Value = 2;
                                flag = false;

                            }
                        }

                        // default
                        if (flag) {
                            pollingVariables.PollingValue = Convert.ToInt16(reply.Value);
                            // PollingAssignedtoAnySlot compares both slots against the temperature
                            // code and does not use PollingValue, so the line above affects only
                            // GetPollingSlot.
                            bool value = pollingVariables.PollingAssignedtoAnySlot();
                            if (value == false) {
                                values[item.Name].Value = 0;
                            }
                            else {
                                values[item.Name].Value = 1;
                            }
                            values[item.Name].StatusCode = tempStatusCode.Code;
                        }
                    }
                    else {
                        // Reuses the helper's stored codes; the result is 0, 1, or -1 when neither
                        // slot matches.
                        pollingVariables.PollingValue = Convert.ToInt16(reply.Value);
                        values[item.Name].Value = pollingVariables.GetPollingSlot();
                        values[item.Name].StatusCode = tempStatusCode.Code;
                    }
                }
            }

            return tempStatusCode;
        }
    }

    //This class deal with temperature only for legacy device
    public class PollingTempVariablesLegacy {
        /// <summary>
        /// Set by the caller before GetPollingSlot; it defaults to 0 until then.
        /// </summary>
        public int PollingValue;
        private readonly HartDataSource _HartDataSource;
        /// <summary>
        /// This initial collection is replaced by the out argument of the constructor's read.
        /// </summary>
        private ItemValueResultCollection newResultCollection = new ItemValueResultCollection();

        /// <summary>
        /// The constructor performs a device read, so creating the object costs one round trip to
        /// the data source.
        /// </summary>
        public PollingTempVariablesLegacy(HartDataSource HartDataSource) {
            _HartDataSource = HartDataSource;
            ReadPolledVariables();
        }

        /// <summary>
        /// Example: codes 1 and temperature in slots one and two give result1 false, result2 true,
        /// and a return of true; missing or null codes count as not temperature.
        /// </summary>
        public bool PollingAssignedtoAnySlot() {

            bool result1 = false;
            bool result2 = false;

            if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[0].Value != null) {
                result1 = Convert.ToInt32(newResultCollection[0].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE;
            }

            if (newResultCollection.Contains("PolledVariableCode2") && newResultCollection[1].Value != null) {
                result2 = Convert.ToInt32(newResultCollection[1].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE;
            }

            // Both flags are already computed, so the non-short-circuit operator gives the same
            // answer as ||.
            if (result1 | result2) {
                return true;
            }

            return false;

        }


        /// <summary>
        /// Example: codes 5 and 7 with PollingValue 7 return 1; if both slots hold the code, slot 0
        /// wins because it is checked first.
        /// </summary>
        public int GetPollingSlot() {
            if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[0].Value != null) {
                if (Convert.ToInt32(newResultCollection[0].Value) == PollingValue)
                    return 0;
            }
            if (newResultCollection.Contains("PolledVariableCode2") && newResultCollection[1].Value != null) {
                if (Convert.ToInt32(newResultCollection[1].Value) == PollingValue)
                    return 1;
            }
            return -1;  // Could not find polling value; this would be an error.
        }
        /// <summary>
        /// The status of this read is discarded, so callers rely on the Contains and null checks to
        /// cope with missing values.
        /// </summary>
        private void ReadPolledVariables() {

            DiagnosticInfoCollection diagnosticInfo = new DiagnosticInfoCollection();
            ItemCollection itemToBeRead = new ItemCollection();
            itemToBeRead.Add(new Item("PolledVariableCode1"));
            itemToBeRead.Add(new Item("PolledVariableCode2"));

            // The callers read slot one at index 0 and slot two at index 1, matching the order the
            // items are added here.
            _HartDataSource.Read(new OperationContext(), itemToBeRead, out newResultCollection, out diagnosticInfo);

        }

    }

    /// <summary>
    /// Pressure counterpart of the legacy temperature command, with no enable-flag check, so
    /// boolean items only ever get 0 or 1.
    /// </summary>
    public class PressureSourceReadCommandLegacy : HartCommand {

        public PressureSourceReadCommandLegacy()
           : base() {

        }

        public PressureSourceReadCommandLegacy(IDataSource dataSource, HartCommandDefinition tag,
           HartConfiguration config, IChannel channel)
           : base(dataSource, tag, config, channel) {

        }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead,
           out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo) {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            diagnosticInfo = new DiagnosticInfoCollection();
            StatusCode tempStatusCode = StatusCode.Good;
            values = new ItemValueResultCollection();
            // Reads both polled-variable codes once at construction, as the temperature helper
            // does.
            PollingPressureVariablesLegacy pollingVariables = new PollingPressureVariablesLegacy(HartDataSource);

            foreach (Item item in itemsToRead) {
                ItemValueResult tempvaluesToBeRead = new ItemValueResult();
                tempvaluesToBeRead.Name = item.Name;
                values.Add(tempvaluesToBeRead);

                HartParameterTag reply = _tag.Reply.Find(item.Name);
                if (reply != null) {
                    // Backward compatibility, reading assignment instead of slot number for booleans.  Polling present?

                    if (reply.DataType == "Bool") {//This is for reading whether the polled variable is assigned to any slot or not
                        // Sets PollingValue even though the boolean check below compares against
                        // the pressure code only.
                        pollingVariables.PollingValue = Convert.ToInt16(reply.Value);
                        bool value = pollingVariables.PollingAssignedtoAnySlot();
                        if (value == false) {
                            values[item.Name].Value = 0;
                        }
                        else {
                            values[item.Name].Value = 1;
                        }
                        // tempStatusCode is never reassigned in this method, so every answered
                        // item is stamped Good and Read always returns Good.
                        values[item.Name].StatusCode = tempStatusCode.Code;
                    }
                    else {
                        pollingVariables.PollingValue = Convert.ToInt16(reply.Value);
                        values[item.Name].Value = pollingVariables.GetPollingSlot();
                        values[item.Name].StatusCode = tempStatusCode.Code;
                    }
                }
            }

            return tempStatusCode;
        }
    }

    // other pressure tag in legacy device that we only support theirsource
    public class PollingPressureVariablesLegacy {
        /// <summary>
        /// Compared by GetPollingSlot against the stored codes; it must be set before that call.
        /// </summary>
        public int PollingValue;
        private readonly HartDataSource _HartDataSource;
        /// <summary>
        /// Replaced by the constructor's read, which assigns the out argument.
        /// </summary>
        private ItemValueResultCollection newResultCollection = new ItemValueResultCollection();

        public PollingPressureVariablesLegacy(HartDataSource HartDataSource) {
            _HartDataSource = HartDataSource;
            ReadPolledVariables();
        }

        /// <summary>
        /// Same logic as the temperature helper but matches PVC_PRESSURE in either slot.
        /// </summary>
        public bool PollingAssignedtoAnySlot() {

            bool result1 = false;
            bool result2 = false;

            if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[0].Value != null) {
                result1 = Convert.ToInt32(newResultCollection[0].Value) == (int)PolledVariableCodes.PVC_PRESSURE;
            }

            if (newResultCollection.Contains("PolledVariableCode2") && newResultCollection[1].Value != null) {
                result2 = Convert.ToInt32(newResultCollection[1].Value) == (int)PolledVariableCodes.PVC_PRESSURE;
            }

            if (result1 | result2) {
                return true;
            }

            return false;

        }


        /// <summary>
        /// Returns 0 or 1 for the first slot whose code equals PollingValue, or -1 when neither
        /// does or both codes are missing.
        /// </summary>
        public int GetPollingSlot() {
            if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[0].Value != null) {
                if (Convert.ToInt32(newResultCollection[0].Value) == PollingValue)
                    return 0;
            }
            if (newResultCollection.Contains("PolledVariableCode2") && newResultCollection[1].Value != null) {
                if (Convert.ToInt32(newResultCollection[1].Value) == PollingValue)
                    return 1;
            }
            return -1;  // Could not find polling value; this would be an error.
        }
        /// <summary>
        /// Reads slot one then slot two so their results sit at indexes 0 and 1; the read's status
        /// is not checked.
        /// </summary>
        private void ReadPolledVariables() {

            DiagnosticInfoCollection diagnosticInfo = new DiagnosticInfoCollection();
            ItemCollection itemToBeRead = new ItemCollection();
            itemToBeRead.Add(new Item("PolledVariableCode1"));
            itemToBeRead.Add(new Item("PolledVariableCode2"));

            _HartDataSource.Read(new OperationContext(), itemToBeRead, out newResultCollection, out diagnosticInfo);

        }

    }

    /// <summary>
    /// Gen5 temperature-source read that decides slot assignment from the polled-variable codes
    /// together with their polling control codes, gated by the external-temperature enable flag.
    /// </summary>
    public class PollingTempSourceGen5ReadCommand : HartCommand {

        public PollingTempSourceGen5ReadCommand()
           : base() {

        }

        public PollingTempSourceGen5ReadCommand(IDataSource dataSource, HartCommandDefinition tag,
           HartConfiguration config, IChannel channel)
           : base(dataSource, tag, config, channel) {

        }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead,
           out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo) {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            diagnosticInfo = new DiagnosticInfoCollection();
            StatusCode tempStatusCode = StatusCode.Good;
            values = new ItemValueResultCollection();
            PollingVariables pollingVariables = new PollingVariables(HartDataSource);

            foreach (Item item in itemsToRead) {
                ItemValueResult tempvaluesToBeRead = new ItemValueResult();
                tempvaluesToBeRead.Name = item.Name;
                values.Add(tempvaluesToBeRead);

                HartParameterTag reply = _tag.Reply.Find(item.Name);
                // The reply tag only has to exist; neither its DataType nor its Value is used in
                // this path.
                if (reply != null) {
                    // Diagnostics are replaced by each item's read, so only the last item's
                    // survive in the out parameter.
                    diagnosticInfo = new DiagnosticInfoCollection();
                    ItemCollection temptoBeRead = new ItemCollection();

                    temptoBeRead.Add(new Item("EnableUseExternalTempForCalcs"));
                    temptoBeRead.Add(new Item("PolledVariableCode1"));
                    temptoBeRead.Add(new Item("PolledVariableCode2"));
                    temptoBeRead.Add(new Item("PollingControlCode1"));
                    temptoBeRead.Add(new Item("PollingControlCode2"));

                    ItemValueResultCollection tempvalues = new ItemValueResultCollection();
                    tempStatusCode = HartDataSource.Read(new OperationContext(), temptoBeRead, out tempvalues, out diagnosticInfo);

                    // When the enable flag is not among the results, the item keeps only its name.
                    if (tempvalues.Contains("EnableUseExternalTempForCalcs")) {
                        // Convert.ToBoolean on a null value gives false, so a null flag also
                        // yields 2.
                        if (!Convert.ToBoolean(tempvalues[0].Value)) {
                            values[item.Name].Value = 2;
                        }
                        else {
                            // Reuses the collection just read instead of issuing another read.
                            bool value = TemperatureAssignedtoAnySlot(tempvalues);
                            if (value == false) {
                                values[item.Name].Value = 0;
                            }
                            else {
                                values[item.Name].Value = 1;
                            }
                            // Only this branch stamps the status; the value-2 branch leaves the
                            // item's status as created.
                            values[item.Name].StatusCode = tempStatusCode.Code;
                        }
                    }
                }
            }
            // The status returned is that of the last per-item read, or Good when no item matched
            // a reply tag.
            return tempStatusCode;
        }

        // this function for groupreading so that it we can access ItemValueResultCollection
        public bool TemperatureAssignedtoAnySlot(ItemValueResultCollection newResultCollection) {

            bool result1 = false;
            bool result2 = false;

            // Indexes 1 and 3 assume the collection is laid out as in Read; a slot whose code or
            // control value is missing or null counts as not assigned.
            if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[1].Value != null 
                && newResultCollection.Contains("PollingControlCode1") && newResultCollection[3].Value != null) {
                // A slot counts only when its code is the temperature code and its control code is
                // nonzero.
                if (Convert.ToInt32(newResultCollection[1].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE && Convert.ToInt32(newResultCollection[3].Value) != 0) {
                    result1 = true;
                }
                else {
                    result1 = false;
                }
            }

            // Same check for slot two, using indexes 2 and 4.
            if (newResultCollection.Contains("PolledVariableCode2") && newResultCollection[2].Value != null 
                && newResultCollection.Contains("PollingControlCode2") && newResultCollection[4].Value != null) {
                if (Convert.ToInt32(newResultCollection[2].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE && Convert.ToInt32(newResultCollection[4].Value) != 0) {
                    result2 = true;
                }
                else {
                    result2 = false;
                }
            }

            if (result1 | result2) {
                return true;
            }
            return false;

        }


    }
}
