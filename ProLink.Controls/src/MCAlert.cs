/*
 * Wraps an alert definition and a device context into an alert object for display, resolving every
 * shown string (label, description, resolution, action text) through the context's resource
 * provider. Name and Definition come from the definition at construction. Equality and ordering
 * both go by Name alone. Members that read Context (the Active setter, Text, ActionText,
 * Description, Resolution) need the two-argument constructor, since the one-argument constructor
 * leaves Context unset. MCAlertActionCollection keys its name/text actions by name.
 */
using Microsoft.Win32;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.Core.Util;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;

namespace ProLink.Controls
{
    public class MCAlertAction
    {

        private string _name;

        private string _text;

        public MCAlertAction()
        {

        }
        public MCAlertAction(string name)
        {
            _name = name;
        }

        public MCAlertAction(string name, string text)
        {
            _name = name;
            _text = text;
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }
    }

    public class MCAlertActionCollection : KeyedCollection<string, MCAlertAction>
    {
        /// <summary>
        /// Each action is looked up by its Name at insertion, so two actions with the same Name
        /// cannot both be added, and renaming an action already in the collection does not move its
        /// key.
        /// </summary>
        protected override string GetKeyForItem(MCAlertAction item)
        {
            return item.Name;
        }
    }

    /// <summary>
    /// Model class for MCAlert
    /// </summary>
    public class MCAlert : IComparable<MCAlert>
    {

        #region Fields
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Holds the raw image value as set; AlertImage turns it into an absolute path, while
        /// AlertImageSource uses it as a resource key.
        /// </summary>
        private string _AlertImage = string.Empty;

        //Status image visibility
        private Visibility _StatusImageVisibility;

        //Alert Acknowledgement flag
        private bool _acknowledged;

        //Alert Acknowledgement Checkbox  visibility
        private Visibility _AckCheckboxVisibility;

        //Status Alert Check box visibility
        private bool _visible;

        //Alert acctive status flag
        private bool _active;

        //Additional information
        private List<string> additionalInfos = new List<string>();

        /// <summary>
        /// Only the two-argument constructor assigns this; with the one-argument constructor it
        /// stays null.
        /// </summary>
        private IDeviceContext Context { get; set; }

        //Active status
        private string _IsActiveState = string.Empty;

        /// <summary>
        /// Starts empty so ActionCollection is never null unless a caller assigns null.
        /// </summary>
        private MCAlertActionCollection _actionCollection = new MCAlertActionCollection();

        private MCAlertActionsDefinition _AlertActionsDefinition = new MCAlertActionsDefinition();

        private DataItem _dataItem;
        /// <summary>
        /// <see cref="DataItem"/>
        /// </summary>
        public DataItem DataItem
        {
            get { return _dataItem; }
            set { _dataItem = value; }
        }
        #endregion Fields

        #region Constructors

        /// <summary>
        /// alertDefinition must be non-null because Name and AlertImage are read from it straight
        /// away.
        /// </summary>
        public MCAlert(MCAlertDefinition alertDefinition, IDeviceContext context)
        {
            Definition = alertDefinition;

            Name = alertDefinition.Name;

            Context = context;

            AlertImage = alertDefinition.AlertImage;
        }

        /// <summary>
        /// AlertImage stays empty here, so AlertImageSource falls back to its default resource key.
        /// </summary>
        public MCAlert(MCAlertDefinition alertDefinition)
        {
            Definition = alertDefinition;
            Name = alertDefinition.Name;
        }

        /// <summary>
        /// Two alerts count as equal when their Names match, even if their definitions or contexts
        /// differ; a non-MCAlert argument gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (null == obj) return false;

            MCAlert objAsPart = obj as MCAlert;
            if (null != objAsPart && this.Name == objAsPart.Name)
                return true;
            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion Constructors
       /// <summary>
       /// A null, empty or whitespace-only stored value yields an empty string; anything else goes
       /// through ProLinkPath to become an absolute path.
       /// </summary>
       public string AlertImage
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(_AlertImage))
                {
                    return ProLinkPath.GetAbsoultePath(_AlertImage);
                }

