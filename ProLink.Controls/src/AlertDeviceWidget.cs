/*
 * Maintains the device's alert groups from subscription updates and hands sorted copies of them to
 * the single-channel and multi-channel alert widgets. Initialize must run first. It uses the
 * device type code to choose which groups exist and which severity value maps to which group, and
 * it builds one Alert for each definition under the AlertFailedWidget configuration group. Each
 * OnSubscribe call then reads every alert's active, acknowledge and severity items and moves the
 * alert into the group its severity maps to, or out of all groups. It also updates the device's
 * active-alert flag and failed-alert count, then passes SortAlerts output to the widgets.
 * UpdateGen5AlertValues sorts a collection supplied by the caller for the multi-channel widget
 * only, and AcknowledgeAlerts writes a bitmask back to the device.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;

namespace ProLink.Controls
{
    /// <summary>
    /// Device widget for managing alerts.
    /// </summary>
    public class AlertDeviceWidget : DeviceWidget
    {
        #region Fields
        /// <summary>
        /// Assigned from outside through the AlertWidget property and may stay null, so every use
        /// in this class is null-checked.
        /// </summary>
        AlertWidget _AlertWidget;
        MCAlertWidget _MCAlertWidget;
        /// <summary>
        /// Groups keyed by GroupName; OnSubscribe indexes it with the values of _SeverityGroupDic,
        /// so every group name in that map must already be in this collection, which Initialize
        /// ensures by building both from matching name lists.
        /// </summary>
        public AlertGroupCollection _AlertGroupCollection = new AlertGroupCollection();
        public AlertGroup _SortedAlertGroupCollection = new AlertGroup();
        /// <summary>
        /// Keyed by each definition's ActiveItemName and filled together with _AlertDefinitionDic,
        /// so OnSubscribe can look up the Alert for every key of that dictionary without a
        /// missing-key exception.
        /// </summary>
        public Dictionary<string, Alert> _AlertDictionary = new Dictionary<string, Alert>();
        public Dictionary<string, AlertDefinition> _AlertDefinitionDic = new Dictionary<string, AlertDefinition>();
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Maps a severity value read from the device to a group name; a severity with no key here
        /// puts the alert in no group, and the map stays null until Initialize runs.
        /// </summary>
        public Dictionary<Int32, string> _SeverityGroupDic;
        private Dictionary<string, string> _ItemToGroupDic = new Dictionary<string, string>();
        private bool isDisposed;

        // gen5 alert handling - overload for gen3 and gen5 handling
        private String[] Gen5AlertConditionSeverity = new string[] { "Register5597_Ignore_Register5587Bit11",
                                                                "Register5597_Ignore_Register5587Bit12",
                                                                "Register5598_Ignore_Register5588Bit14",
                                                                "Register5598_Ignore_Register5588Bit15",
                                                                "Register5599_Ignore_Register5589Bit0",
                                                                "Register5599_Ignore_Register5589Bit2",
                                                                "Register5599_Ignore_Register5589Bit10",
                                                                "Register5599_Ignore_Register5589Bit12",
                                                                "Register5599_Ignore_Register5589Bit14",
                                                                "Register5600_Ignore_Register5590Bit0",
                                                                };
        #endregion
        /// <summary>
        /// Creates and initializes an instance of the
        /// <see cref="AlertDeviceWidget"/> class.
        /// </summary>
        /// <param name="context">
        /// Device context associated with the widget.
        /// </param>
        public AlertDeviceWidget(IDeviceContext context)
            : base(context)
        {
        }

        /// <summary>
        /// AlertGroupCollection
        /// </summary>
        public AlertGroupCollection AlertGroup
        {
            get
            {
                return _AlertGroupCollection;
            }
            set
            {
                _AlertGroupCollection = value;
            }
        }

        public AlertGroup SortedAlertGroup
        {
            get
            {
                return _SortedAlertGroupCollection;
            }
            set
            {
                _SortedAlertGroupCollection = value;
            }
        }

        /// <summary>
        /// Single-channel widget; OnSubscribe refreshes it for every connection type.
        /// </summary>
        public AlertWidget AlertWidget
        {
            get
            {
                return _AlertWidget;
            }
            set
            {
                _AlertWidget = value;
            }
        }

        /// <summary>
        /// Multi-channel widget; OnSubscribe refreshes it only when the connection type is not the
        /// simulation string, while UpdateGen5AlertValues always refreshes it.
        /// </summary>
        public MCAlertWidget MCAlertWidget
        {
            get
            {
                return _MCAlertWidget;
            }
            set
            {
                _MCAlertWidget = value;
            }
        }
        #region Public methods

        /// <summary>
        /// Initializes the <see cref="AlertDeviceWidget"/>.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Default group set for device types outside the list below, replaced by five groups
            // for the listed codes.
            String[] GroupList = { "AlertFailedWidget", "AlertMaintenanceWidget", "AlertAdvisoryWidget" };
            // For device types outside this list, severities 0, 1 and 2 map to maintenance,
            // advisory and failed, so an alert with no severity item (severity 0) lands in
            // maintenance.
            if (Device.Identity.DeviceTypeCode != 70 && Device.Identity.DeviceTypeCode != 72 && Device.Identity.DeviceTypeCode != 71 &&
				Device.Identity.DeviceTypeCode != 73 && Device.Identity.DeviceTypeCode != 74 && Device.Identity.DeviceTypeCode != 75 && Device.Identity.DeviceTypeCode != 78 &&
				Device.Identity.DeviceTypeCode != 76 && Device.Identity.DeviceTypeCode != 79 && Device.Identity.DeviceTypeCode != 82)//gen5 - value changed zengen5--invalid for SP01
            {
                _SeverityGroupDic = new Dictionary<int, string>();
                _SeverityGroupDic.Add(0, "AlertMaintenanceWidget");
                _SeverityGroupDic.Add(1, "AlertAdvisoryWidget");
                _SeverityGroupDic.Add(2, "AlertFailedWidget");
            }
            else
            {
                // For the listed type codes, severity 0 has no key, so alerts with severity 0 end
                // up in no group, and 10 is the target produced by the inversion in OnSubscribe.
                _SeverityGroupDic = new Dictionary<int, string>();
                _SeverityGroupDic.Add(10, "OtherAlertsSpecification");
                _SeverityGroupDic.Add(1, "AlertMaintenanceWidget");
                _SeverityGroupDic.Add(5, "AlertFunctionCheckWidget");
                _SeverityGroupDic.Add(3, "AlertFailedWidget");
                _SeverityGroupDic.Add(4, "AlertOutofSpecificationWidget");

                GroupList = new String[]{ "AlertFailedWidget", "AlertMaintenanceWidget",
                                "AlertFunctionCheckWidget", "AlertOutofSpecificationWidget","OtherAlertsSpecification"};
            }

            foreach (string group in GroupList)
            {
                // AlertGroupCollection is a KeyedCollection that throws on a duplicate key, so
                // this check lets Initialize run more than once without adding a group twice.
                if (!_AlertGroupCollection.Contains(group))
                {
                    AlertGroup alertGroup = new AlertGroup();
                    alertGroup.GroupName = group;
                    // The display text is looked up from resources using the group name as the
                    // key, and OnSubscribe refreshes it again before sorting.
                    alertGroup.DisplayText = ResourceProvider.GetString(alertGroup.GroupName);
                    _AlertGroupCollection.Add(alertGroup);
                }
            }

            //DynamicUI
            foreach (var item in (ReadOnlyCollection<IConfigurationElement>)Device.DeviceConfiguration.GetAlertGroup("AlertFailedWidget").Children)
            {
                if (item is AlertDefinition)
                {
                    var alert = item as AlertDefinition;
                    Alert alertItem = new Alert(alert, Context);
                    // Reads the first child of the definition without a count check, so each
                    // definition needs at least one child; if that child is not an
                    // AlertActionsDefinition, the cast yields null and the action loop is skipped.
                    alertItem.AlertActionsDefinition = ((ReadOnlyCollection<IConfigurationElement>)((AlertDefinition)alert).Children)[0] as AlertActionsDefinition;
                    if (alertItem.AlertActionsDefinition != null && ((AlertActionsDefinition)alertItem.AlertActionsDefinition).Children.Count > 0)
                    {
                        foreach (var alerAction in ((AlertActionsDefinition)alertItem.AlertActionsDefinition).Children.OfType<AlertActionDefinition>())
                        {
                            // Acknowledge buttons take their text from the Acknowledge resource
                            // key, and all other actions take it from their own Name.
                            if (alerAction.ButtonType != "" && alerAction.ButtonType == "Acknowledge")
                            {
                                alerAction.Text = this.ResourceProvider.GetString(alerAction.ButtonType);//Acknowledge
                            }
                            else
                            {
                                alerAction.Text = this.ResourceProvider.GetString(alerAction.Name);
                            }
                        }
                    }
                    // Indexer assignment, so a second definition with the same ActiveItemName
                    // replaces the first in both dictionaries instead of throwing.
                    _AlertDictionary[alert.ActiveItemName] = alertItem;
                    _AlertDefinitionDic[alert.ActiveItemName] = alert;
                }
            }

        }

        /// <summary>
        /// For each item in the specified result value items event arguments,
        /// extracts the value for the item, binds the data, and updates 
        /// the user interface.
        /// </summary>
        /// <param name="eventArgs">
        /// Event arguments containing a reference to a
        /// <see cref="ItemValueResultCollection"/> instance whose items
        /// contain the values to be updated in the user interface.
        /// </param>
        public override void OnSubscribe(SubscriptionEvent eventArgs)
        {
            // Returns before base.OnSubscribe when there is nothing to read, so the base class
            // sees no event in that case.
            if (eventArgs == null || eventArgs.ItemValueResultCollection == null)
            {
                log.Error("AlertDeviceWidget :: OnSubscribe() : eventArgs or eventArgs.ItemValueResultCollection is Null");
                return;
            }

            base.OnSubscribe(eventArgs);
            try
            {
                bool displayAlertWindow = false;
                foreach (var kv in _AlertDefinitionDic)
                {
                    var alert = kv.Value;
                    var alertItem = _AlertDictionary[kv.Key];
                    bool visibleAlert = false;
                    bool alertAcknowledged = false;
                    int severityLevel = 0;
                    bool ackMissing = false;
                    // If the acknowledge item is absent from the results, an entry is added to the
                    // caller's own collection, so the indexer reads below find it and the widgets
                    // forwarded this event later see it too.
                    if (!string.IsNullOrWhiteSpace(alert.AcknowledgeItemName) && !eventArgs.ItemValueResultCollection.Contains(alert.AcknowledgeItemName))
					{
						ItemValueResult ackAlertItem = new ItemValueResult(new ItemIdentifier(alert.AcknowledgeItemName), 2147483648u);
						eventArgs.ItemValueResultCollection.Add(ackAlertItem);
                    }
                    // A null acknowledge value is replaced with true and flagged as missing, so
                    // such an alert counts as acknowledged and the inversion below leaves it
                    // unchanged.
                    if (!string.IsNullOrWhiteSpace(alert.AcknowledgeItemName) && eventArgs.ItemValueResultCollection[alert.AcknowledgeItemName].Value == null)
                    {
                        eventArgs.ItemValueResultCollection[alert.AcknowledgeItemName].Value = true;
                        ackMissing = true;
                    }

                    if (eventArgs.ItemValueResultCollection.Contains(alert.ActiveItemName))
                    {
                        // A null active value skips the alert entirely, leaving its group
                        // membership and flags as they were after the previous update.
                        if (eventArgs.ItemValueResultCollection[alert.ActiveItemName].Value == null)
                            continue;
                        visibleAlert = Convert.ToBoolean(eventArgs.ItemValueResultCollection[alert.ActiveItemName].Value);
                        if (!string.IsNullOrWhiteSpace(alert.AcknowledgeItemName) && eventArgs.ItemValueResultCollection[alert.AcknowledgeItemName].Value != null)
                        {
                            alertAcknowledged = Convert.ToBoolean(eventArgs.ItemValueResultCollection[alert.AcknowledgeItemName].Value);
                        }
                        // gen5 acknowledge value handling
                        if (Device.Identity.DeviceTypeCode == 70 || Device.Identity.DeviceTypeCode == 72 || Device.Identity.DeviceTypeCode == 73 ||
							Device.Identity.DeviceTypeCode == 71 || Device.Identity.DeviceTypeCode == 74 || Device.Identity.DeviceTypeCode == 75 || Device.Identity.DeviceTypeCode == 78 ||
							Device.Identity.DeviceTypeCode == 76 || Device.Identity.DeviceTypeCode == 79 || Device.Identity.DeviceTypeCode == 82)//gen5 - value changed zengen5
                        {
                            // For the listed type codes, a read acknowledge value is inverted: a
                            // device value of true gives Acknowledged false. A substituted missing
                            // value stays true.
                            alertAcknowledged = ackMissing ? alertAcknowledged : !alertAcknowledged;
                        }

                    }
                    else
                    {
                        // Without the active item in this update, the alert is skipped and keeps
                        // its previous group membership.
                        log.Error(string.Format("OnSubscribe: Alert Item {0} not available in result collection", alert.ActiveItemName));
                        continue;
                    }

                    // When the severity item is missing or null, severityLevel stays 0, which maps
                    // to maintenance for most devices and to no group for the listed type codes.
                    if (!string.IsNullOrEmpty(alert.SeverityItemName) && eventArgs.ItemValueResultCollection.Contains(alert.SeverityItemName) &&
                        eventArgs.ItemValueResultCollection[alert.SeverityItemName].Value != null)
                    {
                        severityLevel = Convert.ToInt16(eventArgs.ItemValueResultCollection[alert.SeverityItemName].Value);
                        // gen5 severity handling
                        if ((Device.Identity.DeviceTypeCode == 70 || Device.Identity.DeviceTypeCode == 72 || Device.Identity.DeviceTypeCode == 73 ||
							Device.Identity.DeviceTypeCode == 71 || Device.Identity.DeviceTypeCode == 74 || Device.Identity.DeviceTypeCode == 75 || Device.Identity.DeviceTypeCode == 78 ||
							Device.Identity.DeviceTypeCode == 76 || Device.Identity.DeviceTypeCode == 79 || Device.Identity.DeviceTypeCode == 82) //gen5 - value changed zengen5
							&& Gen5AlertConditionSeverity.Contains(alert.SeverityItemName))
                        {
                            // Example for a listed type code: a read value of 0 becomes 10 and the
                            // alert goes to OtherAlertsSpecification, while a read value of 2
                            // becomes 0, which has no key, so the alert is removed from every
                            // group.
                            if (severityLevel == 0)
                            {
                                severityLevel = 10;
                            }
                            else
                            {
                                severityLevel = 0;
                            }
                        }
                    }
                    else
                    {
                        log.Error(string.Format("OnSubscribe: Alert Severity Item for  {0} not available", alert.ActiveItemName));
                    }

                    // Visible and Active both follow the active item; IsLastAlert is reset here
                    // and set again for the last alert of each sorted group further down.
                    alertItem.Visible = visibleAlert;
                    alertItem.Acknowledged = alertAcknowledged;
                    alertItem.Active = visibleAlert;
                    alertItem.IsLastAlert = false;
                    //Enable/Disable Ackbox
                    alertItem.AckCheckboxVisibility = (alert.AckCheckboxVisibility == true) ? Visibility.Visible : Visibility.Hidden;
                    // An alert stays listed while it is active or still unacknowledged; once it is
                    // inactive and acknowledged, it is removed from every group, including the one
                    // matching its severity.
                    bool visibleOrNotAcked = alertItem.Visible || !alertItem.Acknowledged;
                    try
                    {
                        foreach (var group in _SeverityGroupDic)
                        {
                            // Each group is visited, so a single pass both adds the alert to the
                            // group keyed by its severity and removes it from every other group,
                            // which moves it when its severity changes.
                            if (group.Key == severityLevel & visibleOrNotAcked)
                            {
                                // If the alert's include-if condition is satisfied and the alert has not already been added to the group ...
                                if ((string.IsNullOrEmpty(alert.IncludeIf) || Context.Device.IsFeatureSetMatch(alert.IncludeIf)) && !_AlertGroupCollection[group.Value].Alerts.Contains(alertItem.Name))  //NM3826
                                {
                                    _AlertGroupCollection[group.Value].Alerts.Add(alertItem);
                                    if (!alertItem.Acknowledged)
                                    {
                                        // Set only when an unacknowledged alert is newly added to
                                        // a group, not when it was already listed, so unchanged
                                        // alerts do not reset the widgets' acknowledge-all state.
                                        displayAlertWindow = true;
                                    }
                                }
                            }
                            // Remove the alert from the groups that do not match its severity
                            else if (_AlertGroupCollection[group.Value].Alerts.Contains(alertItem.Name))
                            {
                                _AlertGroupCollection[group.Value].Alerts.Remove(alertItem);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // An exception here is logged for this alert only, and the loop goes on
                        // with the next definition.
                        log.Error("AlertDeviceWidget :: OnSubscribe : Exception caught", e);
                    }
                }
                // Stops at the first group that has an active alert listed in ZVRActiveAlertList.
                // A later group with no such alert overwrites the flag with false, and if every
                // group is empty the flag is false.
                Device.IsActiveAlert = false;
                foreach (AlertGroup alertgroup in _AlertGroupCollection)
                {
                    if (alertgroup.Alerts != null && alertgroup.Alerts.Count > 0)
                    {
						Device.IsActiveAlert = alertgroup.Alerts.Where(a => a.IsActiveState == "Yes" &&
							Enum.IsDefined(typeof(ZVRActiveAlertList), a.Name)).Any();//Zengen5
                        if (Device.IsActiveAlert)
                            break;

                    }
                }
                // Sort the alerts within each group
                AlertGroupCollection SortedAlertGroupCollection = new AlertGroupCollection();

                // Only non-empty groups are copied into the sorted collection sent to the widgets,
                // so empty groups are not displayed.
                foreach (AlertGroup alertGroup in _AlertGroupCollection)
                {
                    if (alertGroup.Alerts != null && alertGroup.Alerts.Count > 0)
                    {
                        alertGroup.DisplayText = ResourceProvider.GetString(alertGroup.GroupName);
                        // SortAlerts builds a new group but keeps the same Alert objects, so
                        // setting IsLastAlert on its last entry also marks the alert held in
                        // _AlertGroupCollection.
                        AlertGroup groupByName = SortAlerts(alertGroup);
                        Alert alertObj = groupByName.Alerts.LastOrDefault();
                        if (alertObj != null) //66109-when alarm does not present in any of the groups, hence making it as last alarm
                        {
                            alertObj.IsLastAlert = true;
                        }
                        SortedAlertGroupCollection.Add(groupByName);
                    }
                    //66398
                    if (alertGroup != null && alertGroup.Alerts != null && alertGroup.Alerts.Count >= 0 && alertGroup.GroupName != null && alertGroup.GroupName == "AlertFailedWidget")
                    {
                        int count = 0;
                        foreach (Alert visibleAlert in alertGroup.Alerts)
                        {
                            // Counts failed-group alerts whose IsActiveState is the string "Yes",
                            // independent of their Visible or Acknowledged flags.
                            if (visibleAlert.IsActiveState == "Yes")
                            {
                                count++;
                            }

                        }
                        Device.AlertCount = count;
                    }
                }
                // In the simulation connection type only the single-channel widget gets the sorted
                // groups; otherwise both widgets get them.
                if (Device.Identity.ConnectionType == "galravio.simulation")
                {
                    if (null != _AlertWidget)
                    {
                        _AlertWidget.showAlert(SortedAlertGroupCollection);
                    }
                }
                else if (Device.Identity.ConnectionType != "galravio.simulation")
                {
                    if (null != _AlertWidget)
                    {
                        _AlertWidget.showAlert(SortedAlertGroupCollection);
                    }
                    if (null != _MCAlertWidget)
                    {
                        _MCAlertWidget.showAlert(SortedAlertGroupCollection);
                    }
                }
                // After a new unacknowledged alert appears, each present widget has its
                // acknowledge-all check cleared and receives this event, including any acknowledge
                // entries added above.
                if (displayAlertWindow)
                {
                    _AlertWidget?.SetCheckAckAll(false);
                    _AlertWidget?.OnSubscribe(eventArgs);

                    _MCAlertWidget?.SetCheckAckAll(false);
                    _MCAlertWidget?.OnSubscribe(eventArgs);
                }
            }
            catch (Exception Ex)
            {
                // Any exception is logged and swallowed, so groups and device flags may be left
                // partly updated until the next event.
                log.Error("Exception Captured", Ex);
            }
        }

        /// <summary>
        /// Updates the multi-channel alert widget with the specified gen5 alert values.
        /// </summary>
        public void UpdateGen5AlertValues(AlertGroupCollection AlertCollection, Boolean clearAck)
        {
            try
            {
                bool clearAcknowledgements = clearAck;
                AlertGroupCollection SortedAlertGroupCollection = new AlertGroupCollection();

                // Empty groups are left out, as in OnSubscribe, and each kept group's display text
                // is refreshed from resources before sorting.
                foreach (AlertGroup alertGroup in AlertCollection)
                {
                    if (alertGroup.Alerts != null && alertGroup.Alerts.Count > 0)
                    {
                        alertGroup.DisplayText = ResourceProvider.GetString(alertGroup.GroupName);
                        AlertGroup groupByName = SortAlerts(alertGroup);
                        SortedAlertGroupCollection.Add(groupByName);
                    }
                }
                // For both connection types the multi-channel widget receives the sorted groups;
                // the single-channel widget is not touched here.
                if (Device.Identity.ConnectionType == "galravio.simulation")
				{
					if (null != _MCAlertWidget)
					{
						_MCAlertWidget.showAlert(SortedAlertGroupCollection);
                    }
				}else if (Device.Identity.ConnectionType != "galravio.simulation")
                {
					if (null != _MCAlertWidget)
					{
						_MCAlertWidget.showAlert(SortedAlertGroupCollection);
					}
				}
                // With clearAck set, the acknowledge-all check is cleared and the multi-channel
                // widget is refreshed after it has received the new groups.
                if (clearAcknowledgements)
                {
                    if (null != _MCAlertWidget)
                    {
                        _MCAlertWidget.SetCheckAckAll(false);
                        _MCAlertWidget.AlertRefresh();
                    }
                }
            }
            catch (Exception Ex)
            {
                log.Error("AlertDeviceWidget :: Exception Captured : ", Ex);
            }
        }

        /// <summary>
        /// Sent if the Acknowledged button is clicked on the alert widget.
        /// </summary>
        /// <param name="alerttye">
        /// defines whether the alert type is normal, sensor or electronics alert
        /// </param>
        public void AcknowledgeAlerts(string alerttye)
        {
            // Both values are read from the device as 32-bit masks, one bit per alert, and
            // combined bitwise before a single write.
            int AlertValuesAcknowledged = 0;
            int AlertActive = Device.ReadValue<Int32>("AlertCurrentStatus");
            int AlertUnAcknowledged = Device.ReadValue<Int32>("AcknowledgeAlert");
            // Keeps the bits set in AcknowledgeAlert whose bit in AlertCurrentStatus is clear.
            // Example: status 0110, acknowledge 0011 gives 1001 & 0011 = 0001.
            AlertValuesAcknowledged = ~AlertActive & AlertUnAcknowledged;

            if (alerttye == "MCInActiveAlerts")
            {
                // Applying the mask again reduces to AlertCurrentStatus & AcknowledgeAlert; with
                // the numbers above, ~0001 & 0011 = 0010.
                AlertValuesAcknowledged = ~AlertValuesAcknowledged & AlertUnAcknowledged;
            }

            StatusCode status = Device.Write("AcknowledgeAlert", AlertValuesAcknowledged);
            // A failed write is only logged; nothing is retried and no result is returned to the
            // caller.
            if (!StatusCode.IsGood(status))
            {
                log.Error("Failed to Acknowledge" + alerttye + " alert ");
            }

        }

        /// <summary>
        /// Sorts each group by three subgroups:
        /// Subgroup 1: Active and not acknowledged alerts
        /// Subgroup 2: Inactive and not acknowledged alerts
        /// Subgroup 3: Active and acknowledged alerts
        /// And within each subgroup sorts alerts by name
        /// </summary>
        /// <param name="alertGroup">AlertGroup to be sorted</param>
        /// <returns>Sorted AlertGroup</returns>
        internal AlertGroup SortAlerts(AlertGroup alertGroup)
        {
            // The result is a new group holding the same Alert objects in a new order, with the
            // source group's name and display text copied over.
            AlertGroup sortedAlerts = new AlertGroup();
            sortedAlerts.GroupName = alertGroup.GroupName;
            sortedAlerts.DisplayText = alertGroup.DisplayText;
            try
            {
                List<Alert> visibleUnAckedAlerts = new List<Alert>();
                List<Alert> visibleAckedAlerts = new List<Alert>();
                List<Alert> hiddenUnAckedAlerts = new List<Alert>();
                if (alertGroup != null)
                {
                    // OrderBy on Name uses the default string comparer, so names are ordered
                    // culture-sensitively within each subgroup.
                    visibleUnAckedAlerts = alertGroup.Alerts.Where(AL => AL.Active && !AL.Acknowledged).OrderBy(AL => AL.Name).ToList();
                    hiddenUnAckedAlerts = alertGroup.Alerts.Where(AL => !AL.Active && !AL.Acknowledged).OrderBy(AL => AL.Name).ToList();
                    visibleAckedAlerts = alertGroup.Alerts.Where(AL => AL.Active && AL.Acknowledged).OrderBy(AL => AL.Name).ToList();
                    try
                    {
						// Alerts that are both inactive and acknowledged fall into none of the
						// three lists and are left out. Example: B active unacked, A inactive
						// unacked, C active acked, D inactive acked gives B, A, C. Union also
						// drops repeated entries under Alert's equality.
						foreach (var alert in visibleUnAckedAlerts.Union(hiddenUnAckedAlerts).Union(visibleAckedAlerts).ToList())
                        {
                            sortedAlerts.Alerts.Add(alert);
                        }
                    }
                    catch (Exception Ex)
                    {
                        // If merging fails, the alerts added so far are kept and the partial group
                        // is still returned.
                        log.Error("AlerDeviceWidget :: Exception while merging the lists: SortAlerts()", Ex);
                    }
                }
            }
            catch (Exception Ex)
            {
                log.Error("Exception: SortAlerts()", Ex);
            }
            // On an exception the returned group may be empty or partial, but it always carries
            // the name and display text copied at the start.
            return sortedAlerts;
        }
        /// <summary>
        /// Retrieves the existing bindable IO items of the alert or creates and subscribes to them.
        /// </summary>
        /// <param name="alert">
        /// Alert with the data item name.
        /// </param>
        public void GetORCreateDataItem(AlertDefinition alert)
        {
            // The active and acknowledge items are always requested through the base class helper,
            // while the severity item is requested only when its name is set.
            GetOrCreateBindableDataItem(alert.ActiveItemName);
            GetOrCreateBindableDataItem(alert.AcknowledgeItemName);
            if (!string.IsNullOrEmpty(alert.SeverityItemName))
            {
                GetOrCreateBindableDataItem(alert.SeverityItemName);
            }
            else
            {
                log.Error(string.Format("GetORCreateDataItem: Alert Severity Item for  {0} not available", alert.ActiveItemName));
            }
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Called when the widget is being dismissed and
        /// dependent resources should be cleaned up.
        /// </summary>
        /// <param name="isDisposable">
        /// Indicates whether the widget is being disposed.
        /// </param>
        protected override void Dispose(bool isDisposable)
        {
            // Makes repeated Dispose calls return early, so base.Dispose also runs only once.
            if (isDisposed)
            {
                return;
            }

            if (isDisposable)
            {
                // Release managed resources
                if (BindableItemCollection != null)
                {
                    BindableItemCollection.Clear();
                }

                // Disposing the group collection disposes each group and its alert collection
                // before the field is cleared.
                if (_AlertGroupCollection != null)
                {
                    _AlertGroupCollection.Dispose();
                    _AlertGroupCollection = null;
                }

                if (this.AlertGroup != null)
                {
                    this.AlertGroup.Dispose();
                    this.AlertGroup = null;
                }
                if (_SortedAlertGroupCollection != null)
                {
                    _SortedAlertGroupCollection.Dispose();
                    _SortedAlertGroupCollection = null;
                }
                if (this.SortedAlertGroup != null)
                {
                    this.SortedAlertGroup.Dispose();
                    this.SortedAlertGroup = null;
                }
                if (_SeverityGroupDic != null)
                {
                    _SeverityGroupDic.Clear();
                    _SeverityGroupDic = null;
                }

                // Alerts and definitions are disposed only when their runtime type implements
                // IDisposable; the dictionaries are cleared but, unlike the other fields, not set
                // to null.
                if (_AlertDictionary != null)
                {
                    foreach (KeyValuePair<string, Alert> kv in _AlertDictionary)
                    {
                        if (kv.Value != null)
                        {
                            var item = kv.Value as IDisposable;
                            if (item != null)
                            {
                                item.Dispose();
                            }
                        }
                    }
                    _AlertDictionary.Clear();
                }

                if (_AlertDefinitionDic != null)
                {
                    foreach (KeyValuePair<string, AlertDefinition> kv in _AlertDefinitionDic)
                    {
                        if (kv.Value != null)
                        {
                            var item = kv.Value as IDisposable;
                            if (item != null)
                            {
                                item.Dispose();
                            }
                        }
                    }
                    _AlertDefinitionDic.Clear();
                }

                if (_ItemToGroupDic != null)
                {
                    _ItemToGroupDic.Clear();
                    _ItemToGroupDic = null;
                }

                Gen5AlertConditionSeverity = null;

                if (Definition != null)
                {
                    Definition.Dispose();
                    Definition = null;
                }
            }

            // The flag is set even when isDisposable is false, so a later call with true will not
            // release the managed fields.
            isDisposed = true;
            base.Dispose(isDisposable);
        }
        #endregion
    }
}
