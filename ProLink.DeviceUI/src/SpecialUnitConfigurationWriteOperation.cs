/*
 * Before the inherited hot item write, pads each edited special unit label to eight characters
 * with trailing spaces. Editing any one of the six labels sends all six through UpdateSpecialUnit,
 * which changes only those that are hot and non-null.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System.Text;

namespace ProLink.DeviceUI
{
    public class SpecialUnitConfigurationWriteOperation : WriteHotItemsOperation
    {
        public SpecialUnitConfigurationWriteOperation(IDeviceWidget deviceDataConfiguration) :
            base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            var hotitems = this._DeviceWidget.GetHotItems();

            if (hotitems.Count > 0)
            {
                // A false result stops before any label is padded or written.
                if (!DeathByStupidity())
                    return false;

                if (hotitems.Contains("SpecialMassTotalOrInventUnit_Str8") ||
                    hotitems.Contains("SpecialMassFlowUnit_Str8") ||
                    hotitems.Contains("SpecialGSVTotalOrInventUnit_Str8") ||
                    hotitems.Contains("SpecialGSVFlowUnit_Str8") ||
                    hotitems.Contains("SpecialVolumeTotalOrInventUnit_Str8") ||
                    hotitems.Contains("SpecialVolumeFlowUnit_Str8"))
                {
                    this.UpdateSpecialUnit("SpecialMassTotalOrInventUnit_Str8");
                    this.UpdateSpecialUnit("SpecialMassFlowUnit_Str8");
                    this.UpdateSpecialUnit("SpecialVolumeFlowUnit_Str8");
                    this.UpdateSpecialUnit("SpecialVolumeTotalOrInventUnit_Str8");
                    this.UpdateSpecialUnit("SpecialGSVFlowUnit_Str8");
                    this.UpdateSpecialUnit("SpecialGSVTotalOrInventUnit_Str8");
                }

                // The result of the base write is returned, so a rejected value reports failure.
                return base.Execute();
            }

            return true;
        }

        /// <summary>
        /// Stores the padded text back into the widget item of the same name.
        /// </summary>
        private void UpdateSpecialUnit(string name)
        {
            var dataitem = _DeviceWidget.GetItem(name);

            if (dataitem != null && dataitem.Value != null && dataitem.IsHot == true)
            {
                var Strresult = ConvertStringArrayToString(dataitem.Value.ToString());
                _DeviceWidget.SetValue(name, Strresult);
            }
        }

        /// <summary>
        /// The builder starts with capacity 8, and the loop appends one space per position from
        /// Length + 1 up to that capacity. Example: kg, length 2, gets six spaces for a total of 8;
        /// an 8-character label gets none.
        /// </summary>
        private string ConvertStringArrayToString(string array)
        {
            StringBuilder builder = new StringBuilder(8);

            foreach(char ch in array)
            {
                builder.Append(ch);
            }

            for(var i = builder.Length + 1; i <= builder.Capacity; i ++)
            {
                builder.Append(" ");
            }

            return builder.ToString();
        }
    }
}
