/*
 * Sets which compressibility items a device widget shows and allows editing after each read of
 * item values, based on the EnableCompressibilityCalculation setting. When the calculation is
 * disabled, the user-defined value is shown and the base compressibility becomes editable, while
 * the calculation type is locked. Otherwise the calculated value is shown and the calculation type
 * is editable.
 */
using System;
using System.Windows;
using ProLink.MessageBox;
using ProLink.Core.Client;
using ProLink.Core;
using ProLink.DeviceUI;

namespace ProLink.Density
{
    public class GDMCompressibilityMediators : WidgetMediatorBase
    {
        #region Constructor
        public GDMCompressibilityMediators(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        #endregion

        #region Event handler

        /// <summary>
        /// Method for Reading Value
        /// </summary>
        /// <param name="source"></param>
        /// <param name="eventArgs"></param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            // The base handler runs first, and the setting is inspected only after it returns.
            base.AfterReadItems(source, eventArgs);
            DataItem EnableCompressibilityCalculation = this._DeviceWidget.GetItem("EnableCompressibilityCalculation");
            if (EnableCompressibilityCalculation != null && EnableCompressibilityCalculation.Value != null)
            {

                // A missing item or a null value leaves the current layout untouched. Any value
                // other than Disable is treated as enabled.
                if (Convert.ToInt16(EnableCompressibilityCalculation.Value) == (int)EnableType.Disable)
                {
                    this._DeviceWidget.HideItem("DEN_Compressibility");
                    this._DeviceWidget.ShowItem("UserDefinedCompressibility");
                    this._DeviceWidget.EnableItem("DEN_BaseCompressibility");
                    this._DeviceWidget.DisableItem("DEN_GasCompressibilityCalcType");
                }
                else
                {
                    this._DeviceWidget.ShowItem("DEN_Compressibility");
                    this._DeviceWidget.HideItem("UserDefinedCompressibility");
                    this._DeviceWidget.DisableItem("DEN_BaseCompressibility");
                    this._DeviceWidget.EnableItem("DEN_GasCompressibilityCalcType");
                }
            }
        }

        #endregion
    }
}
