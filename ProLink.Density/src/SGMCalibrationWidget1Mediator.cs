/*
 * Keeps the device-type selection SGMDeviceSelect on the first calibration page and sets the page
 * header to match it. Initialize and AfterReadItems fall back to 1 (specific gravity) whenever the
 * selection is unset. BeforeReadItems picks the header from the device value before each read and,
 * in simulation, forces the value from the device name. UserValueChanged retitles the page as soon
 * as the user changes the selection. The other SGMCalibrationWidget mediators read this widget's
 * SGMDeviceSelect item to title their pages, so this widget holds the selection they all share.
 */
using System;
using ProLink.Core.Client;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.UI;

namespace ProLink.Density
{
    /// <summary>
    /// Widget Mediator to handle data collection for the SGMCalibrationWidget1 device widget
    /// </summary>
    internal class SGMCalibrationWidget1Mediator : ProLink.DeviceUI.WidgetMediatorBase
    {
        public SGMCalibrationWidget1Mediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        #region Public Methods
        public override void Initialize()
        {
            base.Initialize();
            // Gives the selection a starting value of 1 (specific gravity) so the header switch
            // and the other pages have a matching case from the start.
            _DeviceWidget.SetValue("SGMDeviceSelect", 1);
        }

        public override void AfterReadItems(Object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // A read that leaves the item empty would make the other pages' Convert.ToInt16 yield
            // 0, which matches no header case; restoring 1 keeps specific gravity as the fallback.
            if (_DeviceWidget.GetItem("SGMDeviceSelect").Value == null)
                _DeviceWidget.SetValue("SGMDeviceSelect", 1);
        }

        /// <summary>
        /// Handles any actions before widget items are submitted for read.
        /// </summary>
        /// <param name="itemsToRead">items that will be submitted for read</param>
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);

            // This value is read before the simulation writes below, so in simulation the header
            // on this pass follows the earlier value and the forced value only takes effect on the
            // next read.
            Int32 calibrationModeSelection = Device.ReadValue<Int32>("SGMDeviceSelect");

                Widget widget = _DeviceWidget.Widget as Widget;

            // In simulation the selection follows the device name: Relative Density gives 2,
            // Specific Gravity 1, Molecular Weight 4; any other name leaves the value as it is.
            if ((Device.IsFeatureEnabled("IsSimulation")== true)) 
            {
                switch (Device.Identity.DeviceName)
                {
                    
                    case "Relative Density Meter":
                        {
                            // 2 SGMDeviceSelect.Relative Density
                            Device.Write("SGMDeviceSelect", 2);
                        }
                        break;

                    case  "Specific Gravity Meter":
                         {
                          
                            Device.Write("SGMDeviceSelect", 1);
                        }
                        break;

                    case "Molecular Weight Meter":
                        {
                            Device.Write("SGMDeviceSelect", 4);
                        }
                        break;
                }
            }

            // A value other than 1, 2 or 4 matches no case and leaves the current header
            // unchanged.
            switch (Convert.ToInt16(calibrationModeSelection))
            {
                // Relative Density
                case 2 :
                    {
                        widget.SetHeaderLabel("RelativeDensityCalibration");
                    }
                    break;

                //Molecular Weight
                case 4:
                    {
                        widget.SetHeaderLabel("MolecularWeightCalibration");   
                    }
                    break;

                // Specific Gravity
                case 1:
                    {
                        widget.SetHeaderLabel("SpecificGravityCalibration");
                    }
                    break;
                
            }
        }

        #endregion

        public override void UserValueChanged(Object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            // Reacts to the user's change at once, so the header updates without waiting for the
            // next read; changes to other items are ignored.
            if (eventArgs.Item.Name == "SGMDeviceSelect")
            {
                Widget widget = _DeviceWidget.Widget as Widget;
                if (widget != null)
                    switch (Convert.ToInt16(eventArgs.Item.Value))
                    {
                        //Relative Density.
                        case 2:
                            {
                                widget.SetHeaderLabel("RelativeDensityCalibration");
                            }
                            break;

                        //Molecular Weight
                        case 4:
                            {
                                widget.SetHeaderLabel("MolecularWeightCalibration");
                            }
                            break;

                        // Specific Gravity.
                        case 1:
                            {
                                widget.SetHeaderLabel("SpecificGravityCalibration");
                            }
                            break;
                    }
            }
        }
    }
}
