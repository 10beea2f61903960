/*
 * Manages a ten-point gas linearization table in a widget. Before the first read, InitializeItems
 * builds the parallel name arrays and lookup maps, zeroes the point-zero items, and reads the ten
 * PointLinearizationCorrection values to fill the matching ErrorPerc fields. Each ErrorPerc value
 * is the correction times -100. Later device changes to any correction item re-read the same
 * collection through SetErrorItems, which skips error fields that are hot. Mass flow unit changes
 * relabel the UserDefinedFlowRate text. A user edit to a flow rate point that matches the device
 * value hides that point's BadStatus control, and cancelling runs a close operation when hot items
 * exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ProLink.Core.Client;
using ProLink.Core;
using System.Windows;
using ProLink.Controls;

namespace ProLink.DeviceUI
{
    public class GasLinearizationMediator : WidgetMediatorBase, IWidgetMediator
    {
        /// <summary>
        /// Set at the end of the first InitializeItems call. Without it, each call would append
        /// another ten items to CorrectionItemsCollection and repeat the device read.
        /// </summary>
        private bool _IsInitialized;
        /// <summary>
        /// Out targets for the read in SetErrorItems, replaced on each call. InitializeItems uses
        /// local variables of the same names instead.
        /// </summary>
        private ItemValueResultCollection correctionItemResults;
        private DiagnosticInfoCollection diagnosticResults;

        /// <summary>
        /// Maps each ErrorPerc name to the PointLinearizationCorrection name with the same index;
        /// built in InitializeItems.
        /// </summary>
        public Dictionary<string, string> _LinearizationDictionary { get; set; }

        /// <summary>
        /// Maps each flow rate point item to the BadStatus control with the same index. It stays
        /// null until InitializeItems runs, which is why UserValueChanged checks for null.
        /// </summary>
        public Dictionary<string, string> _FlowRateDictionary { get; set; }

        /// <summary>
        /// _ErrorItems, _LinearizationItems, _FlowRateItems and _ImageStatus are parallel ten-entry
        /// arrays, where index i of each refers to the same point.
        /// </summary>
        public string[] _ErrorItems { get; set; }

        public string[] _CorrectionItems { get; set; }

        public string[] _LinearizationItems { get; set; }

        public string[] _ImageStatus { get; set; }

        public string[] _FlowRateItems { get; set; }

        public string[] _FixedItems { get; set; }

        /// <summary>
        /// Filled once in InitializeItems with the ten correction items and reused by every
        /// SetErrorItems read.
        /// </summary>
        readonly ItemCollection CorrectionItemsCollection = new ItemCollection();

        public GasLinearizationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }

        /// <summary>
        /// Setup runs here so the arrays, maps and CorrectionItemsCollection exist before the
        /// widget's read completes.
        /// </summary>
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
            InitializeItems();
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            // Sleep for a while to have the change reflected in the device
            //  Needed for insync UI
            System.Threading.Thread.Sleep(50);

            // Handle mass flow unit code changed
            if (eventArgs.Item.Name == "StdOrSpclMassFlowRateUnitCode" || eventArgs.Item.Name == "SpecialMassFlowUnit_Str8")
            {
                // A unit change rebuilds the label from the print unit of MassFlowRate, not from
                // the changed item's own value.
                if (this.Device != null)
                {
                    var str_unit = this.Device.GetPrintItemUnit("MassFlowRate");
                    SetLabel(str_unit);

                }
            }
            else if (eventArgs.Item.Name.Contains("PointLinearizationCorrection"))
            {
                // Update Error fields
                SetErrorItems();
            }

        }

        public override void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs)
        {
            base.BeforeWriteItems(source, eventArgs);

        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
        }

        /// <summary>
        /// Compares the user's value with a fresh device read of the same item. An exact double
        /// match, such as 12.5 entered against 12.5 stored, hides the point's BadStatus control. A
        /// differing value leaves the control as it is.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            // Flag Linearization Flow Rate changes
            if (_FlowRateDictionary != null && _FlowRateDictionary.ContainsKey(eventArgs.Item.Name))
            {
                var deviceValue = Device.ReadValue<double>(eventArgs.Item.Name);
                if (Convert.ToDouble(eventArgs.Item.Value) == deviceValue)
                {
                    HideOrShowControl(_FlowRateDictionary[eventArgs.Item.Name], false);
                }
            }
        }

        /// <summary>
        /// Re-reads every correction item and rewrites the error fields, except those in the hot
        /// set, so a value being edited is not overwritten. A bad read status leaves all error
        /// fields unchanged.
        /// </summary>
        private void SetErrorItems()
        {
            // Get any hot items currently
            ItemValueCollection hots = _DeviceWidget.GetHotItems();

            correctionItemResults = new ItemValueResultCollection();
            diagnosticResults = new DiagnosticInfoCollection();

            var result = Device.Read(new OperationContext(), CorrectionItemsCollection, out correctionItemResults, out diagnosticResults);

            if (StatusCode.IsGood(result))
            {
                // count advances only for corrections present in the result, so the nth returned
                // correction fills the nth error field. When all ten are present, index i maps to
                // index i.
                var count = 0;
                foreach (string correctionItem in _LinearizationItems)
                {
                    if (correctionItemResults.Contains(correctionItem))
                    {
                        var value = Convert.ToDouble(correctionItemResults[correctionItem].Value);
                        // A correction of 0.015 shows as an error of 0.015 × 100 × -1 = -1.5.
                        value = value * 100.0 * -1;
                        if (!hots.Contains(_ErrorItems[count]))
                        {
                            _DeviceWidget.SetValue(_ErrorItems[count], value);
                        }
                        count++;
                    }
                }
            }
        }

        /// <summary>
        /// Public, but guarded by _IsInitialized, so only the first call does any work.
        /// </summary>
        public void InitializeItems()
        {
            if (!_IsInitialized)
            {
                _CorrectionItems = new string[] { "CorrectionOne", "CorrectionTwo", "CorrectionThree", "CorrectionFour", "CorrectionFive", "CorrectionSix", "CorrectionSeven", "CorrectionEight", "CorrectionNine", "CorrectionTen" };
                _ErrorItems = new string[] { "ErrorPercOne", "ErrorPercTwo", "ErrorPercThree", "ErrorPercFour", "ErrorPercFive", "ErrorPercSix", "ErrorPercSeven", "ErrorPercEight", "ErrorPercNine", "ErrorPercTen" };
                _LinearizationItems = new string[] { "PointLinearizationCorrectionOne", "PointLinearizationCorrectionTwo", "PointLinearizationCorrectionThree", "PointLinearizationCorrectionFour", "PointLinearizationCorrectionFive", "PointLinearizationCorrectionSix", "PointLinearizationCorrectionSeven", "PointLinearizationCorrectionEight", "PointLinearizationCorrectionNine", "PointLinearizationCorrectionTen" };
                _ImageStatus = new string[] { "BadStatus1", "BadStatus2", "BadStatus3", "BadStatus4", "BadStatus5", "BadStatus6", "BadStatus7", "BadStatus8", "BadStatus9", "BadStatus10" };
                _FlowRateItems = new string[] { "PointLinearizationFlowRateOne", "PointLinearizationFlowRateTwo", "PointLinearizationFlowRateThree", "PointLinearizationFlowRateFour", "PointLinearizationFlowRateFive", "PointLinearizationFlowRateSix", "PointLinearizationFlowRateSeven", "PointLinearizationFlowRateEight", "PointLinearizationFlowRateNine", "PointLinearizationFlowRateTen" };
                _FixedItems = new string[] { "PointLinearizationFlowRateZero", "ErrorPercZero", "CorrectionZero" };

                _LinearizationDictionary = new Dictionary<string, string>();
                _FlowRateDictionary = new Dictionary<string, string>();

                for (int i = 0; i < 10; i++)
                {
                    _FlowRateDictionary.Add(_FlowRateItems[i], _ImageStatus[i]);
                }

                for (int i = 0; i < 10; i++)
                {
                    _LinearizationDictionary.Add(_ErrorItems[i], _LinearizationItems[i]);
                }

                // The three point-zero items are always set to 0 and are never read from the
                // device.
                for (int i = 0; i < _FixedItems.Length; i++)
                {
                    _DeviceWidget.SetValue(_FixedItems[i], 0);
                }


                var correctionItemResults = new ItemValueResultCollection();
                var diagnosticResults = new DiagnosticInfoCollection();
                // These locals shadow the fields. The read below uses the local collection, while
                // the loop also fills the field collection for later SetErrorItems calls.
                var CorrectionItemsCollection = new ItemCollection();

                // Get Correction Item values on load
                foreach (string item in _LinearizationItems)
                {
                    CorrectionItemsCollection.Add(new Item(item));
                    this.CorrectionItemsCollection.Add(new Item(item));
                }

                var result = Device.Read(new OperationContext(), CorrectionItemsCollection, out correctionItemResults, out diagnosticResults);

                if (StatusCode.IsGood(result))
                {
                    var count = 0;
                    foreach (string correctionItem in _LinearizationItems)
                    {
                        if (correctionItemResults.Contains(correctionItem))
                        {
                            var value = Convert.ToDouble(correctionItemResults[correctionItem].Value);
                            value = value * 100.0 * -1;
                            // Unlike SetErrorItems, this loop writes every error field without
                            // checking for hot items.
                            _DeviceWidget.SetValue(_ErrorItems[count], value);
                            count++;
                        }
                    }
                }
                else
                {
                    // On a bad read status, all ten error fields are shown as 0 instead.
                    foreach (string item in _ErrorItems)
                    {
                        _DeviceWidget.SetValue(item, 0);
                    }
                }
                // Set even when the read failed, so a failed first read is not retried by later
                // BeforeReadItems calls.
                _IsInitialized = true;
            }
        }


        /// <summary>
        /// Wraps the localized unit text in parentheses, so a resource string "kg/s" becomes
        /// "(kg/s)". Nothing happens if the control is missing or is not a ProLinkStaticTextBlock.
        /// </summary>
        private void SetLabel(string unitValue)
        {
            var control = _DeviceWidget.GetControl("UserDefinedFlowRate");
            if (control != null)
            {
                ProLinkStaticTextBlock block = control as ProLinkStaticTextBlock;
                if (block != null)
                {
                    // Set the label value based on the unit
                    block.SetLabelText("(" + this.Device.Context.ResourceProvider.GetString(unitValue) + ")");
                }
            }
        }

        /// <summary>
        /// Returns quietly if the widget or the control is missing. A status of true shows the
        /// control and false hides it.
        /// </summary>
        public void HideOrShowControl(string name, bool status)
        {
            if (_DeviceWidget == null) return;

            var control = _DeviceWidget.GetControl(name);
            if (control != null)
            {
                control.Visible = status;
            }
        }

        /// <summary>
        /// Every cancel marks PWLWidgetClose.ISSuccessfull as false. GasLinearizationCloseOperation
        /// runs only when the widget reports hot items.
        /// </summary>
        public override void OnCancel()
        {
            base.OnCancel();
            ItemValueCollection hots = _DeviceWidget.GetHotItems();
            Device.PWLWidgetClose.ISSuccessfull = false;

            if (hots.Count != 0)
            {
                _DeviceWidget.ExecuteOperation("GasLinearizationCloseOperation");
            }

        }

    }
}
