/*
 * Converts between a temperature calibration text of the form slope, 'T', offset and two
 * resistance items, and keeps both views in step in the widget. After a read, the resistances are
 * derived once from the device's calibration. When the user edits one side, the other side is
 * recomputed and disabled until the next read re-enables it. ExternalRTDCalculator and
 * TempCalFactorCalculator are inverse mappings, and the Condition flag is the only state carried
 * between calls.
 */
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using System;
using System.Globalization;

namespace ProLink.DeviceUI
{
  public class TemperatureConfigurationMediator : WidgetMediatorBase, IWidgetMediator
  {
    private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

    #region Fields
    private readonly string TEMPCALFACTOR = "TemperatureCalSlopeAndOffset_Str16";
    private readonly string RESISTANCE0 = "Resistance0";
    private readonly string RESISTANCE100 = "Resistance100";
    /// <summary>
    /// Cleared the first time resistances are derived from a read, so later reads no longer
    /// overwrite the resistance items.
    /// </summary>
    private bool Condition = true;
    /// <summary>
    /// Fixed en-US culture so that '.' is the decimal separator both when the calibration text is
    /// built and when it is parsed.
    /// </summary>
    private readonly CultureInfo Info = new CultureInfo("en-US");
    #endregion

    #region Constructors
    public TemperatureConfigurationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
       : base(name, dataConfiguration, widgetDefinition)
    {
    }
    #endregion

    #region Methods
    public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
    {
      base.AfterReadItems(source, eventArgs);

      // Only device type code 55 has its external temperature input enabled or disabled after a
      // read.
      if (this.Device.Identity.DeviceTypeCode == 55)
      {
        EnableDisableExternalTemperature();
      }

      // Re-enables all three items after every read, which undoes the disabling done in
      // UserValueChanged.
      _DeviceWidget.EnableItems(new string[] { TEMPCALFACTOR, RESISTANCE0, RESISTANCE100 });

      //RTD Temperature(5 / 10) comes as the part of hart based on the temperature resistance values (6 / 10) are calculated in the 
      //hart porotocol and write it into the transmitter. In this case this condition occurs while temperature (4 / 4) is subscribed.
      object resistance0 = null, resistance100 = null;

      // HART devices with type code 61 keep slope and offset in separate items, so the text is
      // assembled into a screen-only item. For example, slope 1 and offset 0 format as "1.000000"
      // and ".000000", because '#' drops a zero integer part, giving "1.000000T.000000".
      if (_DeviceWidget.Device.Identity.DeviceTypeCode == 61
            && this.Device.IsFeatureEnabled("IsHart"))
      {
        float slope = _DeviceWidget.GetValue<float>("TemperatureSlopCal");
        float offset = _DeviceWidget.GetValue<float>("TemperatureOffsetCal");
        string slp = String.Format(this.Info, "{0:#######.000000}", Convert.ToDouble(slope, this.Info));
        string ofs = String.Format(this.Info, "{0:#######.000000}", Convert.ToDouble(offset, this.Info));
        object calculatedFactor = String.Concat(slp + "T" + ofs);
        _DeviceWidget.SetValue("TemperatureCalSlopeAndOffset_Str16_Screen", calculatedFactor);

        if (this.Condition)
        {
          this.Condition = false;
          ExternalRTDCalculator(calculatedFactor, out resistance0, out resistance100);
          _DeviceWidget.SetValue(RESISTANCE0, resistance0);
          _DeviceWidget.SetValue(RESISTANCE100, resistance100);
        }

      }
      //In the above condition subscription of RTD Temperature is updated to the UI 
      if (eventArgs.ItemValueResultCollection.Contains(TEMPCALFACTOR)
          && this.Condition)
      {
        this.Condition = false;
        ExternalRTDCalculator(_DeviceWidget.GetValue(TEMPCALFACTOR), out resistance0, out resistance100);
        _DeviceWidget.SetValue(RESISTANCE0, resistance0);
        _DeviceWidget.SetValue(RESISTANCE100, resistance100);
      }
    }

    /// <summary>
    /// A resistance edit recomputes the calibration from both resistances and locks the calibration
    /// item. A calibration edit, on either calibration item, recomputes both resistances and
    /// disables them.
    /// </summary>
    public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
    {
      base.UserValueChanged(sender, eventArgs);
      if (eventArgs.Item.Name == RESISTANCE0
         || eventArgs.Item.Name == RESISTANCE100)
      {
        object tempCalfactor = null;
        TempCalFactorCalculator(_DeviceWidget.GetValue(RESISTANCE0),
                                _DeviceWidget.GetValue(RESISTANCE100), out tempCalfactor);
        // Null means the first resistance was null, a value failed to parse, or the type-61 HART
        // path wrote slope and offset directly; in each case the calibration item is left alone.
        if (tempCalfactor != null)
        {
          DataItem tempCalFactorDataItem = this._DeviceWidget.GetItem(TEMPCALFACTOR);
          if (tempCalFactorDataItem != null && tempCalfactor != tempCalFactorDataItem.Value)
          {
            tempCalFactorDataItem.Value = tempCalfactor;
            tempCalFactorDataItem.IsHot = true;
            tempCalFactorDataItem.Enabled = false;
            return;
          }
        }
      }
      else
      {
        if (eventArgs.Item.Name == TEMPCALFACTOR)
        {
          _DeviceWidget.DisableItems(new string[] { RESISTANCE0, RESISTANCE100 });
          object resistance0 = null, resistance100 = null;
          ExternalRTDCalculator(this._DeviceWidget.GetValue(TEMPCALFACTOR), out resistance0, out resistance100);
          _DeviceWidget.SetValue(RESISTANCE0, resistance0);
          _DeviceWidget.SetValue(RESISTANCE100, resistance100);
        }
        //This condition updates the output values to the respective parameters 
        else if (eventArgs.Item.Name == "TemperatureCalSlopeAndOffset_Str16_Screen")
        {
          object resistance0 = null, resistance100 = null;
          _DeviceWidget.DisableItems(new string[] { RESISTANCE0, RESISTANCE100 });
          string test = _DeviceWidget.GetValue<String>("TemperatureCalSlopeAndOffset_Str16_Screen");
          ExternalRTDCalculator(test, out resistance0, out resistance100);
          _DeviceWidget.SetValue(RESISTANCE0, resistance0);
          _DeviceWidget.SetValue(RESISTANCE100, resistance100);
        }
      }
    }

