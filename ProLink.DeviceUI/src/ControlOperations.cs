/*
 * Operations that a device screen runs when the user applies changes or presses a command. Each
 * Execute checks the widget's hot items or reads device values, asks for confirmation or reports a
 * rejection through message boxes, and then either writes to the device itself or hands over to
 * the base class Execute. A false return stops the operation, usually after the user declines or
 * the device rejects a write; true means the work finished or there was nothing to do. Several
 * operations clear the "Screen" hot items before collecting the rest, so only the remaining hot
 * items reach the write.
 */
using ProLink;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Infrastructure;
using ProLink.MessageBox;
using System;
using System.Linq;
using System.Text;
using System.Windows;

namespace ProLink.DeviceUI
{
  #region Complex Operations - Factory Page

  /// <summary>
  /// Provides read and write device settings and dialogs for communication on security port and port RS485.
  /// </summary>
  public class CommunicationOperation : WriteHotItemsWithWarningOperation
  {
    public CommunicationOperation(IDeviceWidget DeviceDataConfiguration) : base(DeviceDataConfiguration) { }

    /// <summary>
    /// Checks any hot device ID values, returns true with nothing written when no hot items remain,
    /// and, when HartUniversalMode is hot on a HART device, shows the HART 5/7 switching notice
    /// before the base write.
    /// </summary>
    public override bool Execute()
    {
      bool result = false;

      // Screen-sourced hot items are cleared before the collection is taken, so the checks and the
      // count below work on the other hot items.
      _DeviceWidget.ClearHotItemsBySource("Screen");
      ItemValueCollection hotItems = _DeviceWidget.GetHotItems();

      // Both device ID keys are checked on their own; the first value that fails Evaluate ends the
      // operation before anything is written.
      if (hotItems.Contains("700HartDevID_700"))
      {
        string value = hotItems["700HartDevID_700"].Value.ToString();
        bool bResult = Evaluate(value);
        if (!bResult)
          return bResult;
      }

      if (hotItems.Contains("700HartDevID"))
      {
        string value = hotItems["700HartDevID"].Value.ToString();
        bool bResult = Evaluate(value);
        if (!bResult)
          return bResult;
      }


      // With no hot items the operation succeeds without calling the base write.
      if (hotItems.Count == 0)
      {
        //No Hot Items
        return true;
      }

      if (hotItems.Contains("HartUniversalMode") && Device.IsFeatureEnabled("IsHart"))
      {
        // Only an OK result goes on to the base write; any other result returns false.
        if (ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("switching_between_HART5_and_HART7"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK) == MessageBoxResults.OK)
          result = base.Execute();
        else
          return result;
      }
      else
        result = base.Execute();

      return result;
    }

