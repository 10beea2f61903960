/*
 * Answers lookups over a device configuration whose named sections hold data items, enumerations,
 * upload/download ordering entries and table items. Every query starts from GetSection and then
 * filters children by type or resolves them by name. Unit text takes two hops: the item's Unit
 * child names another data item, which is either a fixed unit with its own text or points through
 * its Enum child to an enumeration matched by numeric code. GetDataItemTag normalizes names, and
 * IsDataItemExists and GetUnitDefinitionForItem both go through it.
 */
using ProLink.Core.Configuration;
using ProLink.Core.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using LogManager = NLog.LogManager;
using Logger = NLog.Logger;

namespace ProLink.Core
{
    /// <summary>
    /// Represents  device configuration xml
    /// </summary>
    public class NDDADeviceConfiguration : Configuration.Configuration
    {
        /// <summary>
        /// Section names for data item and enumeration lookups; GetUnitText also names the
        /// enumeration section by the same literal string.
        /// </summary>
        private static readonly string DATA_ITEM_SECTION = "dataItemSection";
        private static readonly string ENUMERATION_SECTION = "enumerationSection";

        /// <summary>
        /// Initializes a new instance of the <see cref="ProLink.Core.NDDADeviceConfiguration"/> class.
        /// </summary>
        public NDDADeviceConfiguration()
        {
        }

        /// <summary>
        /// Gets the upload items.
        /// </summary>
        /// <returns></returns>
        public List<UpDownItemOrderDefinition> GetUploadItemsOrder()
        {
            Section section = GetSection("uploadDownloadOrderSection");

            List<UpDownItemOrderDefinition> upDownItems = new List<UpDownItemOrderDefinition>();

            foreach (UpDownItemOrderDefinition itemDefinition in section.Children.OfType<UpDownItemOrderDefinition>())
            {
                upDownItems.Add(itemDefinition);
            }
            // OrderBy is a stable sort, so entries with equal UploadOrder keep their configuration
            // order; e.g. orders 2, 1, 2 put the 1 entry first, then the two 2 entries as listed.
            return upDownItems.OrderBy(upDownItem => upDownItem.UploadOrder).ToList();
        }

        /// <summary>
        /// Gets the download items.
        /// </summary>
        /// <returns></returns>
        public List<UpDownItemOrderDefinition> GetDownloadItemsOrder()
        {
            Section section = GetSection("uploadDownloadOrderSection");

            List<UpDownItemOrderDefinition> upDownItems = new List<UpDownItemOrderDefinition>();

            foreach (UpDownItemOrderDefinition itemDefinition in section.Children.OfType<UpDownItemOrderDefinition>())
            {
                upDownItems.Add(itemDefinition);
            }
            // Same entries as GetUploadItemsOrder, sorted by DownloadOrder instead, so the two
            // lists can differ in order but not in content.
            return upDownItems.OrderBy(upDownItem => upDownItem.DownloadOrder).ToList();
        }

        /// <summary>
        /// Gets the unit for item.
        /// </summary>
        /// <param name="itemName">Name of the item.</param>
        /// <param name="unitCode">The unit code.</param>
        /// <returns></returns>
        public string GetUnitText(string itemName, int unitCode)
        {
            Guard.StringNotNullOrEmpty(itemName, "itemName");
            Guard.ArgumentNotNull(unitCode, "unitCode");

            string unitText = string.Empty;
            

            Section dataItems = GetSection(DATA_ITEM_SECTION);
            Section enumValues = GetSection("enumerationSection");

            // Each missing step below returns the empty string instead of throwing.
            IConfigurationElement configElement = dataItems.GetElement(itemName);

            if (configElement == null || (configElement.ContainsElement("Unit") == false))
            {
                return unitText;
            }

            ElementDefinition unitDefinition = configElement.GetElement("Unit") as ElementDefinition;
            if (unitDefinition == null)
            {
                return unitText;
            }

            // Second hop: the Unit child's Value names another data item in the same section,
            // which carries the actual unit.
            DataItemDefinition unit = dataItems.GetElement(unitDefinition.Value) as DataItemDefinition;

            if (unit == null)
            {
                return unitText;
            }

            // A fixed unit ignores unitCode and returns its own Value.
            if (unit.TypeOf == "FixedUnitDataItem")
            {
                unitText = unit.Value;
            }
            else if (unit.ContainsElement("Enum"))
            {
                ElementDefinition enumElementDef = unit.GetElement("Enum") as ElementDefinition;
                if (enumElementDef != null)
                {
                    EnumerationDefinition enumDefn = enumValues.GetElement(enumElementDef.Value) as EnumerationDefinition;

                    if (enumDefn != null)
                    {
                        // The first entry whose Value converts to unitCode wins; e.g. unitCode 3
                        // with entries valued 1 and 3 returns the second entry's label. No match
                        // leaves the empty string, and a non-numeric entry Value makes
                        // Convert.ToInt32 throw.
                        foreach (EnumItemDefinition item in enumDefn.Children.OfType<EnumItemDefinition>())
                        {
                            if (Convert.ToInt32(item.Value) == unitCode)
                            {
                                unitText = item.Label;
                                break;
                            }
                        }
                    }
                }
            }
            return unitText;
        }

        /// <summary>
        /// Gets the enumeration.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public EnumerationDefinition GetEnumeration(string name)
        {
            // The as cast yields null when the named element is not an EnumerationDefinition.
            return GetSection(ENUMERATION_SECTION).GetElement(name) as EnumerationDefinition;
        }

        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Determines whether [is data item exists] [the specified control].
        /// </summary>
        /// <param name="name">The control.</param>
        /// <returns>
        ///   <c>true</c> if [is data item exists] [the specified control]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsDataItemExists(string name)
        {
            try
            {
                 // Any exception from the lookup, such as a null name reaching name.Contains, is
                 // logged and reported as false.
                 return this.GetDataItemTag(name) != null;
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
                
            }

            return false;
           
        }

        /// <summary>
        /// Gets the data item tag.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public NDDADataItemDefinition GetDataItemTag(string name)
        {
            if (name.Contains("//*CurveNumber"))
            {
                name = name.Split(new string[] { "//*CurveNumber" }, StringSplitOptions.RemoveEmptyEntries)[0];
            }

            
            // Runs after the curve marker step, so the name is cut before whichever marker appears
            // first; e.g. "FlowSensorIndexNumber1" becomes "Flow".
            if (name.Contains("SensorIndexNumber"))
            {
                name = name.Split(new string[] { "SensorIndexNumber" }, StringSplitOptions.RemoveEmptyEntries)[0];
            }

            return GetSection(DATA_ITEM_SECTION).GetElement(name) as NDDADataItemDefinition;
        }

        /// <summary>
        /// Gets the unit definition for item.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public NDDADataItemDefinition GetUnitDefinitionForItem(string name)
        {
            NDDADataItemDefinition ndda = GetDataItemTag(name);
            if (null != ndda && ndda.UnitElement != null)
            {
                // The unit's name goes back through GetDataItemTag, so the same marker stripping
                // applies to it.
                return GetDataItemTag(ndda.UnitElement.Value);
            }

            return null;
        }

        /// <summary>
        /// Get Table Items.
        /// </summary>
        /// <returns></returns>
        public List<TableItemsDefinition> GetTableItems()
        {
            Section section = GetSection("TableItemsSection");
            List<TableItemsDefinition> items = new List<TableItemsDefinition>();
            // Kept in configuration order without sorting.
            foreach (TableItemsDefinition itemDefinition in section.Children.OfType<TableItemsDefinition>())
            {
                items.Add(itemDefinition);
            }
            return items;
        }
    }
}
