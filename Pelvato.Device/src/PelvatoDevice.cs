/*
 * Builds the client-side device object for this transmitter family. Initialize fills the device
 * identity from the registry configuration, picks a localized device name, reads the tag from the
 * device if none is set, and builds the display name. It then listens to the tag value container
 * so later tag changes rebuild the display name, and wraps the resource provider in an
 * RMResourceProvider set to the configured language. Images, data subscriptions and UI are set up
 * last, in that order. The subscriptions poll license, feature, channel, range, fault,
 * communication and write-protection items, and their handlers copy received values into
 * DeviceStatus, DeviceCommunicationStatus and the write-protection flag.
 */
using System;
using System.Linq;
using System.Text;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Controls;
using NLog;
using ProLink.Core.Configuration;
using Unity;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Regions;

namespace Pelvato.Device
{
	/// <summary>
	/// Device UI type whose base class receives the Unity container, event aggregator, region
	/// manager and data source unchanged through the constructor; everything specific to this
	/// device happens in Initialize.
	/// </summary>
	public class PelvatoDevice : DeviceUI
	{

		#region Local Variable
		/// <summary>
		/// Shared class logger; Initialize and the tag handler log the exceptions they catch here
		/// instead of rethrowing them.
		/// </summary>
		static readonly Logger log = LogManager.GetCurrentClassLogger();
		/// <summary>
		/// Kept as a protected field, unlike the other subscriptions, which are locals of
		/// InitializeSubscriptions; its events set DeviceStatus from the DeviceFaultStatus item.
		/// </summary>
		protected IDeviceDataSubscription _DeviceFaultStatusSubscription;
		/// <summary>
		/// Created in Initialize around the provider that is current at that point; after that it
		/// replaces both this.ResourceProvider and Context.ResourceProvider.
		/// </summary>
		private RMResourceProvider _RMResourceProvider;
		#endregion Local Variable

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="unityContainer"></param>
		/// <param name="eventAggregator"></param>
		/// <param name="regionManager"></param>
		/// <param name="dataSource"></param>
		public PelvatoDevice(IUnityContainer unityContainer,IEventAggregator eventAggregator,IRegionManager regionManager, IDataSource dataSource)
			: base(unityContainer, eventAggregator, regionManager, dataSource)
		{

		}
		#endregion Constructor

		#region Private Method

        /// <summary>
        /// Builds the caption from the identity, e.g. tag FT-101, name 8700 and address 3 give
        /// "[FT-101] 8700 - Address 3". Called at the end of the identity setup in Initialize and
        /// again from the tag handler, so the caption follows tag edits.
        /// </summary>
        private void SetDeviceDisplayName()
        {
            //[Tag Name] Model - Address
            string displayName = "[" + this.Identity.DeviceTag + "] " + this.Identity.DeviceName + " - Address ";
            // An IPADDRESS identity entry, when present, takes the place of Identity.Address in
            // the caption.
            if (this.Identity.ContainsKey("IPADDRESS"))
            {
                displayName += this.Identity["IPADDRESS"].ToString();
            }
            else
            {
                displayName += this.Identity.Address.ToString();
            }

            // The device's DisplayName and the identity's copy are both set, so the two stay
            // equal.
            this.DisplayName = displayName;
            this.Identity.DisplayName = this.DisplayName;
        }
		#endregion Private Method