    /// <summary>
    /// Accepts a value only if it parses as an unsigned integer no greater than 16777215 (2^24 −
    /// 1), otherwise shows the matching message and returns false. For example "-5" or "abc" fail
    /// the parse and get the positive-integer message, "16777216" parses but gets the range
    /// message, and "16777215" passes.
    /// </summary>
    private bool Evaluate(string value)
    {
      uint ValveOpenNo;
      if (!uint.TryParse(value, out ValveOpenNo) || ValveOpenNo < 0)
      {
        ProlinkMessageBox.Show(ResourceProvider.GetString("EnteraPositiveInteger"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
        return false;
      }
      if (ValveOpenNo > 16777215)
      {
        ProlinkMessageBox.Show(ResourceProvider.GetString("EnterIntbw0_16777215"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
        return false;
      }
      return true;
    }
  }


  /// <summary>
  /// Provides read and write device settings and dialogs 
  /// for Bell202 HART management.
  /// </summary>
  public class FixUnFixPrimarymAOutputOperation : WriteHotItemsOperation
  {
    public FixUnFixPrimarymAOutputOperation(IDeviceWidget DeviceDataConfiguration) : base(DeviceDataConfiguration) { }

    /// <summary>
    /// Writes the Bell202 HART loop current mode straight from the two radio buttons, then clears
    /// Screen hot items and lets the base class write what is still hot.
    /// </summary>
    public override bool Execute()
    {
      StatusCode statusCode = StatusCode.Good;
      // No hot items means nothing changed, so the method returns true without the
      // DeathByStupidity check or any write.
      if (_DeviceWidget.GetHotItems().Count > 0)
      {
        if (!DeathByStupidity())
        {
          return false;
        }
      }
      else
      {
        //NO hot Items
        return true;
      }

      // ReportprocessData checked writes mode 1 and FixedAt4mA checked writes mode 0. If both are
      // hot and checked, the second write runs last and only its status is kept. If neither is hot
      // and checked, statusCode stays Good and the check below passes.
      if (_DeviceWidget.GetItem("ReportprocessData").IsHot)
      {

        ProLinkRadioButton radioButton = _DeviceWidget.GetControl("ReportprocessData") as ProLinkRadioButton;
        if (radioButton != null && radioButton.IsChecked())
        {
          statusCode = Device.Write("Bell202HARTLoopCurrentMode", 1);
        }
      }

      if (_DeviceWidget.GetItem("FixedAt4mA").IsHot)
      {
        ProLinkRadioButton radioButton = _DeviceWidget.GetControl("FixedAt4mA") as ProLinkRadioButton;
        if (radioButton != null && radioButton.IsChecked())
        {
          statusCode = Device.Write("Bell202HARTLoopCurrentMode", 0);
        }
      }

      // A rejected mode write stops here, before Screen items are cleared and before the base
      // write runs.
      if (!StatusCode.IsGood(statusCode))
      {
        ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" +
                    ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), ResourceProvider.GetString("ProLinkIII"),
                    MessageBoxButtons.OK, MessageBoxImage.Error);
        return false;
      }

      // Reached only after the mode write succeeded or was not needed.
      _DeviceWidget.ClearHotItemsBySource("Screen");

      return base.Execute();

    }
  }

  /// <summary>
  /// Provides read and write device settings and dialogs for communication on security port and port RS485.
  /// </summary>
  public class RS485CommunicationOperation : WriteHotItemsOperation
  {
    public RS485CommunicationOperation(IDeviceWidget DeviceDataConfiguration) : base(DeviceDataConfiguration) { }

    /// <summary>
    /// With hot items present, a device with type code 24 on a Modbus connection that is not the
    /// service port must first accept the protocol change warning, and then DeathByStupidity must
    /// pass. With no hot items it goes straight to the base Execute.
    /// </summary>
    public override bool Execute()
    {
      if (_DeviceWidget.GetHotItems().Count > 0)
      {
        bool isModbus = _DeviceWidget.Context.Device.IsFeatureEnabled("IsModbus") && !_DeviceWidget.Context.Device.IsFeatureEnabled("IsServicePort");
        bool isHart = _DeviceWidget.Context.Device.IsFeatureEnabled("IsHart") ? 
          ((ProLink.Core.Device)_DeviceWidget.Context.Device).Identity.ConnectionType == "galravio.hart.serial.rs485" : false;
        if (((ProLink.Core.Device)this.Device).Identity.DeviceTypeCode == 24)
        {
          if (isModbus)
          {
            
            MessageBoxResults result = ProlinkMessageBox.Show(ResourceProvider.GetString("RS485ProtocolChangeWarning"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNoCancel, MessageBoxImage.Information);
            // Yes is the only answer that continues; No and Cancel end the operation without
            // writing.
            if (result == MessageBoxResults.No || result == MessageBoxResults.Cancel)
            {
              return false;
            }
          }
        }

        if (!DeathByStupidity())
        {
          return false;
        }
      }
      return base.Execute();
    }

  }

  #endregion

  /// <summary>
  /// Provides read and write device settings and dialogs for communication on security port and port RS485.
  /// </summary>
  public class CommunicationHartOperation : WriteHotItemsWithWarningOperation
  {
    public CommunicationHartOperation(IDeviceWidget DeviceDataConfiguration) : base(DeviceDataConfiguration) { }

    /// <summary>
    /// Clears Screen hot items, then shows a burst mA output warning chosen by which of the primary
    /// and secondary variable code items are hot, where Cancel aborts. After that it returns true
    /// when no hot items remain, or runs the base write.
    /// </summary>
    public override bool Execute()
    {
      bool result = false;

      _DeviceWidget.ClearHotItemsBySource("Screen");
      ItemValueCollection hotItems = _DeviceWidget.GetHotItems();

      // The three branches do not overlap: only the primary code hot uses HartBurstmAOutput1, only
      // the secondary hot uses HartBurstmAOutput2, and both hot uses HartBurstmAOutput. Neither
      // hot shows no warning.
      if (hotItems.Contains("PrimaryMAOVariableCode") && _DeviceWidget.GetItem("PrimaryMAOVariableCode").IsHot &&
          !_DeviceWidget.GetItem("SecondaryVariableCodeHART").IsHot)
      {
        if (ProlinkMessageBox.Show(ResourceProvider.GetString("HartBurstmAOutput1"), ResourceProvider.GetString("ProLinkIII"),
                        MessageBoxButtons.OKCancel, MessageBoxImage.Warning) == MessageBoxResults.Cancel)
          return false;
      }
      else if (hotItems.Contains("SecondaryVariableCodeHART") && _DeviceWidget.GetItem("SecondaryVariableCodeHART").IsHot &&
          !_DeviceWidget.GetItem("PrimaryMAOVariableCode").IsHot)
      {
        if (ProlinkMessageBox.Show(ResourceProvider.GetString("HartBurstmAOutput2"), ResourceProvider.GetString("ProLinkIII"),
                        MessageBoxButtons.OKCancel, MessageBoxImage.Warning) == MessageBoxResults.Cancel)
          return false;
      }
      else if (hotItems.Contains("PrimaryMAOVariableCode") && _DeviceWidget.GetItem("PrimaryMAOVariableCode").IsHot &&
          hotItems.Contains("SecondaryVariableCodeHART") && _DeviceWidget.GetItem("SecondaryVariableCodeHART").IsHot)
      {
        if (ProlinkMessageBox.Show(ResourceProvider.GetString("HartBurstmAOutput"), ResourceProvider.GetString("ProLinkIII"),
                        MessageBoxButtons.OKCancel, MessageBoxImage.Warning) == MessageBoxResults.Cancel)
          return false;
      }
      

      // Every warning branch needs a hot item, so with an empty collection no warning was shown
      // and the method ends here.
      if (hotItems.Count == 0)
      {
        //No Hot Items
        return true;
      }

      result = base.Execute();

      return result;
    }
  }


  /// <summary>
  /// This class implements IOperation to enable the triggering of Density Relay events.
  /// registering for relay 1 or relay 2 events triggered on density.
  /// </summary>
  public class DensityEventNotification : OperationBase
  {
    public DensityEventNotification(IDeviceWidget DeviceDataConfiguration) : base(DeviceDataConfiguration) { }

    /// <summary>
    /// Writes nothing; it only asks the use-case controller to open the event notification property
    /// grid and returns true.
    /// </summary>
    public override bool Execute()
    {
      _DeviceWidget.Context.UseCaseController.LaunchUseCase("EventNotificationPropertyGridWidget");
      return true;
    }
  }


  /// <summary>
  /// This class implements IOperation to initiate a read device settings and dialog 
  /// for use System Date and Time dialog
  /// </summary>
  public class UseSystemDateTimeOperation : OperationBase
  {
    public UseSystemDateTimeOperation(IDeviceWidget DeviceDataConfiguration) : base(DeviceDataConfiguration) { }

    /// <summary>
    /// Fills the date, time, time zone and daylight saving items from the PC clock and marks each
    /// one it sets as hot, so a later write sends them. It writes nothing to the device itself.
    /// </summary>
    public override bool Execute()
    {
      // Clearing the cache makes TimeZoneInfo.Local reflect the PC's current zone setting rather
      // than a value cached earlier in the process.
      TimeZoneInfo.ClearCachedData();

      DataItem dateTimeItem = _DeviceWidget.GetItem("TransmitterDate");
      if (dateTimeItem != null)
      {
        // The date item and the time item each receive the full DateTime.Now value.
        dateTimeItem.SetValue(DateTime.Now);
        dateTimeItem.IsHot = true;
      }

      dateTimeItem = _DeviceWidget.GetItem("TransmitterTime");
      if (dateTimeItem != null)
      {
        dateTimeItem.SetValue(DateTime.Now);
        dateTimeItem.IsHot = true;
      }

      EnumDataItem timeZoneItem = _DeviceWidget.GetItem("TimeZone") as EnumDataItem;
      TimeZoneInfo _TimeZoneInfo = TimeZoneInfo.Local;
      TimeZoneInfo.ClearCachedData();
      _TimeZoneInfo = TimeZoneInfo.Local;

      // The zone is matched by comparing the base UTC offset, formatted as hours:minutes, with
      // each enum entry's AlternateName. For example an offset of +05:30 gives "05:30". With no
      // match the time zone item is left unchanged and not marked hot.
      EnumItem newTime = timeZoneItem.Enumeration.Where(e => e.EnumItemDefinition.AlternateName == _TimeZoneInfo.BaseUtcOffset.Hours.ToString("00") +
        ":" + _TimeZoneInfo.BaseUtcOffset.Minutes.ToString("00")).FirstOrDefault();
      if (newTime != null)
      {
        timeZoneItem.SetValue(newTime.Value);
        timeZoneItem.IsHot = true;
      }

      // Set the system daylight savings time
      EnumDataItem dstItem = _DeviceWidget.GetItem("DayLightSavingsTime") as EnumDataItem;

      // 1 when the local zone is in daylight saving time at this moment, 0 otherwise. This is
      // separate from the base offset used above, which ignores daylight saving.
      int dstTime = _TimeZoneInfo.IsDaylightSavingTime(DateTime.UtcNow) ? 1 : 0;
      if (dstItem != null)
      {
        dstItem.SetValue(dstTime);
        dstItem.IsHot = true;
      }

      return true;
    }
  }


  /// <summary>
  /// This class implements IOperation For Start4mATrim
  /// You can also use it as a command control action on command controls.
  /// </summary>
  public class Start4mAInputTrimOperation : OperationBase
  {
    public Start4mAInputTrimOperation(IDeviceWidget DeviceDataConfiguration) : base(DeviceDataConfiguration) { }

    /// <summary>
    /// After DeathByStupidity passes, writes 1 to Start4mATrim, and a rejected write is reported
    /// and returns false. In simulation the measured current item is also written with 4, and the
    /// status of that write is not checked.
    /// </summary>
    public override bool Execute()
    {
      if (!DeathByStupidity())
      {
        return false;
      }

      if (!StatusCode.IsGood(Device.Write("Start4mATrim", 1)))
      {
        ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" +
                    ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), ResourceProvider.GetString("ProLinkIII"),
                    MessageBoxButtons.OK, MessageBoxImage.Error);
        return false;
      }
      if (this.Device.IsFeatureEnabled("IsSimulation"))
      {
        this.Device.Write("mAIActualCurrentBeingMeasured", 4);
      }

      return true;
    }
  }

