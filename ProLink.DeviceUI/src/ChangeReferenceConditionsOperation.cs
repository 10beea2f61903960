/*
 * Moves the gas wizard screen into its reference-condition state, using only the widget kept by
 * the base class: it enables the three gas temperature and pressure items, hides the density and
 * next-click prompt controls, and shows the reference-condition text and its change button.
 */
using System;
using ProLink.Core;
using GALRAVIO.Device;
using ProLink.MessageBox;
using System.Windows;

namespace ProLink.DeviceUI
{
    public class ChangeReferenceConditionsOperation : OperationBase, IOperation, IDisposable
    {
        #region -   Constructors   -

        public ChangeReferenceConditionsOperation(ProLink.Core.Client.IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        #endregion

        #region -   Public Operations   -

        public override bool Execute()
        {
            // make previously disabled items in widget active

            _DeviceWidget.EnableItem("GasTemperature");
            _DeviceWidget.EnableItem("GasPressureDensity");
            _DeviceWidget.EnableItem("GasPressure");

            ProLink.Core.UI.IProLinkControl controltoHide = _DeviceWidget.GetControl("GasWizardDensityText");
            _DeviceWidget.HideControl(controltoHide);

            controltoHide = _DeviceWidget.GetControl("GasWizardNextClickText");
            _DeviceWidget.HideControl(controltoHide);

            ProLink.Core.UI.IProLinkControl controltoShow = _DeviceWidget.GetControl("GasWizardReferenceCondition");
            _DeviceWidget.ShowControl(controltoShow);
            
            controltoShow = _DeviceWidget.GetControl("GasWizardChangeReferenceBtnClick");
            _DeviceWidget.ShowControl(controltoShow);

            // Returns true unconditionally; no result of the enable, hide or show calls is
            // checked.
            return true;
        }

        #endregion
    }
}
