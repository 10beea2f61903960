using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.Density
{
    /// <summary>
    /// Widget Mediator to handle data collection for the SGMCalibrationWidget5 device widget
    /// </summary>
    internal class SGMCalibrationWidget5Mediator : ProLink.DeviceUI.WidgetMediatorBase
    {
        /// <summary>
        /// Mediator for the final step. It only keeps the header matched to the meter type and
        /// restores the set index on back.
        /// </summary>
        public SGMCalibrationWidget5Mediator(string name, IDeviceWidget dataConfiguration, ProLink.Core.WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// Handles any actions before widget items are submitted for read.
        /// </summary>
        /// <param name="itemsToRead">items that will be submitted for read</param>
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);

            IDeviceWidget widget = Device.Context.GetWidget("SGMCalibrationWidget1");
           ProLink.Controls.Widget widget1 = _DeviceWidget.Widget as ProLink.Controls.Widget;
            DataItem deviceselectionDataItem = widget.GetItem("SGMDeviceSelect");
       
            // This is done to ensure the proper header is display. 
            if (widget1 != null)
                switch (Convert.ToInt16(deviceselectionDataItem.Value))
                {
                        // Relative Density
                    case 2:
                        {
                            widget1.SetHeaderLabel("RelativeDensityCalibration");
                        }
                        break;

                        //Molecular Weight
                    case 4:
                        {
                            widget1.SetHeaderLabel("MolecularWeightCalibration");
                        }
                        break;

                        // Specific Gravity
                    case 1:
                        {
                            widget1.SetHeaderLabel("SpecificGravityCalibration");
                        }
                        break;
                }
        }

        #region Public Methods
        /// <summary>
        /// Keeps the three device index items equal to Device.SGMCalibrationIndex when the user
        /// goes back.
        /// </summary>
        public override void OnBack()
        {
            base.OnBack();
            Device.Write("ActiveCalibration", Device.SGMCalibrationIndex);
            Device.Write("CalSetNumber", Device.SGMCalibrationIndex);
            Device.Write("DEN_GasCalSetIndex", Device.SGMCalibrationIndex);
        }
        #endregion
    }
}
