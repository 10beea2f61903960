/*
 * Prints the label of the DEN_ConstantsEnumeration entry that matches the item's reading, followed
 * by the related constant in parentheses, formatted with five decimals. A reading of 251 takes its
 * constant from the item's ConstantName instead of from the entry. Nothing is set when the
 * enumeration or the item's tag is missing. Any exception is logged, and the base item is still
 * returned.
 */
using ProLink.Core;
using System;
using System.Text;

namespace ProLink.DeviceUI
{
    public class SpecialEquationoutputPrint : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            try
            {
                EnumerationDefinition enumEquationConstant = ((Device)base.Context.Device).NDDADeviceConfiguration.GetEnumeration("DEN_ConstantsEnumeration");
                NDDADataItemDefinition definition = ((Device)base.Context.Device).NDDADeviceConfiguration.GetDataItemTag(base.Name);

                if (enumEquationConstant != null && definition != null)
                {
                    int intItemval = base.Context.Device.ReadValue<int>(base.Name, new OperationContext(IOPriority.Low));
                    EnumItemDefinition eitemDefinition = enumEquationConstant.GetItemMatchingValue(intItemval);
                    string strEquationConstant = string.Empty;
                    // For 251 the constant is read even if no entry matches, but it is printed
                    // only when an entry exists.
                    if (intItemval == 251)
                        strEquationConstant = base.Context.Device.ReadValue<string>(base.ConstantName, new OperationContext(IOPriority.Low));
                    else if (eitemDefinition != null)
                        strEquationConstant = base.Context.Device.ReadValue<string>(eitemDefinition.Name, new OperationContext(IOPriority.Low));
                    if (eitemDefinition != null)
                    {
                        // When the entry's Label is blank, its Name is used as the resource key
                        // instead.
                        if (!string.IsNullOrWhiteSpace(eitemDefinition.Label))
                        {
                            base.Value = base.Context.ResourceProvider.GetString(eitemDefinition.Label);
                        }
                        else
                        {
                            base.Value = base.Context.ResourceProvider.GetString(eitemDefinition.Name);
                        }

                        if (!string.IsNullOrWhiteSpace(strEquationConstant))
                        {
                            string strval = base.Context.Device.GetFormatter("Float").Format(strEquationConstant, "0.00000");
                            // Example: an entry label of "X" with a formatted constant of 1.50000
                            // gives the value "X ( 1.50000 )".
                            base.Value = base.Value?.ToString() + " ( " + strval + " )";

                        }
                    }
                }
            }

            catch (Exception ex)
            {
                log.Error("Failed to get PrintItem for SpecialEquationOutputPrint", ex);
            }

            return base.GetPrintableItem();



        }


    }
}
