/*
 * Sends a totalizer command to one of four Profibus totalizers, chosen by the operation
 * definition's name. Names of the form CommunicationsProfibusPropertyGridWidget.TotalizeN, ResetN
 * or PresetN write 0, 1 or 2 respectively. The target is FieldbusTOTSetTot when N is 1, or the
 * same name suffixed with N for 2 to 4. Execute runs the inherited DeathByStupidity check first,
 * then builds a one-item collection for the matched name and hands it to WriteValues, which does
 * the device write and shows a rejection message on failure. Any other name writes nothing and
 * returns true.
 */
using ProLink.Core;
using ProLink.Core.UI;
using ProLink.MessageBox;
using System;
using System.Windows;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Wide screen PBM Operation class to handle set tot operation.
    /// </summary>
    public class SetTotOperation :
        OperationBase
    {
        /// <summary>
        /// Receives the widget whose device, resources and operation definition Execute relies on.
        /// </summary>
        public SetTotOperation(ProLink.Core.Client.IDeviceWidget deviceDataConfiguration)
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
            // Each matching case replaces itemValue with a new object, so this first instance is
            // never written.
            ItemValue itemValue = new ItemValue();
            ItemValueCollection itemValues = new ItemValueCollection();
            ItemResultCollection itemResultCollection = null;
            DiagnosticInfoCollection infoCollection = null;

            // A false result from DeathByStupidity returns false before any write, so the write
            // handler and its message are never reached.
            if (!DeathByStupidity())
            {
                return false;
            }

            // The full dotted name must match exactly; for example,
            // CommunicationsProfibusPropertyGridWidget.Preset3 writes 2 to FieldbusTOTSetTot3.
            switch (this.OperationDefinition.Name)
            {
                case "CommunicationsProfibusPropertyGridWidget.Totalize1":
                    itemValue = new ItemValue();
                    itemValue.Name = "FieldbusTOTSetTot";
                    itemValue.Value = 0;
                    itemValues.Add(itemValue);
                    return WriteValues(itemValues, itemResultCollection, infoCollection);

                case "CommunicationsProfibusPropertyGridWidget.Reset1":
                    itemValue = new ItemValue();
                    itemValue.Name = "FieldbusTOTSetTot";
                    itemValue.Value = 1;
                    itemValues.Add(itemValue);
                    return WriteValues(itemValues, itemResultCollection, infoCollection);

                case "CommunicationsProfibusPropertyGridWidget.Preset1":
                    itemValue = new ItemValue();
                    itemValue.Name = "FieldbusTOTSetTot";
                    itemValue.Value = 2;
                    itemValues.Add(itemValue);
                    return WriteValues(itemValues, itemResultCollection, infoCollection);

                // Totalizer 2 uses FieldbusTOTSetTot2 with the same 0, 1 and 2 command values, and
                // totalizers 3 and 4 follow the same pattern with their own suffix.
                case "CommunicationsProfibusPropertyGridWidget.Totalize2":
                    itemValue = new ItemValue();
                    itemValue.Name = "FieldbusTOTSetTot2";
                    itemValue.Value = 0;
                    itemValues.Add(itemValue);
                    return WriteValues(itemValues, itemResultCollection, infoCollection);

                case "CommunicationsProfibusPropertyGridWidget.Reset2":
                    itemValue = new ItemValue();
                    itemValue.Name = "FieldbusTOTSetTot2";
                    itemValue.Value = 1;
                    itemValues.Add(itemValue);
                    return WriteValues(itemValues, itemResultCollection, infoCollection);

                case "CommunicationsProfibusPropertyGridWidget.Preset2":
                    itemValue = new ItemValue();
                    itemValue.Name = "FieldbusTOTSetTot2";
                    itemValue.Value = 2;
                    itemValues.Add(itemValue);
                    return WriteValues(itemValues, itemResultCollection, infoCollection);

                case "CommunicationsProfibusPropertyGridWidget.Totalize3":
                    itemValue = new ItemValue();
                    itemValue.Name = "FieldbusTOTSetTot3";
                    itemValue.Value = 0;
                    itemValues.Add(itemValue);
                    return WriteValues(itemValues, itemResultCollection, infoCollection);

                case "CommunicationsProfibusPropertyGridWidget.Reset3":
                    itemValue = new ItemValue();
                    itemValue.Name = "FieldbusTOTSetTot3";
                    itemValue.Value = 1;
                    itemValues.Add(itemValue);
                    return WriteValues(itemValues, itemResultCollection, infoCollection);

                case "CommunicationsProfibusPropertyGridWidget.Preset3":
                    itemValue = new ItemValue();
                    itemValue.Name = "FieldbusTOTSetTot3";
                    itemValue.Value = 2;
                    itemValues.Add(itemValue);
                    return WriteValues(itemValues, itemResultCollection, infoCollection);

                case "CommunicationsProfibusPropertyGridWidget.Totalize4":
                    itemValue = new ItemValue();
                    itemValue.Name = "FieldbusTOTSetTot4";
                    itemValue.Value = 0;
                    itemValues.Add(itemValue);
                    return WriteValues(itemValues, itemResultCollection, infoCollection);

                case "CommunicationsProfibusPropertyGridWidget.Reset4":
                    itemValue = new ItemValue();
                    itemValue.Name = "FieldbusTOTSetTot4";
                    itemValue.Value = 1;
                    itemValues.Add(itemValue);
                    return WriteValues(itemValues, itemResultCollection, infoCollection);

                case "CommunicationsProfibusPropertyGridWidget.Preset4":
                    itemValue = new ItemValue();
                    itemValue.Name = "FieldbusTOTSetTot4";
                    itemValue.Value = 2;
                    itemValues.Add(itemValue);
                    return WriteValues(itemValues, itemResultCollection, infoCollection);

                // Unrecognized names report success without contacting the device.
                default:
                    return true;
            }

        }

        // Handler to wirte the values
        private bool WriteValues(ItemValueCollection itemValuecollection,  ItemResultCollection itemResultCollection, DiagnosticInfoCollection infoCollection)
        {
            // Success returns at once. The results and diagnostics from the write land in this
            // method's own parameters and are not passed back to Execute.
            if (StatusCode.IsGood(Device.Write(new OperationContext(), 
                itemValuecollection, out itemResultCollection, out infoCollection)))
            {
                return true;
            }

            // The failure text combines the localized rejection text, the device's
            // write-protection message key resolved through the widget's resources, and the
            // current time. It is shown with an OK button and a stop icon.
            ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue")
                                        + "\n\n" + _DeviceWidget.ResourceProvider.GetString(
                                        Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(),
                                        ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);              

            // False means the device refused the write and the user has already seen why.
            return false;
        }

    }
}
