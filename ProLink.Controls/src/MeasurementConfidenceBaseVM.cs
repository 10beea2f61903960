/*
 * Drives a measurement-confidence view for a device: it builds a navigation tree from the
 * "MCGroup" configuration, turns the alert definitions of the "AlertFailedWidget" group into Alert
 * objects, and on each subscription update sorts those alerts into severity groups and refreshes
 * counts, labels and status images. The constructor builds the tree and reads the fault status,
 * but ReadAllAlertVariables must run before updates can do anything with alerts. That method fills
 * the alert dictionaries, the severity map and the bindable items, then subscribes. OnSubscribe is
 * the per-update path: alerts first, then left-tab labels and images, then trend-based process
 * status, then the overall status image. The alert groups and the last seen trend nibbles persist
 * between updates, so process status is rewritten only when the trend byte changes.
 */
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.Core.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace ProLink.Controls
{
    /// <summary>
    /// View model behind the measurement-confidence tab. It is a DeviceWidget, so OnSubscribe is
    /// called with each batch of subscribed item values, and it raises PropertyChanged itself for
    /// GroupCollection.
    /// </summary>
    public class MeasurementConfidenceBaseVM : DeviceWidget, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Device supplying configuration, localized strings and direct reads. OnSubscribe logs and
        /// returns early when it is null.
        /// </summary>
        private readonly ClientNDDADevice _Device;

        /// <summary>
        /// Alert objects keyed by each definition's ActiveItemName. Keys always match
        /// _AlertDefinitionDic because both are written together, and OnSubscribe looks up one by
        /// the other's key.
        /// </summary>
        public Dictionary<string, Alert> _AlertDictionary = new Dictionary<string, Alert>();
        /// <summary>
        /// Alert definitions under the same ActiveItemName keys. OnSubscribe walks this dictionary
        /// to drive the whole alert update.
        /// </summary>
        public Dictionary<string, AlertDefinition> _AlertDefinitionDic = new Dictionary<string, AlertDefinition>();
        Dictionary<string, string> _ItemToGroupDic = new Dictionary<string, string>();

        /// <summary>
        /// The five alert groups shown by the alert widgets. Groups persist across updates, and
        /// OnSubscribe adds alerts to them or removes alerts from them.
        /// </summary>
        public AlertGroupCollection _AlertGroupCollection = new AlertGroupCollection();
        /// <summary>
        /// Raw value of "DeviceFaultStatus", refreshed on construction and on every update.
        /// GetAlertStatus maps it to a status level.
        /// </summary>
        public ushort DeviceStatus;
        /// <summary>
        /// Absolute image path chosen by SetStatusImage. It stays unchanged when the combined
        /// status matches none of the three handled values.
        /// </summary>
        public string StatusImage = string.Empty;
        /// <summary>
        /// Last multiphase nibble seen in the trend data. The -1 start value can never equal a 0 to
        /// 15 nibble, so the first trend update always counts as a change.
        /// </summary>
        private int _OldMultiVal = -1;
        /// <summary>
        /// Last flow-range nibble seen in the trend data. Like _OldMultiVal, it starts at -1 so the
        /// first update is treated as new.
        /// </summary>
        private int _OldFlowVal = -1;
        /// <summary>
        /// Widget passed to ReadAllAlertVariables. OnSubscribe reads the alert widgets from its
        /// Context.
        /// </summary>
        private IDeviceWidget _DeviceWidget;
        /// <summary>
        /// Top level of the left-tab tree built by InitializeLeftTab. OnSubscribe updates the names
        /// and images of its nodes in place.
        /// </summary>
        private ObservableCollection<MeasurementConfidenceVM> _GroupCollection = new ObservableCollection<MeasurementConfidenceVM>();
        /// <summary>
        /// Maps a severity value to the name of the alert group that should hold alerts of that
        /// severity. Built in ReadAllAlertVariables.
        /// </summary>
        public Dictionary<int, string> _SeverityGroupDic;
        /// <summary>
        /// Severity item names whose value OnSubscribe flips for the listed device type codes.
        /// </summary>
        private string[] _Gen5AlertConditionSeverity;
        /// <summary>
        /// Count of active alerts across all groups, reset to zero at the start of every
        /// OnSubscribe.
        /// </summary>
        public int ActiveAlerts = 0;
        /// <summary>
        /// Count of group entries that are null or not active. It is reset alongside ActiveAlerts.
        /// </summary>
        public int InActiveAlerts = 0;

        public ObservableCollection<MeasurementConfidenceVM> GroupCollection
        {
            // Setting this replaces the whole tree and raises PropertyChanged. InitializeLeftTab
            // instead mutates the backing collection without raising it.
            get { return _GroupCollection; }
            set
            {
                _GroupCollection = value;
                OnPropertyChanged("GroupCollection");
            }
        }

        /// <summary>
        /// Builds the tree and reads the fault status immediately. Alert handling still needs a
        /// later call to ReadAllAlertVariables with the hosting widget.
        /// </summary>
        public MeasurementConfidenceBaseVM(IDeviceContext context, ClientNDDADevice device) : base(context)
        {
            _Device = device;
            InitializeLeftTab();
            ReadAlertVaribles();
        }

        public void InitializeLeftTab()
        {
            // Clearing first makes a repeat call rebuild the tree instead of appending a second
            // copy.
            this._GroupCollection.Clear();

            // Each ElementDefinition child of "MCGroup" becomes a top-level node. Its Label is
            // localized for display and its Name becomes the Id that OnSubscribe matches on, such
            // as "MCAlerts".
            foreach (ElementDefinition groupDef in ((ConfigurationElement)_Device.GetGroupDefinition("MCGroup")).Children.OfType<ElementDefinition>())
            {
                MeasurementConfidenceVM mcBag = new MeasurementConfidenceVM()
                {
                    Name = _Device.ResourceProvider.GetString(groupDef.Label),
                    Id = groupDef.Name,
                    Children = AddGroupItems(groupDef),
                };
                this._GroupCollection.Add(mcBag);
            }
        }

        /// <summary>
        /// Builds the second and third tree levels for one group. Each subgroup becomes a node, and
        /// that subgroup's own ElementDefinition children become its leaves; anything deeper is
        /// ignored.
        /// </summary>
        private List<MeasurementConfidenceVM> AddGroupItems(ElementDefinition group)
        {
            List<MeasurementConfidenceVM> groupItems = new List<MeasurementConfidenceVM>();

            foreach (ElementDefinition subGroup in ((ConfigurationElement)group).Children.OfType<ElementDefinition>())
            {
                MeasurementConfidenceVM subMCBag = new MeasurementConfidenceVM();

                subMCBag.Name = _Device.ResourceProvider.GetString(subGroup.Label);
                subMCBag.Id = subGroup.Name;

                // Both branches add the subgroup node. Children are filled only when the
                // definition has any, so a leaf subgroup ends up with an empty Children list.
                if (subGroup.Children.Count > 0)
                {
                    MeasurementConfidenceVM subChildbag;

                    foreach (ElementDefinition subGroupChild in ((ConfigurationElement)subGroup).Children.OfType<ElementDefinition>())
                    {
                        subChildbag = new MeasurementConfidenceVM();
                        subChildbag.Name = _Device.ResourceProvider.GetString(subGroupChild.Label);
                        subChildbag.Id = subGroupChild.Name;
                        subMCBag.Children.Add(subChildbag);
                    }
                    groupItems.Add(subMCBag);
                }
                else
                {
                    groupItems.Add(subMCBag);
                }
            }

            return groupItems;
        }

        /// <summary>
        /// Single read of the fault status word so that GetAlertStatus has a value before the first
        /// update arrives.
        /// </summary>
        public void ReadAlertVaribles()
        {
            DeviceStatus = _Device.ReadValue<ushort>("DeviceFaultStatus");
        }

        /// <summary>
        /// Must run before updates can handle alerts. It creates the alert groups and severity map,
        /// builds one Alert per definition in the "AlertFailedWidget" group, registers the active,
        /// acknowledge and severity items plus two trend index items as bindable, and finally
        /// subscribes.
        /// </summary>
        public void ReadAllAlertVariables(ProLink.Core.Client.IDeviceWidget widget)
        {
            WidgetDefinition chanDef = _Device.DeviceConfiguration.GetWidgetDefinition("MCOverallStatus");
            // The definition and widget are stored only when "MCOverallStatus" exists; otherwise
            // _DeviceWidget keeps its previous value.
            if (chanDef != null)
            {
                base.Definition = chanDef;
                _DeviceWidget = widget;
            }

            string[] newAlertGroup = { "AlertFailedWidget", "AlertMaintenanceWidget", "AlertFunctionCheckWidget", "AlertOutofSpecificationWidget", "OtherAlertsSpecification" };

            // Rebuilt on every call. OnSubscribe uses these names in a Contains check against
            // alertDef.SeverityItemName.
            _Gen5AlertConditionSeverity = new string[] {"Register5597_Ignore_Register5587Bit11", "Register5597_Ignore_Register5587Bit12",
                "Register5598_Ignore_Register5588Bit14", "Register5598_Ignore_Register5588Bit15",
                "Register5599_Ignore_Register5589Bit0", "Register5599_Ignore_Register5589Bit2", "Register5599_Ignore_Register5589Bit10",
                "Register5599_Ignore_Register5589Bit12", "Register5599_Ignore_Register5589Bit14", "Register5600_Ignore_Register5590Bit0"};

            // Keys are the severity values read from the device: for example, severity 3 puts an
            // alert in "AlertFailedWidget" and 10 puts it in "OtherAlertsSpecification". Any other
            // severity matches no key, so the alert ends up in no group.
            _SeverityGroupDic = new Dictionary<int, string>();
            _SeverityGroupDic.Add(10, "OtherAlertsSpecification");
            _SeverityGroupDic.Add(1, "AlertMaintenanceWidget");
            _SeverityGroupDic.Add(5, "AlertFunctionCheckWidget");
            _SeverityGroupDic.Add(3, "AlertFailedWidget");
            _SeverityGroupDic.Add(4, "AlertOutofSpecificationWidget");

            // Groups are added only when missing, so calling this method again does not duplicate
            // them. Their display text is the localized group name.
            foreach (string grp in newAlertGroup)
            {
                if (!_AlertGroupCollection.Contains(grp))
                {
                    var newItem = new AlertGroup();
                    newItem.GroupName = grp;
                    newItem.DisplayText = _Device.ResourceProvider.GetString(newItem.GroupName);
                    _AlertGroupCollection.Add(newItem);
                }
            }

            // Only this one group definition supplies alerts. When it is missing, the method
            // returns before creating alerts, registering items or subscribing.
            AlertGroupDefinition group = _Device.DeviceConfiguration.GetAlertGroup("AlertFailedWidget");
            if (group == null)
            {
                log.Error($"{nameof(MeasurementConfidenceBaseVM)} :: {nameof(ReadAllAlertVariables)} : AlertGroupDefinition is Null");
                return;
            }
            // First pass creates the Alert objects. Entries are assigned by key, so a repeat call
            // or a duplicate ActiveItemName replaces the earlier entry instead of throwing.
            foreach (var item in group.Children)
            {
                var grpItem = item as AlertDefinition;
                if (grpItem is AlertDefinition)
                {
                    AlertDefinition alertDef = grpItem as AlertDefinition;
                    Alert alert = new Alert(alertDef, _Device.Context);
                    // The first child of the definition is taken as its action list. A
                    // non-AlertActionsDefinition child yields null, and the action setup below is
                    // then skipped.
                    alert.AlertActionsDefinition = alertDef.Children[0] as AlertActionsDefinition;
                    if (alert.AlertActionsDefinition != null && alert.AlertActionsDefinition.Children.Count > 0)
                    {
                        foreach (AlertActionDefinition alertAction in alert.AlertActionsDefinition.Children.OfType<AlertActionDefinition>())
                        {
                            // An "Acknowledge" button gets the localized "Acknowledge" text. Every
                            // other action is labelled from its own Name.
                            if (alertAction.ButtonType != "" && alertAction.ButtonType == "Acknowledge")
                            {
                                alertAction.Text = _Device.ResourceProvider.GetString(alertAction.ButtonType);
                            }
                            else
                            {
                                alertAction.Text = _Device.ResourceProvider.GetString(alertAction.Name);
                            }
                        }
                    }
                    _AlertDictionary[alertDef.ActiveItemName] = alert;
                    _AlertDefinitionDic[alertDef.ActiveItemName] = alertDef;
                }
            }

            // Second pass registers the items whose values OnSubscribe reads. A missing severity
            // item is only logged, and that alert then keeps severity 0 in OnSubscribe.
            foreach (var item in group.Children)
            {
                var grpItem = item as AlertDefinition;
                if (grpItem is AlertDefinition)
                {
                    AlertDefinition alertDef = grpItem as AlertDefinition;
                    GetOrCreateBindableDataItem(alertDef.ActiveItemName); //active variable
                    GetOrCreateBindableDataItem(alertDef.AcknowledgeItemName);//ack variable  
                    if (!string.IsNullOrEmpty(alertDef.SeverityItemName))
                    {
                        GetOrCreateBindableDataItem(alertDef.SeverityItemName);
                    }
                    else
                    {
                        log.Error(string.Format(nameof(MeasurementConfidenceBaseVM) + " :: " + nameof(ReadAllAlertVariables) + "() : Alert Severity Item for  {0} not available", alertDef.ActiveItemName));
                    }
                }
            }
            // Both trend indexes must arrive in updates, because OnSubscribe only computes process
            // status when both are present and non-null.
            GetOrCreateBindableDataItem("MC_Trend_CurrentHourIndex");
            GetOrCreateBindableDataItem("MC_Trend_CurrentVariableIndex");
            Subscribe();
        }

        /// <summary>
        /// Runs for every subscription batch. Each stage has its own guard, so a failure in the
        /// alert stage still lets the tree labels and status image update.
        /// </summary>
        public override void OnSubscribe(SubscriptionEvent eventArgs)
        {

            if (eventArgs == null || eventArgs.ItemValueResultCollection == null)
            {
                log.Error($"{nameof(MeasurementConfidenceBaseVM)} :: {nameof(OnSubscribe)}() : eventArgs or eventArgs.ItemValueResultCollection is Null");
                return;
            }
            if (_Device == null)
            {
                log.Error($"{nameof(MeasurementConfidenceBaseVM)} :: {nameof(OnSubscribe)}() : eventArgs or eventArgs.ItemValueResultCollection is Null");
                return;
            }

            // Device.AlertStatus mirrors the freshly read fault word, so other consumers see the
            // same value that GetAlertStatus uses later in this call.
            DeviceStatus = _Device.ReadValue<ushort>("DeviceFaultStatus");
            Device.AlertStatus = DeviceStatus;
            ActiveAlerts = 0;
            InActiveAlerts = 0;
            // Set when an unacknowledged alert is newly added to a group; it is passed on to the
            // alert widgets.
            bool ackDot = false;

            try
            {
                //Read values for alarms and refresh alarms
                foreach (KeyValuePair<string, AlertDefinition> kv in _AlertDefinitionDic)
                {
                    AlertDefinition alertDef = kv.Value;
                    var alert = _AlertDictionary[kv.Key];
                    bool isActive = false;
                    bool isAck = false;
                    int severity = 0;
                    bool ackMissing = false;
                    //add ack item to collection if not on colelction
                    if (!string.IsNullOrWhiteSpace(alertDef.AcknowledgeItemName) && !eventArgs.ItemValueResultCollection.Contains(alertDef.AcknowledgeItemName))
                    {
                        // A placeholder result is added for a missing acknowledge item so the
                        // indexer lookups below always find an entry. Its Value starts unset and
                        // is then defaulted by the next block.
                        var ackItem = new ItemValueResult(new ItemIdentifier(alertDef.AcknowledgeItemName), 0x80000000);
                        eventArgs.ItemValueResultCollection.Add(ackItem);
                    }

                    if (!string.IsNullOrWhiteSpace(alertDef.AcknowledgeItemName) &&
                        eventArgs.ItemValueResultCollection[alertDef.AcknowledgeItemName].Value == null)
                    {
                        //Initialize to true if value is null. False will show red exclamation till value is updated for the first time
                        eventArgs.ItemValueResultCollection[alertDef.AcknowledgeItemName].Value = true;
                        // Remembers that the true came from the default and not from the device,
                        // so the inversion below leaves it as true.
                        ackMissing = true;
                    }

                    // An alert whose active item is absent or null is skipped entirely, so its
                    // group membership stays as it was after the last update.
                    if (eventArgs.ItemValueResultCollection.Contains(alertDef.ActiveItemName))
                    {
                        if (eventArgs.ItemValueResultCollection[alertDef.ActiveItemName].Value == null)
                        {
                            //if null continue
                            continue;
                        }
                        //Read Active value
                        isActive = Convert.ToBoolean(eventArgs.ItemValueResultCollection[alertDef.ActiveItemName].Value);
                        //Read Value for ack variable
                        if (!string.IsNullOrWhiteSpace(alertDef.AcknowledgeItemName)
                               && eventArgs.ItemValueResultCollection[alertDef.AcknowledgeItemName].Value != null)
                        {
                            isAck = Convert.ToBoolean(eventArgs.ItemValueResultCollection[alertDef.AcknowledgeItemName].Value);
                        }
                        //Ack value is inverted for 5700 devices
                        if (Device.Identity.DeviceTypeCode == 70 ||
                            Device.Identity.DeviceTypeCode == 72 ||
                            Device.Identity.DeviceTypeCode == 73 ||
                            Device.Identity.DeviceTypeCode == 71 ||
                            Device.Identity.DeviceTypeCode == 74 ||
                            Device.Identity.DeviceTypeCode == 78 ||
                            Device.Identity.DeviceTypeCode == 76 ||
                            Device.Identity.DeviceTypeCode == 79 ||
                            Device.Identity.DeviceTypeCode == 82
                             )
                        {
                            // Example: a device value of false becomes isAck = true, while a
                            // defaulted value stays true because ackMissing skips the flip.
                            isAck = ackMissing ? isAck : !isAck;
                        }
                    }
                    else
                    {
                        log.Error(string.Format(nameof(MeasurementConfidenceBaseVM) + " :: " + nameof(OnSubscribe) + "(): Alert Item {0} not available in result collection", alertDef.ActiveItemName));
                        continue;
                    }

                    // Read severity variable
                    if (!string.IsNullOrEmpty(alertDef.SeverityItemName) &&
                         eventArgs.ItemValueResultCollection.Contains(alertDef.SeverityItemName) &&
                         eventArgs.ItemValueResultCollection[alertDef.SeverityItemName].Value != null)
                    {
                        // Severity keeps its default of 0 when the item is missing or null, and 0
                        // is not a key of _SeverityGroupDic.
                        severity = Convert.ToInt16(eventArgs.ItemValueResultCollection[alertDef.SeverityItemName].Value);

                        //Correcting Severity for 5700 offline alert
                        if ((Device.Identity.DeviceTypeCode == 70 ||
                            Device.Identity.DeviceTypeCode == 72 ||
                            Device.Identity.DeviceTypeCode == 73 ||
                            Device.Identity.DeviceTypeCode == 71 ||
                            Device.Identity.DeviceTypeCode == 74 ||
                            Device.Identity.DeviceTypeCode == 78 ||
                            Device.Identity.DeviceTypeCode == 76 ||
                            Device.Identity.DeviceTypeCode == 79 ||
                            Device.Identity.DeviceTypeCode == 82) && _Gen5AlertConditionSeverity.Contains(alertDef.SeverityItemName))
                        {
                            // For the listed severity items, the value is flipped: 0 becomes 10,
                            // which files the alert under "OtherAlertsSpecification", and any
                            // other value becomes 0, which leaves it out of every group.
                            if (severity == 0)
                            {
                                severity = 10;
                            }
                            else
                            {
                                severity = 0;
                            }
                        }
                    }
                    else
                    {
                        log.Error(string.Format(nameof(MeasurementConfidenceBaseVM) + " :: " + nameof(OnSubscribe) + "(): Alert Severity Item for  {0} not available", alertDef.ActiveItemName));
                    }

                    alert.Visible = isActive;
                    alert.Acknowledged = isAck;
                    alert.Active = isActive;
                    alert.AckCheckboxVisibility = alertDef.AckCheckboxVisibility ? Visibility.Visible : Visibility.Hidden;
                    // Visible equals isActive here, so an alert belongs in a group when it is
                    // active or still unacknowledged. For example, inactive and acknowledged gives
                    // false and removes it from every group.
                    bool flag = alert.Visible || !(alert.Acknowledged);

                    try
                    {
                        // Every severity entry is visited, so the alert is added to the one group
                        // whose key matches and removed from the other groups.
                        foreach (var item in _SeverityGroupDic)
                        {
                            if ((item.Key == severity) && flag)   // Condition to Check the True Bit
                            {
                                //Add to the new group as well
                                if ((string.IsNullOrEmpty(alertDef.IncludeIf) ||
                                Context.Device.IsFeatureSetMatch((alertDef).IncludeIf)) &&
                                !_AlertGroupCollection[item.Value].Alerts.Contains(alert.Name))
                                {
                                    _AlertGroupCollection[item.Value].Alerts.Add(alert);
                                    if (!alert.Acknowledged)
                                    {
                                        ackDot = true;
                                    }
                                }
                            }
                            else
                            {
                                if (_AlertGroupCollection[item.Value].Alerts.Contains(alert.Name))
                                {
                                    _AlertGroupCollection[item.Value].Alerts.Remove(alert);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure while regrouping one alert is logged, and the loop moves on to
                        // the next definition.
                        log.Error(string.Format(nameof(MeasurementConfidenceBaseVM) + " :: " + nameof(OnSubscribe) + "() : {0} Exception caught", ex.Message));
                    }
                }

                // Counts are taken over group contents, not definitions. An entry that is null or
                // not active increases InActiveAlerts.
                foreach (var grp in _AlertGroupCollection)
                {
                    if (grp.Alerts != null && grp.Alerts.Count > 0)
                    {
                        foreach (var item in grp.Alerts)
                        {
                            if (item != null && item.Active)
                            {
                                ActiveAlerts++;
                            }
                            else
                            {
                                InActiveAlerts++;
                            }
                        }
                    }
                }

                //Set values for active and inactive alerts
                if (_Device.Context.WidgetCollection.Contains("MCActiveAlerts"))
                {
                    // Both alert widgets receive the same groups and ackDot flag, and each updates
                    // only while its definition is active.
                    AlertDeviceWidget alertWidget = _DeviceWidget.Context.WidgetCollection["MCActiveAlerts"] as AlertDeviceWidget;
                    if (alertWidget != null && alertWidget.Definition != null)
                    {
                        if (alertWidget.Definition.IsActive)
                        {
                            alertWidget.UpdateGen5AlertValues(_AlertGroupCollection, ackDot);
                        }
                    }
                }

                if (_Device.Context.WidgetCollection.Contains("MCInActiveAlerts"))
                {
                    AlertDeviceWidget alertWidget = _DeviceWidget.Context.WidgetCollection["MCInActiveAlerts"] as AlertDeviceWidget;
                    if (alertWidget != null && alertWidget.Definition != null)
                    {
                        if (alertWidget.Definition.IsActive)
                        {
                            alertWidget.UpdateGen5AlertValues(_AlertGroupCollection, ackDot);
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                log.Error(string.Format(nameof(MeasurementConfidenceBaseVM) + " :: " + nameof(OnSubscribe) + "() : Exception caught , {0} ", ex.Message));
            }

            try
            {
                // After Dispose sets the backing field to null, updates stop here, which also
                // skips the trend and status image steps.
                if (GroupCollection == null)
                {
                    log.Error($"{nameof(MeasurementConfidenceBaseVM)} :: {nameof(OnSubscribe)}() : GroupCollection is Null");
                    return;
                }

                foreach (var item in GroupCollection)
                {
                    if (item.Id.Equals("MCOverallStatus"))
                    {
                        // StatusImage is read here before SetStatusImage runs at the end of this
                        // method, so these nodes show the status computed by the previous update.
                        item.ImageSource = StatusImage;
                    }
                    if (item.Id.Equals("MCAlerts"))
                    {
                        // The label gets a total prefix; for example, 2 active plus 1 inactive
                        // gives "(3) " before the localized name, and with no alerts it is just
                        // the localized name.
                        if (ActiveAlerts != 0 || InActiveAlerts != 0)
                        {
                            int total = ActiveAlerts + InActiveAlerts;
                            item.Name = "(" + total.ToString() + ") " + _Device.ResourceProvider.GetString(item.Id);
                        }
                        else
                        {
                            item.Name = _Device.ResourceProvider.GetString(item.Id);
                        }
                    }
                    if (item.Children.Count > 0)
                    {
                        foreach (var child in item.Children)
                        {
                            switch (child.Id)
                            {
                                // These second-level nodes share the overall status image. Other
                                // children keep their own images.
                                case "MCMeterVerification":
                                case "MCElectronics":
                                case "MCSensor":
                                case "MCFlowStatus":
                                case "MCDensityStatus":
                                    child.ImageSource = StatusImage;
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(string.Format(nameof(MeasurementConfidenceBaseVM) + " :: " + nameof(OnSubscribe) + "() : Exception caught , {0} ", ex.Message));
            }

            // Process status needs both trend indexes present and non-null in this batch;
            // otherwise only the status image is refreshed.
            if (eventArgs.ItemValueResultCollection.Contains("MC_Trend_CurrentHourIndex") && eventArgs.ItemValueResultCollection["MC_Trend_CurrentHourIndex"].Value != null &&
                eventArgs.ItemValueResultCollection.Contains("MC_Trend_CurrentVariableIndex") && eventArgs.ItemValueResultCollection["MC_Trend_CurrentVariableIndex"].Value != null)
            {
                DeviceWidget leftTabflowRangeNew = null;
                DeviceWidget leftTabMultiPhaseFS = null;
                if (_Device.Context.WidgetCollection.Contains("MCFlowRangeNew"))
                {
                    leftTabflowRangeNew = _Device.Context.WidgetCollection["MCFlowRangeNew"] as DeviceWidget;
                }
                if (_Device.Context.WidgetCollection.Contains("MCMultiPhaseFS"))
                {
                    leftTabMultiPhaseFS = _Device.Context.WidgetCollection["MCMultiPhaseFS"] as DeviceWidget;
                }

                //Skip if Flowrange or multiphase widgets are active
                if (leftTabflowRangeNew != null && leftTabflowRangeNew.Definition != null && leftTabflowRangeNew.Definition.IsActive)
                {
                    return;
                }
                else if (leftTabMultiPhaseFS != null && leftTabMultiPhaseFS.Definition != null && leftTabMultiPhaseFS.Definition.IsActive)
                {
                    return;
                }

                UpdateProcessStatus(eventArgs);
            }

            SetStatusImage();

        }

        /// <summary>
        /// Combines three levels by taking the larger numeric value: alert status from the fault
        /// word, the device's SMV result and its process effects.
        /// </summary>
        public void SetStatusImage()
        {
            int alertStatus = GetAlertStatus();
            int smvStatus = Device.SMVResult;
            int processStatus = Device.ProcessEffects;

            // First get the higherst status from (smv, alerts)
            // Then get the higherst status of the above (out of smv and alerts use) and process status
            // Then set the overall status

            // Get the highest status
            int status = alertStatus > smvStatus ? alertStatus : smvStatus;
            status = status > processStatus ? status : processStatus;

            // A process failure counts toward the overall status only when TypeOfProcessEffects is
            // true, which is set by a multiphase failure. A flow-range failure sets it false and
            // is left out here.
            if (processStatus == (int)ProcessEffects.Failure && !Device.TypeOfProcessEffects)
            {
                status = alertStatus > smvStatus ? alertStatus : smvStatus;
            }


            // A status matching none of the three cases leaves StatusImage at its previous value,
            // or empty before the first match.
            switch (status)
            {
                case (int)ProcessEffects.GOOD: StatusImage = ProLinkPath.GetAbsoultePath("Images/ticks.png"); break;
                case (int)ProcessEffects.Warning: StatusImage = ProLinkPath.GetAbsoultePath("Images/warning.png"); break;
                case (int)ProcessEffects.Failure: StatusImage = ProLinkPath.GetAbsoultePath("Images/Cancel.ico"); break;
            }
        }

        /// <summary>
        /// An exact match on the error value means Failure and an exact match on the good value
        /// means GOOD. Every other fault word, including unknown bits, is reported as Warning.
        /// </summary>
        private int GetAlertStatus()
        {
            if (DeviceStatus == Convert.ToInt16(DEVICE_STATUS.Error_Status))
            {
                return (int)ProcessEffects.Failure;
            }
            else if (DeviceStatus == Convert.ToInt16(DEVICE_STATUS.GOOD))
            {
                return (int)ProcessEffects.GOOD;
            }
            else
            {
                return (int)ProcessEffects.Warning;
            }
        }

        /// <summary>
        /// Reads one trend byte and derives the multiphase and flow-range states from it. It
        /// returns early, leaving all state untouched, on a parse failure or a failed write or
        /// read.
        /// </summary>
        private void UpdateProcessStatus(SubscriptionEvent eventArgs)
        {
            ushort currentHourValue = 0; ushort currentVariableValue = 0;

            // Values are parsed from their string form, so anything that does not print as a 0 to
            // 65535 integer stops the update.
            if (!ushort.TryParse(eventArgs.ItemValueResultCollection["MC_Trend_CurrentHourIndex"].Value.ToString(), out currentHourValue))
            {
                log.Error($"{nameof(MeasurementConfidenceBaseVM)} :: {nameof(UpdateProcessStatus)}() : Failed to TryParse the MC_Trend_CurrentHourIndex value.");
                return;
            }
            if (!ushort.TryParse(eventArgs.ItemValueResultCollection["MC_Trend_CurrentVariableIndex"].Value.ToString(), out currentVariableValue))
            {
                log.Error($"{nameof(MeasurementConfidenceBaseVM)} :: {nameof(UpdateProcessStatus)}() : Failed to TryParse the MC_Trend_CurrentVariableIndex value.");
                return;
            }

            // The hour index is written before the trend block is read, and the read is attempted
            // only after this write succeeds.
            var sc = Device.Write("MC_Trend_Data_Index", currentHourValue);

            if (!StatusCode.IsGood(sc))
            {
                log.Error($"{nameof(MeasurementConfidenceBaseVM)} :: {nameof(UpdateProcessStatus)}() : Write is failed for Data Index variable. Status code : {sc}");
                return;
            }

            object retVal;

            sc = Device.Read("MC_Trend_VariableData", out retVal);
            if (!StatusCode.IsGood(sc))
            {
                log.Error($"{nameof(MeasurementConfidenceBaseVM)} :: {nameof(UpdateProcessStatus)}() : Read is failed for Trend Data Point. Status code : {sc}");
                return;
            }

            byte[] tempTrendData = (byte[])retVal;
            // Each variable occupies two bytes and the second one is used. For example, variable
            // index 3 reads byte 7.
            int curPointByteOffset = ((int)currentVariableValue * 2) + 1;
            byte recordByteValue = tempTrendData[curPointByteOffset];

            // Example: byte 0x2A gives multiVal = 0xA (10) from the lower nibble and flowRange = 2
            // from the upper nibble. The byte cast after the left shift drops the upper nibble
            // before shifting back.
            int multiVal = (int)(((Byte)(recordByteValue << 4)) >> 4);   // lower four bits
            int flowRange = (int)(recordByteValue >> 4);  //upper four bits
            // Status boxes and device values are rewritten only when either nibble differs from
            // the last update.
            if (_OldFlowVal != flowRange || _OldMultiVal != multiVal)
            {
                //Write Status Box Value
                Device.FlowRangeValue = _OldFlowVal = flowRange;
                Device.MultiPhaseValue = _OldMultiVal = multiVal;
                int procesSts = 0;

                // If advanced dashboard is loaded
                if (_Device.Context.WidgetCollection.Contains("MCProcessStatus") &&
                    _Device.Context.WidgetCollection["MCProcessStatus"].Definition != null &&
                    _Device.Context.WidgetCollection["MCProcessStatus"].Definition.IsActive)
                {
                    SetProcessStatus(multiVal, "MCMultiphaseStatus");
                    SetProcessStatus(flowRange, "MCFlowStatus");
                }

                // A multiphase failure takes precedence and marks the process effect as
                // multiphase-typed, which lets SetStatusImage count it.
                if (multiVal == (int)ProcessEffects.Failure)
                {
                    SetProcessStatus(multiVal, "MCProcessSts", "MPFailure");
                    SetOverallProcessStatus(multiVal, true);
                    return;
                }

                // A flow-range failure is marked as not multiphase-typed, so SetStatusImage leaves
                // it out of the overall image.
                if (flowRange == (int)ProcessEffects.Failure && multiVal != (int)ProcessEffects.Failure)
                {
                    SetProcessStatus(flowRange, "MCProcessSts", "FRFailure");
                    SetOverallProcessStatus(flowRange, false);
                    return;
                }

                // Without any failure, the larger nibble wins; for example, flowRange 1 and
                // multiVal 2 give 2. TypeOfProcessEffects keeps its previous value in this case.
                procesSts = flowRange > multiVal ? flowRange : multiVal;
                SetProcessStatus(procesSts, "MCProcessSts", null);
                Device.ProcessEffects = procesSts;
            }
        }
        /// <summary>
        /// Stores the failing value together with its origin: true for multiphase, false for flow
        /// range. SetStatusImage reads both.
        /// </summary>
        private void SetOverallProcessStatus(int value, bool processType)
        {
            Device.ProcessEffects = value;
            Device.TypeOfProcessEffects = processType;
        }
        /// <summary>
        /// Sets a status box on the "MCOverallStatus" widget and does nothing when that widget or
        /// control is missing. On Failure, a non-null type is passed as both arguments; otherwise
        /// "Failure" is passed with a null type.
        /// </summary>
        private void SetProcessStatus(int value, string controlName, string type)
        {
            if (_Device.Context.WidgetCollection.Contains("MCOverallStatus"))
            {
                var widgetForStatus = _Device.Context.WidgetCollection["MCOverallStatus"] as DeviceWidget;
                if (widgetForStatus != null)
                {
                    var statusbox = widgetForStatus.GetControl(controlName);
                    if (statusbox != null)
                    {
                        var box = statusbox as StatusBox;
                        if (box != null)
                        {
                            if (value == (int)ProcessEffects.Failure)
                            {
                                if (type != null)
                                    box.SetStatusImage(type, type);
                                else
                                    box.SetStatusImage("Failure", type);
                            }
                            else if (value == (int)ProcessEffects.Warning)
                            {
                                box.SetStatusImage("Warning", null);
                            }
                            else
                            {
                                box.SetStatusImage("Success", null);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets a status box on the "MCProcessStatus" widget. The indexer is used without a
        /// Contains check, which relies on the caller having already checked that the widget
        /// exists.
        /// </summary>
        private void SetProcessStatus(int value, string controlName)
        {
            var advancedWidget = _Device.Context.WidgetCollection["MCProcessStatus"] as DeviceWidget;
            if (advancedWidget != null)
            {
                var statusbox = advancedWidget.GetControl(controlName);
                if (statusbox != null)
                {
                    var box = statusbox as StatusBox;
                    if (box != null)
                    {
                        if (value == (int)ProcessEffects.Failure)
                        {
                            box.SetStatusImage("Failure", null);
                        }
                        else if (value == (int)ProcessEffects.Warning)
                        {
                            box.SetStatusImage("Warning", null);
                        }
                        else
                        {
                            box.SetStatusImage("Success", null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Null or empty property names are ignored, so no event is raised for them.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
                return;

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Disposes the bindable data items and the alerts, disposes any alert definitions that
        /// implement IDisposable, and then releases the collections before the base class disposes.
        /// </summary>
        protected override void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                if (BindableItemCollection != null)
                {
                    var e = BindableItemCollection.GetEnumerator();
                    while (e.MoveNext())
                    {
                        if (e.Current != null)
                        {
                            // Only DataItem entries are disposed, and the collection is cleared
                            // afterwards either way.
                            var item = e.Current as DataItem;
                            if (item != null)
                            {
                                item.Dispose();
                                item = null;
                            }
                        }
                    }
                    BindableItemCollection.Clear();
                }
                if (_GroupCollection != null)
                {
                    _GroupCollection.Clear();
                    // After this the GroupCollection getter returns null, and OnSubscribe checks
                    // for that before touching the tree.
                    _GroupCollection = null;
                }
                if (_AlertGroupCollection != null)
                {
                    _AlertGroupCollection.Dispose();
                    _AlertGroupCollection = null;
                }
                if (_SeverityGroupDic != null)
                {
                    _SeverityGroupDic.Clear();
                    _SeverityGroupDic = null;
                }
                // The dictionaries themselves are kept and only emptied, so a late OnSubscribe
                // finds no definitions and skips the alert loop.
                if (_AlertDictionary != null)
                {
                    var alertDicEnum = _AlertDictionary.GetEnumerator();
                    while (alertDicEnum.MoveNext())
                    {
                        if (alertDicEnum.Current.Value != null)
                        {
                            var alert = alertDicEnum.Current.Value as Alert;
                            if (alert != null)
                            {
                                alert.Dispose();
                            }
                        }
                    }
                    _AlertDictionary.Clear();
                }
                if (_AlertDefinitionDic != null)
                {
                    var alertDefDicEnum = _AlertDefinitionDic.GetEnumerator();
                    while (alertDefDicEnum.MoveNext())
                    {
                        if (alertDefDicEnum.Current.Value != null)
                        {
                            var disposable = alertDefDicEnum.Current.Value as IDisposable;
                            if (disposable != null)
                            {
                                disposable.Dispose();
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
            }
            // The base disposal runs last, after this class has released what it owns.
            base.Dispose(isDisposable);
        }
    }
}
