/*
 * Fixes or unfixes one of three discrete outputs on the device, choosing which one from the widget
 * that runs the operation. Execute first asks for confirmation through DeathByStupidity when the
 * widget has hot items, and stops with false if that returns false. It then maps the widget name
 * to an on-state item and a zero-based output index. Both go to DOFixUnfix, which makes the device
 * call through FixDiscreteOutput and returns its success as the operation's result.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// DiscreateOutputSettingsOperation
    /// </summary>
    public class DiscreateOutputSettingsOperation : SequenceOperationBase
    {

        /// <summary>
        ///  DiscreateOutputSettingsOperation
        /// </summary>
        /// <param name="deviceDataConfiguration">deviceDataConfiguration</param>
        public DiscreateOutputSettingsOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }  

        /// <summary>
        /// Execute
        /// </summary>
        /// <returns>bool</returns>
        public override bool Execute()
        {
            // prompt the user if they want to overwrite changes
            if (_DeviceWidget.GetHotItems().Count > 0) { if (!DeathByStupidity()) { return false; } }

            // If the widget name matches none of the three names, the item stays null and the
            // index stays 0, so output index 0 is sent the off state.
            DataItem onDOItem = null;
            int doValue = 0;
            // Each widget maps to its own index: the first output gives 0, the second 1 and the
            // third 2.
            if (_DeviceWidget.Name == AppConstants.DiscreteOutputPropertyGridWidgetName)
            {
                onDOItem = _DeviceWidget.GetItem(AppConstants.ItemName.OnDO1);
                doValue = 0;
            }
            else if (_DeviceWidget.Name == AppConstants.DiscreteOutput2PropertyGridWidgetName)
            {
                onDOItem = _DeviceWidget.GetItem(AppConstants.ItemName.OnDO2);
                doValue = 1;
            }
            else if (_DeviceWidget.Name == AppConstants.DiscreteOutput3PropertyGridWidgetName)
            {
                onDOItem = _DeviceWidget.GetItem(AppConstants.ItemName.OnDO3);
                doValue = 2;
            }
            bool onState = false;
            // A missing item, or a value that converts to false, gives the off state.
            if (onDOItem != null && Convert.ToBoolean(onDOItem.Value))
            {
                onState = true;
            }
            return DOFixUnfix(onState, doValue);
        }


        /// <summary>
        /// DOFixUnfix
        /// </summary>
        /// <param name="isOnState">isOnState</param>
        /// <param name="DOValue">DOValue</param>
        /// <returns>bool</returns>
        private bool DOFixUnfix(bool isOnState, int DOValue)
        {
            FixDiscreteOutput fixDo = new FixDiscreteOutput(Device);
            string errorMessage = string.Empty;
            // The on state sends 1 and the off state sends 0 as the second argument, and the index
            // passes through unchanged; for example, the second output switched on calls
            // FixUnfixDO(1, 1, ...).
            if (isOnState)
            {
                if (fixDo.FixUnfixDO(DOValue, 1, out errorMessage))
                {
                    return true;
                }
            }
            else
            {
                if (fixDo.FixUnfixDO(DOValue, 0, out errorMessage))
                {
                    return true;
                }
            }
            // Reached only when FixUnfixDO reports failure, so Execute also returns false.
            return false;
        }
    }
}
