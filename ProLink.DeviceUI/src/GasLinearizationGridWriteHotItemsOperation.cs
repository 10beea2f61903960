/*
 * Validates and writes the edited cells of the linearization grid. It handles up to ten flow-rate
 * points and, for each, a percent error that is turned into a correction factor. Execute sorts the
 * pending hot items into configuration values, error percentages and flow points. Each flow point
 * is checked against the point before it, and a zero can mark the end of the sequence, after which
 * the later points are queued to be reset to zero. The collected values then go to one of two
 * write paths. Each path asks for confirmation, writes to the device, and then converts the error
 * percentages through SetErrorItems. The instance fields carry state between these calls within
 * one Execute.
 */
using System;
using System.Windows;
using ProLink.Core;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using ProLink.Core.UI;
using ProLink.Core.Client;
using System.Text;
using ProLink.MessageBox;
using NLog;

namespace ProLink.DeviceUI
{
    public class GasLinearizationGridWriteHotItemsOperation : WriteHotItemsOperation
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// IsError holds the result of the most recent CheckErrorStatus call. IsInvalidData is true
        /// when the last checked flow value was unparseable text.
        /// </summary>
        private bool IsError = false; private bool IsInvalidData = false;
        public Dictionary<string, string> _LinearizationDictionary { get; set; }
        public string[] _ErrorItems { get; set; }
        public string[] _CorrectionItems { get; set; }
        public string[] _LinearizationItems { get; set; }
        public string[] _FlowRatePoints { get; set; }
        /// <summary>
        /// Both are reset at the start of each Execute. CheckErrorStatus may then set them and they
        /// stay set for the rest of that pass, so later points see what earlier ones found.
        /// </summary>
        private bool IsEndofSequence = false; private bool IsZeroExist = false;
        /// <summary>
        /// Holds the zero-valued flow points queued by ResetFlowPoints. It is recreated per Execute
        /// and cleared after the zero-sequence write.
        /// </summary>
        private ItemValueCollection _ResetFlowPoints = null;
        /// <summary>
        /// Set by SetErrorItems when any error percentage is outside -20 to 20. The write paths
        /// read it afterwards to show the range message.
        /// </summary>
        private bool IsErrorOutofRange = false;

        public GasLinearizationGridWriteHotItemsOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
            // Builds the three name tables. _FlowRatePoints has eleven entries, with Zero at index
            // 0, so index n is the point named for n. For example, index 2 is
            // PointLinearizationFlowRateTwo, and ResetFlowPoints relies on this.
            _ErrorItems = new string[] { "ErrorPercOne", "ErrorPercTwo", "ErrorPercThree", "ErrorPercFour", "ErrorPercFive", "ErrorPercSix", "ErrorPercSeven", "ErrorPercEight", "ErrorPercNine", "ErrorPercTen" };
            _LinearizationItems = new string[] { "PointLinearizationCorrectionOne", "PointLinearizationCorrectionTwo", "PointLinearizationCorrectionThree", "PointLinearizationCorrectionFour", "PointLinearizationCorrectionFive", "PointLinearizationCorrectionSix", "PointLinearizationCorrectionSeven", "PointLinearizationCorrectionEight", "PointLinearizationCorrectionNine", "PointLinearizationCorrectionTen" };
            _FlowRatePoints = new string[] { "PointLinearizationFlowRateZero", "PointLinearizationFlowRateOne", "PointLinearizationFlowRateTwo", "PointLinearizationFlowRateThree", "PointLinearizationFlowRateFour", "PointLinearizationFlowRateFive", "PointLinearizationFlowRateSix", "PointLinearizationFlowRateSeven", "PointLinearizationFlowRateEight", "PointLinearizationFlowRateNine", "PointLinearizationFlowRateTen" };
            _LinearizationDictionary = new Dictionary<string, string>();
            // Pairs each error percentage with the correction item at the same position. For
            // example, ErrorPercThree maps to PointLinearizationCorrectionThree.
            for (int i = 0; i < 10; i++)
            {
                _LinearizationDictionary.Add(_ErrorItems[i], _LinearizationItems[i]);
            }
        }
       
        /* Validation for the PWL Grid */
        public override bool Execute()
        {
            bool status = false;
            // Only edited (hot) items are processed; untouched grid cells are never validated or
            // written.
            ItemValueCollection items = _DeviceWidget.GetHotItems();
            ItemValueCollection deviceParameters = new ItemValueCollection();
            ItemValueCollection errorCollection = new ItemValueCollection();
            _ResetFlowPoints = new ItemValueCollection();
            IsEndofSequence = false; IsZeroExist = false;
            foreach (ItemValue deviceParameter in items)
            {
                switch (deviceParameter.Name)
                {
                    case "ErrorPercOne": case "ErrorPercTwo": case "ErrorPercThree":
                    case "ErrorPercFour": case "ErrorPercFive": case "ErrorPercSix":
                    case "ErrorPercSeven": case "ErrorPercEight": case "ErrorPercNine":
                    case "ErrorPercTen":
                                errorCollection.Add(deviceParameter);
                                break;
                    // Configuration items bypass validation and are always written.
                    case "EnableLinearization": case "EnabledPressureCompensation": case "FlowCalibrationPressure":
                                deviceParameters.Add(deviceParameter);
                                break;
                    // Each flow point is compared with its predecessor and has its own error label
                    // (BadStatusN). If this point ends the sequence, every later point is queued
                    // as zero. For example, a 0 at point One queues points Two to Ten.
                    case "PointLinearizationFlowRateOne":
                        IsError = CheckErrorStatus(deviceParameter, "PointLinearizationFlowRateZero", "BadStatus1"); 
                                if (!IsError)
                                    deviceParameters.Add(deviceParameter);
                        if(IsEndofSequence)
                              ResetFlowPoints(new int[] { 2, 3, 4, 5, 6, 7, 8, 9, 10 });
                                break;
                    case "PointLinearizationFlowRateTwo":
                              IsError = CheckErrorStatus(deviceParameter, "PointLinearizationFlowRateOne", "BadStatus2");
                                if (!IsError)
                                    deviceParameters.Add(deviceParameter);
                        if (IsEndofSequence)
                              ResetFlowPoints(new int[] { 3, 4, 5, 6, 7, 8, 9, 10 });
                                break;
                    case "PointLinearizationFlowRateThree":
                              IsError = CheckErrorStatus(deviceParameter, "PointLinearizationFlowRateTwo", "BadStatus3");
                                if (!IsError)
                                    deviceParameters.Add(deviceParameter);
                        if (IsEndofSequence)
                              ResetFlowPoints(new int[] { 4, 5, 6, 7, 8, 9, 10 });
                                break;
                    case "PointLinearizationFlowRateFour":
                              IsError = CheckErrorStatus(deviceParameter, "PointLinearizationFlowRateThree", "BadStatus4");
                                if (!IsError)
                                    deviceParameters.Add(deviceParameter);
                        if (IsEndofSequence)
                              ResetFlowPoints(new int[] { 5, 6, 7, 8, 9, 10 });
                                break;
                    case "PointLinearizationFlowRateFive":
                              IsError = CheckErrorStatus(deviceParameter, "PointLinearizationFlowRateFour", "BadStatus5");
                                if (!IsError)
                                    deviceParameters.Add(deviceParameter);
                        if (IsEndofSequence)
                              ResetFlowPoints(new int[] { 6, 7, 8, 9, 10 });
                                break;
                    case "PointLinearizationFlowRateSix":
                              IsError = CheckErrorStatus(deviceParameter, "PointLinearizationFlowRateFive", "BadStatus6");
                                if (!IsError)
                                    deviceParameters.Add(deviceParameter);
                        if (IsEndofSequence)
                              ResetFlowPoints(new int[] { 7, 8, 9, 10 });
                                break;
                    case "PointLinearizationFlowRateSeven":
                              IsError = CheckErrorStatus(deviceParameter, "PointLinearizationFlowRateSix", "BadStatus7");
                                if (!IsError)
                                    deviceParameters.Add(deviceParameter);
                        if (IsEndofSequence)
                              ResetFlowPoints(new int[] { 8, 9, 10 });
                                break;
                    case "PointLinearizationFlowRateEight":
                              IsError = CheckErrorStatus(deviceParameter, "PointLinearizationFlowRateSeven", "BadStatus8");
                                if (!IsError)
                                    deviceParameters.Add(deviceParameter);
                        if (IsEndofSequence)
                              ResetFlowPoints(new int[] { 9, 10 });
                                break;
                    case "PointLinearizationFlowRateNine":
                              IsError = CheckErrorStatus(deviceParameter, "PointLinearizationFlowRateEight", "BadStatus9");
                                if (!IsError)
                                    deviceParameters.Add(deviceParameter);
                        if (IsEndofSequence)
                              ResetFlowPoints(new int[] { 10 });
                                break;
                    case "PointLinearizationFlowRateTen":
                              IsError = CheckErrorStatus(deviceParameter, "PointLinearizationFlowRateNine", "BadStatus10");
                                if (!IsError)
                                    deviceParameters.Add(deviceParameter);
                                break;
                }
            }
            // IsError now holds the result of the last flow point processed, not a combination of
            // all of them. With no flow points it keeps whatever value it had before.
            if (items != null && items.Count > 0)
            {
                // When validation failed with nothing to write, the user sees GreaterValueError
                // and the method returns without writing.
                if (IsError && !IsEndofSequence)
                {
                    if (deviceParameters.Count > 0 || errorCollection.Count > 0 || IsInvalidData)
                        WriteCollectedDeviceItems(deviceParameters,errorCollection);
                    else
                    {
                        ProlinkMessageBox.Show(Device.Context.ResourceProvider.GetString("GreaterValueError"), "",
                        MessageBoxButtons.Ok, MessageBoxImage.Error);
                        return false;
                    }
                }
                else if (IsEndofSequence)
                {
                    if (deviceParameters.Count > 0)
                    {
                        WriteCollectedFlowPointsWhenZero(deviceParameters, _ResetFlowPoints, errorCollection);
                        _ResetFlowPoints.Clear();
                    }

                }
                else if (deviceParameters.Count > 0 || errorCollection.Count > 0)
                    WriteCollectedDeviceItems(deviceParameters,errorCollection);
            }
            return status;
        }

        /// <summary>
        /// Compares one flow-rate value with the widget's current value for the previous point. For
        /// example, previous 10 and new 15 passes, previous 10 and new 8 fails, and new 0 on a
        /// device that supports zeros ends the sequence. Text that fails the pattern and parses to
        /// 0 sets IsInvalidData and returns false.
        /// </summary>
        public bool CheckErrorStatus(ItemValue deviceParameter, string previousValue, string errorStatus)
        {
            // Clears this point's error label first, so a value that now passes loses an earlier
            // error mark.
            HideOrShowControl(errorStatus, false);
            double.TryParse(Convert.ToString(_DeviceWidget.GetItem(previousValue).Value), out double previouseValue);
            double.TryParse(Convert.ToString(deviceParameter.Value), out double latestValue);
            bool isZeroSupport = false;
            // A zero on any earlier point other than the fixed Zero point is remembered for the
            // rest of the pass. While zeros are supported and the sequence has not ended, that
            // memory makes later points fail.
            if (previouseValue == 0 && previousValue != "PointLinearizationFlowRateZero")
                IsZeroExist = true;
            isZeroSupport = GetSoftwareRevision();
            // The pattern accepts one to ten digits, an optional one-to-three-digit decimal part,
            // and an optional trailing %. For example, "12.5%" passes, and "abc" fails and parses
            // to 0, which makes it invalid. "-3" fails the pattern but parses to -3, so it is not
            // marked invalid.
            IsInvalidData = !Regex.IsMatch(Convert.ToString(deviceParameter.Value), @"^[0-9]\d{0,9}(\.\d{1,3})?%?$") && latestValue == 0;
            IsError = IsInvalidData ? false : true;
            if (!IsInvalidData)
            {
                if (latestValue == 0 && isZeroSupport)
                {
                    IsError = false;
                    IsEndofSequence = true;
                }
                else if (previouseValue >= latestValue || (IsZeroExist && isZeroSupport && !IsEndofSequence))
                {
                    HideOrShowControl(errorStatus, true);
                    IsError = true;
                }
                else
                {
                    IsError = false;
                }
            }
            return IsError;
        }

        /// <summary>
        /// Turns indexes into zero-valued items for the matching flow points. The items go into
        /// _ResetFlowPoints, skipping names already queued by an earlier point, and only points the
        /// widget has are added. Any exception is logged, and the points queued so far are kept.
        /// </summary>
        private void ResetFlowPoints(int[] itemsArray)
        {
            try
            {
                foreach (int index in itemsArray)
                {
                    string item = _FlowRatePoints[index];
                    DataItem flowrateItem = _DeviceWidget.GetItem(item);
                    if (flowrateItem != null)
                    {
                        ItemValue deviceParameter = new ItemValue();
                        deviceParameter.Name = flowrateItem.Name;
                        deviceParameter.Value = 0;
                        if (_ResetFlowPoints != null && !_ResetFlowPoints.Contains(deviceParameter.Name))
                            _ResetFlowPoints.Add(deviceParameter);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("GasLinearizationGridWriteHotItemsOperation: ResetFlowPoints(): Failed to add reset flow points " + ex);
            }
        }
        /* Check Software Version Supports Zero as flow rate points or not  */
        private bool GetSoftwareRevision()
        {
            // Decides whether this device accepts zero as a flow-rate point. The threshold depends
            // on the type code and on whether the connection type contains "simulation" or
            // "offline". For example, type 72 offline passes at revision 30, but online needs 267
            // or later. Types 74, 76, 78 and 82 always pass, and unlisted types never do.
            if (Device.Identity.DeviceTypeCode == 70 && (Device.Identity.ConnectionType.Contains("simulation") || Device.Identity.ConnectionType.Contains("offline")) && Device.Identity.SoftwareRevision >= 40)
                return true;
            else if (Device.Identity.DeviceTypeCode == 70 && !((Device.Identity.ConnectionType.Contains("simulation") || Device.Identity.ConnectionType.Contains("offline"))) && Device.Identity.SoftwareRevision >= 377)
                return true;
            else if (Device.Identity.DeviceTypeCode == 74 || Device.Identity.DeviceTypeCode == 76 || Device.Identity.DeviceTypeCode == 78 || Device.Identity.DeviceTypeCode == 82)
                return true;
            else if (Device.Identity.DeviceTypeCode == 72 && (Device.Identity.ConnectionType.Contains("simulation") || Device.Identity.ConnectionType.Contains("offline")) && Device.Identity.SoftwareRevision >= 30)
                return true;
            else if (Device.Identity.DeviceTypeCode == 72 && !((Device.Identity.ConnectionType.Contains("simulation") || Device.Identity.ConnectionType.Contains("offline"))) && Device.Identity.SoftwareRevision >= 267)
                return true;
            else if (Device.Identity.DeviceTypeCode == 73 && (Device.Identity.ConnectionType.Contains("simulation") || Device.Identity.ConnectionType.Contains("offline")) && Device.Identity.SoftwareRevision >= 20)
                return true;
            else if (Device.Identity.DeviceTypeCode == 73 && !((Device.Identity.ConnectionType.Contains("simulation") || Device.Identity.ConnectionType.Contains("offline"))) && Device.Identity.SoftwareRevision >= 175)
                return true;
            else if (Device.Identity.DeviceTypeCode == 71 && (Device.Identity.ConnectionType.Contains("simulation") || Device.Identity.ConnectionType.Contains("offline")) && Device.Identity.SoftwareRevision >= 20)
                return true;
            else if (Device.Identity.DeviceTypeCode == 71 &&  !((Device.Identity.ConnectionType.Contains("simulation") || Device.Identity.ConnectionType.Contains("offline"))) && Device.Identity.SoftwareRevision >= 16)
                return true;
            else if (Device.Identity.DeviceTypeCode == 79 && (Device.Identity.ConnectionType.Contains("simulation") || Device.Identity.ConnectionType.Contains("offline")) && Device.Identity.SoftwareRevision >= 10)
                return true;
            else if (Device.Identity.DeviceTypeCode == 79 && !((Device.Identity.ConnectionType.Contains("simulation") || Device.Identity.ConnectionType.Contains("offline"))) && Device.Identity.SoftwareRevision >= 00)
                return true;
            else
                return false;
        }

        //  before writing values popup will be shown to the user whether to continue or not 
        public void WriteCollectedDeviceItems(ItemValueCollection itemsCollection, ItemValueCollection errorCollection)
        {
            // After the user confirms, configuration and flow values are written in one batch and
            // their hot flags are cleared from the results. The error percentages are processed
            // next, even if the batch write failed. A bad status from either step shows the
            // rejection message with the current time and returns early.
            ItemResultCollection writeResults = null;
            DiagnosticInfoCollection diagResults = null;
            if (ProlinkMessageBox.Show(ResourceProvider.GetString("PropertyGridMessageBox"),
            ResourceProvider.GetString("ProLinkIII"),
            MessageBoxButtons.OkCancel,
            MessageBoxImage.Warning) == MessageBoxResults.Ok)
            {
                if (itemsCollection != null && itemsCollection.Count > 0)
                {
                    StatusCode statusCode = Device.Write(new OperationContext(), itemsCollection, out writeResults, out diagResults);
                    _DeviceWidget.ClearHotItems(writeResults);
                    bool isError = SetErrorItems(errorCollection);
                    if (!StatusCode.IsGood(statusCode) || isError)  // Status Code checking
                    {
                        ProlinkMessageBox.Show(Device.Context.ResourceProvider.GetString("TransmitterRejectedValue") + " \n " + DateTime.Now.ToString(), Device.Context.ResourceProvider.GetString("ProLinkIII"),
                         MessageBoxButtons.Ok, MessageBoxImage.Error);
                        return;
                    }
                }
                else
                {
                    bool isError = SetErrorItems(errorCollection);
                    if (isError)
                    {
                        ProlinkMessageBox.Show(Device.Context.ResourceProvider.GetString("TransmitterRejectedValue") + " \n " + DateTime.Now.ToString(), Device.Context.ResourceProvider.GetString("ProLinkIII"),
                         MessageBoxButtons.Ok, MessageBoxImage.Error);
                        return;
                    }
                }

                // Reached only when nothing was rejected. Percentages outside ±20 were skipped,
                // not written, and this message reports them.
                if(IsErrorOutofRange)
                {
                    ProlinkMessageBox.Show(String.Format(ResourceProvider.GetString("ProlinkTransmitterrejectedValue"), DateTime.Now, ResourceProvider.GetString("ErrorPerRange")), ResourceProvider.GetString("ProLinkIII"),
                    MessageBoxButtons.Ok, MessageBoxImage.Error);
                }

            }
        }
        //  before writing values popup will be shown to the user whether to continue or not 
        private void WriteCollectedFlowPointsWhenZero(ItemValueCollection itemsCollection, ItemValueCollection resetPoints, ItemValueCollection errorCollection)
        {
            ItemResultCollection writeResults = null;
            DiagnosticInfoCollection diagResults = null;
            if (ProlinkMessageBox.Show(ResourceProvider.GetString("PropertyGridMessageBox"),
            ResourceProvider.GetString("ProLinkIII"),
            MessageBoxButtons.OkCancel,
            MessageBoxImage.Warning) == MessageBoxResults.Ok)
            {
                // A second confirmation is needed because this path also overwrites the later flow
                // points with zero.
                if (ProlinkMessageBox.Show(ResourceProvider.GetString("PWLResetWarningMessage"), ResourceProvider.GetString("ProLinkIII"),
               MessageBoxButtons.OkCancel,
               MessageBoxImage.Warning) == MessageBoxResults.Ok)
                {
                    if (itemsCollection != null && itemsCollection.Count > 0)
                    {
                        StatusCode statusCode = Device.Write(new OperationContext(), itemsCollection, out writeResults, out diagResults);
                        _DeviceWidget.ClearHotItems(writeResults);
                        // The reset points are written only if the main write succeeded. In that
                        // case statusCode now holds the status of the reset write.
                        if (StatusCode.IsGood(statusCode))
                        {
                            // Reset Flow Points
                            if (resetPoints.Count > 0)
                            {
                                statusCode = Device.Write(new OperationContext(), resetPoints, out writeResults, out diagResults);
                            }
                        }
                        bool isError = SetErrorItems(errorCollection);
                        if (!StatusCode.IsGood(statusCode) || isError)  // Status Code checking
                        {
                            ProlinkMessageBox.Show(Device.Context.ResourceProvider.GetString("TransmitterRejectedValue") + " \n " + DateTime.Now.ToString(), Device.Context.ResourceProvider.GetString("ProLinkIII"),
                             MessageBoxButtons.Ok, MessageBoxImage.Error);
                            return;
                        }
                    }
                    else
                    {
                        bool isError = SetErrorItems(errorCollection);
                        if (isError)
                        {
                            ProlinkMessageBox.Show(Device.Context.ResourceProvider.GetString("TransmitterRejectedValue") + " \n " + DateTime.Now.ToString(), Device.Context.ResourceProvider.GetString("ProLinkIII"),
                             MessageBoxButtons.Ok, MessageBoxImage.Error);
                            return;
                        }
                    }

                    if (IsErrorOutofRange)
                    {
                        ProlinkMessageBox.Show(String.Format(ResourceProvider.GetString("ProlinkTransmitterrejectedValue"), DateTime.Now, ResourceProvider.GetString("ErrorPerRange")), ResourceProvider.GetString("ProLinkIII"),
                        MessageBoxButtons.Ok, MessageBoxImage.Error);
                    }
                }
            }
        }
        /// <summary>
        /// Writes a correction for each edited error percentage and returns true if any value was
        /// invalid or any write failed. For example, 5 is written as -0.05 to the paired correction
        /// item. "-5" fails the pattern but parses to -5, so it is written as 0.05. Values outside
        /// -20 to 20, such as 25, are skipped and set IsErrorOutofRange.
        /// </summary>
        public bool SetErrorItems(ItemValueCollection errorItems)
        {
            bool isError = false;
            // Reset on every call, so the range message only reflects the current set of items.
            IsErrorOutofRange = false;
            foreach (var item in errorItems)
            {
                DataItem errorItem = _DeviceWidget.GetItem(item.Name);
                if (errorItem != null)
                {
                    float.TryParse(Convert.ToString(errorItem.Value), out float result);
                    if (!Regex.IsMatch(Convert.ToString(errorItem.Value), @"^[0-9]\d{0,9}(\.\d{1,3})?%?$") && result == 0)
                      isError = true;
                    else if(result <= 20 && result >= -20)
                    {
                        if (!(errorItem.Value == null))
                        {
                            if (_LinearizationDictionary.ContainsKey(errorItem.Name))
                            {
                                // The correction item is looked up by the hot item's name. The
                                // check on the line above tested the widget item's name.
                                string correctionItem = _LinearizationDictionary[item.Name];
                                float correctionValue = result * Convert.ToSingle(-0.01);
                                StatusCode status = Device.Write(correctionItem, correctionValue);
                                if (StatusCode.IsError(status))
                                    isError = true;
                                else
                                {
                                    // After a successful write, the cell is set back to its own
                                    // text and its hot flag is cleared, so it is not sent again in
                                    // the next pass.
                                    _DeviceWidget.SetValue(errorItem.Name, errorItem.Text);
                                    _DeviceWidget.ClearHotItem(errorItem.Name);
                                }
                            }
                        }
                    }
                    else
                    {
                        IsErrorOutofRange = true;
                    }
                }
            }
            return isError;
        }
        /// <summary>
        /// Sets the Visible property of a named control, such as a BadStatusN error label. It does
        /// nothing when the widget or the control is missing.
        /// </summary>
        public void HideOrShowControl(string name, bool status)
        {
            if (_DeviceWidget != null)
            {
                var control = _DeviceWidget.GetControl(name);
                if (control != null)
                {
                    control.Visible = status;
                }
            }
        }
    }
}
