/*
 * Saves the Temperature Compensation (Liquid) screen, where up to five temperature and density
 * reference point pairs sit beside units, pressure and liquid settings. Execute picks its path
 * from whether the number of points in use (tcomp_number) changed and from three values read
 * through Device: process fluid, temperature mode and the user-defined liquid flag. When the fluid
 * is None, the mode is With_RTD and the liquid is user defined, reference points go to the device
 * through Device.Write or the base class's Execute. Otherwise, if any in-use point is hot,
 * CountNumber strips the point names from the shared hot-item collection, the rest is written and
 * a rejection is shown. Failures are reported in a message box built from localized resource
 * strings and the current time.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using ProLink.MessageBox;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;

namespace Pelvato.Device {
  /// <summary>
  /// Temperature Compensation (Liquid): Used to write the required Temperature
  /// and Density reference points
  /// Invoked when the user presses the Save button on the Temperature Compensation (Liquid) screen
  /// </summary>
  public class TemperatureCompensationLiquidOperation : FlowConfigurationWriteHotItemsOperation {
      /// <summary>
      /// Holds no state of its own; the fields below are filled on each Execute call.
      /// </summary>
      public TemperatureCompensationLiquidOperation(IDeviceWidget deviceDataConfiguration)
      : base(deviceDataConfiguration)
      {
      }
      /// <summary>
      /// The tcomp_number item; its value is the number of reference point pairs in use, and its
      /// Text compared with OldValue tells whether the user changed that number.
      /// </summary>
      private DataItem tcompNumber;
      /// <summary>
      /// Hot items of the widget, filled near the start of Execute and shared with CountNumber,
      /// which removes the point names from it.
      /// </summary>
      private ItemValueCollection ItemValueCollection;
      /// <summary>
      /// Hot reference points within the count in use, rebuilt on each Execute; whether it is empty
      /// decides which branch writes.
      /// </summary>
      private ItemValueCollection valueCollection;
      private byte count;
      private StatusCode code;
      /// <summary>
      /// Names are stored in pairs, so index 2k is the temperature and 2k+1 the density of point
      /// k+1; with a count of n the first 2n names are in use, and the loops below rely on there
      /// being exactly ten.
      /// </summary>
      private readonly string[] tempDensityPoints = new string[]
      {
             "TempPoint1",
             "DensityPoint1",
             "TempPoint2",
             "DensityPoint2",
             "TempPoint3",
             "DensityPoint3",
             "TempPoint4",
             "DensityPoint4",
             "TempPoint5",
             "DensityPoint5" 
      };
      /// <summary>
      /// Returns false when a write is rejected, when DeathByStupidity returns false, or when an
      /// in-use point is hot outside the permitted liquid case; otherwise the result of the write
      /// or base Execute that was chosen, or true when nothing is hot.
      /// </summary>
      public override bool Execute()
      {
          bool Ok = false;
          tcompNumber = _DeviceWidget.GetItem("tcomp_number");
          var widget = this._DeviceWidget.GetItem("tcomp_liquid_temperature_units");
          var widget1 = this._DeviceWidget.GetItem("tcomp_liquid_measProcDensityUnits");
          var widget3 = this._DeviceWidget.GetItem("mv_liquid");
          // These three values, read through Device, select whether reference points may be
          // written.
          int transmittermode = Device.ReadValue<int>("TemperatureMode");
          int processFluid = Device.ReadValue<int>("ProcessFluidmv");
          int isUserDefinedLiquid = Device.ReadValue<int>("mv_liquid");
          ItemValueCollection = this._DeviceWidget.GetHotItems();
          // Nothing hot means nothing to save, so the call succeeds without touching the device.
          if (ItemValueCollection.Count == 0)
          {
              return true;
          }

          ItemResultCollection itemResultCollection = null;
          DiagnosticInfoCollection readItemResults = null;

          valueCollection = new ItemValueCollection();
          // Convert.ToByte gives 0 for a null value, which makes the first loop collect nothing
          // and the second clear all ten names.
          count = Convert.ToByte(tcompNumber.Value);

          #region HPD-Writing
          // Comparing the text with the old value detects a change in the number of points; the
          // else-if below is the exact complement of this test.
          if (tcompNumber.Text.ToString() != tcompNumber.OldValue.ToString())
          {
              count = Convert.ToByte(tcompNumber.Value);
              //Collect the hot reference points that are in use
              for (int itemIndex = 0; itemIndex < count * 2; itemIndex++)
              {
                  // Example: a count of 3 walks indexes 0 to 5, TempPoint1 through DensityPoint3,
                  // and keeps those marked hot; a count above 5 would index past the ten names.
                  ItemValue itemValue = _DeviceWidget.GetItemValue(tempDensityPoints[itemIndex]);
                  if (_DeviceWidget.GetItem(tempDensityPoints[itemIndex]).IsHot)
                      valueCollection.Add(itemValue);
              }
              //Clear hot items which must not be written.
              for (int itemIndex = count * 2; itemIndex < 10; itemIndex++)
              {
                  var widget2 = _DeviceWidget.GetItem(tempDensityPoints[itemIndex]);
                  // Points beyond the count in use, indexes 6 to 9 for a count of 3, lose their
                  // hot flag so a later WriteHotItems call does not send them.
                  Item clearHotItem = new Item(tempDensityPoints[itemIndex]);
                  _DeviceWidget.ClearHotItem(clearHotItem);
              }
              // Any hot point in use moves the save onto the reference-point paths; with none, the
              // else branch writes whatever is still hot.
              if (valueCollection.Count > 0)
              {
                  // Reference points are sent straight to the device only for a user-defined
                  // liquid with an RTD and no process fluid compensation.
                  if (processFluid == (int)ProcessFluidCompensation.None && transmittermode == (int)TemperatureMode.With_RTD && isUserDefinedLiquid == (int)UserDefinedLiquid.True)
                  {
                      //HPD-Writing
                      code = Device.Write(new OperationContext(),
                      valueCollection, out itemResultCollection,
                      out readItemResults);
                      if (!StatusCode.IsGood(code))
                      {
                          var messageForUser = new StringBuilder();
                          messageForUser.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                          messageForUser.Append("\r\n");
                          if (!string.IsNullOrEmpty(code.Message))
                          {
                              string prefix = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                              bool firstPass = true;
                              // The device message is split on CRLF and each line is looked up as
                              // a resource key; if the resource text for Device is Device, the
                              // prefix is eight characters and every later line is indented by
                              // eight spaces, aligning it under the first message line.
                              foreach (var line in code.Message.Split(new string[]
                              { "\r\n" }, StringSplitOptions.None))
                              {
                                  messageForUser.Append(prefix);
                                  messageForUser.Append(_DeviceWidget.ResourceProvider.GetString(line));
                                  messageForUser.Append("\r\n");
                                  if (firstPass)
                                  {
                                      prefix = new string(' ', prefix.Length);
                                      firstPass = false;
                                  }
                              }
                          }
                          messageForUser.Append(DateTime.Now.ToString());
                          ProlinkMessageBox.Show(messageForUser.ToString(),
                          _DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                          MessageBoxButtons.OK,
                          System.Windows.MessageBoxImage.Error);
                      }
                      else
                      {
                         // The base operation runs only after the device accepted the reference
                         // points.
                         Ok = base.Execute();
                      }
                  }
                  else
                  {
                      //There was a bug in getting hotitem. If use clear button it cannot be cleared the hot item.

                      if (!DeathByStupidity()) return false;
                      // Outside the permitted case the points are not sent: CountNumber removes
                      // their names from the hot set, the remaining items are written, the user is
                      // told the values were rejected, and the result is false.
                      CountNumber();
                      code = _DeviceWidget.WriteHotItems(ItemValueCollection);
                      ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue")
                          + " \n " + DateTime.Now.ToString(),
                      _DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                      MessageBoxButtons.OK,
                      System.Windows.MessageBoxImage.Error);
                      Ok = false;
                  }
              }
              else
              {
                  if (!DeathByStupidity()) return false;
                  // No hot point in use: the parameterless WriteHotItems sends whatever is still
                  // hot after the clearing loop above.
                  var code2 = _DeviceWidget.WriteHotItems();
                  Ok = StatusCode.IsGood(code2);
                  // A failed write gets the same line-by-line message formatting as the
                  // direct-write path.
                  if (!StatusCode.IsGood(code2))
                  {
                      var messageForUser = new StringBuilder();
                      messageForUser.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                      messageForUser.Append("\r\n");
                      if (!string.IsNullOrEmpty(code2.Message))
                      {
                          string prefix = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                          bool firstPass = true;
                          foreach (var line in code2.Message.Split(new string[]
                          { "\r\n" }, StringSplitOptions.None))
                          {
                              messageForUser.Append(prefix);
                              messageForUser.Append(_DeviceWidget.ResourceProvider.GetString(line));
                              messageForUser.Append("\r\n");
                              if (firstPass)
                              {
                                  prefix = new string(' ', prefix.Length);
                                  firstPass = false;
                              }
                          }
                      }
                      messageForUser.Append(DateTime.Now.ToString());
                      ProlinkMessageBox.Show(messageForUser.ToString(),
                      _DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                      MessageBoxButtons.OK,
                      System.Windows.MessageBoxImage.Error);
                  }
              }
          }
          #endregion
          else if (tcompNumber.Text.ToString() == tcompNumber.OldValue.ToString())
          {
              // Point count unchanged: in the permitted case the base operation handles the whole
              // save.
              if (processFluid == (int)ProcessFluidCompensation.None && transmittermode == (int)TemperatureMode.With_RTD && isUserDefinedLiquid == (int)UserDefinedLiquid.True)
              {
                  Ok =  base.Execute();
              }
              else 
              {
                  if (!DeathByStupidity()) return false;
                  count = Convert.ToByte(tcompNumber.Value);
                  //Collect the hot reference points that are in use
                  for (int itemIndex = 0; itemIndex < count * 2; itemIndex++)
                  {
                      // Only the hot flag matters here, because valueCollection is used just for
                      // its count, so an ItemValue built from the name is enough.
                      ItemValue itemValue = new ItemValue(tempDensityPoints[itemIndex]);
                      if (_DeviceWidget.GetItem(tempDensityPoints[itemIndex]).IsHot)
                          valueCollection.Add(itemValue);
                  }
                  // Any hot in-use point gives the same outcome as the changed-count path outside
                  // the permitted case: points stripped, the rest written, rejection shown, false
                  // returned.
                  if (valueCollection.Count > 0)
                  {
                      CountNumber();
                      code = _DeviceWidget.WriteHotItems(ItemValueCollection);
                      ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue")
                          + " \n " + DateTime.Now.ToString(),
                      _DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                      MessageBoxButtons.OK,
                      System.Windows.MessageBoxImage.Error);
                      return false;
                  }
                  // With no hot points in use, the save still writes when the liquid flag,
                  // pressure, pressure units or either units item is hot, and returns that write's
                  // own result.
                  if (ItemValueCollection.Contains("mv_liquid") || ItemValueCollection.Contains("ProcessPressureUnits") || ItemValueCollection.Contains("ProcessPressure") 
                      || ItemValueCollection.Contains("tcomp_liquid_temperature_units") || ItemValueCollection.Contains("tcomp_liquid_measProcDensityUnits"))
                  {
                      //HPD-Writing
                      code = _DeviceWidget.WriteHotItems(ItemValueCollection);
                      if (!StatusCode.IsGood(code))
                      {
                          var messageForUser = new StringBuilder();
                          messageForUser.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                          messageForUser.Append("\r\n");
                          if (!string.IsNullOrEmpty(code.Message))
                          {
                              string prefix = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                              bool firstPass = true;
                              foreach (var line in code.Message.Split(new string[]
                              { "\r\n" }, StringSplitOptions.None))
                              {
                                  messageForUser.Append(prefix);
                                  messageForUser.Append(_DeviceWidget.ResourceProvider.GetString(line));
                                  messageForUser.Append("\r\n");
                                  if (firstPass)
                                  {
                                      prefix = new string(' ', prefix.Length);
                                      firstPass = false;
                                  }
                              }
                          }
                          messageForUser.Append(DateTime.Now.ToString());
                          ProlinkMessageBox.Show(messageForUser.ToString(),
                          _DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                          MessageBoxButtons.OK,
                          System.Windows.MessageBoxImage.Error);

                          return false;
                      }
                      else
                      {
                          return true;
                      }
                  }
              }
          }
          // Ok carries the result of the branch taken; in the unchanged-count fallback with none
          // of those items hot it is still false.
          return Ok;
      }
      /// <summary>
      /// There was a bug in getting hotitem. If use clear button it cannot be cleared the hot item.
      /// </summary>
      public void CountNumber()
      {
          // ItemValueCollection must already hold Execute's hot items; the query is evaluated
          // while looping, but it enumerates the fixed name array, so removing entries from the
          // collection does not disturb the iteration.
          var queryCount = from item in tempDensityPoints
                           where ItemValueCollection.Contains(item)
                           select item;
          foreach (var item in queryCount)
          {
              ItemValueCollection.Remove(item);
          }
      }
    }
}
