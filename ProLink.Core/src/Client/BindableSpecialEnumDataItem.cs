/*
 * Builds the item list for an enumerated data item whose item texts can come from device strings
 * instead of translated resources. RefreshEnumItems works in three steps. It reads the
 * enumeration's rememberable device item. It adds one EnumItem per item definition whose IncludeIf
 * feature set matches the device, converting each value by the data type of the associated unit
 * definition. It then writes the remembered value back and selects it. Texts come from the
 * SpecialEnumName device variable, from the static CMCurveNames cache for the two curve items
 * under the device conditions tested, or from the resource provider, with PrefixLabel prepended.
 */
using System;
using System.Linq;
using ProLink.Core.Configuration;
using System.Globalization;
using NLog;

namespace ProLink.Core.Client
{
    public class BindableSpecialEnumDataItem : EnumDataItem
    {

        /// <summary>
        /// Field initializers run before the base constructor, so this logger already exists when
        /// EnumDataItem's constructor calls the overridden RefreshEnumItems during construction.
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// The base constructor loads the Enum element's enumeration and attaches it, so the
        /// refresh below first runs before this constructor's empty body.
        /// </summary>
        public BindableSpecialEnumDataItem(DataItemDefinition dataItemDefinition, ClientNDDADevice device, IResourceProvider stringProvider)
            : base(dataItemDefinition, device, stringProvider)
        {

        }
        /// <summary>
        /// This is the overload function to Refresh the UI of the BindableEnumDataItem.
        /// </summary>
        public override void RefreshEnumItems()
        {
            // Carries the rememberable item's value from step 1 to step 3; both steps test the
            // same condition, so a value is only written back when it was read.
            object tempValue = null;
            if (_EnumerationDefinition == null)
            {
                return;
            }

            //Step-1 : Check for RemeberableItem
            if (!string.IsNullOrEmpty(_EnumerationDefinition.RememberableItem))
            {
                // Read before the list is rebuilt so step 3 can restore it; the read's status is
                // not checked.
                _Device.Read(_EnumerationDefinition.RememberableItem, out tempValue);
            }

            //Step-2 : Refresh Items
            if (_EnumerationDefinition != null)
            {
                foreach (EnumItemDefinition itemDefinition in _EnumerationDefinition.Children.OfType<EnumItemDefinition>())
                {
                    if (!string.IsNullOrEmpty(itemDefinition.IncludeIf))
                    {
                        // A feature-set mismatch skips the item completely, so it gets no EnumItem
                        // and cannot be selected.
                        if (!_Device.IsFeatureSetMatch(itemDefinition.IncludeIf))
                        {
                            continue;
                        }
                    }
                    // Values are typed by the StandardUnit target's definition when the item has
                    // one, otherwise by its own definition; a null result makes the switch below
                    // throw, and the raw value is kept.
                    DataItemDefinition dataItemDefn = GetAssociatedDataItemDefinition();
                    object valueToAdd = null;

                    try
                    {
                        // Fixed en-US parsing so configured numbers use a '.' decimal separator
                        // whatever the UI culture.
                        CultureInfo defaultculture = new CultureInfo("en-US");
                        switch (dataItemDefn.DataType)
                        {
                            case "Bool":
                                valueToAdd = Convert.ToBoolean(itemDefinition.Value);
                                break;

                            case "Int32":
                            case "Byte":
                            case "UInt16":
                            case "UInt32":
                                // Integer types are normalized to their decimal string, e.g. a
                                // configured "007" becomes "7"; values beyond Int32, such as a
                                // large UInt32, throw and keep the raw value.
                                valueToAdd = Convert.ToInt32(Convert.ToString(itemDefinition.Value, defaultculture), defaultculture).ToString();
                                break;

                            case "String":
                                valueToAdd = Convert.ToString(itemDefinition.Value);
                                break;

                            case "Float":
                                // Parsed in en-US but printed in the current culture, e.g. "1.50"
                                // becomes "1.5", or "1,5" under a comma-decimal culture.
                                valueToAdd =
                                    Convert.ToSingle(Convert.ToString(itemDefinition.Value, defaultculture), defaultculture).ToString();
                                break;
                            default:
                                // Other data types are stored as an Int32 object, not as a string.
                                valueToAdd = Convert.ToInt32(itemDefinition.Value);
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A conversion failure keeps the raw configured value, so one bad item
                        // does not stop the list from being built.
                        log.Error("Error while refresh the enumeration for UI", ex);
                        valueToAdd = itemDefinition.Value;
                    }
                    finally
                    {
                        // Falls back to the raw value when the conversion produced none; a null
                        // configured value stays null.
                        if (valueToAdd == null)
                        {
                            valueToAdd = itemDefinition.Value;
                        }
                    }

                    string enumItemText;
                    //If SpecialEnumName is present
                    if (!string.IsNullOrEmpty(itemDefinition.SpecialEnumName))
                    {
                        /* Json device variable currently does not sport multiple curve names being pulled out. 
                        For the time being they are being pulled out as specialenumname and handled in BindableSpecialEnumDataItem.
                        Added the below condition for this specific use case.IsSimulation is needed for Viewer.
                        The Frankenstein monster assigned to the last condition is for the Viewer application where it is desirable to have all device options populated */
                        if ((_Device.IsFeatureEnabled("IsHart") ||
                           (_Device.Identity.DeviceTypeCode == 61 && _Device.Identity.VendorCode == 31 &&
                           (_Device.IsFeatureEnabled("IsSimulation") || _Device.IsFeatureEnabled("IsOffline")))) &&
                           ((dataItemDefn.Name == "ActiveCalculationCurve"
                             || dataItemDefn.Name == "CurveConfigurationIndex")))
                        {
                            // For ActiveCalculationCurve and CurveConfigurationIndex on a device
                            // with the IsHart feature, or with device type code 61 and vendor code
                            // 31 in simulation or offline mode, the text comes from names cached
                            // by CMCurveNames.GetIndividualCurveNames instead of a live read;
                            // names not mapped there give an empty text.
                            enumItemText = GetIndividualCurveNames(itemDefinition.SpecialEnumName);
                        }
                        else
                        {
                            // Device strings may carry NUL padding, which is removed from both
                            // ends before whitespace, e.g. "Curve A\0\0" becomes "Curve A"; a null
                            // or empty read gives an empty text.
                            enumItemText = _Device.ReadValue<string>(itemDefinition.SpecialEnumName);
                            enumItemText = string.IsNullOrEmpty(enumItemText) ? string.Empty : enumItemText.Trim('\0');
                            enumItemText = enumItemText.Trim();
                        }
                    }
                    else
                    {
                        // Without SpecialEnumName the label is a resource key translated by the
                        // resource provider.
                        enumItemText = _ResourceProvider.GetString(itemDefinition.Label);
                    }

                    //if prefixlabel is present
                    if (!string.IsNullOrEmpty(itemDefinition.PrefixLabel))
                    {
                        // The prefix is used as written, not translated, and joined by one space,
                        // e.g. prefix "1" and text "Curve A" give "1 Curve A".
                        enumItemText = itemDefinition.PrefixLabel + " " + enumItemText;
                    }

                    // Unlike the base refresh, this code assigns no EnumItemDefinition and does no
                    // decimal-separator rewrite, dynamic-label subscription or sorting.
                    EnumItem IteamEnum = new EnumItem(itemDefinition.Name, valueToAdd, enumItemText);
                    AddEnumItem(IteamEnum);
                }
            }

            // Drops a selection whose item is not in the rebuilt list, so a removed item is not
            // left selected.
            if (CurrentEnumDataValue != null && !Enumeration.Contains(CurrentEnumDataValue))
            {
                CurrentEnumDataValue = null;
            }

            //Step-3: Write the Rememberable Item
            if (_EnumerationDefinition != null && !string.IsNullOrEmpty(_EnumerationDefinition.RememberableItem))
            {
                // Restores on the device the value read in step 1 and selects the matching new
                // item through SetValue, so rebuilding the list keeps the device's choice.
                _Device.Write(_EnumerationDefinition.RememberableItem, tempValue);
                SetValue(tempValue);
            }
        }


        /// <summary>
        /// Maps a curve-name variable to its cached name. The cache starts empty and is only filled
        /// by CMCurveNames.GetIndividualCurveNames, so earlier calls return empty text, as does any
        /// other name.
        /// </summary>
        public static string GetIndividualCurveNames(string specialName)
        {
            string curveName = string.Empty;

            switch (specialName)
            {
                case "Curve1Name_Str12":
                    {
                        curveName = CMCurveNames.Curve1;
                        break;
                    }
                case "Curve2Name_Str12":
                    {
                        curveName = CMCurveNames.Curve2;
                        break;
                    }
                case "Curve3Name_Str12":
                    {
                        curveName = CMCurveNames.Curve3;
                        break;
                    }
                case "Curve4Name_Str12":
                    {
                        curveName = CMCurveNames.Curve4;
                        break;
                    }
                case "Curve5Name_Str12":
                    {
                        curveName = CMCurveNames.Curve5;
                        break;
                    }
                case "Curve6Name_Str12":
                    {
                        curveName = CMCurveNames.Curve6;
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
            return curveName.Trim();
        }

        /// <summary>
        /// This is the protected overload function to dispose.
        /// </summary>
        /// <param name="isDisposing"> boolean  Value.</param>
        protected override void Dispose(bool isDisposing)
        {
            // Disposes the definition whatever isDisposing is; EnumDataItem.Dispose then finds
            // Definition null and skips it.
            if (Definition != null)
            {
                Definition.Dispose();
                Definition = null;
            }
            base.Dispose(isDisposing);
        }
    }
}
