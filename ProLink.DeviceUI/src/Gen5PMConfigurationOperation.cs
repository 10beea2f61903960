/*
 * Works out the follow-on settings when a user edits API reference temperature, API units or
 * chapter A table values on a device configuration widget. Execute first sorts the device into two
 * flags from its type code, software revision and feature set, then reads the widget's hot items.
 * If DefaultRefTemp changed, it writes a temperature unit code straight to the device and sets
 * APIReferenceTemp. If the chapter A table or API units are hot, it finds API2540CTLTableType by
 * reverse lookup in code tables. Results go back through SetValue and SetHotItem, and later steps
 * read widget items that earlier steps in the same call may have set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core.Client;
using ProLink.Core;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// An operation on a device widget whose only behaviour is Execute. It works through the widget
    /// held by the base class and through the Device it exposes.
    /// </summary>
    public class Gen5PMConfigurationOperation : OperationBase, IOperation
    {
        /// <summary>
        /// Hands the widget to OperationBase, which supplies _DeviceWidget and Device to Execute.
        /// </summary>
        public Gen5PMConfigurationOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        #region IOperation Members

        /// <summary>
        /// Returns false without changing anything when there are no hot items or DeathByStupidity
        /// returns false. Otherwise it applies the derivations below in order and returns true.
        /// </summary>
        public override bool Execute()
        {
            // True when the device takes the extra metric table codes added further down for a 20
            // degree reference. Type code 70 needs revision 200, or revision 20 under simulation,
            // offline or HART. Type 72 needs 120, or 12 under simulation or offline. Type 73 needs
            // 20 under simulation or offline, or 175 with Modbus. Types 71, 74, 75, 76, 78, 79 and
            // 82 always qualify. For example, type 70 at revision 200 qualifies whatever its
            // feature set.
            bool luseEnumValues = (((Device)Device).Identity.DeviceTypeCode == 70 &&
                                    ((Device.IsFeatureSetMatch("IsSimulation Or IsOffline Or IsHart") &&
                                    ((Device)Device).Identity.SoftwareRevision >= 20) ||
                                    ((Device)Device).Identity.SoftwareRevision >= 200)) ||
                                    (((Device)Device).Identity.DeviceTypeCode == 72 &&
                                    ((Device.IsFeatureSetMatch("IsSimulation Or IsOffline") &&
                                    ((Device)Device).Identity.SoftwareRevision >= 12) ||
                                    ((Device)Device).Identity.SoftwareRevision >= 120)) ||
                                    (((Device)Device).Identity.DeviceTypeCode == 73 &&
                                    ((Device.IsFeatureSetMatch("IsSimulation Or IsOffline") &&
                                    ((Device)Device).Identity.SoftwareRevision >= 20) ||
                                     (Device.IsFeatureEnabled("IsModbus") &&
                                     ((Device)Device).Identity.SoftwareRevision >= 175))) ||
                                    (((Device)Device).Identity.DeviceTypeCode == 75 ||
                                    ((Device)Device).Identity.DeviceTypeCode == 71 ||
                                    ((Device)Device).Identity.DeviceTypeCode == 74 ||
                                    ((Device)Device).Identity.DeviceTypeCode == 78 ||
                                    ((Device)Device).Identity.DeviceTypeCode == 76 ||
                                    ((Device)Device).Identity.DeviceTypeCode == 79) ||
                                    ((Device)Device).Identity.DeviceTypeCode == 82;

            // True for type codes 70, 72 and 73 below the same revision limits, checked per
            // feature set. For example, a type 70 Modbus device at revision 150 is true. Any other
            // type code is false. When true, a chapter A table of 21 is the only one given a CTL
            // table type in the fallbacks below.
            bool luseNewDeviceData = (((Device)Device).Identity.DeviceTypeCode == 70 &&
                                            ((Device.IsFeatureSetMatch("IsSimulation Or IsOffline  Or IsHart") &&
                                              ((Device)Device).Identity.SoftwareRevision < 20) ||
                                             (Device.IsFeatureSetMatch("IsModbus") &&
                                              ((Device)Device).Identity.SoftwareRevision < 200))) ||
                                           (((Device)Device).Identity.DeviceTypeCode == 72 &&
                                            ((Device.IsFeatureSetMatch("IsSimulation Or IsOffline") &&
                                              ((Device)Device).Identity.SoftwareRevision < 12) ||
                                             (Device.IsFeatureSetMatch("IsModbus") &&
                                              ((Device)Device).Identity.SoftwareRevision < 120))) ||
                                           (((Device)Device).Identity.DeviceTypeCode == 73 &&
                                            ((Device.IsFeatureSetMatch("IsSimulation Or IsOffline") &&
                                              ((Device)Device).Identity.SoftwareRevision < 20) ||
                                             (Device.IsFeatureSetMatch("IsModbus") &&
                                              ((Device)Device).Identity.SoftwareRevision < 175)));

            // The hot items are the widget items marked as modified. Every later branch tests this
            // collection by item name.
            ItemValueCollection ItemsInModification = _DeviceWidget.GetHotItems();

            // Execution stops before DeathByStupidity is called when nothing is hot, because the
            // || short-circuits.
            if (ItemsInModification.Count == 0 || !DeathByStupidity())
            {
                return false;
            }
            // These three items are fetched once and reused below. DefaultAPIUnits holds the item
            // named "APIUnits".
            DataItem APIChapterATables = _DeviceWidget.GetItem("APIChapterATables");
            DataItem DefaultRefTemp = _DeviceWidget.GetItem("DefaultRefTemp");
            DataItem DefaultAPIUnits = _DeviceWidget.GetItem("APIUnits");

            // With chapter A table 21, an edit to APIUnits is overridden from the reference
            // temperature: 20 or 15 gives 92, and 60 gives 90. Any other temperature leaves the
            // user's value.
            if (ItemsInModification.Contains("APIUnits"))
            {
                if (Convert.ToInt16(APIChapterATables.Value) == 21)
                {
                    if (Convert.ToInt16(DefaultRefTemp.Value) == 20 || Convert.ToInt16(DefaultRefTemp.Value) == 15)
                    {
                        _DeviceWidget.SetValue("APIUnits", 92);
                    }
                    else if (Convert.ToInt16(DefaultRefTemp.Value) == 60)
                    {
                        _DeviceWidget.SetValue("APIUnits", 90);
                    }
                }
            }

            // Dispatches on the new reference temperature. Each supported value writes a unit code
            // to the device, copies the temperature into APIReferenceTemp, and sets a matching CTL
            // table type.
            if (ItemsInModification.Count >= 1)
            {
                if (ItemsInModification.Contains("DefaultRefTemp"))
                {
                    if(DefaultRefTemp.Value != null && Convert.ToDouble(DefaultRefTemp.Value) == 60)
                    {
                        //Now write the temperature unit code
                        ItemValue value = new ItemValue("TemperatureUnitCode", 33);
                        // The write goes directly to the device at utility priority, rather than
                        // being staged in the widget like the other changes.
                        ItemResult err = null;
                        DiagnosticInfo di = null;
                        ((Device)Device).Write(new OperationContext(IOPriority.Utility), value, out err, out di);
                        _DeviceWidget.SetValue("APIReferenceTemp", 60.0);
                        // Marks APIReferenceTemp hot, which is the same state that GetHotItems
                        // reports.
                        _DeviceWidget.SetHotItem("APIReferenceTemp");

                        // For devices with the newDeviceData flag, only table 21 has a CTL code at
                        // 60 degrees. Tables 1, 2 and 4 leave API2540CTLTableType unchanged.
                        if (luseNewDeviceData)
                        {
                            if (APIChapterATables != null)
                            {
                                switch (Convert.ToInt16(APIChapterATables.Value))
                                {
                                    case 21:
                                        _DeviceWidget.SetValue("API2540CTLTableType", 53);
                                        _DeviceWidget.SetHotItem("API2540CTLTableType");
                                        break;
                                }
                            }
                        }
                        else
                        {
                            if (APIChapterATables != null)
                            {
                                // At 60 degrees, tables 1, 2, 4 and 21 map to 49, 50, 51 and 53.
                                // These match the imperial lookup table built further down.
                                switch (Convert.ToInt16(APIChapterATables.Value))
                                {
                                    case 1:
                                        _DeviceWidget.SetValue("API2540CTLTableType", 49);
                                        _DeviceWidget.SetHotItem("API2540CTLTableType");
                                        break;
                                    case 2:
                                        _DeviceWidget.SetValue("API2540CTLTableType", 50);
                                        _DeviceWidget.SetHotItem("API2540CTLTableType");
                                        break;
                                    case 4:
                                        _DeviceWidget.SetValue("API2540CTLTableType", 51);
                                        _DeviceWidget.SetHotItem("API2540CTLTableType");
                                        break;
                                    case 21:
                                        _DeviceWidget.SetValue("API2540CTLTableType", 53);
                                        _DeviceWidget.SetHotItem("API2540CTLTableType");
                                        break;
                                }
                            }
                        }
                    }
                    else if (Convert.ToDouble(DefaultRefTemp.Value) == 15)
                    {
                        //Now write the temperature unit code
                        ItemValue value = new ItemValue("TemperatureUnitCode", 32);
                        ItemResult err = null;
                        DiagnosticInfo di = null;
                        ((Device)Device).Write(new OperationContext(IOPriority.Utility), value, out err, out di);
                        // The 15 degree path uses the same unit code as the 20 degree path; only
                        // the reference temperature and the CTL codes differ.
                        _DeviceWidget.SetValue("APIReferenceTemp", 15.0);
                        _DeviceWidget.SetHotItem("APIReferenceTemp");

                        if (luseNewDeviceData)
                        {
                            if (APIChapterATables != null)
                            {
                                switch (Convert.ToInt16(APIChapterATables.Value))
                                {
                                    case 21:
                                        _DeviceWidget.SetValue("API2540CTLTableType", 85);
                                        _DeviceWidget.SetHotItem("API2540CTLTableType");
                                        break;
                                }
                            }
                        }
                        else
                        {
                            if (APIChapterATables != null)
                            {
                                // At 15 degrees, tables 1, 2, 4 and 21 map to 81, 82, 83 and 85.
                                switch (Convert.ToInt16(APIChapterATables.Value))
                                {
                                    case 1:
                                        _DeviceWidget.SetValue("API2540CTLTableType", 81);
                                        _DeviceWidget.SetHotItem("API2540CTLTableType");
                                        break;
                                    case 2:
                                        _DeviceWidget.SetValue("API2540CTLTableType", 82);
                                        _DeviceWidget.SetHotItem("API2540CTLTableType");
                                        break;
                                    case 4:
                                        _DeviceWidget.SetValue("API2540CTLTableType", 83);
                                        _DeviceWidget.SetHotItem("API2540CTLTableType");
                                        break;
                                    case 21:
                                        _DeviceWidget.SetValue("API2540CTLTableType", 85);
                                        _DeviceWidget.SetHotItem("API2540CTLTableType");
                                        break;
                                }
                            }
                        }
                    }
                    else if (Convert.ToDouble(DefaultRefTemp.Value) == 20)
                    {
                        // Now write the temperature unit code
                        ItemValue value = new ItemValue("TemperatureUnitCode", 32);
                        ItemResult err = null;
                        DiagnosticInfo di = null;
                        ((Device)Device).Write(new OperationContext(IOPriority.Utility), value, out err, out di);
                        _DeviceWidget.SetValue("APIReferenceTemp", 20.0);
                        _DeviceWidget.SetHotItem("APIReferenceTemp");
                        
                        if (luseNewDeviceData)
                        {
                            if (APIChapterATables != null)
                            {
                                switch (Convert.ToInt16(APIChapterATables.Value))
                                {
                                    case 21:
                                        _DeviceWidget.SetValue("API2540CTLTableType", 117);
                                        _DeviceWidget.SetHotItem("API2540CTLTableType");
                                        break;
                                }
                            }
                        }
                        else
                        {
                            if (APIChapterATables != null)
                            {
                                // At 20 degrees, tables 1, 2, 4 and 21 map to 113, 114, 115 and
                                // 117.
                                switch (Convert.ToInt16(APIChapterATables.Value))
                                {
                                    case 1:
                                        _DeviceWidget.SetValue("API2540CTLTableType", 113);
                                        _DeviceWidget.SetHotItem("API2540CTLTableType");
                                        break;
                                    case 2:
                                        _DeviceWidget.SetValue("API2540CTLTableType", 114);
                                        _DeviceWidget.SetHotItem("API2540CTLTableType");
                                        break;
                                    case 4:
                                        _DeviceWidget.SetValue("API2540CTLTableType", 115);
                                        _DeviceWidget.SetHotItem("API2540CTLTableType");
                                        break;
                                    case 21:
                                        _DeviceWidget.SetValue("API2540CTLTableType", 117);
                                        _DeviceWidget.SetHotItem("API2540CTLTableType");
                                        break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Any reference temperature other than 60, 15 or 20 (including null, read
                        // as 0) drops the edit from the hot set, and no unit or table is written.
                        _DeviceWidget.ClearHotItem("DefaultRefTemp");
                    }
                }
            }

            // A user-defined unit selection is written by name straight to the device's
            // TemperatureUnitCode.
            if (ItemsInModification.Contains("UsedDefinedAPIUnits"))
            {
                DataItem UsedDefinedAPIUnits = _DeviceWidget.GetItem("UsedDefinedAPIUnits");
                Device.Write("TemperatureUnitCode", Convert.ToInt16(UsedDefinedAPIUnits.Value));
            }

            // The chapter A table item is fetched again by name for the mapping stage. It uses the
            // widget's value at this point, after the steps above have run.
            DataItem lAPIChapterATables = _DeviceWidget.GetItem("APIChapterATables");
            bool mapped = false;
            if ((lAPIChapterATables.IsHot && lAPIChapterATables != null) || (DefaultAPIUnits.IsHot && DefaultAPIUnits != null))
            {
                // Controls whether code 69 (imperial) and codes 133 or 101 (metric) are added as
                // further codes for table 21. It uses only type code and revision, not the feature
                // set.
                bool newDeviceTable = (((Device)Device).Identity.DeviceTypeCode == 70 &&
                        ((Device)Device).Identity.SoftwareRevision >= 13) ||
                        (((Device)Device).Identity.DeviceTypeCode == 72 &&
                        ((Device)Device).Identity.SoftwareRevision >= 12) ||
                        ((((Device)Device).Identity.DeviceTypeCode == 78 ||
                        ((Device)Device).Identity.DeviceTypeCode == 76 ||
                        ((Device)Device).Identity.DeviceTypeCode == 79) ||
                        ((Device)Device).Identity.DeviceTypeCode == 82);


                int chapterATableVar = Convert.ToInt16(lAPIChapterATables.Value);
                // This value picks which metric entries are added. It is the widget's
                // APIReferenceTemp, which the DefaultRefTemp branch above may have just set.
                float defaultRefTempVar = Convert.ToSingle(_DeviceWidget.GetItem("APIReferenceTemp").Value);
                //Now we map it to the new API table type
                Dictionary<int, int> imperialTableHolder = new Dictionary<int, int>
                    {
                        {49, 1},
                        {50, 2},
                        {68, 3},
                        {51, 4}
                    };

                if (newDeviceTable)
                {
                    imperialTableHolder.Add(69, 21);
                }

                // Code 53 is always added for table 21. On a device with newDeviceTable set, table
                // 21 has two imperial keys, 69 and 53.
                imperialTableHolder.Add(53, 21);

                Dictionary<int, int> metricTableHolder = new Dictionary<int, int>
                    {
                        {81, 1},
                        {82, 2},
                        {100, 3},
                        {83, 4}
                    };

                // The metric extras are added only when the reference temperature is exactly 20 or
                // exactly 15. At any other temperature, only tables 1 to 4 can match.
                if (defaultRefTempVar == 20f)
                {
                    if (newDeviceTable)
                    {
                        metricTableHolder.Add(133, 21);
                    }

                    // With the enum-value flag set, tables 1, 2 and 4 each gain two more metric
                    // keys. For example, table 1 then matches 81, 129 and 113.
                    if (luseEnumValues)
                    {
                        metricTableHolder.Add(129, 1);
                        metricTableHolder.Add(130, 2);
                        metricTableHolder.Add(131, 4);

                        metricTableHolder.Add(113, 1);
                        metricTableHolder.Add(114, 2);
                        metricTableHolder.Add(115, 4);
                    }
                    metricTableHolder.Add(117, 21);
                }

                if (defaultRefTempVar == 15f)
                {
                    if (newDeviceTable)
                    {
                        metricTableHolder.Add(101, 21);
                    }
                    metricTableHolder.Add(85, 21);
                }

                // The units value picks the lookup table: 90 uses the imperial table, 92 the
                // metric table and 104 the user-defined table. Any other value maps nothing here.
                if (Convert.ToInt16(DefaultAPIUnits.Value) == 90)
                {
                    // Every key whose value equals the table number is written in turn, so with
                    // several matches the item keeps whichever one is enumerated last. Dictionary
                    // does not document its enumeration order.
                    foreach (int key in imperialTableHolder.Keys)
                    {
                        if (imperialTableHolder[key] == Convert.ToInt16(lAPIChapterATables.Value))
                        {
                            _DeviceWidget.SetValue("API2540CTLTableType", key);
                            mapped = true;
                        }
                    }
                }

                if (Convert.ToInt16(DefaultAPIUnits.Value) == 92)
                {
                    foreach (int key in metricTableHolder.Keys)
                    {
                        if (metricTableHolder[key] == Convert.ToInt16(lAPIChapterATables.Value))
                        {
                            _DeviceWidget.SetValue("API2540CTLTableType", key);
                            mapped = true;
                        }
                    }
                }
                if (Convert.ToInt16(DefaultAPIUnits.Value) == 104)
                {
                    // The user-defined table has no entry for 21. With units 104 and table 21,
                    // nothing maps here and the fallback below decides.
                    Dictionary<int, int> userDefinedTableHolder = new Dictionary<int, int>
                    {
                        {17, 1},
                        {18, 2},
                        {36, 3},
                        {19, 4}
                    };
                    foreach (int key in userDefinedTableHolder.Keys)
                    {
                        if (userDefinedTableHolder[key] == Convert.ToInt16(lAPIChapterATables.Value))
                        {
                            _DeviceWidget.SetValue("API2540CTLTableType", key);
                            mapped = true;
                        }
                    }
                }
                // The fallback applies only when no lookup matched. For devices with the
                // newDeviceData flag, only table 21 (code 53) is covered.
                if (luseNewDeviceData)
                {
                    if (!mapped && chapterATableVar == 21)
                    {
                        _DeviceWidget.SetValue("API2540CTLTableType", 53);
                        _DeviceWidget.SetHotItem("API2540CTLTableType");
                    }
                }
                else
                {
                    // Otherwise tables 1, 2, 4 and 21 get the imperial codes whatever the units.
                    // Table 3 and any other number leave API2540CTLTableType as it is.
                    if (!mapped && chapterATableVar != 3)
                    {
                        switch (chapterATableVar)
                        {
                            case 1:
                                _DeviceWidget.SetValue("API2540CTLTableType", 49);
                                _DeviceWidget.SetHotItem("API2540CTLTableType");
                                break;
                            case 2:
                                _DeviceWidget.SetValue("API2540CTLTableType", 50);
                                _DeviceWidget.SetHotItem("API2540CTLTableType");
                                break;
                            case 4:
                                _DeviceWidget.SetValue("API2540CTLTableType", 51);
                                _DeviceWidget.SetHotItem("API2540CTLTableType");
                                break;
                            case 21:
                                _DeviceWidget.SetValue("API2540CTLTableType", 53);
                                _DeviceWidget.SetHotItem("API2540CTLTableType");
                                break;
                        }
                    }
                }

                // Lookup matches are marked hot once here; the fallback branches set the hot flag
                // themselves.
                if (mapped)
                {
                    _DeviceWidget.SetHotItem("API2540CTLTableType");
                }
            }

            // True means the checks at the top passed, not that any value was mapped or any device
            // write succeeded.
            return true;
        }
        #endregion
    }
}
