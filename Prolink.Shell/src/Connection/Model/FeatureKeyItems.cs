/*
 * Builds the lists of licensable feature and channel options that a connection screen offers for a
 * device. Each option pairs a numeric code with a display label. Every code is a single-bit value.
 * The static factory methods create a fresh list on each call and append items in a fixed order.
 * The device-specific factories first resolve an IResourceProvider from the supplied container
 * into a static field, then use it to look up each label by key. The choice of items depends only
 * on the device type code, firmware version, option board and interface values passed in.
 */
using ProLink.Controls;
using System.Text;


namespace Prolink.Shell.Connection.Model
{
    /// <summary>
    /// Holds one feature option as a numeric code and a label, and is the element type of
    /// FeatureKeyItemList.
    /// </summary>
    public class FeatureKeyItem
    {
        #region [---->   Variables  <----]

        private int code;
        private string name;
        #endregion

        #region [---->   Properties  <----]

        public int Code
        {
            get
            {
                return code;
            }
            set
            {
                code = value;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        #endregion

        #region [---->   Constructor  <----]

        /// <summary>
        /// Leaves code at 0 and name null, so ToString returns null until Name is assigned.
        /// </summary>
        public FeatureKeyItem()
        {

        }

        public FeatureKeyItem(int code, string name)
        {
            this.code = code;
            this.name = name;
        }

        #endregion

        #region [---->   ToString()  <----]

        /// <summary>
        /// Returns the label, so anything that converts the item to a string shows the feature name
        /// rather than the type name.
        /// </summary>
        public override string ToString()
        {
            return name;
        }
        #endregion
    }

    /// <summary>
    /// Has the same shape as FeatureKeyItem but is a separate type, and it is the element type held
    /// by ChannelLicenseKeyItemList.
    /// </summary>
    public class ChannelFeatureKeyItem
    {
        #region [---->   Variables  <----]

        private int code;
        private string name;
        #endregion

        #region [---->   Properties  <----]

        public int Code
        {
            get
            {
                return code;
            }
            set
            {
                code = value;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        #endregion

        #region [---->   Constructor  <----]

        public ChannelFeatureKeyItem()
        {

        }

        public ChannelFeatureKeyItem(int code, string name)
        {
            this.code = code;
            this.name = name;
        }

        #endregion

        #region [---->   ToString()  <----]

        public override string ToString()
        {
            return name;
        }
        #endregion
    }
    /// <summary>
    /// Lists the licensable channels, using codes one bit apart from 65536 (bit 16) to 1048576 (bit
    /// 20), which sit above the bits used by the feature codes in this file.
    /// </summary>
    public class ChannelLicenseKeyItemList : ListViewItems<ChannelFeatureKeyItem>
    {
        #region [---->   Variables  <----]

        /// <summary>
        /// Shared by every call on this class and separate from FeatureKeyItemList's field of the
        /// same name; it must be set before GetChannelLicenseKeyItemList runs, because every label
        /// is read through it.
        /// </summary>
        public static ProLink.Core.IResourceProvider _stringprovider = null;
        #endregion
        /// <summary>
        /// Adds five channel entries in order, A through E, each with disableFlag true, and looks
        /// up each label by key from the static provider.
        /// </summary>
        public static ChannelLicenseKeyItemList GetChannelLicenseKeyItemList()
        {
            ChannelLicenseKeyItemList channelLicenseKeyItemList = new ChannelLicenseKeyItemList();
            channelLicenseKeyItemList.Add(item: new ChannelFeatureKeyItem(65536, _stringprovider.GetString(key: "ChannelA")), disableFlag: true);
            channelLicenseKeyItemList.Add(item: new ChannelFeatureKeyItem(131072, _stringprovider.GetString(key: "ChannelB")), disableFlag: true);
            channelLicenseKeyItemList.Add(item: new ChannelFeatureKeyItem(262144, _stringprovider.GetString(key: "ChannelC")), disableFlag: true);
            channelLicenseKeyItemList.Add(item: new ChannelFeatureKeyItem(524288, _stringprovider.GetString(key: "ChannelD")), disableFlag: true);
            channelLicenseKeyItemList.Add(item: new ChannelFeatureKeyItem(1048576, _stringprovider.GetString(key: "ChannelE")), disableFlag: true);
            return channelLicenseKeyItemList;
        }

        public static ChannelLicenseKeyItemList GetChannelLicenseFeatureKeyItemsList(int deviceTypecode, ProLink.Core.IProLinkContainer Container)
        {
            // Overwrites the shared provider with one resolved from Container, so Container must
            // not be null here.
            _stringprovider = Container.Resolve<ProLink.Core.IResourceProvider>();
            return GetChannelLicenseKeyItemList();
        }
    }

    public class FeatureKeyItemList : ListViewItems<FeatureKeyItem>
    {
        
        #region [---->   Variables  <----]

        /// <summary>
        /// Overwritten by each device-specific factory below before any label lookup, so the most
        /// recent container's provider is the one kept.
        /// </summary>
        public static ProLink.Core.IResourceProvider _stringprovider = null;
        #endregion

        /// <summary>
        /// Returns the whole catalogue with fixed label strings instead of resource lookups, so it
        /// needs no provider; every entry is added with false.
        /// </summary>
        public static FeatureKeyItemList GetFeatureKeyItemsList()
        {
            FeatureKeyItemList FeatureItemList = new FeatureKeyItemList();
            FeatureItemList.Add(item: new FeatureKeyItem(code: 1, name: "CustodyTransfer"), false);
            FeatureItemList.Add(item: new FeatureKeyItem(code: 2, name: "FlowOnlyDevice"), false);
            FeatureItemList.Add(item: new FeatureKeyItem(code: 4, name: "DensityOnlyDevice"), false);
            FeatureItemList.Add(item: new FeatureKeyItem(code: 8, name: "PetroleumMeasurement"), false);
            FeatureItemList.Add(item: new FeatureKeyItem(code: 16, name: "ConcentrationMeasurement"), false);
            FeatureItemList.Add(item: new FeatureKeyItem(code: 32, name: "Batcher"), false);
            FeatureItemList.Add(item: new FeatureKeyItem(code: 64, name: "StandardCurves"), false);
            FeatureItemList.Add(item: new FeatureKeyItem(code: 128, name: "FrequencyInputOnly"), false);
            FeatureItemList.Add(item: new FeatureKeyItem(code: 256, name: "FieldbusPIDFunctionBlock"), false);
            FeatureItemList.Add(item: new FeatureKeyItem(code: 512, name: "AdvancedDiagnosticBlock"), false);
            FeatureItemList.Add(item: new FeatureKeyItem(code: 1024, name: "NetOilComputer"), false);
            FeatureItemList.Add(item: new FeatureKeyItem(code: 2048, name: "MeterVerification"), false);
            FeatureItemList.Add(item: new FeatureKeyItem(code: 4096, name: "TransientMistRemediation"), false);
            FeatureItemList.Add(item: new FeatureKeyItem(code: 8192, name: "WetGasMeasurement"), false);
            FeatureItemList.Add(item: new FeatureKeyItem(code: 16384, name: "MarineBunkering"), false);
            FeatureItemList.Add(item: new FeatureKeyItem(code: 4, name: "NOCMultiWell"), false);
            return FeatureItemList;
        }

        /// <summary>
        /// Appends features one independent test at a time, so a device can match several tests and
        /// the list order follows the order of the tests. A null Container yields an empty list.
        /// Example: type 42 at version 3.2 gets code 1 (custody transfer) and code 8 (petroleum,
        /// needs 3.0) but not code 16 (concentration, needs 3.4).
        /// </summary>
        public static FeatureKeyItemList GetFeatureKeyItemsList(int deviceTypecode, double version, ProLink.Core.IProLinkContainer Container)
        {
            FeatureKeyItemList FeatureItemList = new FeatureKeyItemList();

            if (Container != null)
            {
                _stringprovider = Container.Resolve<ProLink.Core.IResourceProvider>();

                // Because && binds tighter than ||, this reads as (one of the six types and
                // version >= 0) or (type 65 and version >= 6).
                if ((deviceTypecode == 22 || deviceTypecode == 361 ||
                deviceTypecode == 42 || deviceTypecode == 421 ||
                deviceTypecode == 36 || deviceTypecode == 38) && version >= 0 ||
                deviceTypecode == 65 && version >= 6)
                {
                    FeatureItemList.Add(item: new FeatureKeyItem(code: 1, name: _stringprovider.GetString(key: "CustodyTransferFeature")), false);
                }
                // Only types 41 and 39 get the density-only option.
                if (deviceTypecode == 41 && version >= 0 ||
                deviceTypecode == 39 && version >= 0)
                {
                    FeatureItemList.Add(item: new FeatureKeyItem(code: 4, name: _stringprovider.GetString(key: "DensityOnlyDevice")), false);
                }
                // Type 421 passes with no version test, while 42, 36, 38, 43 and 44 need version
                // 3.0 or later and type 65 needs 6 or later.
                if ((deviceTypecode == 22 && version >= 0) ||
                (deviceTypecode == 40 && version >= 0) ||
                (deviceTypecode == 50 && version >= 0) ||
                (deviceTypecode == 80 && version >= 0) ||
                (deviceTypecode == 54 && version >= 0) ||
                (deviceTypecode == 55 && version >= 0) ||
                (deviceTypecode == 361 && version >= 0) ||
                (deviceTypecode == 42 && version >= 3.0) ||
                (deviceTypecode == 421) ||
                (deviceTypecode == 36 && version >= 3.0) ||
                (deviceTypecode == 38 && version >= 3.0) ||
                (deviceTypecode == 45 && version >= 0) ||
                (deviceTypecode == 43 && version >= 3.0) ||
                (deviceTypecode == 44 && version >= 3.0) ||
                (deviceTypecode == 65 && version >= 6)
                )
                {
                    FeatureItemList.Add(item: new FeatureKeyItem(code: 8, name: _stringprovider.GetString(key: "PetroleumMeasurementFeature")), false);
                }
                // Has the same device set as the petroleum test, but 42, 36 and 38 need version
                // 3.4 here instead of 3.0.
                if ((deviceTypecode == 22 && version >= 0) ||
                (deviceTypecode == 40 && version >= 0) ||
                (deviceTypecode == 50 && version >= 0) ||
                (deviceTypecode == 80 && version >= 0) ||
                (deviceTypecode == 54 && version >= 0) ||
                (deviceTypecode == 55 && version >= 0) ||
                (deviceTypecode == 361 && version >= 0) ||
                (deviceTypecode == 42 && version >= 3.4) ||
                (deviceTypecode == 421) ||
                (deviceTypecode == 36 && version >= 3.4) ||
                (deviceTypecode == 38 && version >= 3.4) ||
                (deviceTypecode == 45 && version >= 0) ||
                (deviceTypecode == 43 && version >= 3.0) ||
                (deviceTypecode == 44 && version >= 3.0) ||
                (deviceTypecode == 65 && version >= 6)
                )
                {
                    FeatureItemList.Add(item: new FeatureKeyItem(code: 16, name: _stringprovider.GetString(key: "ConcentrationMeasurementFeature")), false);
                }
                // Type 37 matches only when the version is exactly 4.3 or 4.4, by double equality,
                // so a version such as 4.35 gets no batcher entry.
                if (deviceTypecode == 37 && version == 4.3 ||
                deviceTypecode == 37 && version == 4.4 ||
                deviceTypecode == 57 && version >= 0 ||
                deviceTypecode == 59 && version >= 0 ||
                deviceTypecode == 37 && version == 4.4 ||
                 (deviceTypecode == 65 && version >= 6))
                {
                    FeatureItemList.Add(item: new FeatureKeyItem(code: 32, name: _stringprovider.GetString(key: "Batcher")), false);
                }
                // Type 65 gets frequency-input-only from version 6.
                if (deviceTypecode == 65)
                {
                    if (version >= 6)
                    {
                        FeatureItemList.Add(item: new FeatureKeyItem(code: 128, name: _stringprovider.GetString(key: "FrequencyInputOnlyFeature")), false);
                    }
                }
                if (deviceTypecode == 43 && version >= 3.0 ||
                deviceTypecode == 44 && version >= 3.0)
                {
                    FeatureItemList.Add(item: new FeatureKeyItem(code: 256, name: _stringprovider.GetString(key: "PIDFunctionBlockFeature")), false);
                }
                // Example: type 65 at version 7.5 gets every version-6 entry plus net oil computer
                // (code 1024), but not marine bunkering, which needs 7.8.
                if (deviceTypecode == 65 && version >= 7.1)
                {
                    FeatureItemList.Add(item: new FeatureKeyItem(code: 1024, name: _stringprovider.GetString(key: "NetOilComputer")), false);
                }
                if (deviceTypecode == 65 && version >= 7.8)
                {
                    FeatureItemList.Add(item: new FeatureKeyItem(code: 16384, name: _stringprovider.GetString(key: "MarineBunkering")), false);
                }
                // Type 70 has its own block. It always adds codes 1, 8, 16 and 32 first and codes
                // 32768 and 64 last, and the items in between depend on version. Code 8 is
                // labelled from the APIReferral key here.
                if (deviceTypecode == 70)
                {
                    FeatureItemList.Add(item: new FeatureKeyItem(code: 1, name: _stringprovider.GetString(key: "CustodyTransferFeature")), false);
                    FeatureItemList.Add(item: new FeatureKeyItem(code: 8, name: _stringprovider.GetString(key: "APIReferral")), false);
                    FeatureItemList.Add(item: new FeatureKeyItem(code: 16, name: _stringprovider.GetString(key: "ConcentrationMeasurementFeature")), false);
                    FeatureItemList.Add(item: new FeatureKeyItem(code: 32, name: _stringprovider.GetString(key: "Batcher")), false);
                    // From version 1.3 the labels come from the *_label keys, and below it from
                    // the older keys; codes 1024, 256 and 4096 are the same either way.
                    if (version >= 1.3)
                    {
                        FeatureItemList.Add(item: new FeatureKeyItem(code: 1024, name: _stringprovider.GetString(key: "APMNOCLicense_label")), false);
                        FeatureItemList.Add(item: new FeatureKeyItem(code: 256, name: _stringprovider.GetString(key: "APMLiquidWithGasLicense_label")), false);
                        FeatureItemList.Add(item: new FeatureKeyItem(code: 4096, name: _stringprovider.GetString(key: "APMGasWithLiquidLicense_label")), false);
                        // Version 3 and later inserts codes 128 and 4 after code 4096 and before
                        // code 2.
                        if (version >= 3)
                        {
                            FeatureItemList.Add(item: new FeatureKeyItem(code: 128, name: _stringprovider.GetString(key: "APMManualOnlyLicense_label")), false);
                            FeatureItemList.Add(item: new FeatureKeyItem(code: 4, name: _stringprovider.GetString(key: "NOCMultiWell")), false);
                        }
                        FeatureItemList.Add(item: new FeatureKeyItem(code: 2, name: _stringprovider.GetString(key: "GasLinearizationFeature")), false);
                    }
                    else
                    {
                        FeatureItemList.Add(item: new FeatureKeyItem(code: 1024, name: _stringprovider.GetString(key: "APMNOCLicense")), false);
                        FeatureItemList.Add(item: new FeatureKeyItem(code: 256, name: _stringprovider.GetString(key: "APMSingleLiquidlicense")), false);
                        FeatureItemList.Add(item: new FeatureKeyItem(code: 4096, name: _stringprovider.GetString(key: "APMGaslicense")), false);
                    }
                    // Example: version 2.5 yields codes 1, 8, 16, 32, 1024, 256, 4096, 2, 2048,
                    // 32768, 64 in that order; 8192 is left out because it needs 4.06.
                    if (version >= 2)
                    {
                        FeatureItemList.Add(item: new FeatureKeyItem(code: 2048, name: _stringprovider.GetString(key: "SmartMeterVerification")), false);
                    }
                    if (version >= 4.06)
                    {
                        FeatureItemList.Add(item: new FeatureKeyItem(code: 8192, name: _stringprovider.GetString(key: "WetGasMeasurement")), false);
                    }
                    FeatureItemList.Add(item: new FeatureKeyItem(code: 32768, name: _stringprovider.GetString(key: "FuelEfficiencyFeature")), false);
                    FeatureItemList.Add(item: new FeatureKeyItem(code: 64, name: _stringprovider.GetString(key: "SILFeature")), false);
                }
            }
            return FeatureItemList;
        }

        /// <summary>
        /// Picks at most two features (API code 8 and concentration code 16) from the option board,
        /// device type and electronic interface values.
        /// </summary>
        public static FeatureKeyItemList GetOrionFeatureKeyItemsList(int OptionBoard, int DeviceType, double version, ProLink.Core.IProLinkContainer Container, int electronicInterface)
        {
            FeatureKeyItemList FeatureItemList = new FeatureKeyItemList();

            // A null container or a negative version returns an empty list.
            if (Container != null && version >= 0)
            {
                _stringprovider = Container.Resolve<ProLink.Core.IResourceProvider>();
                // Reads as (board 23 with interface 1) or (board 22 with device type 0 or 1);
                // either case gets both API and concentration.
                if (OptionBoard == 23 && electronicInterface == 1 || (OptionBoard == 22 && (DeviceType == 0 || DeviceType == 1)))
                {
                    FeatureItemList.Add(item: new FeatureKeyItem(code: 8, name: _stringprovider.GetString(key: "API")), false);
                    FeatureItemList.Add(item: new FeatureKeyItem(code: 16, name: _stringprovider.GetString(key: "ConcentrationMeasurementFeature")), false);
                }
                else if (OptionBoard == 22 && DeviceType == 2)
                {
                    // Board 22 with device type 2 gets API only.
                    FeatureItemList.Add(item: new FeatureKeyItem(code: 8, name: _stringprovider.GetString(key: "API")), false);
                }
                else if (OptionBoard == 21 && electronicInterface == 1 && DeviceType == 0 && version >= 2)
                {
                    // Board 21 gets concentration only when interface is 1, device type is 0 and
                    // version is at least 2.
                    FeatureItemList.Add(item: new FeatureKeyItem(code: 16, name: _stringprovider.GetString(key: "ConcentrationMeasurementFeature")), false);
                }
            }
            // If no branch matched, the list is empty.
            return FeatureItemList;
        }
    }
}
