/*
 * Wraps one alert definition together with its device context and turns it into localized display
 * strings and UI state for binding. Text, Description, Resolution and ActionText look up resource
 * keys taken from the definition through the context's resource provider. Two meter-verification
 * alerts switch to fixed keys when the device reports online verification support. Setting Active
 * refreshes IsActiveState and IsActiveString; otherwise those two fill in lazily with defaults.
 * Alerts are equated and ordered by Name, and Dispose releases the definition and action objects
 * and clears references, after which the getters that read Context or Definition can no longer be
 * used.
 */
using NLog;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.Core.Client;
using ProLink.Core.Util;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;

namespace ProLink.Controls
{
    /// <summary>
    /// This class represents a single alert
    /// </summary>
    public class Alert : IComparable<Alert>, IDisposable
    {
        readonly Logger log = LogManager.GetCurrentClassLogger();
        private bool _acknowledged;
        private Visibility _AckCheckboxVisibility;
        private bool _visible;
        private string _AlertImage = string.Empty;
        /// <summary>
        /// Starts empty. It can be replaced through AdditionalInfos, and Dispose clears it and sets
        /// it to null.
        /// </summary>
        List<string> additionalInfos = new List<string>();
        //<!-----Meter Verification------->
        private bool _active;
        private DataItem _dataItem;
        /// <summary>
        /// Cached localized text. An empty or whitespace value means "not set yet", and the getters
        /// then substitute a default once a Context exists.
        /// </summary>
        private string _IsActiveString = string.Empty;
        private string _IsActiveState = string.Empty;
        private AlertActionCollection _actionCollection = new AlertActionCollection();
        /// <summary>
        /// A default instance exists from construction, so the property never starts null. Dispose
        /// disposes it and sets it to null.
        /// </summary>
        private AlertActionsDefinition _AlertActionsDefinition=new AlertActionsDefinition();
        /// <summary>
        /// This class represents a single alert
        /// </summary>
        /// <param name="alertDefinition"></param>
        /// <param name="context"></param>
        public Alert(AlertDefinition alertDefinition, IDeviceContext context)
        {
            // Context is needed by Text, Description, Resolution, ActionText and the Active
            // setter, since they all resolve strings through Context.ResourceProvider.
            this.Definition = alertDefinition;
            this.Name = alertDefinition.Name;
            this.Context = context;
            this.AlertImage = alertDefinition.AlertImage;
        }
        public string AlertImage
        {
            get
            {
                // The raw value is stored as given and resolved only on read. A blank or
                // whitespace value yields an empty string rather than a resolved path.
                if (!string.IsNullOrWhiteSpace(_AlertImage))
                {
                    return ProLinkPath.GetAbsoultePath(_AlertImage);
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                _AlertImage = value;
            }
        }

        /// <summary>
        /// This constructor leaves Context null and AlertImage empty. Getters that dereference
        /// Context need it assigned before use, while the IsActive getters simply return their
        /// stored value.
        /// </summary>
        public Alert(AlertDefinition alertDefinition)
        {
            this.Definition = alertDefinition;
            this.Name = alertDefinition.Name;
        }

        private IDeviceContext Context { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            Alert other = obj as Alert;
            // Equality depends only on Name. Two alerts built from different definitions but
            // sharing a name compare equal, and a non-Alert argument gives false.
            if (other != null && Name == other.Name)
            {
                return true;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public string ImageSource
        {
            get;
            set;
        }
        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; }
        }
        public List<string> AdditionalInfos
        {
            get { return additionalInfos; }
            set { additionalInfos = value; }
        }
        public bool Acknowledged
        {
            get { return _acknowledged; }
            set { _acknowledged = value; }
        }
        public Visibility AckCheckboxVisibility
        {
            get { return _AckCheckboxVisibility; }
            set { _AckCheckboxVisibility = value; }
        }
        /// <summary>
        /// This property is true when an alert condition exists.
        /// </summary>
        public bool Active
        {
            get { return _active; }
            set
            {
                // It writes through the public setters, so both strings are set explicitly. For
                // example, Active = false stores the localized "No" and "Inactive".
                _active = value;
                if (_active)
                {
                    IsActiveState = Context.ResourceProvider.GetString("Yes");
                    IsActiveString = Context.ResourceProvider.GetString("Active");
                }
                else
                {
                    IsActiveState = Context.ResourceProvider.GetString("No");
                    IsActiveString = Context.ResourceProvider.GetString("Inactive");
                }
            }
        }
        //Used for Meter Verification
        public string IsActiveString
        {
            get
            {
                // On the first read with a Context and nothing stored, the localized "Active" is
                // cached and returned. Without a Context the stored value, possibly empty, comes
                // back unchanged.
                if (string.IsNullOrWhiteSpace(_IsActiveString) && Context != null)
                {
                    _IsActiveString = Context.ResourceProvider.GetString("Active");
                }
                return _IsActiveString;
            }
            set { _IsActiveString = value; }
        }
        //Used for Meter Verification
        public string IsActiveState
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_IsActiveState) && Context != null)
                {
                    _IsActiveState = Context.ResourceProvider.GetString("Yes");
                }
                return _IsActiveState;
            }
            set { _IsActiveState = value; }
        }
        /// <summary>
        /// This property returns a DataItem that the Alert is bound to.
        /// </summary>
        public DataItem DataItem
        {
            get { return _dataItem; }
            set { _dataItem = value; }
        }
        public AlertDefinition Definition { get; set; }
        public string Text
        {
            get
            {


                // With a non-empty Code, the result is "Code: label". For example, Code "X1" whose
                // label resolves to "Fault" gives "X1: Fault". Without a Code, only the localized
                // label is returned.
                if (!string.IsNullOrEmpty(Definition.Code))
                {
                    // IsOnlineMVSupport is read only when the name matches, because &&
                    // short-circuits. Other alerts never touch Context.Device here.
                    if (Definition.Name == "A032_MeterVerificationFaultAlarm_Active" && Context.Device.IsOnlineMVSupport)
                    {
                        return Definition.Code + ": " + Context.ResourceProvider.GetString("A032_MeterVerificationFaultAlarm");
                    }
                    else if (Definition.Name == "A131_MeterVerificationInfoAlarm_Active" && Context.Device.IsOnlineMVSupport)
                    {
                        return Definition.Code + ": " + Context.ResourceProvider.GetString("A131_MeterVerificationInfoAlarm_Active");
                    }
                    else
                    {
                        return Definition.Code + ": " + Context.ResourceProvider.GetString(Definition.Label);
                    }

                }
                else
                {
                    return Context.ResourceProvider.GetString(Definition.Label);
                }
            }
        }
        public string ActionText
        {
            get
            {
                try
                {
                    
                    // The lookup chain is: data item definition by the alert's name, cast to
                    // NDDADataItemDefinition, then its "AlertActions" element. If the cast yields
                    // null, the GetElement call throws, and the catch turns that into an empty
                    // result.
                    var  alertAction = (Context.Device.GetDataItemDefinition(Definition.Name) as NDDADataItemDefinition).GetElement("AlertActions") as AlertActionsDefinition;
                    if (alertAction != null)
                    {
                        // The first child decides the result in both branches, so any later
                        // children are never examined. An element with no children falls through
                        // to the empty string.
                        foreach (IConfigurationElement item in alertAction.Children)
                        {
                            AlertActionDefinition tempAlertAction = (AlertActionDefinition)item;
                            // A first child whose ButtonType is "Acknowledge" shows the localized
                            // "Acknowledge" string; any other ButtonType shows its localized Label
                            // instead.
                            if (tempAlertAction.ButtonType != "" && tempAlertAction.ButtonType == "Acknowledge")
                            {
                                return Context.ResourceProvider.GetString(tempAlertAction.ButtonType);
                            }
                            else
                            {
                                return Context.ResourceProvider.GetString(tempAlertAction.Label);
                            }
                        }
                    }
                }
                        
                catch (Exception e)
                {
                    // Errors are only logged, and the caller receives the empty string below.
                    log.Error("Exception captured in Alert::  ActionText(): " + e.Message );
                }
                return string.Empty;
            }
        }
        public string Name { get; set; }
        public string Description
        {
            get
            {
                // This mirrors the special cases in Text, but here it swaps the description
                // resource keys.
                if (Definition.Name == "A032_MeterVerificationFaultAlarm_Active" && Context.Device.IsOnlineMVSupport)
                {
                    return Context.ResourceProvider.GetString("A032_MeterVerificationFaultAlarmDescription");
                }
                else if (Definition.Name == "A131_MeterVerificationInfoAlarm_Active" && Context.Device.IsOnlineMVSupport)
                {
                    return Context.ResourceProvider.GetString("A131_MeterVerificationInfoAlarm_Active_Description");
                }
                else
                {
                    return Context.ResourceProvider.GetString(Definition.Description);
                }
            }
        }

        public string ResolutionText
        {
            get
            {
                // The localized "Resolution" caption is returned only when there is resolution
                // text to show. Otherwise it is empty, so the caption and the text appear
                // together.
                if (!string.IsNullOrWhiteSpace(this.Resolution))
                {
                    return Context.ResourceProvider.GetString("Resolution");
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public string Resolution
        {
            // The definition's resolution key is resolved again on every read, with nothing
            // cached.
            get { return Context.ResourceProvider.GetString(Definition.Resolution); }
        }

        public  AlertActionCollection  ActionCollection
        {
            get { return _actionCollection; }
            set { _actionCollection = value; }
        }
        /// <summary>
        /// Definition of the different alert reactions to alert
        /// Certain Alert can have different reactions to alert,like hyperlink + clear button.
        /// </summary>
        public AlertActionsDefinition AlertActionsDefinition
        {
            get { return _AlertActionsDefinition; }
            set { _AlertActionsDefinition = value; }
        }

        public int CompareTo(Alert other)
        {
            // Ordering uses string.CompareTo on Name, which is culture-sensitive, so sorting
            // matches the ordering used by Equals.
            return Name.CompareTo(other.Name);
        }

        #region IDisposable Members

        public List<Alert> LstAlertCondition { get; set; }

        public void Dispose()
        {
            // Only the true path is ever used, and there is no finalizer, so calling
            // Dispose(false) has no effect.
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
         {
            if (disposing)
            {
                if (additionalInfos != null)
                {
                    additionalInfos.Clear();
                    additionalInfos = null;
                }
                if (_AlertActionsDefinition != null)
                {
                    _AlertActionsDefinition.Dispose();
                    _AlertActionsDefinition = null;
                }
                if (_actionCollection != null)
                {
                    _actionCollection.Clear();
                    _actionCollection = null;
                }
                if (Definition != null)
                {
                    // The alert disposes its definition here, so a definition shared between
                    // alerts is disposed by whichever alert is disposed first.
                    Definition.Dispose();
                    Definition = null;
                }
                // Once these are null, Text, Description, Resolution and the Active setter throw,
                // so the alert must not be read after disposal.
                Context = null;
                Name = null;
                ImageSource = null;
            }
         }
        #endregion
        public bool IsLastAlert
        {
            get
            {
                return _IsLastAlert;
            }

            set
            {
                _IsLastAlert = value;
            }
        }

        private bool _IsLastAlert;

        public bool NeedsHyperlink { get; set; }
        public string OptionText1 { get; set; }
        public string OptionText11 { get; set; }
        public string OptionText12 { get; set; }
        public string OptionText2 { get; set; }
        public string OptionText3 { get; set; }
    }

}
