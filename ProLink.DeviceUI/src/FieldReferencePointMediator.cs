/*
 * Drives a field reference point wizard page: each item read refreshes a label, hides the save
 * link and copies the current meter factors into their as-found items, while Back and Next update
 * shared device state and the wizard header. AfterReadItems resets the device's IsNextClickedFRP
 * flag to false and OnBack sets it to true, so the flag records whether the user has come back to
 * this page after leaving it.
 */
using System.Linq;
using System.Text;
using System.Windows.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Controls;


namespace ProLink.DeviceUI
{
    public class FieldReferencePointMediator : WidgetMediatorBase
    {
        #region Constructor
        public FieldReferencePointMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }
        #endregion

        #region Overriden Methods
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            // With the IsFRPSuccess feature on, the fluid label switches to its reset-variant
            // resource text; otherwise it keeps its current text.
            if (_DeviceWidget.Device.IsFeatureEnabled("IsFRPSuccess"))
            {
                var cntrl = _DeviceWidget.GetControl("1600ESinglePhaseProcessFluid");
                if (cntrl != null)
                {
                    var StaticLebel = cntrl as ProLinkStaticTextBlock;
                    if (StaticLebel != null)
                        StaticLebel.SetLabelText(_DeviceWidget.ResourceProvider.GetString("Reset1600ESinglePhaseProcessFluid"));
                }
            }

          
                // The data-save hyperlink is hidden on every read, whatever the feature state.
                ProlinkImageHyperlinkData cntrl1 = _DeviceWidget.GetControl("DataSaveControl") as ProlinkImageHyperlinkData;
                if (cntrl1 != null)
                {
                    cntrl1.Visible = false;
                }
          
            // For the first time Clicking CalculateMeterFactor Button will happen ,and that should be received from the PTC.
            _DeviceWidget.Device.MVFieldReferencePoint.IsNextClickedFRP = false;

            // Each meter factor is copied into its AsFound item only when both items exist and the
            // source has a value, so an as-found value is never overwritten with null; the SMVRPO
            // pair below follows the same rule.
            DataItem objLPrimeMVMeterFactor = _DeviceWidget.GetItem("SMVLPOMeterFactor");
            DataItem objLPrimeMVMeterFactorAsFound = _DeviceWidget.GetItem("SMVLPOMeterFactorAsFound");

            if (objLPrimeMVMeterFactor != null && objLPrimeMVMeterFactor.Value != null && objLPrimeMVMeterFactorAsFound != null)
            {
                objLPrimeMVMeterFactorAsFound.SetValue(objLPrimeMVMeterFactor.Value);
            }

            DataItem objRPrimeMVMeterFactor = _DeviceWidget.GetItem("SMVRPOMeterFactor");
            DataItem objRPrimeMVMeterFactorAsFound = _DeviceWidget.GetItem("SMVRPOMeterFactorAsFound");

            if (objRPrimeMVMeterFactor != null && objRPrimeMVMeterFactor.Value != null && objRPrimeMVMeterFactorAsFound != null)
            {
                objRPrimeMVMeterFactorAsFound.SetValue(objRPrimeMVMeterFactor.Value);
            }

        }

        public override void OnBack()
        {
            base.OnBack();

            // From Second Time onwards clicking MeterFactor Button will not happen,so need to take AsFound Value.
            _DeviceWidget.Device.MVFieldReferencePoint.IsNextClickedFRP = true;
        }

        /// <summary>
        /// The header key depends on the same IsFRPSuccess feature used in AfterReadItems; the
        /// header is left unchanged when the widget isn't a Widget.
        /// </summary>
        public override void OnNext()
        {
            base.OnNext();

            Widget widget = _DeviceWidget.Widget as Widget;
            if (widget != null)
            {
                if (_DeviceWidget.Device.IsFeatureEnabled("IsFRPSuccess"))
                {
                    widget.SetHeaderLabel("ResetFieldReferencePoint");
                }
                else
                {
                    widget.SetHeaderLabel("Step2FieldReferencePointCalculation");
                }
            }
        }
        #endregion
    }
}