		#region Overriden Methods
		/// <summary>
		/// Initialize the device instance with specific actions required for that device
		/// </summary>
		public override void Initialize()
		{
            // Base initialization runs first and outside the try block, so a failure there
            // propagates. A failure in the identity and resource steps below is only logged, and
            // the image, subscription and UI setup still run.
            base.Initialize();
            try
            {
                // val starts as a boxed -1 but is reset to an empty string before its first real
                // use.
                object val = -1;
                StatusCode status = StatusCode.Good;

                // Registry lookup keyed on the vendor and device type codes as strings; its name,
                // vendor and category seed the identity before any localization.
                DeviceInformationDefinition info = DeviceRegistry.Configuration.GetDeviceInformation(Identity.VendorCode.ToString(), Identity.DeviceTypeCode.ToString());
                Identity.DeviceModel = info.Name;
                Identity.DeviceName = info.Name;
                Identity.VendorName = info.VendorName;
                Identity.DeviceCategory = info.DeviceCategory;

                //Resource Provider is not null for online connection
                if (this.ResourceProvider != null)
                {
                    Identity.DeviceName = ResourceProvider.GetString(_DeviceName);
                    Identity.VendorName = ResourceProvider.GetString(info.VendorName);
                }

                // Empty string used as the tag when the identity has none and the read below
                // fails.
                val = string.Empty;

                // Tag_Str8 is read from the device only when the identity carries no tag. A read
                // counts only with result code 0 and a non-null value; otherwise the empty tag
                // stays.
                if (string.IsNullOrEmpty(Identity.DeviceTag.ToString()))
                {
                    Identity.DeviceTag = val.ToString();

                    if (Read("Tag_Str8", out val).Code == 0 && val != null)
                    {
                        Identity.DeviceTag = val.ToString();
                    }
                }

                // The _DeviceName chosen here is the key passed to ResourceProvider.GetString
                // below: for type code 60 it is whatever GetModelName leaves in it, otherwise the
                // registry label.
                if (Identity.DeviceTypeCode == 60) // 4088 Device
                {
                    //Get Model Name for 4088 Device                                      
                    GetModelName();

                    // The combined model name is mapped to its underscore form, e.g. 8712EM/8732EM
                    // becomes 8712EM_8732EM, before it is used as a resource key.
                    if (this._DeviceName == "8712EM/8732EM")
                    {
                        this._DeviceName = "8712EM_8732EM";
                    }
                    //else keep it as is
                }
                else
                {
                    _DeviceName = info.Label;
                }

                //Resource Provider is not null for online connection
                if (this.ResourceProvider != null)
                {
                    // Localizes again with the _DeviceName chosen above; without a resource
                    // provider the identity keeps the registry name and vendor.
                    Identity.DeviceName = ResourceProvider.GetString(_DeviceName);
                    Identity.VendorName = ResourceProvider.GetString(info.VendorName);
                }

                // The display name is built only after the tag, name and address are settled.
                SetDeviceDisplayName();

                //Subscribing the event to handle the ValueChange of Tag
                IValueContainer tagContainer = GetOrCreateValueContainer("Tag_Str8");
                // The handler keeps Identity.DeviceTag and the caption in step with later Tag_Str8
                // changes; if no container is returned, the tag stays at what was set above.
                if (tagContainer != null)
                {
                    tagContainer.ValueChanged += new ValueChangedDelegate(tagContainer_ValueChanged);
                }

                // The current provider is wrapped, not dropped, and the wrapper gets
                // ProLinkSettings.Language before it is installed on both the device and its
                // context, so later string lookups go through it.
                _RMResourceProvider = new RMResourceProvider(this.ResourceProvider);                            
                _RMResourceProvider.SetCurrentUICulture(ProLinkSettings.Language);

                this.ResourceProvider = _RMResourceProvider;
                this.Context.ResourceProvider = _RMResourceProvider;              
            }
            catch (Exception ex)
            {
                // The exception is swallowed here, so the identity may be only partly filled when
                // the steps below run.
                log.Error("Not able to initilize ClientNDDADevice", ex);
            }


			// These run even when the identity block failed; subscriptions are set up before the
			// UI.
			InitializeImages();

			InitializeSubscriptions();
		    InitializeUI();
		}

        /// <summary>
        /// Runs on each Tag_Str8 change. A null event or null value leaves the tag unchanged, and
        /// any exception is logged rather than passed back to the caller that raised the event.
        /// </summary>
        private void tagContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            try
            {
                if (args != null && args.Value != null)
                {
                    this.Identity.DeviceTag = args.Value.ToString();
                    SetDeviceDisplayName();
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured",ex);
            }
        }


