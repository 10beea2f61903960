/*
 * Checks whether any meter alert is active before letting the caller continue. Execute reads the
 * current value of every item in the device's "FieldBaselineAlertCheck" group and collects the
 * label of each one whose value converts to true. It then checks two widget items: the drive gain
 * overrange alert and the mass flow rate. If anything is active it shows one warning that lists
 * the entries with the current time and returns false; it returns true only when nothing is
 * active. A missing group also yields false, with no message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;

using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Alert verification operation.
    /// </summary>
    public class AlertVerificationOperation : WriteHotItemsOperation
    {

  /// <summary>
        /// Constructor method for AlertVerificationOperation
        /// </summary>
        /// <param name="DeviceDataConfiguration">IDeviceWidget</param>
        public AlertVerificationOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }


        #region IOperation Implementation
        /// <summary>
        /// Execute the operation.
        /// </summary>
        /// <returns>true if operation succeed, false otherwise</returns>
        public override bool Execute()
        {
            Group fbAlertGroup = Device.GetGroup("FieldBaselineAlertCheck");
            if (fbAlertGroup == null)
            {
                return false;
            }
            // Each group member is copied into a new Item by name only, so the read fetches fresh
            // values for exactly those names.
            ItemCollection ic = new ItemCollection();
            ItemValueResultCollection _ertc;
            DiagnosticInfoCollection ditc;

            foreach (var i in fbAlertGroup.ItemList)
            {
                Item itm = new Item(i.Name);
                ic.Add(itm);
            }
            Device.Read(new OperationContext(), ic, out _ertc, out ditc);
            DataItem alert;
            // sostates starts true and turns false at the first active group alert; alertstate
            // records either widget check. Both feed the test that decides whether to warn.
            bool alertstate = false;
            bool sostates = true;
            StringBuilder StartAbortList = new StringBuilder();
            #region Testing Alert States High and Low Severity
            // Convert.ToBoolean treats a null value as false and any nonzero number as true; a
            // value it cannot convert throws.
            IEnumerable<ItemValueResult> hsAlerts =
                from x in _ertc
                where Convert.ToBoolean(x.Value)
                select x;
            foreach (var alertDasc in hsAlerts)
            {
                sostates = false;
                // Each active alert's result name is looked up for its label tag, and the label is
                // added on its own line indented by four spaces.
                NDDADataItemDefinition ada = Device.NDDADeviceConfiguration.GetDataItemTag(alertDasc.Name);
                StartAbortList.Append("    ");
                StartAbortList.Append(ResourceProvider.GetString(ada.Label));
                StartAbortList.Append("\r\n");
            }
            #endregion

            #region Testing Seeing Alert State 102
            alert = _DeviceWidget.GetItem("5_DriveGainOverrange");
            if (alert != null)
            {
                if (Convert.ToBoolean(alert.Value))
                {
                    StartAbortList.Append("\r\n");
                    StartAbortList.Append("    ");
                    StartAbortList.Append(ResourceProvider.GetString("A102Saturated"));
                    alertstate = true;
                }
            }
            #endregion

            #region Testing Flow Rate is not equal zero
            alert = _DeviceWidget.GetItem("MassFlowRate");
            // The test compares text, not numbers, so a value whose ToString gives "0.0" is
            // treated as nonzero and adds the message.
            if ((alert != null) && (alert.Value.ToString() != "0"))
            {
                StartAbortList.Append("\r\n");
                StartAbortList.Append("    ");
                StartAbortList.Append(ResourceProvider.GetString("MassFlowRateNonZero"));
                alertstate = true;
            }
            #endregion

            // Example: no group alerts, drive gain off, flow "0" gives sostates true and
            // alertstate false, so this is skipped and true is returned.
            if (!sostates || alertstate)
            {
                ProlinkMessageBox.Show(ResourceProvider.GetString("FollowingAlertsToClear") + "\n" +
                            StartAbortList.ToString() + "\n \n " +
                            DateTime.Now.ToString(), "ProLinkIII", MessageBoxButtons.Ok, MessageBoxImage.Warning);
                return false;
            }

            return true;
        }
        #endregion
    }
}