  /// <summary>
  /// This class implements IOperation For Start20mATrim
  /// You can also use it as a command control action on command controls.
  /// </summary>
  public class Start20mAInputTrimOperation : OperationBase
  {
    public Start20mAInputTrimOperation(IDeviceWidget DeviceDataConfiguration) : base(DeviceDataConfiguration) { }

    /// <summary>
    /// Same flow as the 4 mA trim, using Start20mATrim and a simulated measured current of 20.
    /// </summary>
    public override bool Execute()
    {
      if (!DeathByStupidity())
      {
        return false;
      }

      if (!StatusCode.IsGood(Device.Write("Start20mATrim", 1)))
      {
        ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" +
                    ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), ResourceProvider.GetString("ProLinkIII"),
                    MessageBoxButtons.OK, MessageBoxImage.Error);
        return false;
      }
      if (this.Device.IsFeatureEnabled("IsSimulation"))
      {
        this.Device.Write("mAIActualCurrentBeingMeasured", 20);
      }

      return true;
    }
  }

  /// <summary>
  /// This class implements IOperation for performing BLE security reset.
  /// </summary>
  public class ResetBLESecurityOperation : OperationBase
  {
    public ResetBLESecurityOperation(IDeviceWidget DeviceDataConfiguration) : base(DeviceDataConfiguration) { }

    /// <summary>
    /// Reads six device values up front, then acts only when BluetoothWirelessHost is 0 or 1 and
    /// Bluetooth hardware is detected, or the device is simulated or offline. Inside, it stops on
    /// write protection, offers to turn the radio on when it is off, refuses when BLE is the
    /// current comm connection, and asks for confirmation before writing BLESecurityReset.
    /// </summary>
    public override bool Execute()
    {
      var _bleRadioState = this._DeviceWidget.Context.Device.ReadValue<UInt16>("BluetoothWirelessHost");
      var _bleHardwareDetectState = this._DeviceWidget.Context.Device.ReadValue<UInt16>("BluetoothHardwareDetect");
      var _modbusWriteProtectionState = this._DeviceWidget.Context.Device.ReadValue<bool>("EnableWriteProtection");
      var _hartWriteProtectionState = this._DeviceWidget.Context.Device.ReadValue<UInt16>("HART_EnableWriteProtection");
      var _radioState = this._DeviceWidget.Context.Device.ReadValue<UInt16>("BluetoothRadio");
      var _bleCommState = this._DeviceWidget.Context.Device.ReadValue<UInt16>("BluetoothCommState");

      if (_bleRadioState == 0 || _bleRadioState == 1)
      {
        if (_bleHardwareDetectState == 1 || this.Device.IsFeatureSetMatch("IsSimulation Or IsOffline"))
        {
          // && binds tighter than ||, so this reads as (Modbus protection on and a Modbus device)
          // or (HART protection value 9 and a HART device).
          if (_modbusWriteProtectionState && Device.IsFeatureEnabled("IsModbus") ||
              _hartWriteProtectionState == 9 && Device.IsFeatureEnabled("IsHart"))
          {
            // The message resource depends on the device type code: 78 selects the 1600E text, and
            // any other code selects the 4700 text.
            ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" +
                                 ResourceProvider.GetString(((ProLink.Core.Device)this.Device).Identity.DeviceTypeCode == 78 ? "WriteProtectionErrorMessage_1600E" : "WriteProtectionErrorMessage_4700") + "\n\n" +
                                                              DateTime.Now.ToString(), ResourceProvider.GetString("ProLinkIII"),
                                                              MessageBoxButtons.OK, MessageBoxImage.Error);

            return false;
          }
          if (_radioState == 0)
          {
            MessageBoxResults r = ProlinkMessageBox.Show(ResourceProvider.GetString("RadioEnableDisableString"), ResourceProvider.GetString("ProLinkIII"),
                                                                    MessageBoxButtons.YesNo, MessageBoxImage.Exclamation);
            if (r == MessageBoxResults.Yes)
            {
              // The radio is switched on only after a Yes; a No ends the reset with false.
              if (_DeviceWidget.Context.Device.Write("BluetoothRadio", 1) != StatusCode.Good)
              {
                ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" +
                              ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " +
                                                          DateTime.Now.ToString(), ResourceProvider.GetString("ProLinkIII"),
                                                          MessageBoxButtons.OK, MessageBoxImage.Error);
                  return false;
              }
            }
            else
            {
              return false;
            } 
          }
          // _bleCommState was read on entry, before any radio write, so this check uses the state
          // at that time.
          if (_bleCommState == 1)
          {
            ProlinkMessageBox.Show(ResourceProvider.GetString("BluetoothCommStateDesc"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Warning);
            return false; //!Dont do anything if BLE Host is the current comm connection.
          }

          MessageBoxResults resetBLEResult = ProlinkMessageBox.Show(ResourceProvider.GetString("SecurityResetProcedureMsg"), ResourceProvider.GetString("ProLinkIII"),
                                                                    MessageBoxButtons.YesNo, MessageBoxImage.Exclamation);
          
          if (resetBLEResult == MessageBoxResults.Yes)
          {
            if(_DeviceWidget.Device.Write("BLESecurityReset",1) != StatusCode.Good)
            {
              ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" +
                                          ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " +
                                                                      DateTime.Now.ToString(), ResourceProvider.GetString("ProLinkIII"), 
                                                                      MessageBoxButtons.OK, MessageBoxImage.Error);
              return false;
            }
          }
          else
          {
            return false;
          }      
        }
      }
      // Also reached when the radio host state or the hardware check fails, so those cases return
      // true without any reset.
      return true;
    }
  }

  /// <summary>
  /// This class implements IOperation to download Configures the Input Assembly and read.
  /// </summary>
  public class ConfigureInputAssemblyWriteOperation : WriteHotItemsOperation
  {
    public ConfigureInputAssemblyWriteOperation(IDeviceWidget DeviceDataConfiguration) : base(DeviceDataConfiguration) { }

    /// <summary>
    /// Stores the chosen input assembly type in local settings, then writes the non-Screen hot
    /// items itself. On failure it builds a message listing each device error line; on success it
    /// starts a refresh instead of calling the base Execute.
    /// </summary>
    public override bool Execute()
    {
      // Read the current hot item values for the screen
      ItemValueCollection presentationValues = _DeviceWidget.GetHotItems();
      // Both collections are read so that the early return happens only when there are no hot
      // items and no Screen hot items.
      ItemValueCollection hotItems = _DeviceWidget.GetHotItemsBySource("Screen");
      StatusCode statusCode = StatusCode.Good;
      if (presentationValues.Count == 0 &&
          hotItems.Count == 0)
      {
        return true;
      }
      // if the operation is aborted
      if (!DeathByStupidity())
      {
        return false;
      }
      // discard the values entered in the manage ui screen before preserving
      _DeviceWidget.ClearHotItemsBySource("Screen");
      // Read again after clearing so the write below leaves out the Screen-sourced values.
      presentationValues = _DeviceWidget.GetHotItems();

      // The assembly type is saved to settings before the write, so it is kept even if the write
      // then fails.
      string iAssemblyType = Convert.ToString(_DeviceWidget.GetValue("ConfigureInputAssemblyType"));

      // Preserve the input assembly type in the settings
      ProLinkSettings.SetValue("SlotConfiguration", "ConfigureInputAssemblyType", iAssemblyType);

      // write the presentation values
      statusCode = _DeviceWidget.WriteHotItems(presentationValues);

      // Check if the write operation failed
      if (!StatusCode.IsGood(statusCode))
      {
        StringBuilder statusMessage = new StringBuilder();
        statusMessage.Append(_DeviceWidget.Context.ResourceProvider.GetString("TransmitterRejectedValue"));
        statusMessage.Append("\r\n");
        // Each CRLF-separated line of the status message is looked up as a resource key. The first
        // line gets the localized "Device: " label and later lines get the same number of spaces,
        // so the lines align. For example, an 8-character label gives 8 spaces on the second line
        // onward.
        if (!string.IsNullOrEmpty(statusCode.Message))
        {
          string deviceWord = _DeviceWidget.Context.ResourceProvider.GetString("Device") + ": ";
          bool first = true;
          foreach (string m in statusCode.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
          {
            statusMessage.Append(deviceWord);
            statusMessage.Append(_DeviceWidget.Context.ResourceProvider.GetString(m));
            statusMessage.Append("\r\n");
            if (first)
            {
              deviceWord = new string(' ', deviceWord.Length);
              first = false;
            } // end if

          } // end through errors from this write
        } // end if message has content
        ProlinkMessageBox.Show(statusMessage.ToString() + "\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n \n" + DateTime.Now.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
              MessageBoxButtons.OK, MessageBoxImage.Error);
        return false;
      }
      // The refresh is not awaited; the method returns true while it runs.
      _DeviceWidget.RefreshAsync();

      return true;
    }
  }
}
