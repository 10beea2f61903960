/*
 * Runs a density test calculation on the device and shows the result on screen. If the device
 * reports write protection, it warns the user, resets the status of edited items and stops.
 * Otherwise it copies the temperature inputs the user typed, and the pressure inputs when they are
 * present, into device items and asks the user to confirm. After confirmation it writes those
 * items, reads TestTempDensity back, and either shows the formatted density or shows the error and
 * marks the matching input field.
 */
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using ProLink.MessageBox;
using System;
using System.Windows;
using ProLink.Core.Configuration;

namespace Pelvato.Device
{
    public class DensityTestCalculation1Operation : OperationBase
    {
        public DensityTestCalculation1Operation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        { }

        public override bool Execute()
        {
            Device.IsFeatureEnabled("Is8800DHR7_v116");

            // On a write-protected device nothing is written: the user sees the rejection message
            // with the current time, each hot item's status is set back to Good, and the method
            // returns false.
            if (Device.IsFeatureEnabled("IsWriteProtected"))
            {
                string key = string.Empty;
                ProlinkMessageBox.Show(this._DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue") +
                                       "\n" + this.ResourceProvider.GetString("WriteProtect") + " \n " + System.DateTime.Now,
                                       this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);
                foreach (ItemValue item in _DeviceWidget.GetHotItems())
                {
                    key = item.Name;
                    DataItem di = _DeviceWidget.GetItem(key);
                    if (di.IsHot)
                    {
                        di.Status = IOStatus.Good;
                    }
                }

                return false;
            }

            // Both result controls start hidden so an earlier result or error is not left showing.
            // Later steps use them without a null check, except one check on sc_DensTest when the
            // write fails.
            IProLinkStatusControl sc_DensTest = _DeviceWidget.GetControl("DensTest") as IProLinkStatusControl;
            IProLinkControl textControl1 = _DeviceWidget.GetControl("ProcessDensityCalculationUnit");
            sc_DensTest.Visible = false;
            textControl1.Visible = false;

            MessageBoxResults rc = new MessageBoxResults();
            StatusCode code = null;

            // The values typed on screen are read from the _Screen items and written under the
            // same names without that suffix. In each pair the unit is added to the collection
            // before its value.
            DataItem _FixedProcessDensityUnits = _DeviceWidget.GetItem("FixedProcessDensityUnits");
            DataItem ti1 = _DeviceWidget.GetItem("TestCalTemperatureValue_Screen");
            DataItem ti2 = _DeviceWidget.GetItem("TestTemperatureUnit_Screen");
            DataItem ti3 = _DeviceWidget.GetItem("TestCalPressureValue_Screen");
            DataItem ti4 = _DeviceWidget.GetItem("TestPressureUnit_Screen");

            ItemResultCollection ItemResults = null;
            DiagnosticInfoCollection DiagnosticInfo;

            ItemValueCollection valuesToWrite = new ItemValueCollection();

            ItemValue ti_Value = new ItemValue();
            ti_Value.Name = "TestTemperatureUnit";
            ti_Value.Value = ti2.Value;
            valuesToWrite.Add(ti_Value);

            ti_Value = new ItemValue();
            ti_Value.Name = "TestCalTemperatureValue";
            ti_Value.Value = ti1.Value;
            valuesToWrite.Add(ti_Value);

            // The pressure pair is optional and is written only when both screen items exist and
            // both hold values. Otherwise only the two temperature items are sent.
            if (ti3 != null && ti3.Value != null && ti4 != null && ti4.Value != null)
            {
                ti_Value = new ItemValue();
                ti_Value.Name = "TestPressureUnit";
                ti_Value.Value = ti4.Value;
                valuesToWrite.Add(ti_Value);

                ti_Value = new ItemValue();
                ti_Value.Name = "TestCalPressureValue";
                ti_Value.Value = ti3.Value;
                valuesToWrite.Add(ti_Value);
            }

            // If the user answers No, nothing is written, the result controls stay hidden and the
            // method returns false.
            rc = ProlinkMessageBox.Show(this.ResourceProvider.GetString("PropertyGridMessageBox"),
                                            this.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Exclamation);
            if (rc == MessageBoxResults.Yes)
            {
                code = Device.Write(new OperationContext(), valuesToWrite, out ItemResults, out DiagnosticInfo);
            }
            else
            {
                return false;
            }
            // The density is read after every confirmed write, but it is only shown when the write
            // succeeded.
            float dens = Device.ReadValue<float>("TestTempDensity");


            // On success the localized format string is filled with the density and the localized
            // text of the fixed density unit. Hot items are then cleared and both input fields get
            // their unit background reset.
            if (StatusCode.IsGood(code))
            {
                sc_DensTest.Visible = false;
                string str = string.Format(_DeviceWidget.Context.ResourceProvider.GetString("ProcessDensityCalculationUnit"), dens, _DeviceWidget.Context.ResourceProvider.GetString(_FixedProcessDensityUnits.Text));
                textControl1.Visible = true;
                (textControl1 as ProLinkStaticTextBlock).SetLabelText(str);
                _DeviceWidget.ClearAllHotItems();

                MakeControlHot("TestCalPressureValue_Screen", Convert.ToString("#FFFFFF"));
                MakeControlHot("TestCalTemperatureValue_Screen", Convert.ToString("#FFFFFF"));
                
            }

            // On failure, code.Message decides which input gets its status reset to Good. For
            // example, TestTempSmallParameter affects only the temperature field, and a null
            // message affects both fields. The status control then shows the message.
            if (!StatusCode.IsGood(code))
            {
                textControl1.Visible = false;
                if (sc_DensTest != null)
                {
                    sc_DensTest.Visible = true;
                    if (code.Message == "TestPressureValueLargeParameter" || code.Message == "TestPressureValueSmallParameter" || code.Message == null)
                    {
                        SetControlStatus("TestCalPressureValue_Screen");
                    }
                    if (code.Message == "TestTempLargeParameter" || code.Message == "TestTempSmallParameter"|| code.Message == null)
                    {
                        SetControlStatus("TestCalTemperatureValue_Screen");
                    }

                    sc_DensTest.SetStatus(code.Message);
                }
            }
            // The method returns true after a confirmed write even if the write failed, because
            // the failure is reported through the status control.
            return true;
        }

        /// <summary>
        /// Does nothing if the control is missing or is not a TextControl. The flag is passed as
        /// the string "false", not as a bool.
        /// </summary>
        private void MakeControlHot(string textCntrlName,string backgroundColor)
        {
            TextControl textControl = _DeviceWidget.GetControl(textCntrlName) as TextControl;
            if (textControl != null)
            {
                textControl.SetUnitBackGround("false", backgroundColor);
            }
        }
        /// <summary>
        /// Sets the named input control's status to Good. It is used to mark the field that a
        /// failed density test refers to.
        /// </summary>
        private void SetControlStatus(string controlName)
        {
            IProLinkControl control = _DeviceWidget.GetControl(controlName);
            if (control != null)
            {
                (control as TextControl).SetStatus(IOStatus.Good);
            }
        }
    }
}
