/*
 * Fills empty meter verification test fields in this widget from the latest stored report for the
 * connected device and sensor. It enables the PreviewPreviousReport control only when stored data
 * exists. AfterReadItems first reads the sensor serial number from the device and stores it on
 * Device.SensorSerialNumber. Each lookup is keyed on Device.CPHartDeviceID and that serial number,
 * so BeforeReadItems uses whatever serial number an earlier AfterReadItems left on Device. Each
 * method creates its own RFMeterVerificationContext.
 */
using System;

using NLog;
using NLog.Targets;

using System.Linq;
using ProLink.MessageBox;
using ProLink.DeviceUI;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DataEntityLibrary;



namespace Pelvato.Device
{
    class MVInfoMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Widget Constructor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="dataConfiguration"></param>
        /// <param name="widgetDefinition"></param>
        public MVInfoMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// Fill empty test info from the latest stored MV report.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="eventArgs"></param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            RFMeterVerificationContext mvDatacontext = new RFMeterVerificationContext();

            ProLink.DataEntityLibrary.RFMVReport MVReport = null;
            ProLink.DataEntityLibrary.MVTestInfo testInfo = null;
             // The serial number is read as a string at default I/O priority. Convert.ToUInt32
             // throws on non-numeric text or on values outside the uint range, and a null string
             // converts to 0.
             string ProprietarySN = Device.ReadValue<string>("SensorSerialNumber", new OperationContext(IOPriority.Default));
            Device.SensorSerialNumber = System.Convert.ToUInt32(ProprietarySN);
            // The device ID and serial number, both as strings, select the stored report set. When
            // no report exists, every field keeps the value the read produced.
            if (mvDatacontext.ISMVDataExist(Device.CPHartDeviceID.ToString(), Device.SensorSerialNumber.ToString()))
            {
                MVReport = mvDatacontext.GetLatestReport(Device.CPHartDeviceID.ToString(), Device.SensorSerialNumber.ToString());
                testInfo = mvDatacontext.GetTestInfo(MVReport);

                // Each field is filled only when its widget value is null, so a value the read
                // already supplied is kept.
                if (_DeviceWidget.GetItem("InstrumentOwner").Value == null)
                {
                    _DeviceWidget.SetValue("InstrumentOwner", testInfo.InstrumentOwner);
                }
                if (_DeviceWidget.GetItem("Company").Value == null)
                {
                    _DeviceWidget.SetValue("Company", testInfo.Company);
                }
                if (_DeviceWidget.GetItem("TestName").Value == null)
                {
                    _DeviceWidget.SetValue("TestName", testInfo.TestName);
                }
                if (_DeviceWidget.GetItem("ContactBy").Value == null)
                {
                    // The ContactBy item is filled from the report's TestedBy property.
                    _DeviceWidget.SetValue("ContactBy", testInfo.TestedBy);
                }
                if (_DeviceWidget.GetItem("Telephone").Value == null)
                {
                    _DeviceWidget.SetValue("Telephone", testInfo.Telephone);
                }
                if (_DeviceWidget.GetItem("Note").Value == null)
                {
                    _DeviceWidget.SetValue("Note", testInfo.Note);
                }
            }

            IProLinkControl previewReportButtonControl = _DeviceWidget.GetControl("PreviewPreviousReport");
            if (previewReportButtonControl != null)
            {
                // Existence is queried again instead of reusing the first result, so the button
                // reflects the store as it is at this point, even when the prefill branch was
                // skipped.
                if (mvDatacontext.ISMVDataExist(Device.CPHartDeviceID.ToString(), Device.SensorSerialNumber.ToString()))
                {
                    _DeviceWidget.EnableControl(previewReportButtonControl);
                }
                else
                {
                    _DeviceWidget.DisableControl(previewReportButtonControl);
                }
            }


        }

        /// <summary>
        /// This runs before the read, so the button state here depends on the serial number already
        /// held on Device from an earlier read.
        /// </summary>
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);

            RFMeterVerificationContext mvDatacontext = new RFMeterVerificationContext();
            IProLinkControl previewReportButtonControl = _DeviceWidget.GetControl("PreviewPreviousReport");

            if (previewReportButtonControl != null)
            {
                if (mvDatacontext.ISMVDataExist(Device.CPHartDeviceID.ToString(), Device.SensorSerialNumber.ToString()))
                {
                    _DeviceWidget.EnableControl(previewReportButtonControl);
                }
                else
                {
                    _DeviceWidget.DisableControl(previewReportButtonControl);
                }
            }

        }



    }
}