    /// <summary>
    /// Both outputs stay null on null, blank or NUL-only text, and when the text has no 'T' or a
    /// number fails to parse, which is logged. For example, slope 1 and offset 0 give res0 0 and
    /// res100 100, so resistance0 = 0 / 2.564 + 100 = 100 and resistance100 = (100 - 100) / 2.632 +
    /// 138.5 = 138.5.
    /// </summary>
    public void ExternalRTDCalculator(object dataItem, out object resistance0, out object resistance100)
    {
      resistance0 = null;
      resistance100 = null;
      if (dataItem != null)
      {
        string s = dataItem.ToString().Trim(new char[] { '\0' });
        if (string.IsNullOrWhiteSpace(s))
        {
          return;
        }
        string[] str = s.Split('T');
        double slp, ofs;
        try
        {
          slp = Convert.ToDouble(str[0], this.Info);
          ofs = Convert.ToDouble(str[1], this.Info);
        }
        catch (Exception exception)
        {
          log.Error<Exception>("Exception Captured", exception);
          return;
        }
        // A zero slope is treated as 1 so the divisions below stay finite.
        if (slp == 0)
        {
          slp = 1;
        }
        double res0 = (0 / slp - ofs);
        double res100 = (100 / slp - ofs);
        resistance0 = (((res0 - 0) / 2.564) + 100);
        resistance100 = (((res100 - 100) / 2.632) + 138.5);
      }
    }

    /// <summary>
    /// Inverse of ExternalRTDCalculator. For example, res0 101 and res100 138.5 give res0_T 2.564
    /// and res100_T 100, a slope of 100 / 97.436 ≈ 1.02631 and an offset of -2.564, formatted as
    /// "1.02631T-002.56".
    /// </summary>
    public void TempCalFactorCalculator(object resistance0DataItem, object resistance100DataItem, out object tempCalFactor)
    {
      tempCalFactor = null;
      try
      {
        // A null or "NAN" first resistance is returned as it is, without parsing the second
        // resistance.
        if (resistance0DataItem == null || resistance0DataItem.ToString() == "NAN")
        {
          tempCalFactor = resistance0DataItem;
          return;
        }
        double res0 = 0, res100 = 0;
        try
        {
          res0 = System.Convert.ToDouble(resistance0DataItem, this.Info);
          res100 = System.Convert.ToDouble(resistance100DataItem, this.Info);
        }
        catch (Exception exception)
        {
          log.Error<Exception>("Exception Captured", exception);
          return;
        }
        double res0_T = 0 + ((res0 - 100) * 2.564);
        double res100_T = 100 + ((res100 - 138.5) * 2.632);
        double ofs = (-(res0_T));
        double slp = (100 / (res100_T - res0_T));
        string cal = string.Format(this.Info, "{0:0.00000}", Convert.ToDouble(slp, this.Info));
        string offset = string.Format(this.Info, "{0:000.00}", Convert.ToDouble(ofs, this.Info));
        // For type-61 HART devices, the raw slope and offset go to their own items and are marked
        // hot, and the output stays null.
        if (this.Device.Context.Device.Identity.DeviceTypeCode == 61
            && this.Device.IsFeatureEnabled("IsHart"))
        {
          this._DeviceWidget.SetValue("TemperatureSlopCal", slp);
          this._DeviceWidget.SetHotItem("TemperatureSlopCal");
          this._DeviceWidget.SetValue("TemperatureOffsetCal", ofs);
          this._DeviceWidget.SetHotItem("TemperatureOffsetCal");
        }
        else
        {
          tempCalFactor = String.Concat(cal + "T" + offset);
        }
      }
      catch(Exception execption)
      {
        this.log.Error(execption);
      }
    }

    /// <summary>
    /// Zero disables the external temperature input and any other value enables it; a missing item
    /// or a null value changes nothing.
    /// </summary>
    private void EnableDisableExternalTemperature()
    {
      DataItem dataItem = this._DeviceWidget.GetItem("EnableUseExternalTempForCalcs");

      if (dataItem != null && dataItem.Value != null)
      {
        int extTemperature = Convert.ToInt16(dataItem.Value);
        if (extTemperature == 0)
        {
          _DeviceWidget.DisableItem("ExternalTemperatureInput");
          return;
        }
        _DeviceWidget.EnableItem("ExternalTemperatureInput");
      }
    }
    #endregion
  }
}
