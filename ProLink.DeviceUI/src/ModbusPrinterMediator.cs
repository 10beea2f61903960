/*
 * Backs the printer settings screen. After each read it enables fields according to the printer
 * type, disables a fixed set of items unless the world area code is 1, and ticks each report
 * checkbox from the bits of DIPrintRequestConfigFlags. The name-to-flag map must match the one
 * PrinterConfigurationOperation uses to write that flag word; otherwise a saved checkbox would
 * reload as a different one. A printer-type change by the user reapplies the same enable rules
 * without another read.
 */
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;


namespace ProLink.DeviceUI
{
  public class ModbusPrinterMediator : WidgetMediatorBase
  {
    /// <summary>
    /// Maps each checkbox item name to its PrinterConfigCode flag. It is filled once, in the
    /// constructor.
    /// </summary>
    readonly Dictionary<string, PrinterConfigCode> _printerConfigCollection = new Dictionary<string, PrinterConfigCode>();

    public ModbusPrinterMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
      : base(name, dataConfiguration, widgetDefinition)
    {
      InitializePrinterConfig();
    }

    public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
    {
      base.AfterReadItems(source, eventArgs);

      // Data bits are editable for every type except USB printer. Chars per second and buffer size
      // are editable only for the GALRAVIO type. An unparsable code leaves printerTypeCode at 0,
      // and the rules are applied to that 0.
      if (eventArgs.ItemValueResultCollection.Contains("PrinterTypeCode") && eventArgs.ItemValueResultCollection["PrinterTypeCode"].Value != null)
      {
        int printerTypeCode = 0;

        int.TryParse(eventArgs.ItemValueResultCollection["PrinterTypeCode"].Value.ToString(), out printerTypeCode);

        bool isEnabled = printerTypeCode != (int)PrinterTypeCode.USBPrinter;
        EnableControl("NumberOfDataBits", isEnabled);

        isEnabled = printerTypeCode == (int)PrinterTypeCode.GALRAVIOPrinter;
        EnableControl("PrinterCharsPerSecond", isEnabled);
        EnableControl("PrinterBufferSize", isEnabled);
      }
     
      // These two steps run after every read, whether or not PrinterTypeCode was part of it.
      ReadAndEnable();
      FillScreenSource();

    }

    public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
    {
      base.UserValueChanged(sender, eventArgs);

      
      // Uses the same rules as AfterReadItems, so a type the user picks takes effect on the screen
      // immediately.
      if (eventArgs.Item.Name == "PrinterTypeCode" && eventArgs.Item.Value != null)
      {
        int printerTypeCode = 0;

        int.TryParse(eventArgs.Item.Value.ToString(), out printerTypeCode);

        bool isEnabled = printerTypeCode != (int)PrinterTypeCode.USBPrinter;
        EnableControl("NumberOfDataBits", isEnabled);

        isEnabled = printerTypeCode == (int)PrinterTypeCode.GALRAVIOPrinter;
        EnableControl("PrinterCharsPerSecond", isEnabled);
        EnableControl("PrinterBufferSize", isEnabled);
      }
    }

    /// <summary>
    /// Returns 0 when the read status is not good, the value is null, or the text does not parse as
    /// an int. Callers therefore cannot tell a failed read from a stored 0.
    /// </summary>
    int Read(string itemName)
    {
      int readValue = 0;
      object itemValue = null;
      if (StatusCode.IsGood(Device.Read(itemName, out itemValue)) && itemValue != null)
      {
        int.TryParse(itemValue.ToString(), out readValue);
      }

      return readValue;
    }