        /// <summary>
        /// All the subscription for Opening should happen here
        /// </summary>
        private void InitializeSubscriptions()
        {            
            // Both subscriptions are fetched before the feature loop; items are added to them only
            // further down.
            IDeviceDataSubscription FeatureSubscription = GetOrCreateSubscription("EnableGasStdVolCalcs");
            IDeviceDataSubscription licenseSubscription = GetOrCreateSubscription("license_state_0");
            
            // Creates a feature for each FeatureDefinition child of the featureSection
            // configuration element; OfType skips other child types.
            foreach (FeatureDefinition featureDfn in ((ConfigurationElement)DeviceConfiguration.GetSection("featureSection")).Children.OfType<FeatureDefinition>())
            {
                GetOrCreateFeature(featureDfn.Name);
            }

            if (licenseSubscription != null)
            {
                // An item is added only when the device configuration defines a data item tag for
                // it. The same check is repeated for every tag in this method, so a device lacking
                // a tag gets no item instead of an error.
                if (((ProLink.Core.Device)Context.Device).NDDADeviceConfiguration.GetDataItemTag("license_state_0") != null)
                    licenseSubscription.AddItem(new Item("license_state_0"));
            }            

            #region Licenses
            // The license subscription starts only when it holds at least one item. It polls at
            // interval 20, and its last-read time is reset before Subscribe and Execute.
            if (licenseSubscription != null && licenseSubscription.GetItems().Count() >= 1)
            {
                licenseSubscription.PublishingInterval = 20;
                licenseSubscription.UpdateLastReadTime();
                licenseSubscription.Subscribe();
                licenseSubscription.Execute();
            }
            #endregion Licenses

            #region Feature Licenses
            // Unlike the license block, this subscription and the channel and range ones start
            // even when no tag was added, and they call Execute before Subscribe.
            if (FeatureSubscription != null)
            {
                foreach (string licenseTag in new string[] { "EnableGasStdVolCalcs" })
                {
                    if (((ProLink.Core.Device)Context.Device).NDDADeviceConfiguration.GetDataItemTag(licenseTag) != null)
                        FeatureSubscription.AddItem(new Item(licenseTag));
                }
                FeatureSubscription.PublishingInterval = 60;
                FeatureSubscription.Execute();
                FeatureSubscription.Subscribe();
            }
            #endregion Feature Licenses

            #region Channel Variat Assignment

            // Channel variable assignment tags, polled at interval 10; each tag missing from this
            // device's configuration is skipped on its own.
            IDeviceDataSubscription cvaSubscription = GetOrCreateSubscription("ChannelVariableAssignment");
            if (cvaSubscription != null)
            {
                foreach (string cvaTag in new string[]{"PrimaryMAOVariableCode",
                                                        "dio_output_option_1",    
                                                        "dio_input_option_1",    
                                                        "dio_input_option_1_Modbus",    
                                                        "dio_output_option_2"})
                {
                    if (((ProLink.Core.Device)Context.Device).NDDADeviceConfiguration.GetDataItemTag(cvaTag) != null)
                        cvaSubscription.AddItem(new Item(cvaTag));
                }
                cvaSubscription.PublishingInterval = 10;
                cvaSubscription.Execute();
                cvaSubscription.Subscribe();
            }
            #endregion Channel Variat Assignment


            #region Channel Range and Snesor Limits
            // Output range values at the 4 mA and 20 mA points, polled at interval 10.
            IDeviceDataSubscription curRangeSubscription = GetOrCreateSubscription("ChannelOutputRange");
            if (curRangeSubscription != null)
            {
                foreach (string curRangeTag in new string[] {"PrimaryVariableAt4mA",
                                                        "PrimaryVariableAt20mA"})
                {
                    if (((ProLink.Core.Device)Context.Device).NDDADeviceConfiguration.GetDataItemTag(curRangeTag) != null)
                        curRangeSubscription.AddItem(new Item(curRangeTag));
                }
                curRangeSubscription.PublishingInterval = 10;
                curRangeSubscription.Execute();
                curRangeSubscription.Subscribe();
            }

            #endregion Channel Range and Snesor Limits

            #region Device Fault Status
            // Fault status events feed subscription_DeviceSubscriptionEvent, which sets
            // DeviceStatus.
            _DeviceFaultStatusSubscription = GetOrCreateSubscription("DeviceFaultStatus");

            if (_DeviceFaultStatusSubscription != null)
            {
                foreach (string subscriptionTag in new string[] { "DeviceFaultStatus" })
                {
                    if (((ProLink.Core.Device)Context.Device).NDDADeviceConfiguration.GetDataItemTag(subscriptionTag) != null)
                        _DeviceFaultStatusSubscription.AddItem(new Item(subscriptionTag));
                }
            }

            _DeviceFaultStatusSubscription.DeviceSubscriptionEvent += new DeviceSubscriptionEventDelegate(subscription_DeviceSubscriptionEvent);

            _DeviceFaultStatusSubscription.Execute();
            _DeviceFaultStatusSubscription.Subscribe();

            //Set the refresh interval as 10 seconds for HART DEVICE
            if (IsFeatureEnabled("IsHart"))
            {
                // For HART devices the interval is changed to 10 after Subscribe has already been
                // called.
                _DeviceFaultStatusSubscription.PublishingInterval = 10;
            }

            #endregion Device Fault Status

            #region DeviceCommunicationStatusSubscription
            // Communication status polls at interval 5 and keeps that interval on errors; its
            // events set DeviceCommunicationStatus.
            IDeviceDataSubscription communicationStatusSubscription = GetOrCreateSubscription("DeviceCommunicationStatus");

            if (communicationStatusSubscription != null)
            {
                foreach (string subscriptionTag in new string[] { "DeviceCommunicationStatus" })
                {
                    if (((ProLink.Core.Device)Context.Device).NDDADeviceConfiguration.GetDataItemTag(subscriptionTag) != null)
                        communicationStatusSubscription.AddItem(new Item(subscriptionTag));
                }
            }

            communicationStatusSubscription.DeviceSubscriptionEvent += new DeviceSubscriptionEventDelegate(subscription_DeviceCommunicationSubscriptionEvent);
            communicationStatusSubscription.PublishingInterval = 5;
            communicationStatusSubscription.IsRefereshPublishIntervalAllowed = false;//Don't try to increase the time interval on error

            communicationStatusSubscription.Execute();
            communicationStatusSubscription.Subscribe();

            #endregion DeviceCommunicationStatusSubscription

            #region Write Protection Error Subscription

            IDeviceDataSubscription writeProtectionErrorSubscription = GetOrCreateSubscription("WriteProtectionErrorSubscription");

            if (writeProtectionErrorSubscription != null)
            {
                // HART devices expose write protection under a different tag. Exactly one of the
                // two tags is tried, and it is added only if the configuration defines it.
                string strWriteProtectionTag = "EnableWriteProtection";
                if (IsFeatureEnabled("IsHart"))
                {
                    strWriteProtectionTag = "HART_EnableWriteProtection";
                }
                if (((ProLink.Core.Device)Context.Device).NDDADeviceConfiguration.GetDataItemTag(strWriteProtectionTag) != null)
                    writeProtectionErrorSubscription.AddItem(new Item(strWriteProtectionTag));

                // Nothing is subscribed when the chosen tag is missing. Otherwise polling runs at
                // 5, or 20 for HART, and the interval is not raised on error.
                if (writeProtectionErrorSubscription.GetItems().Count() >= 1)
                {
                    writeProtectionErrorSubscription.DeviceSubscriptionEvent += new DeviceSubscriptionEventDelegate(WriteProtectionErrorSubscription_DeviceSubscriptionEvent);
                    writeProtectionErrorSubscription.PublishingInterval = 5;

                    //Set the refresh interval as 20 (min) seconds for HART DEVICE
                    if (IsFeatureEnabled("IsHart"))
                    {
                        writeProtectionErrorSubscription.PublishingInterval = 20;
                    }

                    writeProtectionErrorSubscription.IsRefereshPublishIntervalAllowed = false;//Don't try to increase the time interval on error
                    writeProtectionErrorSubscription.Execute();
                    writeProtectionErrorSubscription.Subscribe();
                }
            }
            #endregion Write Protection Error Subscription                        
        }

