/*
 * Reflects a transmitter's feature-key bit mask into one check item per feature. For devices with
 * type code 61, it also keeps an API / CM / None radio group and a custody transfer check in step
 * with the device. The constructor fixes which features are mapped, and EnableFeatures reapplies
 * the mask on subscription, after every read and on every device value change. The fields
 * _APIFeature, _CMFeature and _CustodyTransfer carry the last device state between
 * SetTransmitterOption, DeviceValueChanged and UserValueChanged. Before each read, items are
 * hidden or disabled according to device type, features, license and core processor revision.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using System;
using System.Collections.Generic;

namespace ProLink.DeviceUI
{
  public class TransmitterOptionsConfigurationMediator : WidgetMediatorBase, IWidgetMediator
  {
    #region Fields
    private readonly Dictionary<string, string> featureKeyItems = new Dictionary<string, string>();
    /// <summary>
    /// Maps each check item name to the feature-key flag whose bits it reflects; EnableFeatures
    /// walks every entry.
    /// </summary>
    private readonly Dictionary<string, GALRAVIO.Device.FeatureKey> featureKeyCodeItems = new Dictionary<string, GALRAVIO.Device.FeatureKey>();
    /// <summary>
    /// Last known device state for the API and CM options; when both are true or both are false,
    /// SetTransmitterOption selects the None button.
    /// </summary>
    private bool _APIFeature;
    private bool _CMFeature;
    /// <summary>
    /// On HART devices this holds the raw device value, where any nonzero value means on. Otherwise
    /// it is normalised to 1 or 0 from the custody bit of FeatureKeyCode.
    /// </summary>
    private int _CustodyTransfer;
    #endregion

    #region Constructors
    public TransmitterOptionsConfigurationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
        : base(name, dataConfiguration, widgetDefinition)
    {
      // Dictionary.Add throws on a repeated key, so each item name may be added only once.
      featureKeyItems.Add("ED", "ConcentrationMeasurementFeature");
      featureKeyCodeItems.Add("ConcentrationMeasurementFeature", GALRAVIO.Device.FeatureKey.FK_ENHANCED_DENSITY);
      featureKeyItems.Add("API", "PetroleumMeasurementFeature");
      featureKeyCodeItems.Add("PetroleumMeasurementFeature", GALRAVIO.Device.FeatureKey.FK_API);
      featureKeyItems.Add("PIDFunctionBlock", "PIDFunctionBlock");
      featureKeyCodeItems.Add("PIDFunctionBlock", GALRAVIO.Device.FeatureKey.FK_PID_FUNCTION_BLOCK);
      featureKeyItems.Add("Batcher", "DiscreteBatchFeature");
      featureKeyCodeItems.Add("DiscreteBatchFeature", GALRAVIO.Device.FeatureKey.FK_BATCHER);
      featureKeyItems.Add("MeterVerify", "MeterVerificationFeature");
      featureKeyCodeItems.Add("MeterVerificationFeature", GALRAVIO.Device.FeatureKey.FK_METER_VERIFY);
      featureKeyItems.Add("NOC", "NOCFeature");
      featureKeyCodeItems.Add("NOCFeature", GALRAVIO.Device.FeatureKey.FK_NOC);
      featureKeyItems.Add("TMR", "TMRFeature");
      featureKeyCodeItems.Add("TMRFeature", GALRAVIO.Device.FeatureKey.FK_TRANSIENT_MIST_REMEDIATION);
      featureKeyItems.Add("FC", "FCFeature");
      featureKeyCodeItems.Add("FCFeature", GALRAVIO.Device.FeatureKey.FK_FUEL_EFFICIENCY);
      featureKeyItems.Add("TBR", "TBRFeature");
      featureKeyCodeItems.Add("TBRFeature", GALRAVIO.Device.FeatureKey.FK_TBR);
      featureKeyItems.Add("PVR", "PVRFeature");
      featureKeyCodeItems.Add("PVRFeature", GALRAVIO.Device.FeatureKey.FK_PVR);
      featureKeyItems.Add("GasLinearization", "GasLinearization");
      featureKeyCodeItems.Add("GasLinearization", GALRAVIO.Device.FeatureKey.FK_GAS_LINEARIZATION);

      // Marine bunkering is mapped for device type 65 at software revision 78 or above, or else
      // when a named license is valid. The else keeps AddFeatures from running twice, which would
      // throw on the duplicate key.
      if ((dataConfiguration != null) && (dataConfiguration.Context.Device.Identity.DeviceTypeCode == 65)
        && (dataConfiguration.Context.Device.Identity.SoftwareRevision >= 78))
      {
        AddFeatures();
      }
      else if ((dataConfiguration != null) && (dataConfiguration.Context.LicenseService.IsValid("VelledexService")))
      {
        AddFeatures();
      }
      featureKeyItems.Add("CustodyTransfer", "CustodyTransferFeature");
      featureKeyCodeItems.Add("CustodyTransferFeature", GALRAVIO.Device.FeatureKey.FK_CUSTODY_TRANSFER);
      featureKeyItems.Add("FlowOnlyDevice", "FlowOnlyFeature");
      featureKeyCodeItems.Add("FlowOnlyFeature", GALRAVIO.Device.FeatureKey.FK_FLOW_ONLY_DEVICE);
      featureKeyItems.Add("FrequencyInputOnly", "FrequencyInputOnlyFeature");
      featureKeyCodeItems.Add("FrequencyInputOnlyFeature", GALRAVIO.Device.FeatureKey.FK_FREQ_INPUT_ONLY);
      featureKeyItems.Add("AdvancedDiagnosticBlock", "AdvancedDiagnosticBlockFeature");
      featureKeyCodeItems.Add("AdvancedDiagnosticBlockFeature", GALRAVIO.Device.FeatureKey.FK_ADV_DIAGOSTIC_BLK);
    }

    private void AddFeatures()
    {
      featureKeyItems.Add("MarineBunkering", "MarineBunkeringFeature");
      featureKeyCodeItems.Add("MarineBunkeringFeature", GALRAVIO.Device.FeatureKey.FK_MARINE_BUNKERING);
    }
    #endregion

    #region Methods

    /// <summary>
    /// Reads the FeatureKeyCode mask and sets each mapped item to true only when all bits of its
    /// flag are set. For example, with a flag of 4 and a mask of 6, 6 &amp; 4 = 4, so the item is
    /// true; a mask of 3 gives 0 and therefore false. Screen-sourced hot marks are dropped after
    /// each item is set.
    /// </summary>
    private void EnableFeatures()
    {
      var features = Device.ReadValue<uint>("FeatureKeyCode");
      foreach (var item in this.featureKeyCodeItems.Keys)
      {
        // Device type 50 below software revision 44 skips the meter verification item, which keeps
        // whatever value it already had.
        if (!((this.Device.Identity.DeviceTypeCode == 50) && (this.Device.Identity.SoftwareRevision < 44)
            && (item == "MeterVerificationFeature")))
        {
          var featureKey = featureKeyCodeItems[item];
          _DeviceWidget.SetValue(item, (features & (uint)featureKey) == (uint)featureKey);
          _DeviceWidget.ClearHotItemsBySource("Screen");
        }
      }
    }

    /// <summary>
    /// Does nothing for a missing control or for a control that isn't a radio button.
    /// </summary>
    private void SetRadioButton(string name, bool value)
    {
      var control = _DeviceWidget.GetControl(name);
      if (control != null)
      {
        var radioButton = control as ProLinkRadioButton;
        if (radioButton != null)
        {
          // ONLY set if different
          if (radioButton.IsChecked() != value)
          {
            radioButton.SetProLinkRadioButtonChecked(value);
          }
        }
      }
    }

    /// <summary>
    /// Resets the status icon and background of each named control that is a radio button. Other
    /// controls, such as the custody check, get no visual reset, but the Screen-sourced hot marks
    /// are cleared for the whole widget once at the end in every case.
    /// </summary>
    private void ClearHotItems(string[] itemcollection)
    {
      foreach (var item in itemcollection)
      {
        var control = _DeviceWidget.GetControl(item);
        if (control != null)
        {
          var radioButtons = control as ProLinkRadioButton;
          if (radioButtons != null)
          {
            radioButtons.SetStatusIcon(IOStatus.InGoodSession);
            radioButtons.SetBackgroundempty();
          }
        }
      }
      _DeviceWidget.ClearHotItemsBySource("Screen");
    }

    /// <summary>
    /// Rebuilds the option state from a read result. HART devices report integer items where 1
    /// means on; other devices report booleans for API and CM and a FeatureKeyCode mask for custody
    /// transfer. Items absent from the result, or a null eventArgs, leave the fields unchanged, and
    /// the custody check and radio group are then set from the fields.
    /// </summary>
    private void SetTransmitterOption(ResultValueItemsEventArgs eventArgs)
    {
      DataItem customItem;
      int value;
      if (this.Device.IsFeatureEnabled("IsHart"))
      {
        // A failed int.TryParse sets value to 0, so unparsable text reads as off.
        value = 0;
        if (eventArgs != null && eventArgs.ItemValueResultCollection.Contains("PetroleumMeasurementFeature_Hart"))
        {
          int.TryParse(eventArgs.ItemValueResultCollection["PetroleumMeasurementFeature_Hart"].Value.ToString(), out value);
          _APIFeature = (value == 1);
        }
        if (eventArgs != null && eventArgs.ItemValueResultCollection.Contains("ConcentrationMeasurementFeature_Hart"))
        {
          int.TryParse(eventArgs.ItemValueResultCollection["ConcentrationMeasurementFeature_Hart"].Value.ToString(), out value);

          _CMFeature = (value == 1);

        }
        if (eventArgs != null && eventArgs.ItemValueResultCollection.Contains("CustodyTransferFeature_Hart"))
        {
          // Any nonzero HART value turns the custody check on; unlike API and CM, it need not be
          // exactly 1.
          int.TryParse(eventArgs.ItemValueResultCollection["CustodyTransferFeature_Hart"].Value.ToString(), out _CustodyTransfer);
          _DeviceWidget.SetValue("CustodyTransferFeatureCheck", (_CustodyTransfer != 0) ? true : false);
        }
      }
      else
      {
        if (eventArgs != null && eventArgs.ItemValueResultCollection.Contains("UserEnableAPI"))
        {
          // bool.TryParse sets the field to false on text that isn't a boolean literal.
          bool.TryParse(eventArgs.ItemValueResultCollection["UserEnableAPI"].Value.ToString(), out _APIFeature);
        }
        if (eventArgs != null && eventArgs.ItemValueResultCollection.Contains("UserEnableCM"))
        {
          bool.TryParse(eventArgs.ItemValueResultCollection["UserEnableCM"].Value.ToString(), out _CMFeature);
        }
        if (eventArgs != null && eventArgs.ItemValueResultCollection.Contains("FeatureKeyCode"))
        {
          int.TryParse(eventArgs.ItemValueResultCollection["FeatureKeyCode"].Value.ToString(), out _CustodyTransfer);
          // Only the custody transfer bit of the mask matters; the field is then normalised to 1
          // or 0.
          if (((GALRAVIO.Device.FeatureKey)_CustodyTransfer & GALRAVIO.Device.FeatureKey.FK_CUSTODY_TRANSFER) != 0)
          {
            _DeviceWidget.SetValue("CustodyTransferFeatureCheck", true);
            _CustodyTransfer = 1;
          }
          else
          {
            _DeviceWidget.SetValue("CustodyTransferFeatureCheck", false);
            _CustodyTransfer = 0;
          }
        }
      }

      customItem = _DeviceWidget.GetItem("CustodyTransferFeatureCheck");
      if (customItem != null)
      {
        // The check's device value is set from the field after either branch, even when no custody
        // item was in the result.
        customItem.SetDeviceValue(new ItemValueResult() { Name = "CustodyTransferFeatureCheck", Value = (_CustodyTransfer != 0) ? true : false });
      }
      // Exactly one of CM or API being on selects that button, and anything else selects None. For
      // example, with _CMFeature and _APIFeature both true, NoneButton is selected.
      if (_CMFeature == true && _APIFeature == false)
      {
        SetRadioButton("CMButton", true);

        var itemcollection = new string[] {
                                            "CMButton"
                                          };
        ClearHotItems(itemcollection);
      }
      else if (_CMFeature == false && _APIFeature == true)
      {
        SetRadioButton("APIButton", true);

        var itemcollection = new string[] {
                                            "APIButton"
                                          };
        ClearHotItems(itemcollection);
      }
      else
      {
        SetRadioButton("NoneButton", true);

        var itemcollection = new string[] {
                                            "NoneButton"
                                          };
        ClearHotItems(itemcollection);
      }
    }

    public override void BeforeReadItems(ItemCollection itemsToReadCollection)
    {
      base.BeforeReadItems(itemsToReadCollection);
      // Device type 37 without an enhanced core hides the whole FeatureKeys group.
      if ((this.Device.Identity.DeviceTypeCode == 37)
          && (!Device.IsFeatureEnabled("IsEnhancedCoreConnected")))
      {
        _DeviceWidget.HideGroup("FeatureKeys");
      }
      // The marine bunkering item is shown only with an enhanced core whose CP revision is at
      // least 3.7, so a revision of 0 also hides it.
      if (this.Device.IsFeatureEnabled("IsEnhancedCoreConnected"))
      {
        if (this.GetCPRevision() < 3.7)
        {
          _DeviceWidget.HideItem("MarineBunkeringFeature");
        }
        else
        {
          _DeviceWidget.ShowItem("MarineBunkeringFeature");
        }
      }
      else
      {
        _DeviceWidget.HideItem("MarineBunkeringFeature");
      }
      // On device type 61 with a particular feature, the custody transfer item and its check are
      // editable only when a named license is valid and the service port feature is on; otherwise
      // both are disabled.
      if ((Device.Identity.DeviceTypeCode == 61) && (Device.IsFeatureEnabled("OrionCDM")))
      {
        var checkbox = _DeviceWidget.GetControl("CustodyTransferFeatureCheck");
        if (_DeviceWidget.Context.LicenseService.IsValid("VelledexService") && Device.IsFeatureEnabled("IsServicePort"))
        {
          _DeviceWidget.EnableItem("CustodyTransferFeature");
          _DeviceWidget.EnableControl(checkbox);
        }
        else
        {
          _DeviceWidget.DisableItem("CustodyTransferFeature");
          _DeviceWidget.DisableControl(checkbox);
        }
      }
    }

    /// <summary>
    /// This method is used to Get the CP Revision, by reading the Software Revision
    /// </summary>
    /// <returns>A double value containing CP software revision</returns>
    public double GetCPRevision()
    {
      double result = 0.0;
      string item = string.Empty;
      // Returns 0 without any read for frequency-input-only devices or for devices with the other
      // listed feature.
      if (Device.IsFeatureEnabled("FrequencyInputOnly") || (Device.IsFeatureEnabled("Is97XX")))
      {
        return result;
      }
      IValueFormatter formatter;
      // The HART check comes before the type-code checks, so a HART device of any type reads the
      // two-decimal revision item.
      if (this.Device.IsFeatureEnabled("IsHart"))
      {
        item = "Model700SoftwareRevision";
        formatter = Device.GetFormatter("TwoDecimalSoftwareVersionFormatter");
      }
      else if (Device.Identity.DeviceTypeCode == 40)
      {
        // Type 40 first reads the two-decimal revision, and only if that is 3.1 or more does it
        // read the three-decimal version number, which then replaces the result. A failed second
        // read keeps the first result, and a failed first read leaves 0, which skips the second
        // read.
        item = "TransmitterSoftwareRevision";
        formatter = Device.GetFormatter("TwoDecimalVersionFormatter");
        var ItemValueResult1 = new ItemValueResult();
        DiagnosticInfo diagnosticInfo1;
        var res1 = new Item(item);
        if (StatusCode.IsGood(Device.Read(new OperationContext(), res1, out ItemValueResult1, out diagnosticInfo1)) && ItemValueResult1 != null)
        {
          // Any 'x' characters at either end of the formatter's text are trimmed before it is
          // parsed as a number.
          result = Convert.ToDouble(formatter.Format(ItemValueResult1.Value, String.Empty).Trim(new char[] { 'x' }));
        }
        if (result >= 3.1)
        {
          item = "TransmitterSoftwareVersionNumber";
          formatter = Device.GetFormatter("ThreeDecimalVersionFormatter");
          var ItemValueResult2 = new ItemValueResult();
          DiagnosticInfo diagnosticInfo2;
          var res2 = new Item(item);
          if (StatusCode.IsGood(Device.Read(new OperationContext(), res2, out ItemValueResult2, out diagnosticInfo2)) && ItemValueResult2 != null)
          {
            result = Convert.ToDouble(formatter.Format(ItemValueResult2.Value, String.Empty).Trim(new char[] { 'x' }));
          }
        }
        return result;

      }
      else if (Device.Identity.DeviceTypeCode == 50 || Device.Identity.DeviceTypeCode == 80 ||
          Device.Identity.DeviceTypeCode == 51 || Device.Identity.DeviceTypeCode == 52 ||
          Device.Identity.DeviceTypeCode == 998 || Device.Identity.DeviceTypeCode == 57 ||
          Device.Identity.DeviceTypeCode == 53 || Device.Identity.DeviceTypeCode == 54 ||
          Device.Identity.DeviceTypeCode == 58 || Device.Identity.DeviceTypeCode == 55 ||
          Device.Identity.DeviceTypeCode == 59 || Device.Identity.DeviceTypeCode == 22 ||
          Device.Identity.DeviceTypeCode == 61)
      {
        // These listed device types read the three-decimal version number, and any other non-HART
        // type falls through to the two-decimal item.
        item = "TransmitterSoftwareVersionNumber";
        formatter = Device.GetFormatter("ThreeDecimalVersionFormatter");
      }
      else
      {
        item = "Model700SoftwareRevision";
        formatter = Device.GetFormatter("TwoDecimalSoftwareVersionFormatter");
      }
      var ItemValueResult = new ItemValueResult();
      DiagnosticInfo diagnosticInfo;
      var res = new Item(item);
      // Only a read with a good status is used, and otherwise the result stays 0, as in the
      // type-40 branch above.
      if (StatusCode.IsGood(Device.Read(new OperationContext(), res, out ItemValueResult, out diagnosticInfo)) && ItemValueResult != null)
      {
        result = Convert.ToDouble(formatter.Format(ItemValueResult.Value, String.Empty).Trim(new char[] { 'x' }));
      }

      return result;
    }

    /// <summary>
    /// EnableFeatures runs before the base handler, and the radio group and custody check are
    /// refreshed only for device type 61.
    /// </summary>
    public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
    {
      EnableFeatures();
      base.AfterReadItems(source, eventArgs);
      if (this.Device.Identity.DeviceTypeCode == 61)
      {
        SetTransmitterOption(eventArgs);
      }
    }

    public override void InitializeSubscription()
    {
      base.InitializeSubscription();
      // The feature checks are set once when the subscription starts, before any read result
      // arrives.
      EnableFeatures();

      // Device type 43 with an attached core of type 61 relabels the petroleum measurement control
      // as "API"; a control that isn't a select control is left unchanged.
      if (this.Device.Identity.DeviceTypeCode == 43 &&
               _DeviceWidget.Device.ReadValue<Int16>("DeviceTypeCodeForAttachedCore") == 61)
      {
        var control = _DeviceWidget.GetControl("PetroleumMeasurementFeature");
        if (control != null)
        {
          var select = control as ProLink.Controls.SelectControl;
          if (select != null)
          {
            select.SetLabelText("API");
          }

        }
      }
            // The line-volume flow control is shown for device type 40, or when a core processor
            // is connected and the device reports a CP revision above 12, and it is hidden
            // otherwise. A missing control is skipped.
            IProLinkControl control1 = _DeviceWidget.GetControl ("EnableLineVolumeFlowCalcs");
            if (control1 != null) {
                var CPRevision = this.Device.GetCPRevision();
                if (this.Device.Identity.DeviceTypeCode == 40 || (this.Device.IsFeatureEnabled("IsCoreProcessorConnected") && CPRevision > 12)) {
                    _DeviceWidget.ShowControl (control1);
                } else {
                    _DeviceWidget.HideControl (control1);
                }
            }
    }

    public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
    {
      base.DeviceValueChanged(sender, eventArgs);
      // Every device value change reapplies the feature mask. For type 61, the changed item
      // updates one state field and its control: HART items use 1 for on, or any nonzero value for
      // custody, while non-HART items use booleans and the FeatureKeyCode custody bit.
      EnableFeatures();

      if (this.Device.Identity.DeviceTypeCode == 61)
      {
        if (this.Device.IsFeatureEnabled("IsHart"))
        {
          int value = 0;
          if (eventArgs.Item.Name == "PetroleumMeasurementFeature_Hart")
          {
            int.TryParse(eventArgs.Item.DeviceValue.ToString(), out value);
            _APIFeature = (value == 1);
            SetRadioButton("APIButton", _APIFeature);

            var itemcollection = new string[] {
                                            "APIButton"
                                          };
            ClearHotItems(itemcollection);
          }
          if (eventArgs.Item.Name == "ConcentrationMeasurementFeature_Hart")
          {
            int.TryParse(eventArgs.Item.DeviceValue.ToString(), out value);
            _CMFeature = (value == 1);
            SetRadioButton("CMButton", _CMFeature);

            var itemcollection = new string[] {
                                            "CMButton"
                                          };
            ClearHotItems(itemcollection);
          }
          if (eventArgs.Item.Name == "CustodyTransferFeature_Hart")
          {
            int.TryParse(eventArgs.Item.DeviceValue.ToString(), out _CustodyTransfer);
            _DeviceWidget.SetValue("CustodyTransferFeatureCheck", (_CustodyTransfer != 0) ? true : false);

            var itemcollection = new string[] {
                                            "CustodyTransferFeatureCheck"
                                          };
            ClearHotItems(itemcollection);
          }
        }
        else
        {
          if (eventArgs.Item.Name == "UserEnableAPI")
          {
            bool.TryParse(eventArgs.Item.DeviceValue.ToString(), out _APIFeature);
            SetRadioButton("APIButton", _APIFeature);

            var itemcollection = new string[] {
                                            "APIButton"
                                          };
            ClearHotItems(itemcollection);
          }
          if (eventArgs.Item.Name == "UserEnableCM")
          {
            bool.TryParse(eventArgs.Item.DeviceValue.ToString(), out _CMFeature);
            SetRadioButton("CMButton", _CMFeature);

            var itemcollection = new string[] {
                                            "CMButton"
                                          };
            ClearHotItems(itemcollection);
          }
          if (eventArgs.Item.Name == "FeatureKeyCode")
          {
            int.TryParse(eventArgs.Item.DeviceValue.ToString(), out _CustodyTransfer);
            if (((GALRAVIO.Device.FeatureKey)_CustodyTransfer & GALRAVIO.Device.FeatureKey.FK_CUSTODY_TRANSFER) != 0)
            {
              _DeviceWidget.SetValue("CustodyTransferFeatureCheck", true);
              _CustodyTransfer = 1;
            }
            else
            {
              _DeviceWidget.SetValue("CustodyTransferFeatureCheck", false);
              _CustodyTransfer = 0;
            }
            _DeviceWidget.SetValue("CustodyTransferFeatureCheck", (_CustodyTransfer != 0) ? true : false);
            var itemcollection = new string[] {
                                            "CustodyTransferFeatureCheck"
                                          };
            ClearHotItems(itemcollection);
          }
        }
        // The custody check's device value is refreshed on every type-61 change, even when the
        // changed item was not a custody item.
        var customItem = _DeviceWidget.GetItem("CustodyTransferFeatureCheck");
        if (customItem != null)
        {
          customItem.SetDeviceValue(new ItemValueResult() { Name = "CustodyTransferFeatureCheck", Value = (_CustodyTransfer != 0) ? true : false });
        }

        // None is selected only when both API and CM are off; when both are on, the buttons keep
        // the states set above.
        if (_APIFeature == false && _CMFeature == false)
        {
          SetRadioButton("NoneButton", true);

          var itemcollection = new string[] {
                                            "NoneButton"
                                          };
          ClearHotItems(itemcollection);
        }
      }
    }

    public override void AfterWriteItems(object source, ResultItemsEventArgs eventArgs)
    {
      base.AfterWriteItems(source, eventArgs);

      // After any write on device type 61, the hot marks on all three option buttons are cleared.
      if (this.Device.Identity.DeviceTypeCode == 61)
      {
        var itemcollection = new string[] {
                                            "NoneButton",
                                            "APIButton",
                                            "CMButton"
                                          };
        ClearHotItems(itemcollection);
      }
    }

    public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
    {
      // When the user picks the button that already matches the device state, its hot marks are
      // cleared so it no longer shows as a change. A choice that differs from the device keeps its
      // marks.
      if (this.Device.Identity.DeviceTypeCode == 61)
      {
        if (eventArgs.Item.Name == "APIButton" && _APIFeature == true)
        {
          var itemcollection = new string[] {
                                            "APIButton"
                                          };
          ClearHotItems(itemcollection);
        }
        else if (eventArgs.Item.Name == "CMButton" && _CMFeature == true)
        {
          var itemcollection = new string[] {
                                            "CMButton"
                                          };
          ClearHotItems(itemcollection);
        }
        else if (eventArgs.Item.Name == "NoneButton" && _CMFeature == false && _APIFeature == false)
        {
          var itemcollection = new string[] {
                                            "NoneButton"
                                          };
          ClearHotItems(itemcollection);
        }
      }
    }

    #endregion
  }
}
