/*
 * Stores one item value for an offline device. Selections made on source items and polling-slot
 * items are turned into several dependent writes through Write and ClearSlots. All other items
 * become text rows in the device's DataItemValue table. The device identity (type code, vendor
 * code and board type) decides which item names are handled specially. Multi-index, bit and
 * severity items work out the stored row name or a packed word, and the packed word is saved by
 * calling Save again. Type 24 rows are keyed by the current sensor index. All of this shares
 * _Lock, _ProLinkDB and _OfflineDevice, and each call ends with one SubmitChanges.
 */
using System;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Util;
using ProLink.DataEntityLibrary;

namespace ProLink.DA.Offline
{
    /// <summary>
    /// Represents the class to manipulate data in database directly.
    /// </summary>
    public partial class OfflineDataSource : DataSource
    {
        #region Methods

        /// <summary>
        /// Writes the item value.
        /// </summary>
        /// <param name="itemToSave">The item to save.</param>
        /// <returns>Final write status</returns>
        private ItemResult Save(ItemValue itemToSave)
        {
            // Stores one item into the offline device database under _Lock. Some device families
            // first translate source or slot selections into dependent writes and return early;
            // all other items fall through to the generic path that converts the value and inserts
            // or updates a DataItemValue row. Bit and severity items recurse through Save to
            // update the packed word they live in, so the lock must be re-entrant (a C# lock is,
            // on the same thread).
            Guard.ArgumentNotNull(itemToSave, "itemToSave");
            // This is filled only on the type 24 path, where it selects the sensor whose row is
            // read and written. On every other path it stays empty.
            string sensorindex = string.Empty;
            // Status starts Good and is only downgraded; a failed native conversion sets a
            // specific bad code, but the method still goes on to store the value.
            ItemResult itemResult = new ItemResult();
            // The result keeps the requested name even when the actual storing is done by
            // dependent writes under other names.
            itemResult.Name = itemToSave.Name;
            itemResult.StatusCode = StatusCode.Good;
            // The lock covers both the name dispatch and the database work, so two saves on the
            // same device run one after the other. Every dependent Write and Read below also runs
            // while the lock is held.
            lock (_Lock)
            {
                // These device type codes share the same set of special items; any item not
                // matched in this block falls through to the generic storage path below.
                if (Identity.DeviceTypeCode == 70 || Identity.DeviceTypeCode == 72 || Identity.DeviceTypeCode == 73 || Identity.DeviceTypeCode == 71 || Identity.DeviceTypeCode == 74 || Identity.DeviceTypeCode == 78 || Identity.DeviceTypeCode == 22 || Identity.DeviceTypeCode == 76 || Identity.DeviceTypeCode == 75 || Identity.DeviceTypeCode == 79 || Identity.DeviceTypeCode == 82)
                {
                    #region IOtypes Altus type

                    // A combined calibration string is split into two stored items. The first six
                    // characters become the flow calibration factor and the next four become the
                    // temperature coefficient.
                    if (itemToSave.Name == "FlowCalFactor_Str10")
                    {
                        // Early returns inside this try report the status of a failed Write. Only
                        // a thrown exception reaches the code after the catch.
                        try
                        {
                            // Eleven bytes hold up to ten characters plus a trailing zero. A
                            // longer value overruns the array, and the exception is logged and
                            // ignored below. Convert.ToByte on a char above 255 also throws.
                            byte[] convertstring = new byte[11];
                            // The value is converted to text with ToString and is not trimmed,
                            // unlike the slope and offset item, so leading spaces count toward the
                            // six and four characters.
                            string value = itemToSave.Value.ToString();
                            // Positions past the end of the input stay zero because a new byte
                            // array is zero-filled. Those zeros become the padding seen in the two
                            // parts.
                            for (int i = 0; i <= value.Length - 1; i++)
                            {
                                // Convert.ToByte takes the char's UTF-16 code unit, so the digit
                                // '1' becomes 49 and decodes back to '1' below.
                                convertstring[i] = Convert.ToByte(value[i]);
                            }

                            // Example: for the input "1234567890" this gives "123456" plus a zero
                            // byte, and the next part gives "7890" plus a zero byte. The zero byte
                            // remains in the string produced by UTF8.GetString.
                            byte[] byteGCF = new byte[7];
                            for (int i = 0; i < 6; i++)
                            {
                                byteGCF[i] = convertstring[i];
                            }

                            byteGCF[6] = 0;
                            // The bytes are decoded as UTF-8, so ASCII digits, signs and points
                            // come back unchanged. A single byte from 128 to 255 is not valid
                            // UTF-8 and does not decode to the character it came from.
                            string GCF = System.Text.Encoding.UTF8.GetString(byteGCF);
                            ItemResult itemResult2;
                            DiagnosticInfo diagnosticInfo;
                            // Each part goes through Write rather than straight into the database,
                            // so any special handling for the target names is applied. The first
                            // failed write stops processing and its status is returned.
                            StatusCode statusCode = Write(new OperationContext(), new ItemValue("AltusCompatibleFlowCalFactor", GCF), out itemResult2, out diagnosticInfo);
                            if (!StatusCode.IsGood(statusCode))
                            {
                                itemResult.StatusCode = statusCode;
                                return itemResult;
                            }

                            // Positions 6 to 9 become the coefficient. Position 10, the eleventh
                            // byte, is never read, so only ten characters are used.
                            byte[] byteFTC = new byte[5];
                            for (int i = 0; i < 4; i++)
                            {
                                byteFTC[i] = convertstring[i + 6];
                            }

                            byteFTC[4] = 0;
                            string FTC = System.Text.Encoding.UTF8.GetString(byteFTC);
                            // An input of six characters or fewer leaves only zero bytes for the
                            // coefficient. That empty part is stored as "0" instead of a string of
                            // nulls.
                            if (string.IsNullOrWhiteSpace(FTC.Trim('\0')))
                            {
                                FTC = "0";
                            }

                            // If this second write fails, its status is returned, but the
                            // calibration factor written just before it stays stored.
                            statusCode = Write(new OperationContext(), new ItemValue("AltusCompatibleFlowTempCoeff", FTC), out itemResult2, out diagnosticInfo);
                            if (!StatusCode.IsGood(statusCode))
                            {
                                itemResult.StatusCode = statusCode;
                                return itemResult;
                            }

                            // This line is reached only when both writes were Good, so itemResult
                            // still holds the Good status set at the start. The combined item is
                            // never stored under its own name.
                            return itemResult;
                        }
                        catch (System.Exception generalException)
                        {
                            log.Error("Exception captured", generalException);
                        }

                        // If an exception occurs part way through, Good is still returned, so a
                        // partial write is reported as success.
                        itemResult.StatusCode = StatusCode.Good;
                        return itemResult;
                    }
                    else if (itemToSave.Name == "TemperatureCalSlopeAndOffset_Str16")
                    {
                        // Fourteen bytes allow at most fourteen characters. Any extra character
                        // throws, and that exception is only logged, so the first fourteen
                        // characters are still used.
                        byte[] convertstring = new byte[14];
                        // Trim removes outer whitespace before the split, so padding around the
                        // pair does not shift the fixed positions. Whitespace between the two
                        // numbers is kept.
                        string value = itemToSave.Value.ToString().Trim();
                        try
                        {
                            for (int i = 0; i <= value.Length - 1; i++)
                            {
                                convertstring[i] = Convert.ToByte(value[i]);
                            }
                        }
                        catch (System.Exception generalException)
                        {
                            log.Error("Exception captured", generalException);
                        }
                        // The slope takes positions 0 to 6 (seven characters) and the offset takes
                        // positions 8 to 13. Position 7 is skipped, because it is the separator in
                        // a value such as "1.00000 0.0000".
                        byte[] byteTempSlope = new byte[7];
                        try
                        {
                            for (int i = 0; i < 7; i++)
                            {
                                byteTempSlope[i] = convertstring[i];   
                            }
                        }
                        catch (System.Exception generalException)
                        {
                            log.Error("Exception captured", generalException);
                        }

                        // Example: "1.00000 0.0000" gives slope "1.00000" and offset "0.0000". No
                        // zero terminator is appended here, unlike the flow calibration split.
                        string TempSlope = System.Text.Encoding.UTF8.GetString(byteTempSlope);
                        ItemResult itemResult2;
                        DiagnosticInfo diagnosticInfo;
                        // The slope is written first. If it fails, the offset is not written and
                        // the slope's status is returned.
                        StatusCode statusCode = Write(new OperationContext(), new ItemValue("AltusCompatibleTempCalSlope", TempSlope), out itemResult2, out diagnosticInfo);
                        if (!StatusCode.IsGood(statusCode))
                        {
                            itemResult.StatusCode = statusCode;
                            return itemResult;
                        }
                        // Six bytes cover positions 8 to 13, which end at the last index of the
                        // fourteen-byte array, so i + 8 never goes past it.
                        byte[] byteTempOfferset = new byte[6];
                        for (int i = 0; i < 6; i++)
                        {
                            byteTempOfferset[i] = convertstring[i + 8];
                        }

                        // When only part of the offset is filled, its trailing zero bytes stay in
                        // the stored text. Only an offset made entirely of zero bytes is turned
                        // into "0" below.
                        string TempOffset = System.Text.Encoding.UTF8.GetString(byteTempOfferset);
                        // A value of eight characters or fewer leaves the offset made only of zero
                        // bytes. In that case it is stored as "0".
                        if (string.IsNullOrWhiteSpace(TempOffset.Trim('\0')))
                        {
                            TempOffset = "0";
                        }

                        statusCode = Write(new OperationContext(), new ItemValue("AltusCompatibleTempCalOffset", TempOffset), out itemResult2, out diagnosticInfo);
                        if (!StatusCode.IsGood(statusCode))
                        {
                            itemResult.StatusCode = statusCode;
                            return itemResult;
                        }

                        // Both halves were written through Write, and the combined item itself
                        // gets no row of its own, because this return comes before the generic
                        // storage path.
                        return itemResult;
                    }
                    else if (itemToSave.Name == "TemparatureSource_Gen5" || itemToSave.Name == "TemparatureSource")
                    {
                        // The outer catch only sees exceptions thrown outside the inner try, which
                        // here means the ClearSlots construction. It logs them, and the item is
                        // then reported Bad below.
                        try
                        {
                            // 55 is the code this method treats as the temperature source in
                            // polled-variable and milliamp-input slots. ClearSlots is built around
                            // that code, so ClearSourceSlots removes that assignment.
                            this._ClearTemperatureSlots = new ClearSlots(this, 55);
                            StatusCode enumStatusCode = StatusCode.Good;
                            try
                            {
                                ItemResult itemResult1 = null;
                                // ClearSourceSlots receives this first object in selections 2 and
                                // 0, because it runs before any Write in those branches. Each
                                // Write then replaces the variable through its out parameter.
                                var diagContext = new DiagnosticInfo((StatusCode)0u);
                                var readCollection = new ItemCollection();
                                // For type 78 this stays null. Every readResponse access below is
                                // therefore guarded by a type 78 check, or sits in a branch that
                                // type 78 cannot reach.
                                ItemValueResultCollection readResponse = null;
                                DiagnosticInfoCollection readDiag = null;

                                // The current slot assignments are read before any change so that
                                // only the slots holding code 55 are reset. Type 78 reads nothing,
                                // types 76, 75 and 79 read two slots, and the rest read three.
                                if (Identity.DeviceTypeCode != 78)
                                {
                                    // The responses are read back by index, so the order here is a
                                    // rule: PolledVariableCode1 first, then PolledVariableCode2,
                                    // then MilliampInputSource.
                                    readCollection.Add(new Item("PolledVariableCode1"));
                                    readCollection.Add(new Item("PolledVariableCode2"));

                                    // For types 76, 75 and 79 the response has only two entries,
                                    // so index 2 may be read only after these same types have been
                                    // excluded.
                                    if (Identity.DeviceTypeCode != 76 && Identity.DeviceTypeCode != 75 && Identity.DeviceTypeCode != 79)
                                    {
                                        readCollection.Add(new Item("MilliampInputSource"));
                                    }

                                    // The read is issued whenever slots were queued.
                                    StatusCode readStatus = this.Read(
                                                                new OperationContext(),
                                                                readCollection,
                                                                out readResponse,
                                                                out readDiag);
                                    // A failed read stops before any write, so no flag, slot or
                                    // milliamp input is changed.
                                    if (!StatusCode.IsGood(readStatus))
                                    {
                                        itemResult.StatusCode = StatusCode.Bad;
                                        return itemResult;
                                    }
                                }

                                // Selection 1 only enables external temperature for calculations
                                // and does not change any slot.
                                if (Convert.ToInt32(itemToSave.Value) == 1)
                                {
                                    this.Write(
                                        new OperationContext(),
                                        new ItemValue("EnableUseExternalTempForCalcs", true),
                                        out itemResult1,
                                        out diagContext);
                                }
                                // Selection 3 routes temperature through the milliamp input (code
                                // 55). Any polling slot that was polling code 55 has its control
                                // code set to 0, so the same source is not fed twice.
                                if (Convert.ToInt32(itemToSave.Value) == 3)
                                {
                                    // For selection 3, the flag is written before any slot change
                                    // is attempted.
                                    this.Write(
                                        new OperationContext(),
                                        new ItemValue("EnableUseExternalTempForCalcs", true),
                                        out itemResult1,
                                        out diagContext);
                                    // These are the same types that skip reading
                                    // MilliampInputSource above. Type 82 is not excluded, so it
                                    // gets the milliamp write.
                                    if (Identity.DeviceTypeCode != 78
                                        && Identity.DeviceTypeCode != 76
                                        && Identity.DeviceTypeCode != 75
                                        && Identity.DeviceTypeCode != 79)
                                    {
                                        this.Write(
                                            new OperationContext(),
                                            new ItemValue("MilliampInputSource", 55),
                                            out itemResult1,
                                            out diagContext);
                                    }
                                    // These comparisons use the values read before any change, so
                                    // the milliamp write just made does not affect them.
                                    if (Identity.DeviceTypeCode != 78 && Convert.ToInt16(readResponse[0].Value) == 55)
                                    {
                                        this.Write(
                                            new OperationContext(),
                                            new ItemValue("PollingControlCode1", 0),
                                            out itemResult1,
                                            out diagContext);
                                    }
                                    if (Identity.DeviceTypeCode != 78 && Convert.ToInt16(readResponse[1].Value) == 55)
                                    {
                                        this.Write(
                                            new OperationContext(),
                                            new ItemValue("PollingControlCode2", 0),
                                            out itemResult1,
                                            out diagContext);
                                    }
                                }
                                else if (Convert.ToInt32(itemToSave.Value) == 2)
                                {
                                    // Selections 2 and 0 both clear the temperature assignment
                                    // from the source slots. They differ only in the final flag: 2
                                    // disables external temperature and 0 enables it.
                                    this._ClearTemperatureSlots.ClearSourceSlots(new OperationContext(), diagContext);

                                    // Slot indexes 0 and 1 line up with the order the read items
                                    // were added: PolledVariableCode1 first, then
                                    // PolledVariableCode2.
                                    if (Identity.DeviceTypeCode != 78
                                        && Identity.DeviceTypeCode != 76
                                        && Identity.DeviceTypeCode != 75
                                        && Identity.DeviceTypeCode != 79
                                        && Identity.DeviceTypeCode != 82)
                                    {
                                        // Type 82 reads three slots but is left out here, so for
                                        // that type only ClearSourceSlots and the flag write run.
                                        if (Convert.ToInt16(readResponse[0].Value) == 55)
                                        {
                                            this.Write(
                                                new OperationContext(),
                                                new ItemValue("PollingControlCode1", 0),
                                                out itemResult1,
                                                out diagContext);
                                        }
                                        if (Convert.ToInt16(readResponse[1].Value) == 55)
                                        {
                                            this.Write(
                                                new OperationContext(),
                                                new ItemValue("PollingControlCode2", 0),
                                                out itemResult1,
                                                out diagContext);
                                        }
                                    }
                                    // The flag is written last, after the slots are cleared,
                                    // whatever the slot writes returned.
                                    this.Write(
                                            new OperationContext(),
                                            new ItemValue("EnableUseExternalTempForCalcs", false),
                                            out itemResult1,
                                            out diagContext);
                                }
                                else if (Convert.ToInt32(itemToSave.Value) == 0)
                                {
                                    // Selection 0 runs the same clear as selection 2. It also
                                    // releases the milliamp input when that input held code 55.
                                    this._ClearTemperatureSlots.ClearSourceSlots(new OperationContext(), diagContext);

                                    if (Identity.DeviceTypeCode != 78
                                        && Identity.DeviceTypeCode != 76
                                        && Identity.DeviceTypeCode != 75
                                        && Identity.DeviceTypeCode != 79
                                        && Identity.DeviceTypeCode != 82)
                                    {
                                        if (Convert.ToInt16(readResponse[0].Value) == 55)
                                        {
                                            this.Write(
                                                new OperationContext(),
                                                new ItemValue("PollingControlCode1", 0),
                                                out itemResult1,
                                                out diagContext);
                                        }
                                        if (Convert.ToInt16(readResponse[1].Value) == 55)
                                        {
                                            this.Write(
                                                new OperationContext(),
                                                new ItemValue("PollingControlCode2", 0),
                                                out itemResult1,
                                                out diagContext);
                                        }

                                        // Index 2 is MilliampInputSource, which is only read for
                                        // the types that pass this check. 251 is the value written
                                        // to release the milliamp input from the temperature
                                        // source.
                                        if (Convert.ToInt16(readResponse[2].Value) == 55)
                                        {
                                            this.Write(
                                                new OperationContext(),
                                                new ItemValue("MilliampInputSource", 251),
                                                out itemResult1,
                                                out diagContext);
                                        }
                                    }
                                    this.Write(
                                            new OperationContext(),
                                            new ItemValue("EnableUseExternalTempForCalcs", true),
                                            out itemResult1,
                                            out diagContext);
                                }
                            }
                            catch (System.Exception ex)
                            {
                                // This catch covers the slot read, every value conversion and
                                // every dependent write, and reports Bad at once.
                                log.Error(ex);
                                itemResult.StatusCode = StatusCode.Bad;
                                return itemResult;
                            }
                            // Results from the individual Write calls are not checked. Only an
                            // exception turns the outcome into Bad.
                            itemResult.StatusCode = StatusCode.Good;
                            return itemResult;
                        }
                        catch (System.Exception generalException)
                        {
                            // After logging, control falls through to the Bad result below.
                            log.Error("Error while writing data", generalException);
                        }

                        itemResult.StatusCode = StatusCode.Bad;
                        return itemResult;
                    }
                    else if (itemToSave.Name == "PressureSource")
                    {
                        // This has the same structure as the temperature source, with code 53,
                        // except that ClearSlots is created inside the inner try, so a failing
                        // constructor is reported Bad by the inner catch.
                        try
                        {
                            StatusCode enumStatusCode = StatusCode.Good;
                            try
                            {
                                // 53 is the code this method treats as the pressure source, the
                                // counterpart of 55 for temperature.
                                this._ClearpressureSlots = new ClearSlots(this, 53);
                                ItemResult itemResult1 = null;
                                var diagContext = new DiagnosticInfo((StatusCode)0u);
                                var readCollection = new ItemCollection();
                                // Types 75, 76 and 79 queue two slots and type 78 queues none, the
                                // same split used for the temperature source.
                                if (Identity.DeviceTypeCode != 78)
                                {
                                    readCollection.Add(new Item("PolledVariableCode1"));
                                    readCollection.Add(new Item("PolledVariableCode2"));
                                    if (Identity.DeviceTypeCode != 75 && Identity.DeviceTypeCode != 76 && Identity.DeviceTypeCode != 79)
                                    {
                                        readCollection.Add(new Item("MilliampInputSource"));
                                    }
                                }
                                ItemValueResultCollection readResponse = null;
                                DiagnosticInfoCollection readDiag = null;

                                // Type 78 queues no slots, so, like the temperature path, it
                                // skips this read and the slot checks below.
                                StatusCode readStatus = Identity.DeviceTypeCode == 78 ? StatusCode.Good : this.Read(
                                                            new OperationContext(),
                                                            readCollection,
                                                            out readResponse,
                                                            out readDiag);
                                // Because type 78 skips the read, readResponse stays null for it,
                                // which is why each index access below checks the type first.
                                if (!StatusCode.IsGood(readStatus))
                                {
                                    itemResult.StatusCode = StatusCode.Bad;
                                    return itemResult;
                                }
                                else
                                {
                                    // Selection 3 moves pressure to the milliamp input and resets
                                    // any polling slot that was polling code 53.
                                    if (Convert.ToInt32(itemToSave.Value) == 3)
                                    {
                                        // Unlike temperature selection 3, no external-temperature
                                        // flag is written here. Only the milliamp input and the
                                        // polling slots change.
                                        if (Identity.DeviceTypeCode != 78 && Identity.DeviceTypeCode != 76 && Identity.DeviceTypeCode != 75 && Identity.DeviceTypeCode != 79)
                                        {
                                            this.Write(
                                            new OperationContext(),
                                            new ItemValue("MilliampInputSource", 53),
                                            out itemResult1,
                                            out diagContext);
                                        }
                                        if (Identity.DeviceTypeCode != 78 && Convert.ToInt16(readResponse[0].Value) == 53)
                                        {
                                            this.Write(
                                                new OperationContext(),
                                                new ItemValue("PollingControlCode1", 0),
                                                out itemResult1,
                                                out diagContext);
                                        }
                                        if (Identity.DeviceTypeCode != 78 && Convert.ToInt16(readResponse[1].Value) == 53)
                                        {
                                            this.Write(
                                                new OperationContext(),
                                                new ItemValue("PollingControlCode2", 0),
                                                out itemResult1,
                                                out diagContext);
                                        }
                                    }
                                    else if (Convert.ToInt32(itemToSave.Value) == 0)
                                    {
                                        // Selection 0 resets slots holding 53, releases the
                                        // milliamp input, and then clears the pressure slots.
                                        // These writes happen before the clear, so they act on the
                                        // values read earlier.
                                        if (Identity.DeviceTypeCode != 78 && Convert.ToInt16(readResponse[0].Value) == 53)
                                        {
                                            this.Write(
                                                new OperationContext(),
                                                new ItemValue("PollingControlCode1", 0),
                                                out itemResult1,
                                                out diagContext);
                                        }
                                        if (Identity.DeviceTypeCode != 78 && Convert.ToInt16(readResponse[1].Value) == 53)
                                        {
                                            this.Write(
                                                new OperationContext(),
                                                new ItemValue("PollingControlCode2", 0),
                                                out itemResult1,
                                                out diagContext);
                                        }
                                        if (Identity.DeviceTypeCode != 78 && Identity.DeviceTypeCode != 75 && Identity.DeviceTypeCode != 76
                                            && Identity.DeviceTypeCode != 79 && Convert.ToInt16(readResponse[2].Value) == 53)
                                        {
                                            // The && chain stops before readResponse[2] for types
                                            // that did not read the milliamp input. 251 is the
                                            // same release value the temperature path writes.
                                            this.Write(
                                                new OperationContext(),
                                                new ItemValue("MilliampInputSource", 251),
                                                out itemResult1,
                                                out diagContext);
                                        }
                                        this._ClearpressureSlots.ClearSourceSlots(new OperationContext(), diagContext);
                                    }
                                }
                                // This is reached for every selection once the read succeeded,
                                // including 1, 2 and any other value, which change nothing and
                                // still report Good.
                                itemResult.StatusCode = StatusCode.Good;
                                return itemResult;
                            }
                            catch (System.Exception ex)
                            {
                                log.Error(ex);
                                itemResult.StatusCode = StatusCode.Bad;
                                return itemResult;
                            }
                        }
                        catch (System.Exception generalException)
                        {
                            // Any exception from the outer block falls out of this branch and into
                            // the generic storage path below, with the status unchanged.
                            log.Error("Error while writing data", generalException);
                        }
                    }
                    else if (itemToSave.Name == "TemperaturePollingSlot")
                    {
                        // The previous temperature slot is cleared first, so code 55 ends up in at
                        // most the one slot named by the selection (0 to 3). A value outside 0 to
                        // 3 only clears.
                        this._ClearTemperatureSlots = new ClearSlots(this, 55);
                        var diagContext = new DiagnosticInfo((StatusCode)0u);

                        this._ClearTemperatureSlots.ClearSourceSlots(new OperationContext(), diagContext);

                        // Selections 0 to 3 map to PolledVariableCode1, PolledVariableCode2,
                        // DEN_PolledVariable_Code3 and DEN_PolledVariable_Code4. Each is a
                        // separate if over the same value, so at most one matches.
                        if (Convert.ToInt32(itemToSave.Value) == 0)
                        {
                            ItemResult enableResult = null;
                            this.Write(
                                new OperationContext(),
                                new ItemValue("PolledVariableCode1", 55),
                                out enableResult,
                                out diagContext);
                        }
                        if (Convert.ToInt32(itemToSave.Value) == 1)
                        {
                            ItemResult enableResult = null;
                            this.Write(
                                new OperationContext(),
                                new ItemValue("PolledVariableCode2", 55),
                                out enableResult,
                                out diagContext);
                        }
                        if (Convert.ToInt32(itemToSave.Value) == 2)
                        {
                            ItemResult enableResult = null;
                            this.Write(
                                new OperationContext(),
                                new ItemValue("DEN_PolledVariable_Code3", 55),
                                out enableResult,
                                out diagContext);
                        }
                        if (Convert.ToInt32(itemToSave.Value) == 3)
                        {
                            ItemResult enableResult = null;
                            this.Write(
                                new OperationContext(),
                                new ItemValue("DEN_PolledVariable_Code4", 55),
                                out enableResult,
                                out diagContext);
                        }

                        // The Write results are discarded and this path has no try, so Good is
                        // returned whenever nothing throws.
                        itemResult.StatusCode = StatusCode.Good;
                        return itemResult;
                    }
                    else if (itemToSave.Name == "PressurePollingSlot")
                    {
                        // The same pattern for pressure with code 53. The ClearSlots instance is
                        // stored in the temperature field but is built for code 53.
                        this._ClearTemperatureSlots = new ClearSlots(this, 53);
                        var diagContext = new DiagnosticInfo((StatusCode)0u);

                        this._ClearTemperatureSlots.ClearSourceSlots(new OperationContext(), diagContext);

                        // This uses the same slot mapping as the temperature polling slot, but
                        // writes code 53.
                        if (Convert.ToInt32(itemToSave.Value) == 0)
                        {
                            ItemResult enableResult = null;
                            this.Write(
                                new OperationContext(),
                                new ItemValue("PolledVariableCode1", 53),
                                out enableResult,
                                out diagContext);
                        }
                        if (Convert.ToInt32(itemToSave.Value) == 1)
                        {
                            ItemResult enableResult = null;
                            this.Write(
                                new OperationContext(),
                                new ItemValue("PolledVariableCode2", 53),
                                out enableResult,
                                out diagContext);
                        }
                        if (Convert.ToInt32(itemToSave.Value) == 2)
                        {
                            ItemResult enableResult = null;
                            this.Write(
                                new OperationContext(),
                                new ItemValue("DEN_PolledVariable_Code3", 53),
                                out enableResult,
                                out diagContext);
                        }
                        if (Convert.ToInt32(itemToSave.Value) == 3)
                        {
                            ItemResult enableResult = null;
                            this.Write(
                                new OperationContext(),
                                new ItemValue("DEN_PolledVariable_Code4", 53),
                                out enableResult,
                                out diagContext);
                        }

                        itemResult.StatusCode = StatusCode.Good;
                        return itemResult;
                    }

                    #endregion
                }
                else if (Identity.DeviceTypeCode == 37 || Identity.DeviceTypeCode == 361 || Identity.DeviceTypeCode == 36 || Identity.DeviceTypeCode == 42 || Identity.DeviceTypeCode == 65 || Identity.DeviceTypeCode == 41 || Identity.DeviceTypeCode == 39 || Identity.DeviceTypeCode == 38)
                {
                    // In this device group, selections 0 and 2 clear the temperature slots and 1
                    // leaves them unchanged. The external-temperature flag is true for 0 and 1 and
                    // false for 2.
                    if (itemToSave.Name == "TemparatureSource")
                    {
                        // No slots are read here, so the milliamp input and individual polling
                        // slots are never written. ClearSourceSlots alone removes the code 55
                        // assignment.
                        try
                        {
                            this._ClearTemperatureSlots = new ClearSlots(this, 55);
                            StatusCode enumStatusCode = StatusCode.Good;
                            try
                            {
                                ItemResult itemResult1 = null;
                                DiagnosticInfo diagContext = new DiagnosticInfo((StatusCode)0u);
                                ItemCollection readCollection = new ItemCollection();
                                if (Convert.ToInt32(itemToSave.Value) == 0) // V1 Temperature Source
                                {
                                    this._ClearTemperatureSlots.ClearSourceSlots(new OperationContext(), diagContext);
                                    this.Write(
                                        new OperationContext(),
                                        new ItemValue("EnableUseExternalTempForCalcs", true),
                                        out itemResult1,
                                        out diagContext);
                                }
                                if (Convert.ToInt32(itemToSave.Value) == 1) // HC Temperature Source
                                {
                                    this.Write(
                                        new OperationContext(),
                                        new ItemValue("EnableUseExternalTempForCalcs", true),
                                        out itemResult1,
                                        out diagContext);
                                }
                                if (Convert.ToInt32(itemToSave.Value) == 2) // Internal Temperature Source
                                {
                                    this._ClearTemperatureSlots.ClearSourceSlots(new OperationContext(), diagContext);
                                    this.Write(
                                            new OperationContext(),
                                            new ItemValue("EnableUseExternalTempForCalcs", false),
                                            out itemResult1,
                                            out diagContext);
                                }
                            }
                            catch (System.Exception ex)
                            {
                                // An exception from ClearSourceSlots or from any Write lands here
                                // and gives Bad.
                                log.Error(ex);
                                itemResult.StatusCode = StatusCode.Bad;
                                return itemResult;
                            }
                            itemResult.StatusCode = StatusCode.Good;
                            return itemResult;
                        }
                        catch (System.Exception generalException)
                        {
                            // Only the ClearSlots constructor or the statements before the inner
                            // try can lead here, and the result then falls to Bad below.
                            log.Error("Error while writing data", generalException);
                        }

                        itemResult.StatusCode = StatusCode.Bad;
                        return itemResult;
                    }
                    else if (itemToSave.Name == "TemperaturePollingSlot")
                    {
                        // Only two polling slots exist here, so selections 2 and 3 just clear the
                        // temperature slot.
                        this._ClearTemperatureSlots = new ClearSlots(this, 55);
                        DiagnosticInfo diagContext = new DiagnosticInfo((StatusCode)0u);
                        ItemResult itemResult1 = null;
                        this._ClearTemperatureSlots.ClearSourceSlots(new OperationContext(), diagContext);
                        if (Convert.ToInt32(itemToSave.Value) == 0)
                        {
                            this.Write(
                                new OperationContext(),
                                new ItemValue("PolledVariableCode1", 55),
                                out itemResult1,
                                out diagContext);
                        }
                        if (Convert.ToInt32(itemToSave.Value) == 1)
                        {
                            this.Write(
                                new OperationContext(),
                                new ItemValue("PolledVariableCode2", 55),
                                out itemResult1,
                                out diagContext);
                        }

                        itemResult.StatusCode = StatusCode.Good;
                        return itemResult;
                    }
                }
                else if (Identity.VendorCode == 31 && Identity.DeviceTypeCode == 61)
                {
                    #region Orion Enhanced Type
                    // For these board types, each temperature-source item maps onto its own enable
                    // flag, following the same 0, 1 and 2 rule as above.
                    if ((Identity.OrionDeviceBoardType == 23 || Identity.OrionDeviceBoardType == 21) || Identity.OrionDeviceBoardType == 22)
                    {
                        // For other board types of this device, and for names that no test in this
                        // chain matches, the item falls through to the generic storage path.
                        if (itemToSave.Name == "LineTemparatureSource")
                        {
                            try
                            {
                                // The four source items in this chain follow the same three-way
                                // rule and differ only in the flag they set:
                                // EnableExternalTempModulusComp here, then
                                // EnableUseExternalTempForCalcs, EnableExternalTempVisc and
                                // EnableExternalTemperatureforGasCalc.
                                this._ClearTemperatureSlots = new ClearSlots(this, 55);
                                StatusCode enumStatusCode = StatusCode.Good;
                                try
                                {
                                    ItemResult itemResult1 = null;
                                    DiagnosticInfo diagContext = new DiagnosticInfo((StatusCode)0u);
                                    ItemCollection readCollection = new ItemCollection();
                                    if (Convert.ToInt32(itemToSave.Value) == 0) // V1 Temperature Source
                                    {
                                        // Every item in this chain builds ClearSlots with code 55,
                                        // so choosing 0 or 2 for any one of them clears the same
                                        // temperature slots that the others rely on.
                                        this._ClearTemperatureSlots.ClearSourceSlots(new OperationContext(), diagContext);
                                        this.Write(
                                            new OperationContext(),
                                            new ItemValue("EnableExternalTempModulusComp", true),
                                            out itemResult1,
                                            out diagContext);
                                    }
                                    if (Convert.ToInt32(itemToSave.Value) == 1) // HC Temperature Source
                                    {
                                        this.Write(
                                            new OperationContext(),
                                            new ItemValue("EnableExternalTempModulusComp", true),
                                            out itemResult1,
                                            out diagContext);
                                    }
                                    if (Convert.ToInt32(itemToSave.Value) == 2) // Internal Temperature Source
                                    {
                                        this._ClearTemperatureSlots.ClearSourceSlots(new OperationContext(), diagContext);
                                        this.Write(
                                                new OperationContext(),
                                                new ItemValue("EnableExternalTempModulusComp", false),
                                                out itemResult1,
                                                out diagContext);
                                    }
                                }
                                catch (System.Exception ex)
                                {
                                    log.Error(ex);
                                    itemResult.StatusCode = StatusCode.Bad;
                                    return itemResult;
                                }
                                itemResult.StatusCode = StatusCode.Good;
                                return itemResult;
                            }
                            catch (System.Exception generalException)
                            {
                                log.Error("Error while writing data", generalException);
                            }

                            itemResult.StatusCode = StatusCode.Bad;
                            return itemResult;
                        }
                        else if (itemToSave.Name == "TemparatureSource")
                        {
                            // This follows the same rule as the second device group's
                            // TemparatureSource and sets the same EnableUseExternalTempForCalcs
                            // flag.
                            try
                            {
                                this._ClearTemperatureSlots = new ClearSlots(this, 55);
                                StatusCode enumStatusCode = StatusCode.Good;
                                try
                                {
                                    ItemResult itemResult1 = null;
                                    DiagnosticInfo diagContext = new DiagnosticInfo((StatusCode)0u);
                                    ItemCollection readCollection = new ItemCollection();
                                    if (Convert.ToInt32(itemToSave.Value) == 0) // V1 Temperature Source
                                    {
                                        this._ClearTemperatureSlots.ClearSourceSlots(new OperationContext(), diagContext);
                                        this.Write(
                                            new OperationContext(),
                                            new ItemValue("EnableUseExternalTempForCalcs", true),
                                            out itemResult1,
                                            out diagContext);
                                    }
                                    if (Convert.ToInt32(itemToSave.Value) == 1) // HC Temperature Source
                                    {
                                        this.Write(
                                            new OperationContext(),
                                            new ItemValue("EnableUseExternalTempForCalcs", true),
                                            out itemResult1,
                                            out diagContext);
                                    }
                                    if (Convert.ToInt32(itemToSave.Value) == 2) // Internal Temperature Source
                                    {
                                        this._ClearTemperatureSlots.ClearSourceSlots(new OperationContext(), diagContext);
                                        this.Write(
                                                new OperationContext(),
                                                new ItemValue("EnableUseExternalTempForCalcs", false),
                                                out itemResult1,
                                                out diagContext);
                                    }
                                }
                                catch (System.Exception ex)
                                {
                                    log.Error(ex);
                                    itemResult.StatusCode = StatusCode.Bad;
                                    return itemResult;
                                }
                                itemResult.StatusCode = StatusCode.Good;
                                return itemResult;
                            }
                            catch (System.Exception generalException)
                            {
                                log.Error("Error while writing data", generalException);
                            }

                            itemResult.StatusCode = StatusCode.Bad;
                            return itemResult;
                        }
                        else if (itemToSave.Name == "TemperaturePollingSlot")
                        {
                            // This uses the same four-slot mapping as the first device group,
                            // including the two DEN_ slots.
                            this._ClearTemperatureSlots = new ClearSlots(this, 55);
                            DiagnosticInfo diagContext = new DiagnosticInfo((StatusCode)0u);
                            ItemResult itemResult1 = null;
                            this._ClearTemperatureSlots.ClearSourceSlots(new OperationContext(), diagContext);

                            if (Convert.ToInt32(itemToSave.Value) == 0)
                            {
                                this.Write(
                                    new OperationContext(),
                                    new ItemValue("PolledVariableCode1", 55),
                                    out itemResult1,
                                    out diagContext);
                            }
                            if (Convert.ToInt32(itemToSave.Value) == 1)
                            {
                                this.Write(
                                    new OperationContext(),
                                    new ItemValue("PolledVariableCode2", 55),
                                    out itemResult1,
                                    out diagContext);
                            }
                            if (Convert.ToInt32(itemToSave.Value) == 2)
                            {
                                this.Write(
                                    new OperationContext(),
                                    new ItemValue("DEN_PolledVariable_Code3", 55),
                                    out itemResult1,
                                    out diagContext);
                            }
                            if (Convert.ToInt32(itemToSave.Value) == 3)
                            {
                                this.Write(
                                    new OperationContext(),
                                    new ItemValue("DEN_PolledVariable_Code4", 55),
                                    out itemResult1,
                                    out diagContext);
                            }

                            itemResult.StatusCode = StatusCode.Good;
                            return itemResult;
                        }
                        else if (itemToSave.Name == "RefViscosityTempSource")
                        {
                            // Same rule again, writing EnableExternalTempVisc.
                            try
                            {
                                this._ClearTemperatureSlots = new ClearSlots(this, 55);
                                StatusCode enumStatusCode = StatusCode.Good;
                                try
                                {
                                    ItemResult itemResult1 = null;
                                    DiagnosticInfo diagContext = new DiagnosticInfo((StatusCode)0u);
                                    ItemCollection readCollection = new ItemCollection();
                                    if (Convert.ToInt32(itemToSave.Value) == 0) // V1 Temperature Source
                                    {
                                        this._ClearTemperatureSlots.ClearSourceSlots(new OperationContext(), diagContext);
                                        this.Write(
                                            new OperationContext(),
                                            new ItemValue("EnableExternalTempVisc", true),
                                            out itemResult1,
                                            out diagContext);
                                    }
                                    if (Convert.ToInt32(itemToSave.Value) == 1) // HC Temperature Source
                                    {
                                        this.Write(
                                            new OperationContext(),
                                            new ItemValue("EnableExternalTempVisc", true),
                                            out itemResult1,
                                            out diagContext);
                                    }
                                    if (Convert.ToInt32(itemToSave.Value) == 2) // Internal Temperature Source
                                    {
                                        this._ClearTemperatureSlots.ClearSourceSlots(new OperationContext(), diagContext);
                                        this.Write(
                                                new OperationContext(),
                                                new ItemValue("EnableExternalTempVisc", false),
                                                out itemResult1,
                                                out diagContext);
                                    }
                                }
                                catch (System.Exception ex)
                                {
                                    log.Error(ex);
                                    itemResult.StatusCode = StatusCode.Bad;
                                    return itemResult;
                                }
                                itemResult.StatusCode = StatusCode.Good;
                                return itemResult;
                            }
                            catch (System.Exception generalException)
                            {
                                log.Error("Error while writing data", generalException);
                            }

                            itemResult.StatusCode = StatusCode.Bad;
                            return itemResult;
                        }
                        else if (itemToSave.Name == "TemparatureSource_BaseDen")
                        {
                            // Same rule again, writing EnableExternalTemperatureforGasCalc.
                            try
                            {
                                this._ClearTemperatureSlots = new ClearSlots(this, 55);
                                StatusCode enumStatusCode = StatusCode.Good;
                                try
                                {
                                    ItemResult itemResult1 = null;
                                    DiagnosticInfo diagContext = new DiagnosticInfo((StatusCode)0u);
                                    ItemCollection readCollection = new ItemCollection();
                                    if (Convert.ToInt32(itemToSave.Value) == 0) // V1 Temperature Source
                                    {
                                        this._ClearTemperatureSlots.ClearSourceSlots(new OperationContext(), diagContext);
                                        this.Write(
                                            new OperationContext(),
                                            new ItemValue("EnableExternalTemperatureforGasCalc", true),
                                            out itemResult1,
                                            out diagContext);
                                    }
                                    if (Convert.ToInt32(itemToSave.Value) == 1) // HC Temperature Source
                                    {
                                        this.Write(
                                            new OperationContext(),
                                            new ItemValue("EnableExternalTemperatureforGasCalc", true),
                                            out itemResult1,
                                            out diagContext);
                                    }
                                    if (Convert.ToInt32(itemToSave.Value) == 2) // Internal Temperature Source
                                    {
                                        this._ClearTemperatureSlots.ClearSourceSlots(new OperationContext(), diagContext);
                                        this.Write(
                                                new OperationContext(),
                                                new ItemValue("EnableExternalTemperatureforGasCalc", false),
                                                out itemResult1,
                                                out diagContext);
                                    }
                                }
                                catch (System.Exception ex)
                                {
                                    log.Error(ex);
                                    itemResult.StatusCode = StatusCode.Bad;
                                    return itemResult;
                                }
                                itemResult.StatusCode = StatusCode.Good;
                                return itemResult;
                            }
                            catch (System.Exception generalException)
                            {
                                log.Error("Error while writing data", generalException);
                            }

                            itemResult.StatusCode = StatusCode.Bad;
                            return itemResult;
                        }
                    }
                    #endregion
                }
                // Device checks come before name checks, so a name such as TemparatureSource is
                // special only for the listed types. Every item that no branch returned for is
                // stored from here on, and dataitemcoll ends up as the row that SubmitChanges
                // commits.
                ProLink.DataEntityLibrary.DataItemValue dataitemcoll = null;

                // The tag is looked up by item name. This code does not check for null before
                // using it on the next line, even though later checks test dataItemTag != null.
                DataItemDefinition dataItemTag = (DeviceConfiguration as NDDADeviceConfiguration).GetDataItemTag(itemToSave.Name);
                Object nativeValue = null;
                // If conversion fails, the bad status is kept but storage continues, and
                // nativeValue can then be null when ToString is called.
                bool convertvalue = SystemLanguageConvertor.ConvertValueToNativeType(dataItemTag.DataType, itemToSave.Value, out nativeValue);
                if (!convertvalue)
                {
                    // This code is kept even if storing later succeeds. A later storage failure
                    // replaces it with Bad.
                    itemResult.StatusCode = (StatusCode)0x80890000u;
                }

                // A uint16 value shown as "X" is stored as 0.
                if (nativeValue.ToString() == "X" && dataItemTag.DataType.ToLower() == "uint16")
                {
                    // The data type name is compared after ToLower, but the value must be exactly
                    // an upper-case X.
                    nativeValue = 0;
                }

                // A fixed English culture keeps stored numbers independent of the user's locale,
                // for example 1.5 rather than 1,5.
                string SavedValue = Convert.ToString(nativeValue, _EnglishCultureInfo);
                // The branches below only find or create dataitemcoll and run nested saves. The
                // update or insert after them then applies to whichever row was chosen.
                try
                {
                    //// Check the given element is Multi Index dependent or not.
                    if (dataItemTag != null && dataItemTag.IsMultiIndexDependent)
                    {
                        // Multi-index items are stored under a name like "Item[1,0,2,0]", built
                        // from the four current index properties. When no dependent item is named,
                        // the tag's own name is used.
                        string itemname = dataItemTag.MultiIndexDependentItem + "[{0}]";
                        if (string.IsNullOrWhiteSpace(dataItemTag.MultiIndexDependentItem))
                        {
                            itemname = dataItemTag.Name + "[{0}]";
                        }

                        // All four indexes are always used, so an item that depends on fewer of
                        // them still gets a four-part key.
                        int Index1 = this.GetPropertyIndex("Index1", dataItemTag, false);
                        int Index2 = this.GetPropertyIndex("Index2", dataItemTag, false);
                        int Index3 = this.GetPropertyIndex("Index3", dataItemTag, false);
                        int Index4 = this.GetPropertyIndex("Index4", dataItemTag, false);
                        string itemindex = Index1.ToString() + "," + Index2.ToString() + "," + Index3.ToString() + "," + Index4.ToString();

                        itemname = string.Format(itemname, itemindex);

                        try
                        {
                            // Because of this try, a failed lookup is logged and treated as no
                            // row, which leads to creating a new row below.
                            dataitemcoll = _ProLinkDB.DataItemValue.Where(itemValue => itemValue.OfflineDevice.ID == _OfflineDevice.ID && itemValue.Name == itemname).FirstOrDefault();
                        }
                        catch (System.Exception generalException)
                        {
                            log.Error("Exception captured", generalException);
                        }

                        // An existing row for this indexed name is left unchanged here. It is
                        // updated only by the generic block below, and the generic block receives
                        // the same row.
                        if (dataitemcoll == null)
                        {
                            // The new row takes the indexed name, not itemToSave.Name, and is
                            // committed by SubmitChanges at the end of the method.
                            dataitemcoll = new DataItemValue();
                            dataitemcoll.Name = itemname;
                            dataitemcoll.Value = SavedValue;
                            dataitemcoll.OfflineDevice = _OfflineDevice;
                            this.InsertDataItemOfflinetable(dataitemcoll);
                        }
                    }
                    else if (dataItemTag != null && dataItemTag.IsBitIndexDependent)
                    {
                        // A bit item is stored as its own row, and its bit is also folded into the
                        // packed word named by the ReadItem element.
                        dataitemcoll = _ProLinkDB.DataItemValue.Where(itemValue => itemValue.OfflineDevice.ID == _OfflineDevice.ID && itemValue.Name == itemToSave.Name).FirstOrDefault();

                        if (dataitemcoll != null)
                        {
                            dataitemcoll.Value = SavedValue;
                        }
                        else
                        {
                            dataitemcoll = new DataItemValue();
                            dataitemcoll.Name = dataItemTag.Name;
                            dataitemcoll.Value = SavedValue;
                            dataitemcoll.OfflineDevice = _OfflineDevice;
                            this.InsertDataItemOfflinetable(dataitemcoll);
                        }

                        // Without a ReadItem element, only the bit's own row is saved and the
                        // packed word keeps its value.
                        PropertyDefinition propertydef = dataItemTag.GetElement("ReadItem") as PropertyDefinition;

                        if (propertydef != null)
                        {
                            ItemValueResult itemvalue;
                            // The current packed value comes from the database. If that read gives
                            // null, the in-memory valueCollection is tried; if neither has a
                            // value, 0 is used.
                            this.ReadFromDB(new Item(propertydef.Value), out itemvalue);

                            Int32 valueRead = 0;
                            if (itemvalue.Value != null)
                            {
                                // Values are stored as text, so Convert.ToInt32 parses them.
                                // Stored text that is not an integer throws, and the whole save is
                                // then reported as Bad.
                                valueRead = Convert.ToInt32(itemvalue.Value);
                            }
                            else
                            {
                                // valueCollection is searched by name only, without the device
                                // filter that the database queries use.
                                DataEntityLibrary.DataItemValue itemFromDB = valueCollection.Where(i => i.Name == propertydef.Value).FirstOrDefault();
                                if (itemFromDB != null)
                                {
                                    valueRead = Convert.ToInt32(itemFromDB.Value);
                                }
                            }

                            // Example: for bit position 3 with a stored word of 5, the mask is 8.
                            // A true value gives 13, and false gives 5.
                            int pos = dataItemTag.BitPosition;
                            // BitPosition is used as the shift count. C# masks an int shift count
                            // to five bits, so positions 0 to 31 give distinct masks and 32 acts
                            // like 0.
                            pos = 1 << pos;

                            object newValue = null;
                            // SavedValue comes from the English-culture conversion, so a boolean
                            // arrives as True or False and is matched after ToLower. Any text
                            // other than true or 1 clears the bit.
                            if (SavedValue.ToLower() == "true" || SavedValue == "1")
                            {
                                newValue = valueRead | Convert.ToInt32(pos);
                            }
                            else
                            {
                                newValue = (valueRead) & (~Convert.ToInt32(pos));
                            }

                            // newValue is a boxed int. The nested Save converts it again, using
                            // the data type of the packed word's own tag.
                            ItemValue itemvalue1 = new ItemValue(propertydef.Value, newValue);

                            // Saving the packed word runs the whole method again for that name, so
                            // the word is stored through the ordinary path.
                            this.Save(itemvalue1); // recursive call
                        }
                    }
                    else if (dataItemTag != null && dataItemTag.IsSeverityBitIndexDependent)
                    {
                        // Stored like a bit item: first the item's own row, then the packed fields
                        // through nested saves.
                        dataitemcoll = _ProLinkDB.DataItemValue.Where(itemValue => itemValue.OfflineDevice.ID == _OfflineDevice.ID && itemValue.Name == itemToSave.Name).FirstOrDefault();

                        if (dataitemcoll != null)
                        {
                            dataitemcoll.Value = SavedValue;
                        }
                        else
                        {
                            dataitemcoll = new DataItemValue();
                            dataitemcoll.Name = dataItemTag.Name;
                            dataitemcoll.Value = SavedValue;
                            dataitemcoll.OfflineDevice = _OfflineDevice;
                            this.InsertDataItemOfflinetable(dataitemcoll);
                        }

                        // A severity of 0 means the event is ignored, so the IgnoreItem flag is
                        // set to 1. Any other severity sets the flag to 0 and writes the severity
                        // into its 4-bit field.
                        if (Convert.ToInt16(itemToSave.Value) == 0) // Severity event bits ignore item default value should be ignore
                        {
                            // Every severity tag is expected to have both an IgnoreItem and a
                            // ReadItem element. If one is missing, propertydef is null, the next
                            // access throws, and the save is reported as Bad.
                            PropertyDefinition propertydef = dataItemTag.GetElement("IgnoreItem") as PropertyDefinition;
                            // Severity 0 only updates the IgnoreItem flag. The severity field in
                            // the packed word keeps its previous value.
                            ItemValue savevalue = new ItemValue(propertydef.Value, 1);
                            this.Save(savevalue); // recursive call
                        }
                        else
                        {
                            PropertyDefinition propertydef = dataItemTag.GetElement("IgnoreItem") as PropertyDefinition;
                            ItemValue savevalue = new ItemValue(propertydef.Value, 0);
                            // The flag's nested save commits before ReadFromDB runs, so the word
                            // read below already reflects any change that save made.
                            this.Save(savevalue); // recursive call

                            Int32 valueRead = 0;
                            propertydef = dataItemTag.GetElement("ReadItem") as PropertyDefinition;
                            ItemValueResult itemvalue;
                            this.ReadFromDB(new Item(propertydef.Value), out itemvalue);
                            if (itemvalue.Value != null)
                            {
                                valueRead = Convert.ToInt32(itemvalue.Value);
                            }
                            else
                            {
                                DataEntityLibrary.DataItemValue itemFromDB = valueCollection.Where(i => i.Name == propertydef.Value).FirstOrDefault();
                                if (itemFromDB != null)
                                {
                                    valueRead = Convert.ToInt32(itemFromDB.Value);
                                }
                            }

                            Int32 finalValue = 0;

                            Int32 temp = 0;
                            Int32 temp1 = 0;

                            // Severity fields are four bits wide, at positions 0, 4, 8 and 12, and
                            // each mask keeps the other twelve bits: 65520 is 0xFFF0, 65295 is
                            // 0xFF0F, 61695 is 0xF0FF and 4095 is 0x0FFF.
                            if (Convert.ToInt16(dataItemTag.BitPosition) == 0)
                            {
                                // Each branch keeps every field except the one being replaced.
                                // Example: a position-4 severity of 3 in the word 0x1234 keeps
                                // 0x1204 (mask 0xFF0F) and ORs in 0x30, which gives 0x1234 again.
                                temp = Convert.ToInt16(valueRead) & 65520;
                                temp1 = Convert.ToInt16(itemToSave.Value);
                            }
                            else if (Convert.ToInt16(dataItemTag.BitPosition) == 4)
                            {
                                temp = Convert.ToInt16(valueRead) & 65295;
                                temp1 = Convert.ToInt16(itemToSave.Value) << 4;
                            }
                            else if (Convert.ToInt16(dataItemTag.BitPosition) == 8)
                            {
                                temp = Convert.ToInt16(valueRead) & 61695;
                                temp1 = Convert.ToInt16(itemToSave.Value) << 8;
                            }
                            else
                            {
                                // Any position other than 0, 4 or 8 is treated as the top field at
                                // bit 12. Convert.ToInt16 throws for a stored word above 32767.
                                temp = Convert.ToInt16(valueRead) & 4095;
                                temp1 = Convert.ToInt16(itemToSave.Value) << 12;
                            }

                            // Example: severity 5 at position 8 in the word 0x0123 keeps 0x0023
                            // and ORs in 0x0500, which gives 0x0523, or 1315.
                            finalValue = temp | temp1;

                            ItemValue itemvalue1 = new ItemValue(propertydef.Value, finalValue);
                            // The word is saved through a nested Save, like the IgnoreItem flag.
                            // After that, this call goes on to commit the severity's own row.
                            this.Save(itemvalue1); // recursive call
                        }
                    }
                    else if (Identity.DeviceTypeCode == 24)
                    {
                        // Type 24 stores values per sensor. The current SensorIndexSP selects the
                        // row, and "0" is used when it is unset.
                        ItemCollection tempreadCollection = new ItemCollection();
                        tempreadCollection.Add(new Item("SensorIndexSP"));
                        DiagnosticInfoCollection tempreadDiag = null;
                        ItemValueResultCollection tempreadResponse = null;
                        // The read's status is not checked. Only the returned value is used.
                        this.Read(
                            new OperationContext(),
                            tempreadCollection,
                            out tempreadResponse,
                            out tempreadDiag);
                        // sensorindex holds the index as text, so 2 becomes "2", and it is
                        // compared as a string with IndexItemName.
                        sensorindex = tempreadResponse[0].Value == null ? "0"
                            : tempreadResponse[0].Value.ToString();

                        // Items in _NonSensorDependentValues skip the per-sensor lookup and match
                        // only on name.
                        if (!_NonSensorDependentValues.Contains(itemToSave.Name))
                        {
                            dataitemcoll = _ProLinkDB.DataItemValue.Where(itemValue => itemValue.OfflineDevice.ID == _OfflineDevice.ID && itemValue.Name == itemToSave.Name && itemValue.IndexItemName == sensorindex).FirstOrDefault();
                        }

                        // If there is no row for this sensor, any row with this name is taken, so
                        // the match can be another sensor's row.
                        if (dataitemcoll == null)
                        {
                            dataitemcoll = _ProLinkDB.DataItemValue.Where(itemValue => itemValue.OfflineDevice.ID == _OfflineDevice.ID && itemValue.Name == itemToSave.Name).FirstOrDefault();
                        }
                    }
                    else if (convertvalue)
                    {
                        // This lookup runs only when the conversion succeeded. Otherwise
                        // dataitemcoll is still null at the check below, which leads to the insert
                        // branch.
                        dataitemcoll = _ProLinkDB.DataItemValue.Where(itemValue => itemValue.OfflineDevice.ID == _OfflineDevice.ID && itemValue.Name == itemToSave.Name).FirstOrDefault();
                    }

                    if (dataitemcoll != null)
                    {
                        if (Identity.DeviceTypeCode == 24)
                        {
                            // The value is written to the found row only when it belongs to this
                            // sensor or the item is not sensor dependent. A separate row tagged
                            // with the current sensor is added when the found row is another's.
                            if (dataitemcoll.IndexItemName == sensorindex || _NonSensorDependentValues.Contains(itemToSave.Name))
                            {
                                dataitemcoll.Value = SavedValue;
                            }

                            // Example: with sensorindex "1" and a found row tagged "0", a
                            // sensor-dependent item leaves row "0" unchanged and inserts row "1".
                            // A non-sensor-dependent item updates row "0" and also inserts row
                            // "1".
                            if (dataitemcoll.IndexItemName != sensorindex)
                            {
                                dataitemcoll = new DataItemValue();
                                dataitemcoll.Name = itemToSave.Name;
                                dataitemcoll.Value = SavedValue;
                                dataitemcoll.IndexItemName = sensorindex;
                                dataitemcoll.OfflineDevice = _OfflineDevice;
                                this.InsertDataItemOfflinetable(dataitemcoll);
                            }
                        }
                        else
                        {
                            dataitemcoll.Value = SavedValue;
                        }
                    }
                    else
                    {
                        // Rows inserted here get no IndexItemName. On type 24 this also happens
                        // when no row of that name exists yet for any sensor.
                        dataitemcoll = new DataItemValue();
                        dataitemcoll.Name = itemToSave.Name;
                        dataitemcoll.Value = SavedValue;
                        dataitemcoll.OfflineDevice = _OfflineDevice;
                        this.InsertDataItemOfflinetable(dataitemcoll);
                    }
                    // A single SubmitChanges commits the update or insert. Nested Save calls also
                    // submit on their own, so the own row and the packed word are committed
                    // separately.
                    _ProLinkDB.SubmitChanges();
                }
                catch (System.Exception myException)
                {
                    // Any storage failure is logged and reported as Bad. Earlier nested saves may
                    // already have been committed.
                    log.Error("Could not retrive item from DB. will try to create item " + itemToSave.Name, myException);
                    itemResult.StatusCode = StatusCode.Bad;
                }
            }

            // The result is Good, the conversion failure code, or Bad. The results returned by the
            // nested saves are not merged into it.
            return itemResult;
        }

        #endregion
    }
}
