/*
 * Writes values the user has edited (hot items) to the device after a Yes/No confirmation. The two
 * write-value operations walk the hot items in order and write only those shown by
 * LineSelectButton or PVAssignment controls, one at a time. After each accepted write they clear
 * the item's hot flag, re-enable ReadWrite items and refresh the remaining items. A rejection
 * shows the device's message lines, each looked up as a resource, and ends the run with false. The
 * density operation instead writes the test temperature and its unit in one batch and displays the
 * computed density.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using ProLink.MessageBox;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows;

namespace Pelvato.Device
{
    /// <summary>
    /// Writes hot items of LineSelectButton or PVAssignment controls one at a time after a single
    /// confirmation, stopping at the first rejection.
    /// </summary>
    public class WriteUnitValueOperation : OperationBase
    {
        /// <summary>
        /// Holds the status of the latest single-item write. It is overwritten on each write and
        /// read only right after it.
        /// </summary>
        private StatusCode Code = null;
        public WriteUnitValueOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        { }

        public override bool Execute()
        {

            // Hot items are the values the user changed. The loop walks them in this order, so an
            // earlier rejection leaves the later ones unwritten.
            ItemValueCollection hotItems = _DeviceWidget.GetHotItems();
            // Names of all items on the screen. The list shrinks as hot items are removed and then
            // serves as the refresh list.
            ItemValueCollection itemValue = _DeviceWidget.GetAllItemValueCollection();
            // Fetched a second time so that the removals below leave this list whole for
            // re-enabling every ReadWrite item.
            ItemValueCollection itemValueBkp = _DeviceWidget.GetAllItemValueCollection();

            // The confirmation is asked once for the whole set of hot items.
            if (DeathByStupidity())
            {
                // With no hot items the loop does nothing, and the method returns true after the
                // confirmation.
                for (int i = 0; i <= hotItems.Count - 1; i++)
                {
                    // The written item is dropped from the refresh list, so the refresh re-reads
                    // only the other items.
                    if (itemValue.Contains(hotItems[i].Name))
                    {
                        itemValue.Remove(hotItems[i].Name);
                    }
                    IProLinkControl control = _DeviceWidget.GetControl(hotItems[i].Name);
                    // GetControl must not return null here; other hot items are skipped but still
                    // removed from the refresh list.
                    if (control.Definition.TypeOf == "LineSelectButton" || control.Definition.TypeOf == "PVAssignment")
                    {
                        // Single-item write. Items written earlier in this loop have already been
                        // accepted by the device, even if this one is rejected.
                        Code = base.Device.Write(hotItems[i].Name, hotItems[i].Value);

                        if (!StatusCode.IsGood(Code))
                        {
                            StringBuilder messages = new StringBuilder();
                            messages.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                            messages.Append("\r\n");
                            // A null or empty message leaves only the generic rejection line,
                            // followed by the timestamp.
                            if (!string.IsNullOrEmpty(Code.Message))
                            {
                                string space = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                                bool firstPass = true;

                                // Each line of the device message is looked up as a resource key;
                                // only the first line carries the label, later lines are indented
                                // with spaces of the same width.
                                foreach (string msg in Code.Message.Split(new string[] { "\r\n" }, System.StringSplitOptions.None))
                                {
                                    messages.Append(space);
                                    messages.Append(_DeviceWidget.ResourceProvider.GetString(msg));
                                    messages.Append("\r\n");

                                    if (firstPass)
                                    {
                                        // Example: if the Device resource reads "Device", space is
                                        // "Device: " (8 characters). A message "A\r\nB" then gives
                                        // "Device: " plus the text for A, then eight spaces plus
                                        // the text for B.
                                        space = new String(' ', space.Length);
                                        firstPass = false;
                                    }
                                }
                            }
                            messages.Append(System.DateTime.Now.ToString());
                            ProlinkMessageBox.Show(messages.ToString(),
                                                   _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);
                            // ClearHotItem is not called for the rejected item and no refresh
                            // follows. Items accepted earlier in the loop stay cleared.
                            return false;
                        }

                        // On success the item stops being hot, the remaining items are refreshed
                        // and every ReadWrite item is re-enabled.
                        _DeviceWidget.ClearHotItem(hotItems[i].Name);
                        // Built fresh after each accepted write. Hot items later in the list have
                        // not been removed yet, so they are still part of this refresh.
                        ItemCollection itemCollection = new ItemCollection();
                        for (int j = 0; j <= itemValue.Count - 1; j++)
                        {
                            itemCollection.Add(new Item(itemValue[j].Name));
                        }
                        for (int k = 0; k < itemValueBkp.Count; k++)
                        {
                            DataItem dataItem = _DeviceWidget.GetItem(itemValueBkp[k].Name);
                            // GetItem must return an item with a Definition for every name in the
                            // full copy. Every ReadWrite item is enabled, including hot items that
                            // were already written.
                            if (dataItem.Definition.Access == "ReadWrite")
                            {
                                dataItem.Enabled = true;
                            }
                        }
                        // Runs once per accepted write, so N written items give N group refreshes.
                        _DeviceWidget.GroupRefreshSync(itemCollection);
                    }
                }
                // True once every hot item was handled, even when none matched the two control
                // types.
                return true;
            }
            // False when the user declines; nothing is written.
            return false;
        }

        /// <summary>
        /// Returns true only when the user answers Yes.
        /// </summary>
        private bool DeathByStupidity()
        {
            bool response = false;

            MessageBoxResults rc = ProlinkMessageBox.Show(this.ResourceProvider.GetString("PropertyGridMessageBox"),
                                                              this.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Exclamation);
            // Any result other than Yes counts as a refusal.
            if (rc == MessageBoxResults.Yes)
            {
                response = true;
            }
            return response;
        }
    }

    /// <summary>
    /// Same flow as WriteUnitValueOperation, but a ValueMismatch rejection is reported as a warning
    /// and the loop goes on.
    /// </summary>
    public class WriteCompensationValueOperation_8800D : OperationBase
    {
        /// <summary>
        /// Status of the latest write, used the same way as in WriteUnitValueOperation.
        /// </summary>
        private StatusCode Code = null;
        public WriteCompensationValueOperation_8800D(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        { }
        public override bool Execute()
        {

            ItemValueCollection hotItems = _DeviceWidget.GetHotItems();
            ItemValueCollection itemValue = _DeviceWidget.GetAllItemValueCollection();
            // Same instance as itemValue, so removals show up in both lists.
            ItemValueCollection itemValueBkp = itemValue;

            if (DeathByStupidity())
            {
                // Same per-item order as WriteUnitValueOperation: the item is first removed from
                // the refresh list, then written if its control type matches.
                for (int i = 0; i <= hotItems.Count - 1; i++)
                {

                    if (itemValue.Contains(hotItems[i].Name))
                    {
                        itemValue.Remove(hotItems[i].Name);
                    }
                    IProLinkControl control = _DeviceWidget.GetControl(hotItems[i].Name);
                    // Hot items without a control are skipped; they were already removed from the
                    // refresh list above.
                    if (control != null)
                    {
                        if (control.Definition.TypeOf == "LineSelectButton" || control.Definition.TypeOf == "PVAssignment")
                        {
                            Code = base.Device.Write(hotItems[i].Name, hotItems[i].Value);
                            if (!StatusCode.IsGood(Code))
                            {
                                // ValueMismatch gives a single line, "Details: <text> - <item
                                // label>", and the item is refreshed as if written.
                                if (!string.IsNullOrEmpty(Code.Message) && Code.Message == "ValueMismatch")
                                {
                                    StringBuilder messages = new StringBuilder();
                                    string space = string.Empty;
                                    space = base.ResourceProvider.GetString("Details") + ": ";
                                    DataItem di = null;
                                    // The message equals ValueMismatch exactly, so the split
                                    // yields one element and the loop body runs once.
                                    foreach (string msg in Code.Message.Split(new string[] { "\r\n" }, System.StringSplitOptions.None))
                                    {
                                        messages.Append(space);
                                        messages.Append(base.ResourceProvider.GetString(msg));
                                        // di is looked up inside the loop and kept afterwards so
                                        // its hot flag can be cleared.
                                        di = _DeviceWidget.GetItem(hotItems[i].Name);
                                        if (di != null)
                                        {
                                            // The item's Definition.Label is used as a resource
                                            // key. When di is null, the label part is simply left
                                            // out.
                                            messages.Append(" - " + base.ResourceProvider.GetString(di.Definition.Label));
                                        }
                                        messages.Append("\r\n");
                                    }
                                    messages.Append(System.DateTime.Now.ToString());
                                    MessageBoxResults rc = ProlinkMessageBox.Show(messages.ToString(),
                                                      base.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Exclamation);
                                    // An OK button box gives Ok; the Yes check covers other
                                    // results.
                                    if (rc == MessageBoxResults.Yes || rc == MessageBoxResults.Ok)
                                    {
                                        // A Yes or Ok result clears the hot flag here;
                                        // RefreshItems below also clears it through the widget.
                                        if (di != null)
                                        {
                                            di.IsHot = false;
                                        }
                                    }
                                    // Runs whatever button closed the box, so a mismatch never
                                    // stops the loop and the next hot item is still written.
                                    RefreshItems(hotItems, i, itemValue, itemValueBkp);
                                }
                                else
                                {

                                    StringBuilder messages = new StringBuilder();
                                    messages.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                                    messages.Append("\r\n");
                                    if (!string.IsNullOrEmpty(Code.Message))
                                    {
                                        string space = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                                        bool firstPass = true;

                                        foreach (string msg in Code.Message.Split(new string[] { "\r\n" }, System.StringSplitOptions.None))
                                        {
                                            messages.Append(space);
                                            messages.Append(_DeviceWidget.ResourceProvider.GetString(msg));
                                            messages.Append("\r\n");

                                            if (firstPass)
                                            {
                                                space = new String(' ', space.Length);
                                                firstPass = false;
                                            }
                                        }
                                    }
                                    messages.Append(System.DateTime.Now.ToString());
                                    ProlinkMessageBox.Show(messages.ToString(),
                                                           _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);
                                    // This is the only place the loop stops. Writes and refreshes
                                    // already done for earlier hot items stand.
                                    return false;
                                }
                            }
                            else
                            {
                                // Accepted write: the same clean-up as in the mismatch case.
                                RefreshItems(hotItems, i, itemValue, itemValueBkp);
                            }
                        }
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clears the hot flag of items[index], re-enables ReadWrite items and refreshes
        /// itemValue's items synchronously.
        /// </summary>
        private void RefreshItems(ItemValueCollection items, int index, ItemValueCollection itemValue, ItemValueCollection itemValueBkp)
        {
            _DeviceWidget.ClearHotItem(items[index].Name);
            ItemCollection itemCollection = new ItemCollection();
            // itemValue has already lost every hot item up to index, so those items are not
            // re-read; later hot items still are.
            for (int j = 0; j <= itemValue.Count - 1; j++)
            {
                itemCollection.Add(new Item(itemValue[j].Name));
            }
            // itemValueBkp is the same list as itemValue, so only the items still listed are
            // re-enabled; the hot items removed so far are not among them.
            for (int k = 0; k < itemValueBkp.Count; k++)
            {
                DataItem dataItem = _DeviceWidget.GetItem(itemValueBkp[k].Name);
                // Missing items or items without a definition are skipped rather than enabled.
                if (dataItem != null)
                {
                    if (dataItem.Definition != null && dataItem.Definition.Access == "ReadWrite")
                    {
                        dataItem.Enabled = true;
                    }
                }
            }
            // One refresh per call, so each accepted or mismatched write triggers its own group
            // refresh.
            _DeviceWidget.GroupRefreshSync(itemCollection);
        }

        private bool DeathByStupidity()
        {
            bool response = false;

            MessageBoxResults rc = ProlinkMessageBox.Show(this.ResourceProvider.GetString("PropertyGridMessageBox"),
                                                              this.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Exclamation);
            if (rc == MessageBoxResults.Yes)
            {
                response = true;
            }
            return response;
        }
    }

    /// <summary>
    /// Like DensityTestCalculation1Operation but writes temperature only, and first shows the
    /// selected temperature unit in TempUnit.
    /// </summary>
    public class DensityTestCalculationOperation_8600D : OperationBase
    {
        public DensityTestCalculationOperation_8600D(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        { }

        public override bool Execute()
        {

            if (Device.IsFeatureEnabled("IsWriteProtected"))
            {
                string key = string.Empty;
                ProlinkMessageBox.Show(this._DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue") +
                                       "\n" + this.ResourceProvider.GetString("WriteProtect") + " \n " + System.DateTime.Now,
                                       this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);
                foreach (ItemValue item in _DeviceWidget.GetHotItems())
                {
                    key = item.Name;
                    // GetItem must return an item for each hot name, because IsHot is read without
                    // a null check.
                    DataItem di = _DeviceWidget.GetItem(key);
                    if (di.IsHot)
                    {
                        di.Status = IOStatus.Good;
                    }
                }
                return false;
            }

            // Both controls must exist on the screen. They are hidden until a result is known.
            IProLinkStatusControl sc_DensTest = _DeviceWidget.GetControl("DensTest") as IProLinkStatusControl;
            IProLinkControl textControl1 = _DeviceWidget.GetControl("ProcessDensityCalculationUnit");
            sc_DensTest.Visible = false;
            textControl1.Visible = false;

            // TempUnit must be a ProLinkStaticTextBlock. It receives the unit text before the
            // confirmation box is shown.
            ProLinkStaticTextBlock textControl = _DeviceWidget.GetControl("TempUnit") as ProLinkStaticTextBlock;
            // Cast to EnumDataItem. The same item is read again below as ti2 for its raw value.
            EnumDataItem tmpUnit = _DeviceWidget.GetItem("TestTemperatureUnit_Screen") as EnumDataItem;
            // TestTemperatureUnit_Screen must be an enum item with a current value.
            textControl.SetLabelText(tmpUnit.CurrentEnumDataValue.Text);

            MessageBoxResults rc = new MessageBoxResults();
            StatusCode code = null;

            DataItem _FixedProcessDensityUnits = _DeviceWidget.GetItem("FixedProcessDensityUnits");
            DataItem ti1 = _DeviceWidget.GetItem("TestCalTemperatureValue_Screen");
            DataItem ti2 = _DeviceWidget.GetItem("TestTemperatureUnit_Screen");

            ItemResultCollection ItemResults = null;
            DiagnosticInfoCollection DiagnosticInfo;

            ItemValueCollection valuesToWrite = new ItemValueCollection();

            // Unit first, then value, in one batch. No pressure items are added here.
            ItemValue ti_Value = new ItemValue();
            ti_Value.Name = "TestTemperatureUnit";
            ti_Value.Value = ti2.Value;
            valuesToWrite.Add(ti_Value);

            ti_Value = new ItemValue();
            ti_Value.Name = "TestCalTemperatureValue";
            ti_Value.Value = ti1.Value;
            valuesToWrite.Add(ti_Value);

            rc = ProlinkMessageBox.Show(this.ResourceProvider.GetString("PropertyGridMessageBox"),
                                            this.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Exclamation);
            if (rc == MessageBoxResults.Yes)
            {
                // The No path returns first, so code is always assigned once execution gets past
                // this branch.
                code = Device.Write(new OperationContext(), valuesToWrite, out ItemResults, out DiagnosticInfo);
            }
            else
            {
                return false;
            }
            // Read after the write attempt whatever its status, but used only in the success
            // branch.
            float dens = Device.ReadValue<float>("TestTempDensity");


            if (StatusCode.IsGood(code))
            {
                sc_DensTest.Visible = false;
                // The density is passed as format argument 0 and the localized unit as argument 1.
                // The unit item's Text is itself a resource key.
                string str = string.Format(_DeviceWidget.Context.ResourceProvider.GetString("ProcessDensityCalculationUnit"), dens, _DeviceWidget.Context.ResourceProvider.GetString(_FixedProcessDensityUnits.Text));
                textControl1.Visible = true;
                (textControl1 as ProLinkStaticTextBlock).SetLabelText(str);
                // Only the temperature field stops being hot, whereas
                // DensityTestCalculation1Operation clears all hot items.
                _DeviceWidget.ClearHotItem("TestCalTemperatureValue_Screen");
            }

            if (!StatusCode.IsGood(code))
            {
                textControl1.Visible = false;
                if (sc_DensTest != null)
                {
                    sc_DensTest.Visible = true;
                    // Whatever the message, the temperature field's status is reset.
                    TextControl control1 = _DeviceWidget.GetControl("TestCalTemperatureValue_Screen") as TextControl;
                    // The status control shows the device message whatever it is, including null.
                    sc_DensTest.SetStatus(code.Message);
                    // TestCalTemperatureValue_Screen must be a TextControl for this call to
                    // succeed.
                    control1.SetStatus(IOStatus.Good);
                }
            }
            // True after any attempted write, whether the device accepted or rejected it.
            return true;
        }
    }
}
