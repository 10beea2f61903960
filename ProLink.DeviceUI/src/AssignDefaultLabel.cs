/*
 * Restores a totalizer or inventory label to the device default. Execute maps the operation
 * definition's name to a pair of items. AssignValue then writes a single space to the user-defined
 * name item, reads the device label item and writes that text into the user-defined name. Both
 * writes must succeed, in that order. The outcome is kept in the res field, which Execute returns.
 */
namespace ProLink.DeviceUI
{
    using ProLink.Core;
    using ProLink.Core.Client;

    /// <summary>
    /// This Operation is used to assign back the Default totalizer and Inventory Label
    /// </summary>
    public class AssignDefaultLabel : WriteHotItemsOperation,IOperation
    {
        /// <summary>
        /// Variable for storing the Execution result
        /// </summary>
        bool res = true;
        public AssignDefaultLabel(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
        }

        /// <summary>
        /// Method to restore the default label selected by the operation
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {

            // Each check is a separate if, not else-if, so every name comparison runs. The
            // comparison is exact and case-sensitive, and a name that matches none leaves res
            // untouched.
            if (OperationDefinition.Name == "UseDefaultTotalizer1LabelOperation")
            {
                // Totalizer N pairs TotalizerNDevicelabel as the source with
                // TotalizerNUserDefinedName as the target.
                AssignValue("Totalizer1Devicelabel", "Totalizer1UserDefinedName");
            }

            if (OperationDefinition.Name == "UseDefaultTotalizer2LabelOperation")
            {
                AssignValue("Totalizer2Devicelabel", "Totalizer2UserDefinedName");
            }

            if (OperationDefinition.Name == "UseDefaultTotalizer3LabelOperation")
            {
                AssignValue("Totalizer3Devicelabel", "Totalizer3UserDefinedName");
            }

            if (OperationDefinition.Name == "UseDefaultTotalizer4LabelOperation")
            {
                AssignValue("Totalizer4Devicelabel", "Totalizer4UserDefinedName");
            }

            if (OperationDefinition.Name == "UseDefaultTotalizer5LabelOperation")
            {
                AssignValue("Totalizer5Devicelabel", "Totalizer5UserDefinedName");
            }

            if (OperationDefinition.Name == "UseDefaultTotalizer6LabelOperation")
            {
                AssignValue("Totalizer6Devicelabel", "Totalizer6UserDefinedName");
            }

            if (OperationDefinition.Name == "UseDefaultTotalizer7LabelOperation")
            {
                AssignValue("Totalizer7Devicelabel", "Totalizer7UserDefinedName");
            }

            if (OperationDefinition.Name == "UseDefaultTotalizer7LabelOperation")
            {
                AssignValue("Totalizer7Devicelabel", "Totalizer7UserDefinedName");
            }

            // Inventory button numbers are offset by seven onto the totalizer item names: button 1
            // uses Totalizer8Inv, and button 7 uses Totalizer14Inv.
            if (OperationDefinition.Name == "UseDefaultInventory1ButtonLabelOperation")
            {
                AssignValue("Totalizer8InvDevicelabel", "Totalizer8InvUserDefinedName");
            }

            if (OperationDefinition.Name == "UseDefaultInventory2ButtonLabelOperation")
            {
                AssignValue("Totalizer9InvDevicelabel", "Totalizer9InvUserDefinedName");
            }

            if (OperationDefinition.Name == "UseDefaultInventory3ButtonLabelOperation")
            {
                AssignValue("Totalizer10InvDevicelabel", "Totalizer10InvUserDefinedName");
            }

            if (OperationDefinition.Name == "UseDefaultInventory4ButtonLabelOperation")
            {
                AssignValue("Totalizer11InvDevicelabel", "Totalizer11InvUserDefinedName");
            }

            if (OperationDefinition.Name == "UseDefaultInventory5ButtonLabelOperation")
            {
                AssignValue("Totalizer12InvDevicelabel", "Totalizer12InvUserDefinedName");
            }

            if (OperationDefinition.Name == "UseDefaultInventory6ButtonLabelOperation")
            {
                AssignValue("Totalizer13InvDevicelabel", "Totalizer13InvUserDefinedName");
            }

            if (OperationDefinition.Name == "UseDefaultInventory7ButtonLabelOperation")
            {
                AssignValue("Totalizer14InvDevicelabel", "Totalizer14InvUserDefinedName");
            }
            // res is a field, so it carries the result of the last AssignValue call on this
            // instance. It starts as true, so a fresh instance whose name matches nothing reports
            // success.
            return res;
        }


        /// <summary>
        /// This Method is used to write Old value to the new value
        /// </summary>
        /// <param name="Devlabel"> Old Variable</param>
        /// <param name="Userlabel">New Variable</param>
        private void AssignValue(string Devlabel, string Userlabel)
        {
            // Making the first variable to space
            if (StatusCode.IsGood(Device.Write(Userlabel, " ")))
            {
                // The device label is read only after the blank write has succeeded, and the text
                // read here becomes the new user-defined name.
                string oldvalue = Device.ReadValue<string>(Devlabel);
                // Writting the First or The new value
                if (StatusCode.IsGood(Device.Write(Userlabel, oldvalue)))
                {
                    res = true;
                }
                else
                {
                    // Either failing write sets res to false, and a later successful call on the
                    // same instance sets it back to true.
                    res = false;
                }
            }
            else
            {
                res = false;
            }
        }
    }
}
