/*
 * Runs the verify step of the gas calibration. BeforeReadItems asks the device to save the density
 * offset before every read and titles the page from SGMCalibrationWidget1's SGMDeviceSelect.
 * AfterReadItems sets the result label from that selection and shows the second gas's fields only
 * when CalibrationType reads 3. DeviceValueChanged rewrites the step 6 heading whenever
 * CalSetNumber changes. OnBack and AfterSubscribe write Device.SGMCalibrationIndex back to
 * ActiveCalibration, CalSetNumber and DEN_GasCalSetIndex, as SGMCalibrationWidget2Mediator does.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Controls;
using ProLink.Core.UI;

namespace ProLink.Density
{
    /// <summary>
    /// Widget Mediator to handle data collection for the SGMCalibrationWidget4 device widget
    /// </summary>
    internal class SGMCalibrationWidget4Mediator : ProLink.DeviceUI.WidgetMediatorBase
    {
        public SGMCalibrationWidget4Mediator(string name, IDeviceWidget dataConfiguration, ProLink.Core.WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
        }

        /// <summary>
        /// Handles any actions before widget items are submitted for read.
        /// </summary>
        /// <param name="itemsToRead">items that will be submitted for read</param>
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
            // This write happens on every read pass of this page, not once, and always before the
            // header is set.
            Device.Write("SaveDensityOffset", 1);

            IDeviceWidget widget = Device.Context.GetWidget("SGMCalibrationWidget1");
            ProLink.Controls.Widget widget2 = _DeviceWidget.Widget as ProLink.Controls.Widget;
            DataItem deviceselectionDataItem = widget.GetItem("SGMDeviceSelect");

            //This is done to ensure the proper header is display. 
                    if (widget2 != null)
                    switch (Convert.ToInt16(deviceselectionDataItem.Value))
                    {
                            // Relative Density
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

                            // Specific Gravity
                        case 1:
                        {
                            widget2.SetHeaderLabel("SpecificGravityCalibration");
                        }
                        break;
                    }
        }

        #region Private Methods

        private void SetStep6Header()
        {
           IProLinkControl Step6HeadingLabel = _DeviceWidget.GetControl("Step6Heading");

            if (Step6HeadingLabel != null)
            {
                ProLinkStaticTextBlock Step6Header = Step6HeadingLabel as ProLinkStaticTextBlock;
                if (Step6Header != null)
                {
                   // The stored index is zero-based, so one is added before it goes into the
                   // resource format string. Example: index 0 shows 1 and index 2 shows 3. The
                   // heading control is skipped if it is missing or is not a static text block.
                   string step6Text = string.Format( _DeviceWidget.ResourceProvider.GetString("GasCalStep6Header"), Device.SGMCalibrationIndex+1);
                   Step6Header.SetLabelText(step6Text);
                }
            }
        }

        #endregion

        /// <summary>
        /// Handles any actions after widget items are successfully read.
        /// </summary>
        /// <param name="eventArgs">event arguments</param>
        public override void AfterReadItems(Object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            // Get the Verify Calibration Title
            ProLinkStaticTextBlock Density = _DeviceWidget.GetControl("SpecificGravity") as ProLinkStaticTextBlock;

            IDeviceWidget SGMSelectDropDownWidget = Device.Context.GetWidget("SGMCalibrationWidget1");
            DataItem deviceDataItem = SGMSelectDropDownWidget.GetItem("SGMDeviceSelect");
            // This is done to update the Calibration Name in the Verify Calibration Result screen
            if (Convert.ToInt16(deviceDataItem.Value) == 1)
            {
                Density.SetLabelText(_DeviceWidget.ResourceProvider.GetString("SpecificGravity"));
            }
            else if (Convert.ToInt16(deviceDataItem.Value) == 4)
            {
                Density.SetLabelText(_DeviceWidget.ResourceProvider.GetString("MolecularWeight"));
            }
            else
            {
                Density.SetLabelText(_DeviceWidget.ResourceProvider.GetString("RelativeDensity"));
            }

            // Read the Calibrations
            Object observable = null;
            if (StatusCode.IsGood(Device.Read("CalibrationType", out observable)) && observable != null)
            {
                ProLinkStaticTextBlock Gas2Name = _DeviceWidget.GetControl("CalibrationGas2Name") as ProLinkStaticTextBlock;
                IProLinkControl gmol2 = _DeviceWidget.GetControl("gmol2");
                IProLinkControl MicroSecond2 = _DeviceWidget.GetControl("MicroSecond2");
                
                // Type 3 shows MicroSecond2, the three gas 2 items and the gas 2 name, and shows
                // gmol2 only for molecular weight. Any other type hides all of them, and a failed
                // or empty read leaves them as they were.
                if (Convert.ToInt16(observable) == 3)//Orion does not support Auto 3 Gas External
                {
                    _DeviceWidget.ShowControl(MicroSecond2);
                    if (Convert.ToInt16(deviceDataItem.Value) == 4)
                    {
                        _DeviceWidget.ShowControl(gmol2);
                    }
                    _DeviceWidget.ShowOrHideItems(true, "CalibrationGas2", "UserDefinedCalGas2", "SGM_TimePeriodGasK1Calibration");
                    if (Gas2Name != null)
                    {
                        Gas2Name.Visible = true;
                    }
                }
                else
                {
                    _DeviceWidget.HideControl(gmol2);
                    _DeviceWidget.HideControl(MicroSecond2);
                    _DeviceWidget.ShowOrHideItems(false, "CalibrationGas2", "UserDefinedCalGas2", "SGM_TimePeriodGasK1Calibration");
                    if (Gas2Name != null)
                    {
                        Gas2Name.Visible = false;
                    }
                }

            }
            IProLinkControl gmol1DropDown = _DeviceWidget.GetControl("gmol1");
            IProLinkControl gmol2DropDown = _DeviceWidget.GetControl("gmol2");
            IProLinkControl gmol3DropDown = _DeviceWidget.GetControl("gmol3");

            // As on the gas entry page, the else branch leaves gmol2 to the CalibrationType block.
            // Example: selection 4 with type 3 shows all three gmol controls, while selection 1
            // hides all three whatever the type.
            if (Convert.ToInt16(deviceDataItem.Value) == 1 || Convert.ToInt16(deviceDataItem.Value) == 2)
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

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // The heading is rewritten only when the device reports a change to CalSetNumber;
            // reads alone do not update it.
            if (eventArgs.Item.Name == "CalSetNumber")
            {
                SetStep6Header();
            }
        }

        public override void OnBack()
        {
            base.OnBack();
            // Going back restores the stored set index to all three device items, the same as the
            // other calibration pages.
            Device.Write("ActiveCalibration", Device.SGMCalibrationIndex);
            Device.Write("CalSetNumber", Device.SGMCalibrationIndex);
            Device.Write("DEN_GasCalSetIndex", Device.SGMCalibrationIndex);
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            // Added for CalibrationWizard
            IDeviceWidget calibrationWizard = Device.Context.GetWidget("OrionSGMCalibrationPropertyGridWidget");
            WizardWidget wizardWidget;
            if (calibrationWizard != null)
            {
                wizardWidget = calibrationWizard.Widget as WizardWidget;
                if (wizardWidget != null)
                {
                    // Only when this page is the wizard's active one, any mismatch with the stored
                    // index rewrites all three items. Example: stored index 2 with
                    // DEN_GasCalSetIndex reading 0 writes 2 to ActiveCalibration, CalSetNumber and
                    // DEN_GasCalSetIndex.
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
