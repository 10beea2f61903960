/*
 * Writes a totalizer mode to one of four fieldbus totalizers, chosen by the name of the operation
 * definition being run. Each operation name maps to one item and one value. The item is
 * FieldbusTOTModeTot for set 1, or the same name suffixed 2, 3 or 4 for the other sets. The value
 * is 0 for Balanced, 1 for PositiveOnly, 2 for NegativeOnly and 3 for Hold. Execute first runs the
 * inherited DeathByStupidity check, then builds a one-item collection and hands it to WriteValues,
 * which does the device write and tells the user if the device rejects it. Unknown operation names
 * write nothing and report success.
 */
using ProLink.Core;
using ProLink.Core.UI;
using ProLink.MessageBox;
using System;
using System.Windows;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Wide screen PBM Mod Tot Operation class to handle mod tot operations for total 1,2,3,4.
    /// </summary>
    public class ModTotItemsOperations :
        OperationBase
    {
        /// <summary>
        /// Takes the widget that supplies the device, the resources and the operation definition
        /// used by Execute.
        /// </summary>
        public ModTotItemsOperations(ProLink.Core.Client.IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        /// <summary>
        /// Executes this instance.
        /// Based on the name of operation, call the appropriate handler
        /// to write the right value
        /// </summary>
        public override bool Execute()
        {
            // Every case replaces itemValue with a new object, and the two result holders are
            // passed by value into WriteValues, which fills its own copies.
            ItemValue itemValue = new ItemValue();
            ItemValueCollection itemValues = new ItemValueCollection();
            ItemResultCollection itemResultCollection = null;
            DiagnosticInfoCollection infoCollection = null;

            // A false result from the inherited DeathByStupidity check ends the operation with
            // false before anything is written.
            if (!DeathByStupidity())
            {
                return false;
            }

            // The operation name selects both the target item and the value; for example,
            // WriteModTotNegativeOnly3 writes 2 to FieldbusTOTModeTot3. Names must match exactly,
            // including case.
            switch (this.OperationDefinition.Name)
            {
                // Set 1        
                case "WriteModTotBalanced":
                    itemValue = new ItemValue();
                    itemValue.Name = "FieldbusTOTModeTot";
                    itemValue.Value = 0;
                    itemValues.Add(itemValue);
                    return WriteValues(itemValues, itemResultCollection, infoCollection);

                case "WriteModTotPositiveOnly":
                    itemValue = new ItemValue();
                    itemValue.Name = "FieldbusTOTModeTot";
                    itemValue.Value = 1;
                    itemValues.Add(itemValue);
                    return WriteValues(itemValues, itemResultCollection, infoCollection);

                case "WriteModTotNegativeOnly":
                    itemValue = new ItemValue();
                    itemValue.Name = "FieldbusTOTModeTot";
                    itemValue.Value = 2;
                    itemValues.Add(itemValue);
                    return WriteValues(itemValues, itemResultCollection, infoCollection);

                case "WriteModTotHold":
                    itemValue = new ItemValue();
                    itemValue.Name = "FieldbusTOTModeTot";
                    itemValue.Value = 3;
                    itemValues.Add(itemValue);
                    return WriteValues(itemValues, itemResultCollection, infoCollection);

                // set 2
                case "WriteModTotBalanced2":
                    // Set 2 repeats the same 0 to 3 mapping against FieldbusTOTModeTot2, and sets
                    // 3 and 4 follow the same pattern with their own suffix.
                    itemValue = new ItemValue();
                    itemValue.Name = "FieldbusTOTModeTot2";
                    itemValue.Value = 0;
                    itemValues.Add(itemValue);
                    return WriteValues(itemValues, itemResultCollection, infoCollection);

                case "WriteModTotPositiveOnly2":
                    itemValue = new ItemValue();
                    itemValue.Name = "FieldbusTOTModeTot2";
                    itemValue.Value = 1;
                    itemValues.Add(itemValue);
                    return WriteValues(itemValues, itemResultCollection, infoCollection);

                case "WriteModTotNegativeOnly2":
                    itemValue = new ItemValue();
                    itemValue.Name = "FieldbusTOTModeTot2";
                    itemValue.Value = 2;
                    itemValues.Add(itemValue);
                    return WriteValues(itemValues, itemResultCollection, infoCollection);

                case "WriteModTotHold2":
                    itemValue = new ItemValue();
                    itemValue.Name = "FieldbusTOTModeTot2";
                    itemValue.Value = 3;
                    itemValues.Add(itemValue);
                    return WriteValues(itemValues, itemResultCollection, infoCollection);

                // set 3
                case "WriteModTotBalanced3":
                    itemValue = new ItemValue();
                    itemValue.Name = "FieldbusTOTModeTot3";
                    itemValue.Value = 0;
                    itemValues.Add(itemValue);
                    return WriteValues(itemValues, itemResultCollection, infoCollection);

                case "WriteModTotPositiveOnly3":
                    itemValue = new ItemValue();
                    itemValue.Name = "FieldbusTOTModeTot3";
                    itemValue.Value = 1;
                    itemValues.Add(itemValue);
                    return WriteValues(itemValues, itemResultCollection, infoCollection);

                case "WriteModTotNegativeOnly3":
                    itemValue = new ItemValue();
                    itemValue.Name = "FieldbusTOTModeTot3";
                    itemValue.Value = 2;
                    itemValues.Add(itemValue);
                    return WriteValues(itemValues, itemResultCollection, infoCollection);

                case "WriteModTotHold3":
                    itemValue = new ItemValue();
                    itemValue.Name = "FieldbusTOTModeTot3";
                    itemValue.Value = 3;
                    itemValues.Add(itemValue);
                    return WriteValues(itemValues, itemResultCollection, infoCollection);

                // set 4
                case "WriteModTotBalanced4":
                    itemValue = new ItemValue();
                    itemValue.Name = "FieldbusTOTModeTot4";
                    itemValue.Value = 0;
                    itemValues.Add(itemValue);
                    return WriteValues(itemValues, itemResultCollection, infoCollection);

                case "WriteModTotPositiveOnly4":
                    itemValue = new ItemValue();
                    itemValue.Name = "FieldbusTOTModeTot4";
                    itemValue.Value = 1;
                    itemValues.Add(itemValue);
                    return WriteValues(itemValues, itemResultCollection, infoCollection);

                case "WriteModTotNegativeOnly4":
                    itemValue = new ItemValue();
                    itemValue.Name = "FieldbusTOTModeTot4";
                    itemValue.Value = 2;
                    itemValues.Add(itemValue);
                    return WriteValues(itemValues, itemResultCollection, infoCollection);

                case "WriteModTotHold4":
                    itemValue = new ItemValue();
                    itemValue.Name = "FieldbusTOTModeTot4";
                    itemValue.Value = 3;
                    itemValues.Add(itemValue);
                    return WriteValues(itemValues, itemResultCollection, infoCollection);

                // An unrecognized operation name counts as success even though no write took
                // place.
                default:
                    return true;
            }

        }

        // Handler to wirte the values
        private bool WriteValues(ItemValueCollection itemValuecollection, ItemResultCollection itemResultCollection, DiagnosticInfoCollection infoCollection)
        {
            // The out arguments overwrite only this method's parameters, so the caller's result
            // and diagnostic variables stay null.
            if(StatusCode.IsGood(Device.Write(new OperationContext(),
                itemValuecollection, out itemResultCollection, out infoCollection)))
            {
                return true;
            }
            
            // On rejection, the message joins three parts: the localized TransmitterRejectedValue
            // text, the device's write-protection message key looked up in the widget's resources,
            // and the current local time. It is shown with an OK button and a stop icon.
            ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue")
                + "\n\n" + _DeviceWidget.ResourceProvider.GetString(
                Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(),
                ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);

            // False tells the caller that the device refused the write, after the user has already
            // been told.
            return false;
        }
    }
}
