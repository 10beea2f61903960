/*
 * Fills the customer information fields of a known density verification page, first from the
 * latest stored report for the connected device and then from localized defaults for any field
 * still empty. BeforeReadItems runs before the device read. It reads the HART device ID, the
 * sensor serial number and the final assembly number, stores the serial number on Device, and,
 * when KDVDataContext has matching data, copies owner, company, test name and contact into the
 * widget. AfterReadItems runs after the read and only fills items whose value is still null, so
 * values prefilled from a report are kept.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.DeviceUI;
using NLog;
using ProLink.DataEntityLibrary;
using System.Data;

namespace ProLink.Density
{
    class KnownDensityVerificationCustomerInfoMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Public constructor for use with for UnityContainer
        /// </summary>
        /// <param name="name">Name of the mediator</param>
        /// <param name="dataConfiguration">DeviceDataConfiguration of the mediator</param>
        /// <param name="widgetDefinition">The definition object for the Device Widget this mediator will be associated with.</param>
        public KnownDensityVerificationCustomerInfoMediator(string name,IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void BeforeReadItems(ProLink.Core.ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
            // All three identifiers are read at high I/O priority so the report lookup below can
            // run before the regular item read.
            string DeviceID = Device.ReadValue<string>("700HartDevID_700",new OperationContext(IOPriority.High));
            string SensorSerialNumber = Device.ReadValue<string>("SensorSerialNumber", new OperationContext(IOPriority.High));
            string FAN = Device.ReadValue<string>("FinalAssemblyNumber", new OperationContext(IOPriority.High));
            // Convert.ToUInt32 returns 0 for a null string and throws for text that is not a
            // number or that exceeds the UInt32 range, which stops the prefill.
            Device.SensorSerialNumber = Convert.ToUInt32(SensorSerialNumber);
            KDVDataContext datacontext = new KDVDataContext();
            // The existence check matches on model, device ID, serial number and final assembly
            // number, while GetLatestReport below matches only on model, device ID and serial
            // number.
            if (datacontext.ISKDVDataExist( Device.Identity.DeviceModel, DeviceID, SensorSerialNumber, FAN))
            {
                //Prefill the controls from the latest report.
                Kdvdata data = datacontext.GetLatestReport(Device.Identity.DeviceModel,DeviceID, SensorSerialNumber);
                // GetLatestReport can return null even after the existence check passed, so the
                // fields are left untouched in that case.
                if (data != null)
                {
                    _DeviceWidget.SetValue("InstrumentOwner", data.InstrumentOwner);
                    _DeviceWidget.SetValue("Company", data.Company);
                    _DeviceWidget.SetValue("TestName", data.TestName);
                    // The report's ContactName column feeds the widget item named ContactBy.
                    _DeviceWidget.SetValue("ContactBy", data.ContactName);
                }
            }
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            // Base processing runs first so the item values checked below reflect the completed
            // read.
            base.AfterReadItems(source, eventArgs);
            //Set to settable control KDVInstrumentOwner
            if (_DeviceWidget.GetItem("InstrumentOwner").Value == null)
            {
                // Only a null value is replaced; an empty string that was read or prefilled counts
                // as set and stays.
                _DeviceWidget.SetValue("InstrumentOwner", _DeviceWidget.ResourceProvider.GetString("Engineering"));
            }
            //Set to settable control KDVdCompany
            if (_DeviceWidget.GetItem("Company").Value == null)
            {
                _DeviceWidget.SetValue("Company", _DeviceWidget.ResourceProvider.GetString("ZenbeLio"));
            }
            //Set to settable control KDVTestName
            if (_DeviceWidget.GetItem("TestName").Value == null)
            {
                _DeviceWidget.SetValue("TestName", _DeviceWidget.ResourceProvider.GetString("CubicleAir"));
            }
            //Set to settable control KDVContactBy
            if (_DeviceWidget.GetItem("ContactBy").Value == null)
            {
                _DeviceWidget.SetValue("ContactBy", _DeviceWidget.ResourceProvider.GetString("Self"));
            }
        }
    }
}
