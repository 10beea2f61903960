/*
 * Writes the gas unit configuration's special mass unit to the device after the user confirms.
 * Execute takes the base time unit from another wizard screen through GasWizardUtility. From this
 * widget it takes the conversion factor and the total and flow label texts, and it picks a base
 * mass unit code from the EnglishUnits setting. All five items are then sent in one batched
 * Device.Write, and the result is reported to the user and returned.
 */
using System;
using System.Text;
using System.Windows;            
using GALRAVIO.Device;
using ProLink.Core;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    public class GasUnitCfgSummaryOperation : OperationBase, IOperation, IDisposable
    {
        #region -   Constructors   -

        public GasUnitCfgSummaryOperation(ProLink.Core.Client.IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        #endregion

        #region -   Public Operations   -

        public override bool Execute()
        {
            bool status = true;

            // Nothing is read or written when DeathByStupidity returns false.
            if (DeathByStupidity() == false)
                return false;

            GasWizardUtility wUtil =new GasWizardUtility(Device);

            object timeunitGasMassTotalizer = wUtil.GetScreenInfos("GasUnitCfgStartPropertyGridWidget", "BaseTimeUnitForSpecialMassUnit");
            object conv2Kg = _DeviceWidget.GetValue("MassFlowConvFactor");

            //Determine base mass unit

            object massUnit = null;

            if (Convert.ToBoolean(wUtil.GetScreenInfos("GasUnitCfgStartPropertyGridWidget", "EnglishUnits")))
            {
                massUnit = 63;      // Pounds
            }
            else
            {
                massUnit = 61;      // KG
            }

            // Both values must be non-null, since ToString is called on each.
            string massTotalText = _DeviceWidget.GetValue("TotalText_Str16").ToString();
            string massFlowText = _DeviceWidget.GetValue("FlowText_Str16").ToString();

            //Initialize parameter list, and populate

            var pl = new ItemValueCollection();

            // Items are added in this order, and the whole collection goes to the device in the
            // single write below.
            composeItemValueCollection(pl,"BaseTimeUnitForSpecialMassUnit", timeunitGasMassTotalizer);
            composeItemValueCollection(pl,"SpecialMassUnitConversionFactor", conv2Kg);
            composeItemValueCollection(pl,"BaseMassUnit", massUnit);
            
            //Replace 8 spaces method with single space if A1/HR194
            if (Device.Identity.DeviceTypeCode == 44)
            {
                // Device type code 44 gets both labels padded with spaces to eight characters;
                // other devices receive the text as entered.
                composeItemValueCollection(pl, "SpecialMassTotalOrInventUnit_Str8",  ConvertStringArrayToString(massTotalText));
                composeItemValueCollection(pl, "SpecialMassFlowUnit_Str8",  ConvertStringArrayToString(massFlowText));
            }
            else
            {
                composeItemValueCollection(pl, "SpecialMassTotalOrInventUnit_Str8", massTotalText);
                composeItemValueCollection(pl, "SpecialMassFlowUnit_Str8", massFlowText);
            }

            ItemResultCollection results;
            DiagnosticInfoCollection diagCol;

            // One status covers the whole batch; the per-item results and diagnostics are not
            // examined.
            if (StatusCode.IsGood(Device.Write(new OperationContext(), pl, out results, out diagCol)))
            {
                ProlinkMessageBox.Show(ResourceProvider.GetString("TransmittertSuccessfullyUpdated"),
                ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
                status = true;
            } 
            else
            {
                ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" +
                ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + 
                "\n" + DateTime.Now.ToString(),
                ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);

                status = false;
            }

            return status;
        }

        #endregion

        #region -   Private Members   -

        /// <summary>
        /// Appends one named ItemValue to the collection, so the order of calls sets the order of
        /// items in the write.
        /// </summary>
        private void composeItemValueCollection(ItemValueCollection valuecollection, string regName, object value)
        {
            ItemValue pm = new ItemValue();
            pm.Name = regName;
            pm.Value = value;
            valuecollection.Add(pm);
        }

        /// <summary>
        /// Copies the text into a builder of capacity 8 and appends spaces until its length reaches
        /// that capacity: for "kg" the loop runs for i = 3 to 8, adding six spaces for a length of
        /// 8, and empty text gets eight spaces.
        /// </summary>
        private string ConvertStringArrayToString(string array)
        {
            StringBuilder builder = new StringBuilder(8);

            foreach (char c in array)
            {
                builder.Append((char)c);
            }

            for (int i = builder.Length + 1; i <= builder.Capacity; i++)
            {
                builder.Append(" ");
            }
            return builder.ToString();
        }
    }
        #endregion
}