    void InitializePrinterConfig()
    {
      _printerConfigCollection.Add("ProcessMonitorAllScreen", PrinterConfigCode.ProcessMonitor);
      _printerConfigCollection.Add("MonitorScreen1", PrinterConfigCode.MonitorScreen1);
      _printerConfigCollection.Add("MonitorScreen2", PrinterConfigCode.MonitorScreen2);
      _printerConfigCollection.Add("MonitorScreen3", PrinterConfigCode.MonitorScreen3);
      _printerConfigCollection.Add("MonitorScreen4", PrinterConfigCode.MonitorScreen4);
      _printerConfigCollection.Add("MonitorScreen5", PrinterConfigCode.MonitorScreen5);
      _printerConfigCollection.Add("BatchTicket", PrinterConfigCode.BatchTicket);
      _printerConfigCollection.Add("AllConfigurationData", PrinterConfigCode.AllConfigurationData);
      _printerConfigCollection.Add("AlarmHistory", PrinterConfigCode.AlarmHistory);
      _printerConfigCollection.Add("ActiveAlarmLog", PrinterConfigCode.ActiveAlarmLog);
      _printerConfigCollection.Add("AuditTrailEventLog", PrinterConfigCode.AuditTrailEventLog);
      _printerConfigCollection.Add("EnablePrinterTest", PrinterConfigCode.EnablePrinterTest);
      _printerConfigCollection.Add("AlarmEventLog", PrinterConfigCode.AlarmEventLog);

    }

    void FillScreenSource()
    {
      var setValue = Read("DIPrintRequestConfigFlags");

      var screenCollection = new List<string>()
      {
        "ProcessMonitorAllScreen",
        "MonitorScreen1",
        "MonitorScreen2",
        "MonitorScreen3",
        "MonitorScreen4",
        "MonitorScreen5",
        "BatchTicket",
        "AllConfigurationData",
        "AlarmHistory",
        "ActiveAlarmLog",
        "AuditTrailEventLog",
        "EnablePrinterTest", 
        "AlarmEventLog"
      };

      foreach (string itemName in screenCollection)
      {
        if (_printerConfigCollection.ContainsKey(itemName))
        {
          // A box is ticked only when all bits of its flag are set in the word. With a flag of 4
          // and a word of 6, 6 & 4 == 4, so the box is checked. With a word of 9, 9 & 4 == 0, so
          // it is unchecked. A failed read gives a word of 0.
          bool isEnabled = ((int)_printerConfigCollection[itemName] & setValue) ==
                           (int)_printerConfigCollection[itemName];

          SetItemValue(itemName, isEnabled);
        }
      }
    }

    void SetItemValue(string itemName, object value)
    {
      DataItem tempCheckBox = _DeviceWidget.GetItem(itemName);

      if (tempCheckBox != null)
      {
        tempCheckBox.SetUserValue(value);
        // Clearing IsHot means a loaded value does not count as an edit.
        // PrinterConfigurationOperation.Execute skips its write when no hot items come from the
        // Screen source.
        tempCheckBox.IsHot = false;
      }
    }

    void ReadAndEnable()
    {
      string[] commonEnableItems = new string[]
                                     {
                                       "WM_BOL_StartNumber",
                                       "WMTransferTotalDisplayFormat",
                                       "WMNumberOfTransferTickets",
                                       "EnablePrinterFormFeed",
                                       "WMPrintConditionCode",
                                       "PrintAlarmOccurred"
                                     };
      int worldAreaCode = Read("WorldAreaCode");
      foreach (string itemName in commonEnableItems)
      {
        DataItem disableItem = _DeviceWidget.GetItem(itemName);
        if (disableItem != null)
        {
          // This loop never enables anything. When the code is not 1, each listed item is
          // disabled. When the code is 1, each item keeps its current state. A failed read yields
          // 0 and so disables every listed item.
          if (worldAreaCode != 1 || !disableItem.Enabled)
          {
            disableItem.Enabled = false;
          }
        }
      }

    }

    void EnableControl(string itemName, bool enable)
    {
      DataItem item = _DeviceWidget.GetItem(itemName);
      if (item != null)
      {
        item.Enabled = enable;
      }
    }
  }
}
