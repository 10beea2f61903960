/*
 * Validates and writes the pending edits of a gas linearization table when its widget closes. The
 * edits are flow-rate points, percent-error entries and on/off settings. CheckValidFlowPoints
 * sorts the widget's hot items and checks each flow point against the point before it with
 * CheckErrorStatus. When a zero point ends the sequence on firmware that GetSoftwareRevision
 * accepts, the later points are queued to be zeroed. WriteCollectedDeviceItems or
 * WriteCollectedFlowPointsWhenZero writes the collected items, then SetErrorItems turns each
 * percent error into a scaled correction. Flag fields carry results between these calls and decide
 * which prompt appears and what is stored in Device.PWLWidgetClose.ISSuccessfull.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Text.RegularExpressions;

namespace ProLink.DeviceUI
{
    public class GasLinearizationCloseWriteOperation : WriteHotItemsOperation, ProLink.Core.IOperation, IDisposable
    {
        /// <summary>
        /// Set by CheckErrorStatus when a point after the first is compared with a zero
        /// predecessor; cleared at the start of each CheckValidFlowPoints pass.
        /// </summary>
        bool IsZeroExist;
        /// <summary>
        /// Once one point fails the ordering check, every later point that reaches the checks in
        /// the same pass is flagged too; cleared at the start of each pass.
        /// </summary>
        bool IsInvalidPoints;
        /// <summary>
        /// Set when a zero point ends the sequence on accepted firmware; CheckValidFlowPoints does
        /// not clear it, so it keeps its value on this instance across calls.
        /// </summary>
        bool IsEndofSequence;
        /// <summary>
        /// Set by SetErrorItems when a percent error lies outside -20..20; nothing here clears it,
        /// and CheckValidFlowPoints reads it after the first write.
        /// </summary>
        bool IsErrorOutOfRange;
        /// <summary>
        /// Maps each ErrorPercN name to the PointLinearizationCorrectionN item that receives its
        /// scaled value.
        /// </summary>
        public Dictionary<string, string> _LinearizationDictionary { get; set; }
        public string[] _ErrorItems { get; set; }
        public string[] _CorrectionItems { get; set; }
        public string[] _LinearizationItems { get; set; }
        /// <summary>
        /// Eleven names, Zero to Ten; ResetFlowPoints looks them up by position, so each name's
        /// index must equal its number.
        /// </summary>
        public string[] _FlowRatePoints { get; set; }
        /// <summary>
        /// Zero-valued writes queued by ResetFlowPoints, at most one per name; cleared after
        /// WriteCollectedFlowPointsWhenZero runs or after a Yes to the failed-write prompt.
        /// </summary>
        readonly ProLink.Core.ItemValueCollection _ResetFlowPoints = new ProLink.Core.ItemValueCollection();
        public GasLinearizationCloseWriteOperation(ProLink.Core.Client.IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
            _FlowRatePoints = new string[] { "PointLinearizationFlowRateZero","PointLinearizationFlowRateOne","PointLinearizationFlowRateTwo","PointLinearizationFlowRateThree","PointLinearizationFlowRateFour", 
                                            "PointLinearizationFlowRateFive","PointLinearizationFlowRateSix","PointLinearizationFlowRateSeven","PointLinearizationFlowRateEight", "PointLinearizationFlowRateNine", 
                                            "PointLinearizationFlowRateTen"};
            _ErrorItems = new string[] { "ErrorPercOne", "ErrorPercTwo", "ErrorPercThree", "ErrorPercFour", "ErrorPercFive", "ErrorPercSix", "ErrorPercSeven", "ErrorPercEight", "ErrorPercNine", "ErrorPercTen" };
            _LinearizationItems = new string[] { "PointLinearizationCorrectionOne", "PointLinearizationCorrectionTwo", "PointLinearizationCorrectionThree", "PointLinearizationCorrectionFour",
                            "PointLinearizationCorrectionFive", "PointLinearizationCorrectionSix", "PointLinearizationCorrectionSeven", "PointLinearizationCorrectionEight","PointLinearizationCorrectionNine",
                            "PointLinearizationCorrectionTen" };
            // Pairs the two arrays by position, so both must keep ten names in matching order; Add
            // throws if an error name repeats.
            _LinearizationDictionary = new Dictionary<string, string>();
            for (int index = 0; index < 10; index++)
                _LinearizationDictionary.Add(_ErrorItems[index], _LinearizationItems[index]);
        }
        /// <summary>
        /// Returns true whatever validation finds; the real outcome is left on
        /// Device.PWLWidgetClose.ISSuccessfull. With no hot items nothing is checked or written.
        /// </summary>
        public override bool Execute()
        {
            ProLink.Core.ItemValueCollection hotItems = _DeviceWidget.GetHotItems();
            if (hotItems.Count > 0)
            {
                CheckValidFlowPoints(hotItems);
            }
            return true;
        }

        /// <summary>
        /// Routes each hot item into an error list or a write list, validates flow points in the
        /// collection's order, then writes and prompts according to the flags. Returns the shared
        /// success flag.
        /// </summary>
        private bool CheckValidFlowPoints(ProLink.Core.ItemValueCollection itemsToWrite)
        {
            // Each flow-point case overwrites this, so after the loop it holds only the result of
            // the last flow point processed.
            bool ISChanged = false;
            // Only these two flags are reset per pass; IsEndofSequence and IsErrorOutOfRange keep
            // earlier values.
            IsZeroExist = false;
            IsInvalidPoints = false;
            ProLink.Core.ItemValueCollection LinearizationOnOffItems = new ProLink.Core.ItemValueCollection();
            ProLink.Core.ItemValueCollection LinearizationErrorItems = new ProLink.Core.ItemValueCollection();
            foreach (ProLink.Core.ItemValue item in itemsToWrite)
            {
                // Names not listed here, including PointLinearizationFlowRateZero, are neither
                // collected nor written.
                switch (item.Name)
                {
                    case "ErrorPercOne":
                    case "ErrorPercTwo":
                    case "ErrorPercThree":
                    case "ErrorPercFour":
                    case "ErrorPercFive":
                    case "ErrorPercSix":
                    case "ErrorPercSeven":
                    case "ErrorPercEight":
                    case "ErrorPercNine":
                    case "ErrorPercTen":
                        LinearizationErrorItems.Add(item);
                        break;
                    case "EnableLinearization":
                    case "EnabledPressureCompensation":
                    case "FlowCalibrationPressure":
                        LinearizationOnOffItems.Add(item);
                        break;
                    // Point N is checked against point N-1, and the control BadStatusN shows a
                    // failure. Once the sequence has ended, points N+1..10 are queued for zero;
                    // because IsEndofSequence stays set, later cases in the pass queue their
                    // successors too.
                    case "PointLinearizationFlowRateOne":
                        ISChanged = CheckErrorStatus(item, "PointLinearizationFlowRateZero", "BadStatus1");
                        if (!ISChanged)
                        {
                            LinearizationOnOffItems.Add(item);
                        }
                        if (IsEndofSequence)
                        {
                            ResetFlowPoints(new int[] { 2, 3, 4, 5, 6, 7, 8, 9,10});
                        }
                        break;
                    case "PointLinearizationFlowRateTwo":
                        ISChanged = CheckErrorStatus(item, "PointLinearizationFlowRateOne", "BadStatus2");
                        if (!ISChanged)
                        {
                            LinearizationOnOffItems.Add(item);
                        }
                        if (IsEndofSequence)
                        {
                            ResetFlowPoints(new int[] { 3, 4, 5, 6, 7, 8, 9,10 });
                        }
                        break;
                    case "PointLinearizationFlowRateThree":
                        ISChanged = CheckErrorStatus(item, "PointLinearizationFlowRateTwo", "BadStatus3");
                        if (!ISChanged)
                        {
                            LinearizationOnOffItems.Add(item);
                        }
                        if (IsEndofSequence)
                        {
                            ResetFlowPoints(new int[] { 4, 5, 6, 7, 8, 9,10 });
                        }
                        break;
                    case "PointLinearizationFlowRateFour":
                        ISChanged = CheckErrorStatus(item, "PointLinearizationFlowRateThree", "BadStatus4");
                        if (!ISChanged)
                        {
                            LinearizationOnOffItems.Add(item);
                        }
                        if (IsEndofSequence)
                        {
                            ResetFlowPoints(new int[] { 5, 6, 7, 8, 9,10 });
                        }
                        break;
                    case "PointLinearizationFlowRateFive":
                        ISChanged = CheckErrorStatus(item, "PointLinearizationFlowRateFour", "BadStatus5");
                        if (!ISChanged)
                        {
                            LinearizationOnOffItems.Add(item);
                        }
                        if (IsEndofSequence)
                        {
                            ResetFlowPoints(new int[] { 6, 7, 8, 9,10 });
                        }
                        break;
                    case "PointLinearizationFlowRateSix":
                        ISChanged = CheckErrorStatus(item, "PointLinearizationFlowRateFive", "BadStatus6");
                        if (!ISChanged)
                        {
                            LinearizationOnOffItems.Add(item);
                        }
                        if (IsEndofSequence)
                        {
                            ResetFlowPoints(new int[] { 7, 8, 9,10 });
                        }
                        break;
                    case "PointLinearizationFlowRateSeven":
                        ISChanged = CheckErrorStatus(item, "PointLinearizationFlowRateSix", "BadStatus7");
                        if (!ISChanged)
                        {
                            LinearizationOnOffItems.Add(item);
                        }
                        if (IsEndofSequence)
                        {
                            ResetFlowPoints(new int[] { 8, 9, 10 });
                        }
                        break;
                    case "PointLinearizationFlowRateEight":
                        ISChanged = CheckErrorStatus(item, "PointLinearizationFlowRateSeven", "BadStatus8");
                        if (!ISChanged)
                        {
                            LinearizationOnOffItems.Add(item);
                        }
                        if (IsEndofSequence)
                        {
                            ResetFlowPoints(new int[] { 9,10 });
                        }
                        break;
                    case "PointLinearizationFlowRateNine":
                        ISChanged = CheckErrorStatus(item, "PointLinearizationFlowRateEight", "BadStatus9");
                        if (!ISChanged)
                        {
                            LinearizationOnOffItems.Add(item);
                        }
                        if (IsEndofSequence)
                        {
                            ResetFlowPoints(new int[] { 10 });
                        }
                        break;
                    // Point Ten has no successors, so nothing is queued for reset here.
                    case "PointLinearizationFlowRateTen":
                        ISChanged = CheckErrorStatus(item, "PointLinearizationFlowRateNine", "BadStatus10");
                        if (!ISChanged)
                        {
                            LinearizationOnOffItems.Add(item);
                        }
                        break;
                }
            }
            // The write runs if the last point passed or anything was collected. It also runs
            // SetErrorItems, which may set IsErrorOutOfRange before the check below.
            if (!ISChanged || LinearizationOnOffItems.Count > 0 || LinearizationErrorItems.Count > 0)
            {
                WriteCollectedDeviceItems(LinearizationOnOffItems, LinearizationErrorItems);
            }
            // On Yes the close counts as successful, the collected items are written again and
            // queued resets are dropped unwritten. On No the close is marked unsuccessful.
            if (ISChanged || (IsInvalidPoints || IsErrorOutOfRange))
            {
                if (ProLink.MessageBox.ProlinkMessageBox.Show(string.Format(Device.Context.ResourceProvider.GetString("TransmitterWriteFailedOnClose"), Device.Context.ResourceProvider.GetString("GasLinearizationFeature")), Device.Context.ResourceProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.YesNo, MessageBoxImage.Error) == ProLink.MessageBox.MessageBoxResults.Yes)
                {
                    Device.PWLWidgetClose.ISSuccessfull = true;
                    if (LinearizationOnOffItems.Count > 0)
                    {
                        WriteCollectedDeviceItems(LinearizationOnOffItems, LinearizationErrorItems);
                        _ResetFlowPoints.Clear();
                    }
                }
                else
                {
                    Device.PWLWidgetClose.ISSuccessfull = false;
                }
            }
            else
            {
                // A clean pass that ended the sequence writes the collected points and the queued
                // zeroes, after a warning the user can cancel.
                if (IsEndofSequence && LinearizationOnOffItems.Count > 0)
                {
                    WriteCollectedFlowPointsWhenZero(LinearizationOnOffItems, _ResetFlowPoints, LinearizationErrorItems);
                    _ResetFlowPoints.Clear();
                }
            }
            // If no branch set the flag, it returns the value it held before this call.
            return Device.PWLWidgetClose.ISSuccessfull;
        }

        /// <summary>
        /// Returns true when the point must be rejected, showing errorStatus; returns false to
        /// accept it. Example: previous 10, current 5 is rejected (10 &gt;= 5); previous 10,
        /// current 20 is accepted.
        /// </summary>
        public bool CheckErrorStatus(ProLink.Core.ItemValue deviceParameter, string previousValue, string errorStatus)
        {
            // Hides any earlier error first, so the control stays visible only if this check fails
            // again.
            HideOrShowControl(errorStatus, false);
            double previousFlowRateValue, currentFlowRateValue;
            // TryParse leaves 0 on failure, so an empty or unparseable value counts as zero in the
            // comparisons.
            double.TryParse(_DeviceWidget.GetItem(previousValue).Value.ToString(), out previousFlowRateValue);
            double.TryParse(deviceParameter.Value.ToString(),out currentFlowRateValue);
            bool softwarevalidation = false;
            bool changedvaluestatus = false;
            // Point Zero may be zero; a zero anywhere later marks a gap.
            if (previousFlowRateValue == 0 && previousValue != "PointLinearizationFlowRateZero")
            {
                IsZeroExist =  true;
            }
            softwarevalidation = GetSoftwareRevision();
            // True here means the text fails the pattern (1 to 10 digits, optional 1 to 3
            // decimals, optional %) and parses to 0, as "abc" does. Such text returns false with
            // no further checks. "12.5" matches, and "-3" parses nonzero; both go on to the
            // checks.
            bool isValid = !Regex.IsMatch(deviceParameter.Value.ToString(), "^[0-9]\\d{0,9}(\\.\\d{1,3})?%?$") && currentFlowRateValue == 0; 
            changedvaluestatus = !isValid;
            if (isValid == false)
            {
                if (IsInvalidPoints) // if invalidstatus comes from prevoius points
                {
                    HideOrShowControl(errorStatus, true);
                    changedvaluestatus = true;
                }
                else if (currentFlowRateValue == 0 & softwarevalidation) // End of sequence 
                {
                    // On accepted firmware a zero ends the table instead of failing. On other
                    // firmware a zero after 10 falls to the next branch and is rejected, because
                    // 10 >= 0.
                    changedvaluestatus = false;
                    IsEndofSequence = true;
                }
                else if (previousFlowRateValue >= currentFlowRateValue || (IsZeroExist && softwarevalidation && !IsEndofSequence)) // throw error if indexno is zero and user not entered previous value
                {
                    // Also rejects a point after a zero gap on accepted firmware, unless the
                    // sequence has already ended.
                    HideOrShowControl(errorStatus, true);
                    changedvaluestatus = true;
                    IsInvalidPoints = true;
                }
                else
                {
                    changedvaluestatus = false;
                }
            }
            return changedvaluestatus;
        }

        /// <summary>
        /// Decides from the device type code and software revision whether this firmware accepts a
        /// zero to end the sequence. Unlisted type codes return false.
        /// </summary>
        private bool GetSoftwareRevision()
        {
            if (Device.Identity.DeviceTypeCode == 70) // cmf025 - 4.0.377
            {
                // string.Contains is case-sensitive. Simulation or offline connections are
                // compared against the smaller threshold of each pair.
                if (Device.Identity.ConnectionType.Contains("simulation") || Device.Identity.ConnectionType.Contains("offline"))
                {
                    if (Device.Identity.SoftwareRevision >= 40)
                        return true;
                }
                else
                {
                    if (Device.Identity.SoftwareRevision >= 377)
                        return true;
                }
            }
            else
            {
                if (Device.Identity.DeviceTypeCode == 74)
                {
                    // Type code 74 is accepted at any revision.
                    return true;
                }
                else if (Device.Identity.DeviceTypeCode == 72) // cmf050 - 3.0.300
                {
                    if (Device.Identity.ConnectionType.Contains("simulation") || Device.Identity.ConnectionType.Contains("offline"))
                    {
                        if (Device.Identity.SoftwareRevision >= 30)
                            return true;
                    }
                    else
                    {
                        if (Device.Identity.SoftwareRevision >= 300)
                            return true;
                    }
                }
                else if (Device.Identity.DeviceTypeCode == 73) // cmf100 - 2.0.200
                {
                    if (Device.Identity.ConnectionType.Contains("simulation") || Device.Identity.ConnectionType.Contains("offline"))
                    {
                        if (Device.Identity.SoftwareRevision >= 20)
                            return true;
                    }
                    else
                    {
                        if (Device.Identity.SoftwareRevision >= 200)
                            return true;
                    }
                }
                else if (Device.Identity.DeviceTypeCode == 79) // fmf100 - 1.0.0
                {
                    if (Device.Identity.ConnectionType.Contains("simulation") || Device.Identity.ConnectionType.Contains("offline"))
                    {
                        if (Device.Identity.SoftwareRevision >= 10)
                            return true;
                    }
                    else
                    {
                        if (Device.Identity.SoftwareRevision >= 0)
                            return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Queues a zero write for each flow point at the given indices. Example: { 9, 10 } queues
        /// PointLinearizationFlowRateNine and PointLinearizationFlowRateTen at 0.
        /// </summary>
        private void ResetFlowPoints(int[] itemsArray)
        {
            for (int index = 0; index < (itemsArray.Length); index++)
            {
                // Indices must lie in 0..10, or the array lookup throws IndexOutOfRangeException.
                string flowRatevalue = _FlowRatePoints[(itemsArray[index])];
                ProLink.Core.Client.DataItem coefficientItem = _DeviceWidget.GetItem(flowRatevalue);
                // Points the widget does not expose are skipped.
                if (coefficientItem != null)
                {
                    ProLink.Core.ItemValue Value = new ProLink.Core.ItemValue();
                    Value.Name = coefficientItem.Name;
                    Value.Value = 0;
                    // Skips names already queued, so repeated ends of sequence in one pass do not
                    // duplicate writes.
                    if (!_ResetFlowPoints.Contains(Value.Name))
                    {
                        _ResetFlowPoints.Add(Value);
                    }
                }
            }
        }
        public void HideOrShowControl(string name, bool status)
        {
            // Does nothing if there is no widget or no control of that name.
            if (_DeviceWidget == null) { return; }
            ProLink.Core.UI.IProLinkControl widgetControl = _DeviceWidget.GetControl(name);
            if (widgetControl != null)
                widgetControl.Visible = status;
        }

        /// <summary>
        /// After an OK to the reset warning, writes the validated items, then the queued zeroes,
        /// then the percent corrections. Cancel writes nothing and leaves the success flag
        /// unchanged.
        /// </summary>
        private void WriteCollectedFlowPointsWhenZero(ProLink.Core.ItemValueCollection itemsCollection, ProLink.Core.ItemValueCollection resetPoints, ProLink.Core.ItemValueCollection errorCollection)
        {
            ProLink.Core.ItemResultCollection itemResults = null;
            ProLink.Core.DiagnosticInfoCollection diagnosticInfo = null;
            if (ProLink.MessageBox.ProlinkMessageBox.Show(ResourceProvider.GetString("PWLResetWarningMessage"), ResourceProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.OKCancel, MessageBoxImage.Warning) == ProLink.MessageBox.MessageBoxResults.OK)
            {
                if (itemsCollection != null && itemsCollection.Count > 0)
                {
                    ProLink.Core.StatusCode result = Device.Write(new ProLink.Core.OperationContext(), itemsCollection, out itemResults, out diagnosticInfo);
                    _DeviceWidget.ClearHotItems(itemResults);
                    // The zeroes are written only after a good first write, and their status
                    // replaces the first result.
                    if (ProLink.Core.StatusCode.IsGood(result) && resetPoints.Count > 0)
                    {
                        result = Device.Write(new ProLink.Core.OperationContext(), resetPoints, out itemResults, out diagnosticInfo);
                    }
                    // The corrections are written even when a flow-point write failed; either
                    // failure shows the rejection message and returns before success is set.
                    bool isvalidation = SetErrorItems(errorCollection);
                    if (ProLink.Core.StatusCode.IsGood(result) == false || isvalidation == true)
                    {
                        ProLink.MessageBox.ProlinkMessageBox.Show(Device.Context.ResourceProvider.GetString("TransmitterRejectedValue") + " \n " + DateTime.Now.ToString(), Device.Context.ResourceProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.OK,
                                  System.Windows.MessageBoxImage.Error);
                        return;
                    }
                }
                else
                {
                    // With no flow items, only the percent corrections decide whether the write
                    // succeeded.
                    if (SetErrorItems(errorCollection) == true)
                    {
                        ProLink.MessageBox.ProlinkMessageBox.Show(Device.Context.ResourceProvider.GetString("TransmitterRejectedValue") + " \n " + DateTime.Now.ToString(), Device.Context.ResourceProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.OK,
                                 System.Windows.MessageBoxImage.Error);
                        return;
                    }
                }
                Device.PWLWidgetClose.ISSuccessfull = true;
            }            
        }
        /// <summary>
        /// Writes the items, clears the widget's hot items for the returned results, then writes
        /// the percent corrections. Success is set only if both parts succeed.
        /// </summary>
        public void WriteCollectedDeviceItems(ProLink.Core.ItemValueCollection itemsCollection, ProLink.Core.ItemValueCollection errorCollection)
        {
            ProLink.Core.ItemResultCollection itemResults = null;
            ProLink.Core.DiagnosticInfoCollection diagnosticInfo = null;
            if (itemsCollection != null && itemsCollection.Count > 0)
            {
                ProLink.Core.StatusCode result = Device.Write(new ProLink.Core.OperationContext(), itemsCollection, out itemResults, out diagnosticInfo);
                _DeviceWidget.ClearHotItems(itemResults);
                // SetErrorItems runs even after a failed device write; an out-of-range error does
                // not count as a failure here.
                bool isvalidation = SetErrorItems(errorCollection);
                if (ProLink.Core.StatusCode.IsGood(result) == false || isvalidation == true)
                {
                    ProLink.MessageBox.ProlinkMessageBox.Show(Device.Context.ResourceProvider.GetString("TransmitterRejectedValue") + " \n " + DateTime.Now.ToString(), Device.Context.ResourceProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.OK,
                              System.Windows.MessageBoxImage.Error);
                    return;
                }
            }
            else
            {
                if (SetErrorItems(errorCollection) == true)
                {
                    ProLink.MessageBox.ProlinkMessageBox.Show(Device.Context.ResourceProvider.GetString("TransmitterRejectedValue") + " \n " + DateTime.Now.ToString(), Device.Context.ResourceProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.OK,
                             System.Windows.MessageBoxImage.Error);
                    return;
                }
            }
            Device.PWLWidgetClose.ISSuccessfull = true;
        }
        /// <summary>
        /// Writes each percent error to its paired correction item and returns true if any entry is
        /// unusable or any write fails. Values outside -20..20 only set IsErrorOutOfRange.
        /// </summary>
        public bool SetErrorItems(ProLink.Core.ItemValueCollection errorItems)
        {
            bool isError = false;
            ProLink.Core.Client.DataItem deviceItem;
            foreach (ProLink.Core.ItemValue item in errorItems)
            {
                // The value comes from the widget's current data item, not from the ItemValue
                // passed in.
                deviceItem = _DeviceWidget.GetItem(item.Name);
                if (deviceItem != null)
                {
                    float errorvalue = 0;
                    float.TryParse(deviceItem.Value.ToString(), out errorvalue);
                    // The same test as in CheckErrorStatus: text that fails the pattern and parses
                    // to 0 counts as an error and is not written.
                    bool isValid = !Regex.IsMatch(deviceItem.Value.ToString(), "^[0-9]\\d{0,9}(\\.\\d{1,3})?%?$") && errorvalue == 0f;
                    if (isValid == true)
                    {
                        isError = true;
                        continue;
                    }
                    else if (errorvalue <= 20 && errorvalue >= -20) // min & Max value = 20 %
                    {
                        // Only names present in the dictionary are written; others in range are
                        // ignored.
                        if (deviceItem.Value != null && _LinearizationDictionary.ContainsKey(deviceItem.Name))
                        {
                            string actualvalue = _LinearizationDictionary[item.Name];
                            // Scales the percent and flips its sign, so 5 becomes -0.05 and -12.5
                            // becomes 0.125.
                            float writevalue = errorvalue * Convert.ToSingle(-0.01);
                            if (ProLink.Core.StatusCode.IsError(Device.Write(actualvalue, writevalue)) == true)
                            {
                                isError = true;
                            }
                            else
                            {
                                // After a good write the widget takes the shown text and the hot
                                // item is cleared, so the entry is not resent.
                                _DeviceWidget.SetValue(deviceItem.Name, deviceItem.Text);
                                _DeviceWidget.ClearHotItem(deviceItem.Name);
                            }
                        }
                    }
                    else
                    {
                        // Not added to isError, so the callers may still report success;
                        // CheckValidFlowPoints reads this flag afterwards to prompt.
                        IsErrorOutOfRange = true;
                    }
                }
            }
            return isError;
        }
    }
}
