/*
 * Shares the active calibration set index across the wizard pages and shows or hides the
 * second-gas and molecular-weight fields. InitializeSubscription seeds Device.SGMCalibrationIndex
 * from ActiveCalibration and copies it into CalSetNumber and DEN_GasCalSetIndex. UserValueChanged
 * keeps all four in step when the user picks another set, and AfterSubscribe rewrites the three
 * device items from the stored index when this page is the wizard's active one. BeforeReadItems
 * titles the page from SGMCalibrationWidget1's SGMDeviceSelect, and AfterReadItems sets the result
 * label and field visibility from that selection and the device's CalibrationType.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Controls;
using ProLink.Core.UI;

namespace ProLink.Density
{
    /// <summary>
    /// Widget Mediator to handle data collection for the SGMCalibrationWidget2 device widget
    /// </summary>
    internal class SGMCalibrationWidget2Mediator : ProLink.DeviceUI.WidgetMediatorBase
    {
        public SGMCalibrationWidget2Mediator(string name, IDeviceWidget dataConfiguration, ProLink.Core.WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        #region Public Methods
        
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            
            // The stored index is the value that later pages' OnBack and AfterSubscribe write back
            // to the device. The two writes make the set number and the gas calibration index name
            // the same set as ActiveCalibration.
            Device.SGMCalibrationIndex = Device.ReadValue<Int16>("ActiveCalibration");
            // Added for Cal Wizard.
            Device.Write("CalSetNumber", Device.SGMCalibrationIndex);
            Device.Write("DEN_GasCalSetIndex", Device.SGMCalibrationIndex);
        }

        /// <summary>
        /// Handles any actions before widget items are submitted for read.
        /// </summary>
        /// <param name="itemsToRead">items that will be submitted for read</param>
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);

            // The device selection lives on the first page's widget, so this page reads it from
            // there rather than from its own items; the values map to headers as on that page.
            IDeviceWidget widget = Device.Context.GetWidget("SGMCalibrationWidget1");
            Widget widget2 = _DeviceWidget.Widget as Widget;
            DataItem deviceselectionDataItem = widget.GetItem("SGMDeviceSelect");
            
            // This is done to ensure the proper header is display. 
            if (widget2 != null)
                switch (Convert.ToInt16(deviceselectionDataItem.Value))
                {
                    //Relative Density.
                    case 2:
                        {
                            widget2.SetHeaderLabel("RelativeDensityCalibration");
                        }
                        break;

                    //Molecular Weight
                    case 4:
                        {
                            widget2.SetHeaderLabel("MolecularWeightCalibration");
                        }
                        break;

                    // Specific Gravity.
                    case 1:
                        {
                            widget2.SetHeaderLabel("SpecificGravityCalibration");
                        }
                        break;
                }

                // Each call collapses the status indicator of one named control; a name that does
                // not resolve to a TextControl is skipped silently.
                SettextStatus("CalSetNumber");
                SettextStatus("CalibrationGas1");
                SettextStatus("CalibrationGas2");
                SettextStatus("CalibrationGas3");
                SettextStatus("UserDefinedCalGas1");
                SettextStatus("UserDefinedCalGas2");
                SettextStatus("UserDefinedCalGas3");
        }

        /// <summary>
        /// Handles any actions after widget items are successfully read.
        /// </summary>
        /// <param name="eventArgs">event arguments</param>
        public override void AfterReadItems(Object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            Object observable = null;
            ProLinkStaticTextBlock Density = _DeviceWidget.GetControl("SpecificGravity") as ProLinkStaticTextBlock;

            IDeviceWidget widget = Device.Context.GetWidget("SGMCalibrationWidget1");
            DataItem deviceselectionDataItem = widget.GetItem("SGMDeviceSelect");
            IProLinkControl Gas2Name = _DeviceWidget.GetControl("CalibrationGas2Name");
            IProLinkControl gmol2DropDown = _DeviceWidget.GetControl("gmol2");
             // CalibrationType is read once here, and its status and value are checked below
             // before use.
             StatusCode status = Device.Read("CalibrationType", out observable);

            //This is done to update the Calibration Name in the Verify Calibration Result screen
            if (Convert.ToInt16(deviceselectionDataItem.Value) == 1)
            {
                Density.SetLabelText(_DeviceWidget.ResourceProvider.GetString("SpecificGravity"));
            }
            else if (Convert.ToInt16(deviceselectionDataItem.Value) == 4)
            {
                Density.SetLabelText(_DeviceWidget.ResourceProvider.GetString("MolecularWeight"));
            }
            else
            {
                Density.SetLabelText(_DeviceWidget.ResourceProvider.GetString("RelativeDensity"));
            }
           
            // Read the Calibrations
            if ((StatusCode.IsGood(status) && observable != null) )
            {
                if (Convert.ToInt16(observable) == 3)//Orion does not support Auto 3 Gas External
                {
                    _DeviceWidget.ShowControl(Gas2Name);
                    // gmol2 is shown only for molecular weight. For the other selections the block
                    // below hides it again anyway.
                    if (Convert.ToInt16(deviceselectionDataItem.Value) == 4)
                    {
                        _DeviceWidget.ShowControl(gmol2DropDown);
                    }
                    _DeviceWidget.ShowItem("CalibrationGas2");
                    _DeviceWidget.ShowItem("UserDefinedCalGas2");
                }
                else
                {
                    _DeviceWidget.HideControl(Gas2Name);
                    _DeviceWidget.HideControl(gmol2DropDown);
                    _DeviceWidget.HideItem("CalibrationGas2");
                    _DeviceWidget.HideItem("UserDefinedCalGas2");
                }
            }

            // Molecular Weight is enabled for Gas 3.
            IProLinkControl gmol1DropDown = _DeviceWidget.GetControl("gmol1");
            IProLinkControl gmol3DropDown = _DeviceWidget.GetControl("gmol3");

             // The else branch does not touch gmol2, so its visibility comes from the
             // CalibrationType block above. Example: selection 4 with type 3 shows gmol1, gmol2
             // and gmol3; selection 4 with any other type shows only gmol1 and gmol3.
             if (Convert.ToInt16(deviceselectionDataItem.Value) == 1 || Convert.ToInt16(deviceselectionDataItem.Value) == 2)
             {
                 _DeviceWidget.HideControl(gmol1DropDown);
                 _DeviceWidget.HideControl(gmol2DropDown);
                 _DeviceWidget.HideControl(gmol3DropDown);
             }
             else
             {
                 _DeviceWidget.ShowControl(gmol1DropDown);
                 _DeviceWidget.ShowControl(gmol3DropDown);
             }
        }
        #endregion

        private void SettextStatus(string name)
        {
            TextControl tc = _DeviceWidget.GetControl(name) as TextControl;
            if (tc != null)
            {
                tc.SetStatusVisibility(System.Windows.Visibility.Collapsed);
            }
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            // Moves the set number, the gas calibration index and the stored index to the new
            // ActiveCalibration choice together, so later pages and their OnBack restore the set
            // the user picked.
            if (eventArgs.Item.Name == "ActiveCalibration")
             {
                 DataItem activeCalibration = _DeviceWidget.GetItem("ActiveCalibration");
                 Device.Write("CalSetNumber", Convert.ToInt16(activeCalibration.Value));
                 Device.Write("DEN_GasCalSetIndex", Convert.ToInt16(activeCalibration.Value));
                 Device.SGMCalibrationIndex = Convert.ToInt16(activeCalibration.Value);
             }
        }

        public override void OnNext()
        {
            base.OnNext();
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            // Added for Cal Wizard.
            IDeviceWidget calibrationWizard = Device.Context.GetWidget("OrionSGMCalibrationPropertyGridWidget");
            WizardWidget wizardWidget;

            if (calibrationWizard != null)
            {
                wizardWidget = calibrationWizard.Widget as WizardWidget;
                if (wizardWidget != null)
                {
                    // Runs only when the wizard widget exists and is showing this page. If any of
                    // the three device items differs from the stored index, all three are
                    // rewritten. Example: stored index 1 with CalSetNumber reading 0 writes 1 to
                    // ActiveCalibration, CalSetNumber and DEN_GasCalSetIndex, including the ones
                    // that already matched.
                    if (wizardWidget.GetActiveWidegt() == _DeviceWidget.Definition.Name)
                    {
                        Int32 ActiveCalibrationValue = Device.ReadValue<Int32>("ActiveCalibration");
                        Int32 CalSetNumberValue = Device.ReadValue<Int32>("CalSetNumber");
                        Int32 DEN_GasCalSetIndexValue = Device.ReadValue<Int32>("DEN_GasCalSetIndex");

                        if (ActiveCalibrationValue != Device.SGMCalibrationIndex
                            || CalSetNumberValue != Device.SGMCalibrationIndex
                            || DEN_GasCalSetIndexValue != Device.SGMCalibrationIndex)
                        {
                            Device.Write("ActiveCalibration", Device.SGMCalibrationIndex);
                            Device.Write("CalSetNumber", Device.SGMCalibrationIndex);
                            Device.Write("DEN_GasCalSetIndex", Device.SGMCalibrationIndex);
                        }
                    }
                }
            }
        }
    }
}