                return string.Empty;
            }
            set
            {
                _AlertImage = value;
            }
        }
        #region Properties
        /// <summary>
        /// The raw stored value is used as a WPF resource key, not the resolved path. When it is
        /// empty, the fallback key is also written back into the field, so afterwards AlertImage
        /// returns the resolved path of that fallback. The as-cast gives null if the resource
        /// exists but is not an ImageSource.
        /// </summary>
        public ImageSource AlertImageSource
        {
            get
            {
                if (string.IsNullOrEmpty(_AlertImage))
                {
                    _AlertImage = "NE107_Maintenance";
                }

                return Application.Current.FindResource(_AlertImage) as ImageSource;
            }
        }
        /// <summary>
        /// Image source
        /// </summary>
        public string ImageSource { get; set; }

        /// <summary>
        /// A Visibility value for the status image, kept separate from Visible and from
        /// AckCheckboxVisibility.
        /// </summary>
        public Visibility StatusImageVisibility
        {
            get { return _StatusImageVisibility; }
            set { _StatusImageVisibility = value; }
        }
        /// <summary>
        /// Show Status Alert Acknowledgement Checkbox 
        /// </summary>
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
        /// <summary>
        /// Alert Acknowledgement flag
        /// </summary>
        public bool Acknowledged
        {
            get { return _acknowledged; }
            set { _acknowledged = value; }
        }

        /// <summary>
        /// Show Alert Acknowledgement Checkbox 
        /// </summary>
        public Visibility AckCheckboxVisibility
        {
            get { return _AckCheckboxVisibility; }
            set { _AckCheckboxVisibility = value; }
        }

        /// <summary>
        /// Get active status flag
        /// </summary>
        public bool Active
        {
            // Each assignment also refreshes IsActiveState with the localized "Yes" or "No", so
            // the two stay in step only when changes go through this setter.
            get { return _active; }
            set
            {
                _active = value;
                if (_active) 
                {
                    IsActiveState = Context.ResourceProvider.GetString("Yes");
                }
                else
                {
                    IsActiveState = Context.ResourceProvider.GetString("No");
                }
            }
        }
      
        /// <summary>
        /// Can be set directly, which bypasses the Active flag; setting Active overwrites it again.
        /// </summary>
        public string IsActiveState
        {
            get
            {
                return _IsActiveState;
            }
            set
            {
                _IsActiveState = value;
            }
        }

        /// <summary>
        /// MCAlertDefinition
        /// </summary>
        public MCAlertDefinition Definition { get; set; }

        /// <summary>
        /// Alert Text
        /// </summary>
        public string Text
        {
            // With a code the result is "code: label", for example code A032 with a localized
            // label X gives "A032: X"; without a code only the localized label is returned. The
            // two meter verification alerts use fixed resource keys instead of the definition
            // label when the device reports online meter verification support.
            get
            {
                if (!string.IsNullOrEmpty(Definition.Code))
                {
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

        /// <summary>
        /// ActionText
        /// </summary>
        public string ActionText
        {
            // Finds this alert's data item definition by Definition.Name and reads its
            // AlertActions element. Only the first action definition is used, because both
            // branches return on the first pass of the loop. An "Acknowledge" button type is
            // localized by that key; any other action is localized by its label. No actions, or
            // any exception on the way, such as a definition of another type making the cast null,
            // gives an empty string, and the exception is logged.
            get
            {
                try
                {
                    MCAlertActionsDefinition actionsDefinition = (Context.Device.GetDataItemDefinition(Definition.Name) as NDDADataItemDefinition).GetElement("AlertActions") as MCAlertActionsDefinition;
                    if (null != actionsDefinition)
                    {
                        foreach (MCAlertActionDefinition actionDefinition in actionsDefinition.Children.OfType<MCAlertActionDefinition>())
                        {
                            if (actionDefinition.ButtonType != "" && actionDefinition.ButtonType == "Acknowledge")
                                return Context.ResourceProvider.GetString(actionDefinition.ButtonType);
                            else
                                return Context.ResourceProvider.GetString(actionDefinition.Label);
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Exception captured in MCAlert::  ActionText(): " + ex.Message);
                }
                return string.Empty;
            }
        }


        public string Name { get; set; }

        /// <summary>
        /// Uses the same meter verification special cases as Text, each with its own description
        /// key; every other alert localizes the definition's description key.
        /// </summary>
        public string Description
        {
            get
            {
                if (Definition.Name == "A032_MeterVerificationFaultAlarm_Active" && Context.Device.IsOnlineMVSupport)
                {
                    return Context.ResourceProvider.GetString("A032_MeterVerificationFaultAlarmDescription");
                }
                if (Definition.Name == "A131_MeterVerificationInfoAlarm_Active" && Context.Device.IsOnlineMVSupport)
                {
                    return Context.ResourceProvider.GetString("A131_MeterVerificationInfoAlarm_Active_Description");
                }

                return Context.ResourceProvider.GetString(Definition.Description);
            }
        }

        /// <summary>
        /// Returns the localized "Resolution" heading only when the resolution text itself resolves
        /// to something other than whitespace, so a view can hide the heading along with an empty
        /// resolution.
        /// </summary>
        public string ResolutionText
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(Resolution))
                {
                    return Context.ResourceProvider.GetString("Resolution");
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// The definition's resolution key is localized on every read; nothing is cached.
        /// </summary>
        public string Resolution
        {
            get
            {
                return Context.ResourceProvider.GetString(Definition.Resolution);
            }
        }

        public MCAlertActionCollection ActionCollection
        {
            get { return _actionCollection; }
            set { _actionCollection = value; }
        }

        public MCAlertActionsDefinition AlertActionsDefinition
        {
            get { return _AlertActionsDefinition; }
            set { _AlertActionsDefinition = value; }
        }
        #endregion Properties

        #region Method Implementation

        /// <summary>
        /// Orders alerts by a culture-sensitive comparison of Name, which matches the name-based
        /// Equals; a null Name on this alert, or a null other, throws.
        /// </summary>
        public int CompareTo(MCAlert other)
        {
            return Name.CompareTo(other.Name);
        }
        #endregion Method Implementatione


        public List<MCAlert> LstAlertCondition { get; set; }
    }
}