        /// <summary>
        /// Sets WriteProtectionErrorMessage.IsWriteProtectionEnabled from either tag. If both
        /// appeared in one result, the HART value, checked second, would win.
        /// </summary>
        void WriteProtectionErrorSubscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
           if (eventArgs != null && eventArgs.ItemValueResultCollection != null && eventArgs.ItemValueResultCollection.Contains("EnableWriteProtection"))
            {
                // Convert.ToBoolean gives false for null, treats any nonzero number as true,
                // accepts the strings True and False, and throws on other strings such as "1".
                WriteProtectionErrorMessage.IsWriteProtectionEnabled = Convert.ToBoolean(eventArgs.ItemValueResultCollection["EnableWriteProtection"].Value);
            }

           if (eventArgs != null && eventArgs.ItemValueResultCollection != null && eventArgs.ItemValueResultCollection.Contains("HART_EnableWriteProtection"))
            {
                WriteProtectionErrorMessage.IsWriteProtectionEnabled = Convert.ToBoolean(eventArgs.ItemValueResultCollection["HART_EnableWriteProtection"].Value);
            }
        }

        /// <summary>
        /// Interpret Device Fault Status from the subscription
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        void subscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {           

            if (eventArgs != null && eventArgs.ItemValueResultCollection != null && eventArgs.ItemValueResultCollection.Contains("DeviceFaultStatus"))
            {
                // Convert.ToInt16 throws OverflowException for values outside -32768 to 32767,
                // e.g. 40000, and this handler does not catch it.
                DeviceStatus = Convert.ToInt16(eventArgs.ItemValueResultCollection["DeviceFaultStatus"].Value);
            }
        }

        void subscription_DeviceCommunicationSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            if (eventArgs != null && eventArgs.ItemValueResultCollection != null && eventArgs.ItemValueResultCollection.Contains("DeviceCommunicationStatus"))
            {
                // Same conversion rule as the fault status handler; an event without this item
                // leaves the last status in place.
                DeviceCommunicationStatus = Convert.ToInt16(eventArgs.ItemValueResultCollection["DeviceCommunicationStatus"].Value);
            }
        }
        #endregion Overriden Methods
    }


}
