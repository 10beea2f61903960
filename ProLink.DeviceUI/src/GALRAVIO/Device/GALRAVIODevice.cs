/*
 * Builds the identity and display name of a device UI from device reads and a configuration
 * registry, then keeps them and related unit settings current. Initialize runs the base setup and
 * reads the device tag. For the Orion_2500 type it also reads the output board, gas and fork
 * values, which select the registry entry that supplies model, label, vendor and category. It then
 * hooks value-change handlers, starts data subscriptions and builds the UI. The handlers share the
 * inherited _DeviceName and the Identity object: board, gas or fork changes recompute the name
 * through SetOrionDeviceName, and tag changes rebuild the display name. Subscription callbacks
 * push fault, communication, write-protection and label values into inherited state, and in
 * simulation or offline mode flow-rate unit changes are copied to the matching total units.
 */
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Logging;
using Microsoft.Practices.Composite.Regions;
using Unity;
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Common;
using ProLink.Core.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GALRAVIO.Device
{
    /// <summary>
    /// Device UI specialization that resolves tag, model, name and vendor when initialized and
    /// keeps the display name current as the device reports changes to its tag or board settings.
    /// </summary>
    public class GALRAVIODevice : DeviceUI
    {
        /// <summary>
        /// One logger shared by every catch block in the class, so failed handlers and lookups are
        /// logged rather than thrown to the event source.
        /// </summary>
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        protected IDeviceDataSubscription _DeviceFaultStatusSubscription = null;

        /// <summary>
        /// Set in InitializeSubscriptions to the "OutputChannelBTypeAssignment" subscription for
        /// Orion_2550 and to "ChannelAssignment" for every other type.
        /// </summary>
        IDeviceDataSubscription channelAssignmentSubscription;

        /// <summary>
        /// Only forwards its services to the base class; all device-specific setup happens later in
        /// Initialize.
        /// </summary>
        public GALRAVIODevice(IUnityContainer unityContainer, IEventAggregator eventAggregator, IRegionManager regionManager,
          IDataSource dataSource)
          : base(unityContainer, eventAggregator, regionManager, dataSource)
        {

        }



        /// <summary>
        /// Composes DisplayName from the current DeviceTag and DeviceName, so it must run after
        /// either one changes; every handler here that changes them ends by calling it. With a
        /// "Role" identity entry the result is "[tag] name - SSID - " followed by the decoded
        /// WIFISSID entry. Otherwise it is "[tag] name - Address " followed by the IPADDRESS entry
        /// when present, else Identity.Address. The tag is trimmed only in the second form.
        /// </summary>
        private void SetDeviceDisplayName()
        {
            string displayNameTemp = string.Empty;

            if (Identity.ContainsKey("Role"))
            {
                displayNameTemp = "[" + Identity.DeviceTag + "] " + Identity.DeviceName + " - SSID - ";
                // The WIFISSID identity entry is cast to string and passed through
                // HexStringToNormalString before it is appended.
                string ssid = (Identity["WIFISSID"]
                    as string).HexStringToNormalString();
                displayNameTemp += ssid;
            }
            else
            {
                displayNameTemp = "[" + Identity.DeviceTag.Trim() + "] " + Identity.DeviceName + " - Address ";

                if (Identity.ContainsKey("IPADDRESS"))
                {
                    displayNameTemp += Identity["IPADDRESS"].ToString();

                }
                else
                {
                    displayNameTemp += Identity.Address.ToString();
                }

            }
            // Both the UI property and Identity.DisplayName receive the same text, so the two stay
            // in step.
            DisplayName = displayNameTemp;
            Identity.DisplayName = DisplayName;
        }

        /// <summary>
        /// Order matters: base.Initialize runs first so Identity, Context and the configuration are
        /// available. The identity block sits in its own try, so a failure there is logged and
        /// images, subscriptions and UI are still set up. The unit-coupling handlers are registered
        /// last, only in simulation or offline mode.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            try
            {
                object value = null;
                // The three watchers are registered only when the configuration defines an
                // OutputOptionBoard tag and the type is Orion_2500, because only that type derives
                // its name from board, gas and fork values.
                if (Context.Device.NDDADeviceConfiguration.GetDataItemTag("OutputOptionBoard") != null)
                {
                    if (Identity.DeviceTypeCode == TypeCode.Orion_2500)
                    {
                        IValueContainer OutputOptionBoardContainer = GetOrCreateValueContainer("OutputOptionBoard");
                        if (OutputOptionBoardContainer != null)
                        {
                            // A board change must rerun the name lookup; this handler also stores
                            // the new board in Identity.BoardType, which SetOrionDeviceName
                            // branches on.
                            OutputOptionBoardContainer.ValueChanged += this.OutputOptionBoardContainer_ValueChanged;
                        }
                        IValueContainer ForkTypeContainer = GetOrCreateValueContainer("ForkType");
                        if (ForkTypeContainer != null)
                        {
                            ForkTypeContainer.ValueChanged += this.ForkTypeContainer_ValueChanged;
                        }
                        IValueContainer gasMeasurementTypeContainer = GetOrCreateValueContainer("GasMeasurementType");
                        if (gasMeasurementTypeContainer != null)
                        {
                            gasMeasurementTypeContainer.ValueChanged += this.GasMeasurementType_ValueChanged;
                        }

                    }

                }

                // The tag source depends on the type code. ST800 analog and plus read
                // Tag_Str8_9701; the ISFF types and Orion_2550 read FieldbusTag; any other type
                // reads Tag_Str8, but only when the IsHart feature is off. If the read status is
                // not good or the value is null, DeviceTag keeps its earlier value.
                if (Identity.DeviceTypeCode == TypeCode.OrionST800Analog ||
                    Identity.DeviceTypeCode == TypeCode.OrionST800Plus)
                {
                    if (StatusCode.IsGood(Read("Tag_Str8_9701", out value)) && value != null)
                        Identity.DeviceTag = value.ToString();
                }
                else if (Identity.DeviceTypeCode == TypeCode.OrionST800ISFFisfaultTolerant ||
                    Identity.DeviceTypeCode == TypeCode.OrionST800ISFFphase2 ||
                    Identity.DeviceTypeCode == TypeCode.OrionST800ISFFphase2Plus ||
                    Identity.DeviceTypeCode == TypeCode.Orion_2550)
                {
                    // Trailing whitespace is trimmed and exactly one space appended, so "TT-101
                    // " is stored as "TT-101 ".
                    if (StatusCode.IsGood(Read("FieldbusTag", out value)) && value != null)
                        Identity.DeviceTag = value.ToString().TrimEnd() + " ";
                }
                else if (!IsFeatureEnabled("IsHart"))
                {
                    if (StatusCode.IsGood(Read("Tag_Str8", out value)) && value != null)
                        Identity.DeviceTag = value.ToString();
                }

                // Stays null unless a registry lookup succeeds. While it is null, model, vendor
                // and category are left untouched and _DeviceName keeps its earlier value.
                DeviceInformationDefinition deviceInformation = null;
                if (Identity.DeviceTypeCode == TypeCode.Orion_2500)
                {
                    ItemValueResultCollection results = null;
                    DiagnosticInfoCollection diagCollection = null;

                    // The three Orion_2500 values are fetched in one batch read so the registry
                    // key can be chosen from all of them together.
                    ItemCollection items = new ItemCollection();
                    items.AddItems(new[] { "OutputOptionBoard", "GasMeasurementType", "ForkType" });
                    // If the batch read fails or returns nothing, no lookup is made and
                    // deviceInformation stays null.
                    if (StatusCode.IsGood(Read(new OperationContext(), items, out results, out diagCollection)) && results != null && results.Count > 0)
                    {
                        // The second registry key depends on the board: board 21 pairs with
                        // GasMeasurementType, board 22 with ForkType, and any other board with
                        // "0". For example, board 22 with ForkType 4 looks up the entry keyed by
                        // "22" and "4".
                        if (results["OutputOptionBoard"].Value.ToString() == "21")
                        {
                            deviceInformation = DeviceRegistry.Configuration.GetOrionDeviceInformation(Identity.VendorCode.ToString(), Identity.DeviceTypeCode.ToString(),
                                results["OutputOptionBoard"].Value.ToString(),
                                results["GasMeasurementType"].Value.ToString());
                        }
                        else if (results["OutputOptionBoard"].Value.ToString() == "22")
                        {
                            deviceInformation = DeviceRegistry.Configuration.GetOrionDeviceInformation(Identity.VendorCode.ToString(), Identity.DeviceTypeCode.ToString(),
                            results["OutputOptionBoard"].Value.ToString(),
                            results["ForkType"].Value.ToString());

                        }
                        else
                        {
                            deviceInformation = DeviceRegistry.Configuration.GetOrionDeviceInformation(Identity.VendorCode.ToString(), Identity.DeviceTypeCode.ToString(),
                                (results["OutputOptionBoard"].Value.ToString()),
                                "0");
                        }

                    }

                }
                else
                {
                    // Every type other than Orion_2500 is looked up by vendor and type code alone.
                    deviceInformation = DeviceRegistry.Configuration.GetDeviceInformation(Identity.VendorCode.ToString(), Identity.DeviceTypeCode.ToString());

                }
                if (deviceInformation != null)
                    Identity.DeviceModel = deviceInformation.Name;

                // Orion_2700 with board type 24 takes the fixed name "2700A CN" even when a
                // registry entry exists; every other type takes the registry label when one was
                // found.
                if (Identity.DeviceTypeCode == TypeCode.Orion_2700 && Identity.BoardType == 24)
                {
                    _DeviceName = "2700A CN";

                }
                else if (deviceInformation != null)
                {
                    _DeviceName = deviceInformation.Label;

                }

                // The unlocalized name is stored first so Identity has a value even when no
                // resource provider or registry entry is available.
                Identity.DeviceName = _DeviceName;

                if (deviceInformation != null)
                {
                    Identity.VendorName = deviceInformation.VendorName;
                    Identity.DeviceCategory = deviceInformation.DeviceCategory;
                    Identity.DeviceFamily = deviceInformation.DeviceFamily;
                }
                if (ResourceProvider != null && deviceInformation != null)
                {
                    // _DeviceName is used as a resource key, so the identity shows the localized
                    // text while _DeviceName keeps the key for later lookups.
                    Identity.DeviceName = ResourceProvider.GetString(_DeviceName);
                    if (Identity.DeviceTypeCode == TypeCode.Orion_2500 && IsFeatureEnabled("IsRemoteInterface"))
                    {
                        // With the IsRemoteInterface feature on, the localized "Remote" text is
                        // appended in parentheses, giving "name (localized Remote)".
                        Identity.DeviceName = Identity.DeviceName + " (" + ResourceProvider.GetString("Remote") + ")" ;
                    }
                    Identity.VendorName = ResourceProvider.GetString(deviceInformation.VendorName);

                }

                // Called only after DeviceTag and DeviceName are both resolved, because the
                // display name is composed from them.
                SetDeviceDisplayName();
                // The tag item watched here follows the same type split as the read above, so a
                // later tag change on the device updates the display name. Unlike that read, the
                // last branch does not check IsHart, so Tag_Str8 is watched for every remaining
                // type.
                IValueContainer TagValueContainer = null;
                if (Identity.DeviceTypeCode == TypeCode.OrionST800Analog ||
                    Identity.DeviceTypeCode == TypeCode.OrionST800Plus)
                {
                    TagValueContainer = GetValueContainer("Tag_Str8_9701");
                }
                else if (Identity.DeviceTypeCode == TypeCode.OrionST800ISFFisfaultTolerant ||
                    Identity.DeviceTypeCode == TypeCode.OrionST800ISFFphase2 ||
                    Identity.DeviceTypeCode == TypeCode.OrionST800ISFFphase2Plus ||
                    Identity.DeviceTypeCode == TypeCode.Orion_2550)
                {
                    TagValueContainer = GetValueContainer("FieldbusTag");
                }


                else
                {
                    TagValueContainer = GetValueContainer("Tag_Str8");
                }

                // No container means no hookup; the display name then changes only through the
                // board handlers.
                if (TagValueContainer != null)
                {
                    TagValueContainer.ValueChanged += tagContainer_ValueChanged;
                }
            }
            catch (Exception e)
            {
                // Logged and swallowed, so a failed identity resolution still leaves a usable UI
                // with whatever identity values were set before the failure.
                log.Error("Not able to initilize ClientNDDADevice", e);
            }

            // These three calls are outside any try block, so an exception from them leaves
            // Initialize. Subscriptions are started before the UI is built.
            InitializeImages();

            InitializeSubscriptions();



            InitializeUI();

            // In simulation or offline mode each flow-rate unit change is copied to the matching
            // total/inventory unit. Each handler is registered only when the configuration defines
            // the flow-rate item.
            if (IsFeatureEnabled("IsSimulation") || IsFeatureEnabled("IsOffline"))
            {
                try
                {
                    if (GetDataItemDefinition("StdOrSpclVolumeFlowRateUnitCode") != null)
                    {
                        IValueContainer volumeUnitContainer = GetOrCreateValueContainer("StdOrSpclVolumeFlowRateUnitCode");
                        if (volumeUnitContainer != null)
                        {
                            volumeUnitContainer.ValueChanged += this.VolumeUnitContainer_ValueChanged;
                        }
                    }
                    if (GetDataItemDefinition("StdOrSpclMassFlowRateUnitCode") != null)
                    {
                        IValueContainer massUnitContainer = GetOrCreateValueContainer("StdOrSpclMassFlowRateUnitCode");
                        if (massUnitContainer != null)
                        {
                            massUnitContainer.ValueChanged += this.MassUnitContainer_ValueChanged;
                        }
                    }
                    if (GetDataItemDefinition("GSVFlowRateUnitCode") != null)
                    {
                        IValueContainer gasUnitContainer = GetOrCreateValueContainer("GSVFlowRateUnitCode");
                        if (gasUnitContainer != null)
                        {
                            gasUnitContainer.ValueChanged += this.GasUnitContainer_ValueChanged;
                        }
                    }

                    // For Coriolis_Specialty the frequency-input unit is watched without first
                    // checking that its definition exists; the null check on the container is the
                    // only guard.
                    if (Identity.DeviceTypeCode == TypeCode.Coriolis_Specialty)
                    {
                        IValueContainer FiflowRateUnitContainer = GetOrCreateValueContainer("FrequencyInputUnitCode");
                        if (FiflowRateUnitContainer != null)
                        {
                            FiflowRateUnitContainer.ValueChanged += this.FIFlowRateUnitContainer_ValueChanged;
                        }

                    }
                }

                catch (Exception ex)
                {
                    // A failure here stops any registrations that had not yet been made, but
                    // leaves the earlier ones in place.
                    log.Error("Exception occured", ex);
                }

            }
          

        }

        /// <summary>
        /// Acts only when OutputOptionBoard currently reads as 21. SetOrionDeviceName chooses its
        /// branch from Identity.BoardType, not from the value read here, so the name changes only
        /// when BoardType is also 21. The new gas type is read again from the device rather than
        /// taken from args.
        /// </summary>
        private void GasMeasurementType_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            object value;
            if (StatusCode.IsGood(Read("OutputOptionBoard", out value)) && value !=null && Convert.ToInt32(value) == 21)
            {
              
                // The name is recomputed, localized and then pushed into the display name. The
                // same three-step order is used by the other two board-related handlers.
                SetOrionDeviceName();
                if (ResourceProvider != null)
                {
                    Identity.DeviceName = ResourceProvider.GetString(_DeviceName);
                    
                }
                SetDeviceDisplayName();
            }
        }

        /// <summary>
        /// Mirror of the gas handler for fork types: it acts only when OutputOptionBoard reads as
        /// 22, and SetOrionDeviceName rereads ForkType itself.
        /// </summary>
        private void ForkTypeContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            object value;

            if (StatusCode.IsGood(Read("OutputOptionBoard", out value)) && value != null && Convert.ToInt32(value) == 22)
            {
               
                SetOrionDeviceName();
                if (ResourceProvider != null)
                {
                    Identity.DeviceName = ResourceProvider.GetString(_DeviceName);

                }
                SetDeviceDisplayName();
            }
        }

        /// <summary>
        /// Stores the new board code before renaming, because SetOrionDeviceName branches on
        /// Identity.BoardType. For example, a value of 22 sets BoardType to 22, ForkType is then
        /// read, and a fork value of 4 gives the key "VisconicDynamicMeter", which is localized and
        /// shown. Null args or a null value are ignored.
        /// </summary>
        private void OutputOptionBoardContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if ((args != null) && (null != args.Value))
            {
                Identity.BoardType = Convert.ToInt32(args.Value);
                SetOrionDeviceName();
                if (ResourceProvider != null)
                {
                    Identity.DeviceName = ResourceProvider.GetString(_DeviceName);


                }
                SetDeviceDisplayName();
            }
        }

        /// <summary>
        /// Sets _DeviceName to a resource key chosen by Identity.BoardType: board 21 maps
        /// GasMeasurementType, board 22 maps ForkType, and board 23 always gives
        /// "CompactDensityMeter". Any other board leaves _DeviceName unchanged. It does not
        /// localize or refresh the display name, so the handlers in this class do both after
        /// calling it.
        /// </summary>
        public void SetOrionDeviceName()
        {
            // Both maps accept only the keys 0, 1, 2, 4 and 8 and are rebuilt on each call. Any
            // other code, such as 3, raises a lookup exception, which is caught below and leaves
            // _DeviceName unchanged.
            Dictionary<int, string> forkDeviceName = new Dictionary<int, string>() { { 0, "ForkDensityMeter" }, { 1, "ForkVisconicMeter" }, { 2, "VisconicmasterMeter" }, { 4, "VisconicDynamicMeter" }, { 8, "DradatiaBasicMeter" } };
            Dictionary<int, string> gasDeviceName = new Dictionary<int, string>() { { 0, "GasDensityMeter" }, { 1, "SGMMeter" }, { 2, "RelativeDensityMeter" }, { 4, "MolecularWeightMeter" }, { 8, "SGMBasicMeter" } };
            try
            {
                object value;
                if (Identity.BoardType == 21)
                {
                    // The read status is not checked. A null value converts to 0 through
                    // Convert.ToInt32, which selects "GasDensityMeter" here and "ForkDensityMeter"
                    // in the fork branch.
                    Read("GasMeasurementType", out value);
                    _DeviceName = gasDeviceName[Convert.ToInt32(value)];
                }
                if (Identity.BoardType == 22)
                {
                    Read("ForkType", out value);
                    _DeviceName = forkDeviceName[Convert.ToInt32(value)];
                   

                }
                if (Identity.BoardType == 23)
                {
                    _DeviceName = "CompactDensityMeter";
                }
                
              

            }
            catch (Exception ex)
            {
                log.Error("Failed to set Orion Device name", ex);
            }
        }

        /// <summary>
        /// Keeps the volume total/inventory unit matched to the volume flow-rate unit. The new flow
        /// code is matched to an enumeration item by value, that item's name is formatted by
        /// UnitFormatter into unit text, the total enumeration item with that exact name is found,
        /// and its value is written. If any step yields null or blank text, nothing is written.
        /// </summary>
        private void VolumeUnitContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            try
            {
                if (args != null && args.Value != null)
                {
                    // Code 253 bypasses the name match and is written to the total unit unchanged.
                    if (args.Value.ToString() != "253")
                    {
                        EnumerationDefinition volumeEnum = NDDADeviceConfiguration.GetEnumeration("StdOrSpclVolumeFlowRateUnitCodeEnumeration");
                        if (volumeEnum != null)
                        {
                            EnumItemDefinition item = volumeEnum.GetItemMatchingValue(args.Value);
                            if (item != null)
                            {
                                string unit = Context.Device.GetFormatter("UnitFormatter").Format(item.Name, "");
                                if (!string.IsNullOrWhiteSpace(unit))
                                {
                                    EnumerationDefinition volume = NDDADeviceConfiguration.GetEnumeration("StdOrSpclVolumeTotalOrInventUnitCodeEnumeration");
                                    if (volume != null)
                                    {
                                        EnumItemDefinition totalitem = volume.GetItemMatchingName(unit);
                                        if (totalitem != null)
                                        {
                                            Write("StdOrSpclVolumeTotalOrInventUnitCode", totalitem.Value);
                                        }

                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        Write("StdOrSpclVolumeTotalOrInventUnitCode", 253);
                    }
                }
            }
            catch (Exception ex)
            {
                // Lookup, format or write failures are logged and otherwise ignored, so the total
                // unit may stay out of step with the flow unit.
                log.Error("Exception Captured", ex);
            }
        }

        /// <summary>
        /// Same value-to-name-to-value chain as the volume handler, using the mass enumerations,
        /// with code 253 again copied through directly.
        /// </summary>
        private void MassUnitContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            try
            {
                if (args != null && args.Value != null)
                {
                    if (args.Value.ToString() != "253")
                    {
                        EnumerationDefinition massEnum = NDDADeviceConfiguration.GetEnumeration("StdOrSpclMassFlowRateUnitCodeEnumeration");
                        if (massEnum != null)
                        {
                            EnumItemDefinition item = massEnum.GetItemMatchingValue(args.Value);
                            if (item != null)
                            {
                                string unit = Context.Device.GetFormatter("UnitFormatter").Format(item.Name, "");
                                if (!string.IsNullOrWhiteSpace(unit))
                                {
                                    EnumerationDefinition mass = NDDADeviceConfiguration.GetEnumeration("StdOrSpclMassTotalOrInventUnitCodeEnumeration");
                                    if (mass != null)
                                    {
                                        EnumItemDefinition totalitem = mass.GetItemMatchingName(unit);
                                        if (totalitem != null)
                                        {
                                            Write("StdOrSpclMassTotalOrInventUnitCode", totalitem.Value);
                                        }

                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        Write("StdOrSpclMassTotalOrInventUnitCode", 253);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }

        /// <summary>
        /// Same chain for the gas standard volume units, writing GSVTotalOrInventUnitCode.
        /// </summary>
        private void GasUnitContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            try
            {
                if (args != null && args.Value != null)
                {
                    if (args.Value.ToString() != "253")
                    {
                        EnumerationDefinition gasEnum = NDDADeviceConfiguration.GetEnumeration("GSVFlowRateUnitCodeEnumeration");
                        if (gasEnum != null)
                        {
                            EnumItemDefinition item = gasEnum.GetItemMatchingValue(args.Value);
                            if (item != null)
                            {
                                string unit = Context.Device.GetFormatter("UnitFormatter").Format(item.Name, "");
                                if (!string.IsNullOrWhiteSpace(unit))
                                {
                                    EnumerationDefinition gas = NDDADeviceConfiguration.GetEnumeration("GSVTotalOrInventUnitCodeEnumeration");
                                    if (gas != null)
                                    {
                                        EnumItemDefinition totalitem = gas.GetItemMatchingName(unit);
                                        if (totalitem != null)
                                        {
                                            Write("GSVTotalOrInventUnitCode", totalitem.Value);
                                        }

                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        Write("GSVTotalOrInventUnitCode", 253);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }

        /// <summary>
        /// The frequency-input flow code is written to the total/inventory item as-is, with no
        /// enumeration mapping, so both items must share one code set.
        /// </summary>
        private void FIFlowRateUnitContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            try
            {
                if ((args != null) && (null != args.Value))
                {
                    Write("FrequencyInputTotalorInventoryUnitCode", args.Value);
                    
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }

        /// <summary>
        /// Any non-null new tag replaces DeviceTag through ToString and rebuilds the display name.
        /// Unlike the FieldbusTag read in Initialize, no trimming or padding is applied here.
        /// </summary>
        void tagContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            try
            {
                if ((args != null) && (null != args.Value))
                {
                    Identity.DeviceTag = args.Value.ToString();
                    SetDeviceDisplayName();
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }

        /// <summary>
        /// Each subscription is fetched by name, filled only with items whose tags the
        /// configuration defines, and activated only when it holds at least one item, so a device
        /// lacking every tag in a group gets no polling for it. The IsHart feature mostly lengthens
        /// intervals to 240; the fault and communication groups keep fixed intervals. Handlers are
        /// attached before Subscribe so that the first results reach them.
        /// </summary>
        void InitializeSubscriptions()
        {

            IDeviceDataSubscription feedubscription = GetOrCreateSubscription("FeatureKeyCode");

            if (Identity.DeviceTypeCode != TypeCode.Orion_2550)
            {
                // This subscription gets no items in this method, so it is activated below only if
                // it already holds some.
                channelAssignmentSubscription = GetOrCreateSubscription("ChannelAssignment");
            }
            else
            {
                channelAssignmentSubscription = GetOrCreateSubscription("OutputChannelBTypeAssignment");
            }

            // Every FeatureDefinition under "featureSection" is registered through
            // GetOrCreateFeature, so IsFeatureEnabled calls made later can find it.
            foreach (FeatureDefinition feature in ((ProLink.Core.Configuration.Configuration)DeviceConfiguration).GetSection
                ("featureSection").Children.OfType<FeatureDefinition>())
            {
                GetOrCreateFeature(feature.Name);
            }
            // FeatureKeyCode is added for every type except Orion. For an Orion device the
            // subscription is activated below only if it already held items.
            if (Identity.DeviceTypeCode != TypeCode.Orion && feedubscription != null)
            {
                foreach (string fitemTag in new string[] { "FeatureKeyCode" })
                {

                    if (Context.Device.NDDADeviceConfiguration.GetDataItemTag(fitemTag) != null)
                    {
                        feedubscription.AddItem((new Item(fitemTag)));
                    }
                }
            }


            if (feedubscription != null && feedubscription.GetItems().Count() >= 1)
            {
                // The interval is 240 with IsHart and 60 otherwise. UpdateLastReadTime, Subscribe
                // and then Execute run in that order, so values are fetched without waiting for
                // the first interval to pass.
                feedubscription.PublishingInterval = IsFeatureEnabled("IsHart") ? 240 : 60;
                feedubscription.UpdateLastReadTime();
                feedubscription.Subscribe();
                feedubscription.Execute();

            }
            if (channelAssignmentSubscription.GetItems().Count() >= 1)
            {
                channelAssignmentSubscription.PublishingInterval = IsFeatureEnabled("IsHart") ? 240 : 60;
                channelAssignmentSubscription.UpdateLastReadTime();
                channelAssignmentSubscription.Subscribe();
                channelAssignmentSubscription.Execute();
            }

            // Unlike most groups here, Execute runs before Subscribe and the interval starts at
            // 10. Only after subscribing is it raised to 60 when IsHart is on.
            IDeviceDataSubscription StdandSpecialVolumeUnit = GetOrCreateSubscription("EnableGasStdVolCalcs");
            if (StdandSpecialVolumeUnit != null)
            {
                foreach (string itemTag in new string[] { "EnableGasStdVolCalcs" })
                {

                    if (Context.Device.NDDADeviceConfiguration.GetDataItemTag(itemTag) != null)
                    {
                        StdandSpecialVolumeUnit.AddItem((new Item(itemTag)));
                    }
                }
            }

            if (StdandSpecialVolumeUnit != null && StdandSpecialVolumeUnit.GetItems().Count() >= 1)
            {
                StdandSpecialVolumeUnit.PublishingInterval = 10;
                StdandSpecialVolumeUnit.Execute();
                StdandSpecialVolumeUnit.Subscribe();
                if (IsFeatureEnabled("IsHart"))
                    StdandSpecialVolumeUnit.PublishingInterval = 60;
            }

            // Collects the output-variable assignment items for up to five outputs. It polls every
            // 10 without HART and every 240 with it, and it is subscribed without an immediate
            // Execute.
            IDeviceDataSubscription channelVariableAssignmentSubscription = GetOrCreateSubscription("ChannelVariableAssignment");
            if (channelVariableAssignmentSubscription != null)
            {
                foreach (string itemTag in new string[] { "PrimaryMAOVariableCode", "SecondaryVariableCodeHART", "TertiaryMAOSource", "FreqPulseOutputVariableCode", "SecondaryfrequencyOutputSource" })
                {

                    if (Context.Device.NDDADeviceConfiguration.GetDataItemTag(itemTag) != null)
                    {
                        channelVariableAssignmentSubscription.AddItem((new Item(itemTag)));
                    }
                }
            }


            if (channelVariableAssignmentSubscription != null && channelVariableAssignmentSubscription.GetItems().Count() >= 1)
            {
                channelVariableAssignmentSubscription.PublishingInterval = 10;
                if (IsFeatureEnabled("IsHart"))
                    channelVariableAssignmentSubscription.PublishingInterval = 240;
                channelVariableAssignmentSubscription.Subscribe();
            }

            // Range end values for three outputs: every 30, or 240 under HART.
            IDeviceDataSubscription OutputModelSubscription = GetOrCreateSubscription("ChannelOutputRange");
            if (OutputModelSubscription != null)
            {
                foreach (string itemTag in new string[] { "PrimaryVariableAt4mA", "PrimaryVariableAt20mA", "SecondaryVariableAt4mA", "SecondaryVariableAt20mA", "TertiaryMAOLRV", "TertiaryMAOURV" })
                {

                    if (Context.Device.NDDADeviceConfiguration.GetDataItemTag(itemTag) != null)
                    {
                        OutputModelSubscription.AddItem((new Item(itemTag)));
                    }
                }
            }


            if (OutputModelSubscription != null && OutputModelSubscription.GetItems().Count() >= 1)
            {
                OutputModelSubscription.PublishingInterval = 30;
                if (IsFeatureEnabled("IsHart"))
                    OutputModelSubscription.PublishingInterval = 240;
                OutputModelSubscription.Subscribe();
            }

            // Up to three discrete output assignments, polled every 30, or 240 under HART.
            IDeviceDataSubscription discreteOutputAssignmentSubscription = GetOrCreateSubscription("DiscreteOutputAssignment");
            if (discreteOutputAssignmentSubscription != null)
            {
                foreach (string itemTag in new string[] { "DiscreteOutput1Assignment", "DiscreteOutput2Assignment", "DiscreteOutput3Assignment" })
                {

                    if (Context.Device.NDDADeviceConfiguration.GetDataItemTag(itemTag) != null)
                    {
                        discreteOutputAssignmentSubscription.AddItem((new Item(itemTag)));
                    }
                }
            }
            if (discreteOutputAssignmentSubscription != null && discreteOutputAssignmentSubscription.GetItems().Count() >= 1)
            {
                discreteOutputAssignmentSubscription.PublishingInterval = IsFeatureEnabled("IsHart") ? 240 : 30;
                discreteOutputAssignmentSubscription.Subscribe();
            }

            // Results feed DeviceStatus through subscription_DeviceSubscriptionEvent. The
            // immediate Execute is skipped under HART, and the interval of 10 is set after
            // Subscribe and is the same with or without HART.
            IDeviceDataSubscription DeviceFaultSubscription = GetOrCreateSubscription("DeviceFaultStatus");
            if (DeviceFaultSubscription != null)
            {
                foreach (string itemTag in new string[] { "DeviceFaultStatus" })
                {

                    if (Context.Device.NDDADeviceConfiguration.GetDataItemTag(itemTag) != null)
                    {
                        DeviceFaultSubscription.AddItem((new Item(itemTag)));
                    }
                }
            }
            if (DeviceFaultSubscription != null && DeviceFaultSubscription.GetItems().Count() >= 1)
            {
                DeviceFaultSubscription.DeviceSubscriptionEvent += subscription_DeviceSubscriptionEvent;
                if (!IsFeatureEnabled("IsHart"))
                    DeviceFaultSubscription.Execute();
                DeviceFaultSubscription.Subscribe();
                DeviceFaultSubscription.PublishingInterval = 10;
            }

            // Polled every 5 with or without HART; IsRefereshPublishIntervalAllowed is set to
            // false before subscribing.
            IDeviceDataSubscription DeviceCommunicationSubscription = GetOrCreateSubscription("DeviceCommunicationStatus");
            if (DeviceCommunicationSubscription != null)
            {
                foreach (string itemTag in new string[] { "DeviceCommunicationStatus" })
                {

                    if (Context.Device.NDDADeviceConfiguration.GetDataItemTag(itemTag) != null)
                    {
                        DeviceCommunicationSubscription.AddItem((new Item(itemTag)));
                    }
                }
                
            }
            if (DeviceCommunicationSubscription != null && DeviceCommunicationSubscription.GetItems().Count() >= 1)
            {
                DeviceCommunicationSubscription.DeviceSubscriptionEvent += subscription_DeviceCommunicationSubscriptionEvent;
                DeviceCommunicationSubscription.PublishingInterval = 5;
                DeviceCommunicationSubscription.IsRefereshPublishIntervalAllowed=false;
                DeviceCommunicationSubscription.Subscribe();

            }

            // Runs only for the one vendor code tested here. A single tag is added:
            // HART_EnableWriteProtection when IsHart is on, else EnableWriteProtection, and only
            // if the configuration defines it.
            if (Context.Device.Identity.VendorCode == VendorCode.MicroMotion)
            {
                var writeProtectionErrorSubscription = GetOrCreateSubscription("WriteProtectionErrorSubscription");
                if (writeProtectionErrorSubscription != null)
                {
                    string eveTag = "EnableWriteProtection";
                    if(IsFeatureEnabled("IsHart"))
                    {
                        eveTag= "HART_EnableWriteProtection";
                    }
                    if (Context.Device.NDDADeviceConfiguration.GetDataItemTag(eveTag) != null)
                    {
                        writeProtectionErrorSubscription.AddItem((new Item(eveTag)));
                    }
                    if (writeProtectionErrorSubscription.GetItems().Count() >= 1)
                    {
                        writeProtectionErrorSubscription.DeviceSubscriptionEvent += WriteProtectionErrorSubscription_DeviceSubscriptionEvent;
                        // Polled every 15, or 240 under HART, with
                        // IsRefereshPublishIntervalAllowed set to false as for the communication
                        // group.
                        writeProtectionErrorSubscription.PublishingInterval = 15;
                        if (IsFeatureEnabled("IsHart"))
                            writeProtectionErrorSubscription.PublishingInterval = 240;
                        writeProtectionErrorSubscription.IsRefereshPublishIntervalAllowed = false;
                        writeProtectionErrorSubscription.Subscribe();
                    }
                        
                }
            }

            // Covers 32 label items: user-defined names and device labels for totalizers 1 to 14,
            // plus four SG calibration labels. ContainsItem skips any that the fetched
            // subscription already holds, so it never receives duplicates.
            var dynamicLabelAssignmentSubscription = GetOrCreateSubscription("DynamicLabelAssignment");
            if (dynamicLabelAssignmentSubscription != null)
            {
                foreach (string itemTag in new string[] { "Totalizer1UserDefinedName", "Totalizer2UserDefinedName", "Totalizer3UserDefinedName", "Totalizer4UserDefinedName",
                    "Totalizer5UserDefinedName", "Totalizer6UserDefinedName", "Totalizer7UserDefinedName","Totalizer8InvUserDefinedName",
                    "Totalizer9InvUserDefinedName", "Totalizer10InvUserDefinedName", "Totalizer11InvUserDefinedName", "Totalizer12InvUserDefinedName", 
                    "Totalizer13InvUserDefinedName", "Totalizer14InvUserDefinedName","Totalizer1Devicelabel", 
                    "Totalizer2Devicelabel", "Totalizer3Devicelabel", "Totalizer4Devicelabel", "Totalizer5Devicelabel", "Totalizer6Devicelabel", 
                    "Totalizer7Devicelabel","Totalizer8InvDevicelabel", "Totalizer9InvDevicelabel", "Totalizer10InvDevicelabel", "Totalizer11InvDevicelabel", 
                    "Totalizer12InvDevicelabel", "Totalizer13InvDevicelabel", "Totalizer14InvDevicelabel", "SGCalibration1Label","SGCalibration2Label","SGCalibration3Label",
                    "SGCalibration4Label"})
                {

                    if (Context.Device.NDDADeviceConfiguration.GetDataItemTag(itemTag) != null)
                    {
                        var item = new Item(itemTag);
                        if (!dynamicLabelAssignmentSubscription.ContainsItem(item.Name))
                        {
                            dynamicLabelAssignmentSubscription.AddItem(item);
                        }
                    }
                }
            }

            if (dynamicLabelAssignmentSubscription.GetItems().Count() >= 1)
            {
                dynamicLabelAssignmentSubscription.DeviceSubscriptionEvent += DynamicLabelAssignmentSubscription_DeviceSubscriptionEvent;
                // Polled every 15, or 240 under HART, with results forwarded to SetDynamicLabel.
                dynamicLabelAssignmentSubscription.PublishingInterval = 15;
                if (IsFeatureEnabled("IsHart"))
                    dynamicLabelAssignmentSubscription.PublishingInterval = 240;
                dynamicLabelAssignmentSubscription.Subscribe();
            }
        }

        /// <summary>
        /// Hands each polled label result to Context.Device.SetDynamicLabel one by one; a null
        /// event is ignored.
        /// </summary>
        private void DynamicLabelAssignmentSubscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            if (eventArgs != null)
            {
                foreach (ItemValueResult itemResult in eventArgs.ItemValueResultCollection)
                {
                    Context.Device.SetDynamicLabel(itemResult);
                }

            }

        }

        /// <summary>
        /// Translates the write-protection item into
        /// WriteProtectionErrorMessage.IsWriteProtectionEnabled. The plain tag is taken as a
        /// boolean. For the HART tag only the value 9 means enabled and any other value means
        /// disabled. If both tags were present, the HART check runs second and wins.
        /// </summary>
        void WriteProtectionErrorSubscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            try
            {
                if ((eventArgs != null) && (null != eventArgs.ItemValueResultCollection) && eventArgs.ItemValueResultCollection.Contains("EnableWriteProtection"))
                {
                    WriteProtectionErrorMessage.IsWriteProtectionEnabled = Convert.ToBoolean(eventArgs.ItemValueResultCollection["EnableWriteProtection"].Value);
                }

                if ((eventArgs != null) && (null != eventArgs.ItemValueResultCollection) && eventArgs.ItemValueResultCollection.Contains("HART_EnableWriteProtection"))
                {
                    if (Convert.ToInt16(eventArgs.ItemValueResultCollection["HART_EnableWriteProtection"].Value) == 9)
                    {
                        WriteProtectionErrorMessage.IsWriteProtectionEnabled = true;
                    }
                    else
                    {
                        WriteProtectionErrorMessage.IsWriteProtectionEnabled = false;
                    }
                }
            }

            catch (Exception ex)
            {
                // A value that cannot be converted is logged, and the flag keeps its previous
                // state.
                log.Error("Failed to convert Write Protection value to boolean", ex);
            }
        }

        /// <summary>
        /// Copies the polled fault status into DeviceStatus as a 16-bit integer whenever the result
        /// contains that item.
        /// </summary>
        void subscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            if ((eventArgs != null) && (null != eventArgs.ItemValueResultCollection) && eventArgs.ItemValueResultCollection.Contains("DeviceFaultStatus"))
            {
                DeviceStatus=Convert.ToInt16(eventArgs.ItemValueResultCollection["DeviceFaultStatus"].Value);
            }
        }

        /// <summary>
        /// Copies the polled communication status into DeviceCommunicationStatus in the same way;
        /// other items in the result are ignored.
        /// </summary>
        void subscription_DeviceCommunicationSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            if ((eventArgs != null) && (null != eventArgs.ItemValueResultCollection) && eventArgs.ItemValueResultCollection.Contains("DeviceCommunicationStatus"))
            {
                DeviceCommunicationStatus = Convert.ToInt16(eventArgs.ItemValueResultCollection["DeviceCommunicationStatus"].Value);
            }
        }

        /// <summary>
        /// Returns -1 when the read status is not good, otherwise the value converted to int. A
        /// good read with a null value therefore returns 0, not -1.
        /// </summary>
        public int GetChannelBAssignment()
        {
            object Channelbassignment = null;
            int assignment = -1;
            if (StatusCode.IsGood(Read("OutputChannelBTypeAssignment", out Channelbassignment)))
                assignment = Convert.ToInt32(Channelbassignment);
            return assignment;
        }

        /// <summary>
        /// Same contract as GetChannelBAssignment, reading the channel C assignment item instead.
        /// </summary>
        public int GetChannelCAssignment()
        {
            object Channelcassignment = null;
            int assignment = -1;
            if (StatusCode.IsGood(Read("OutputChannelCTypeAssignment", out Channelcassignment)))
                assignment = Convert.ToInt32(Channelcassignment);
            return assignment;
        }

    }

}
