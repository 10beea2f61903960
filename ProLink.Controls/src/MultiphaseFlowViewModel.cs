/*
 * Reads the device's multiphase trend buffer and turns it into chart series for a flow-condition
 * trend. ReadPhaseFlowData reads the current hour page, the current slot within it and the device
 * clock. It then either walks every page back from the newest, on the first call or when the page
 * has moved, or reads only the slots added since the last call on the same page. Decoded condition
 * codes are kept newest first in a list that survives between calls, and each call redraws all
 * series from that list with points ten seconds apart, counting back from the device clock. The
 * newest sample also sets the device's flow and process-effect status.
 */
using System;
using System.Collections.Generic;
using Unity;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using SciChart.Data.Numerics;
using SciChart.Charting.Model.DataSeries;

namespace ProLink.Controls
{
   public class MultiphaseFlowViewModel : DeviceWidget
   {      
      /// <summary>
      /// Set from context.Device and used for every trend read and write.
      /// </summary>
      private readonly ClientNDDADevice _Device;
      private readonly Logger log = LogManager.GetCurrentClassLogger();
      /// <summary>
      /// Decoded low-nibble condition codes, newest first. They are kept between calls so the
      /// same-page branch can insert only the new samples at the front.
      /// </summary>
      private List<double> FirstItems = new List<double>();
      /// <summary>
      /// Drawn condition line: every decoded code lands here, mapped to its band height by
      /// DrawSeriesCondition.
      /// </summary>
      public XyDataSeries<DateTime, double> FLowSeries = new XyDataSeries<DateTime, double>();
      public XyDataSeries<DateTime, double> SevereAirSeries = new XyDataSeries<DateTime, double>();
      public XyDataSeries<DateTime, double> ModerateAirSeries = new XyDataSeries<DateTime, double>();
      public XyDataSeries<DateTime, double> SinglePhaseSeries = new XyDataSeries<DateTime, double>();
      /// <summary>
      /// Three background band series that get constant values (1, 1, 2) at every plotted time,
      /// plus the two edge times when FullData is false.
      /// </summary>
      public XyDataSeries<DateTime, double> BackSeries1 = new XyDataSeries<DateTime, double>();
      public XyDataSeries<DateTime, double> BackSeries2 = new XyDataSeries<DateTime, double>();
      public XyDataSeries<DateTime, double> BackSeries3 = new XyDataSeries<DateTime, double>();

      /// <summary>
      /// Left and right time edges of the drawn trend, set at the end of ReadPhaseFlowData.
      /// </summary>
      public DateTime Initial;
      public DateTime Current;

      /// <summary>
      /// Slot and page of the newest sample already read; -1 makes the first call take the
      /// full-read branch.
      /// </summary>
      private int _LastVariableIndex = -1;
      private int _LastDataIndex = -1;
      /// <summary>
      /// Unix epoch; RTCDate is treated as seconds after it.
      /// </summary>
      private readonly DateTime dateTime = new DateTime(1970, 1, 1);
      /// <summary>
      /// When false, only the seven newest samples are kept and background points are added at both
      /// time edges.
      /// </summary>
      public bool FullData = true;

      public MultiphaseFlowViewModel(IDeviceContext context, IUnityContainer unityContainer, ClientNDDADevice device) : base(context)
      {
         _Device = context.Device;
         Initialize();
      }

      public override void Initialize()
      {
         base.Initialize();
         // Points are appended newest first, in falling time order, so every series must accept
         // unsorted X values.
         SevereAirSeries.AcceptsUnsortedData = true;
         ModerateAirSeries.AcceptsUnsortedData = true;
         SinglePhaseSeries.AcceptsUnsortedData = true;
         FLowSeries.AcceptsUnsortedData = true;
         BackSeries1.AcceptsUnsortedData = true;
         BackSeries2.AcceptsUnsortedData = true;
         BackSeries3.AcceptsUnsortedData = true;
      }

      public void ReadPhaseFlowData()
      {
         // All series are cleared and rebuilt from FirstItems on each call, even when a read below
         // fails and returns early.
         FLowSeries.Clear();
         BackSeries1.Clear();
         BackSeries2.Clear();
         BackSeries3.Clear();
         SinglePhaseSeries.Clear();
         ModerateAirSeries.Clear();
         SevereAirSeries.Clear();

         // Lets only the newest decoded sample update the process status.
         bool isFirstTime = false;
         ItemValueResultCollection Values;
         DiagnosticInfoCollection diagnosticInfo;
         ItemCollection MonitoringCondition = new ItemCollection();
         MonitoringCondition.Add(new Item("MC_Trend_CurrentHourIndex"));
         MonitoringCondition.Add(new Item("MC_Trend_CurrentVariableIndex"));
         MonitoringCondition.Add(new Item("RTCDate"));
         // Reads the two position items and the clock in one request; a failure leaves the series
         // empty and the saved indexes unchanged.
         var status = _Device.Read(new OperationContext(IOPriority.Normal), MonitoringCondition, out Values,
            out diagnosticInfo);
         if (!ProLink.Core.StatusCode.IsGood(status))
         {
            log.Error(string.Format("MultiPhaseViewModel :: ReadData() : Read is Failed. Status code : {0}", status));
            return;
         }

         // A missing, null or unparsable value leaves the index at 0, which selects page 0 and
         // slot 0.
         ushort DataIndexValue = 0;
         if (Values.Contains("MC_Trend_CurrentHourIndex") && Values["MC_Trend_CurrentHourIndex"].Value != null)
         {
            UInt16.TryParse(Values["MC_Trend_CurrentHourIndex"].Value.ToString(), out DataIndexValue);
            log.Info(string.Format("MultiPhaseViewModel :: ReadData() : MC_Trend_CurrentHourIndex value : {0}",
               DataIndexValue));
         }

         uint RTCDate = 0;
         if (Values.Contains("RTCDate") && Values["RTCDate"].Value != null)
         {
            UInt32.TryParse(Values["RTCDate"].Value.ToString(), out RTCDate);
         }

         ushort CurrentVariableIndex = 0;
         if (Values.Contains("MC_Trend_CurrentVariableIndex") &&
             Values["MC_Trend_CurrentVariableIndex"].Value != null)
         {
            UInt16.TryParse(Values["MC_Trend_CurrentVariableIndex"].Value.ToString(), out CurrentVariableIndex);
            log.Info(string.Format(
               "MultiPhaseViewModel :: ReadData() : MC_Trend_CurrentVariableIndex value : {0}",
               CurrentVariableIndex));
         }

         uint tmpRTCtime = 0;
         bool LastOne = false;

         // Full read: on the first call or when the hour page has moved, FirstItems is rebuilt by
         // walking pages from the current one down to page 0.
         if (_LastDataIndex != DataIndexValue)
         {
            FirstItems.Clear();
            // The page number is written to the device before each buffer read, so the read
            // returns that page's two-byte slots.
            for (int i = DataIndexValue; i != -1; i--)
            {
               status = _Device.Write("MC_Trend_Data_Index", i);
               if (!ProLink.Core.StatusCode.IsGood(status))
               {
                  log.Error(string.Format(
                     "MultiPhaseViewModel :: ReadData() : Write is failed for Data Index variable. Status code : {0}",
                     status));
                  return;
               }

               object obj;
               status = _Device.Read("MC_Trend_VariableData", out obj);
               if (!ProLink.Core.StatusCode.IsGood(status))
               {
                  log.Error(string.Format(
                     "MultiPhaseViewModel :: ReadData() : Read is failed for Trend Data Point. Status code : {0}",
                     status));
                  return;
               }

               int TrendVariableData;
               // Only the current page starts at the current slot; older pages start at slot 119.
               TrendVariableData = i == DataIndexValue ? CurrentVariableIndex : 119;
               byte[] TrendData = (byte[]) obj;
               for (int j = 0; j < 120; j++)
               {
                  // Each slot is two bytes at offset slot × 2. Only the second byte is decoded:
                  // the low nibble (value1) is the multiphase code and the high nibble (value2)
                  // the flow code.
                  int index = TrendVariableData * 2;
                  byte[] TrendPoints = new byte[] {TrendData[index++], TrendData[index++]};

                  int value1 = TrendPoints[1] & 0x0F;
                  int value2 = (TrendPoints[1] >> 4) & 0x0F;

                  if (!isFirstTime)
                  {
                     UpdateProcessStatus(value2, value1);
                     isFirstTime = true;
                  }

                  log.Debug(string.Format("MultiPhaseViewModel() :: ReadData() : Int value : {0}", value1));
                  // Codes are appended newest first. Example: page 2 at slot 5 gives slots 5..0 of
                  // page 2, then 120 slots each from pages 1 and 0, 246 codes in all, unless
                  // FullData is false, which stops at seven.
                  FirstItems.Add(value1);
                  if (!FullData && FirstItems.Count == 7)
                     break;

                  // The first sample of the current page is the newest, so its position is saved
                  // for the next call's incremental read.
                  if (i == DataIndexValue && !LastOne)
                  {
                     LastOne = true;
                     _LastVariableIndex = TrendVariableData;
                     _LastDataIndex = i;
                  }

                  TrendVariableData -= 1;
                  // The inner loop runs at most 120 times but ends after slot 0, so the current
                  // page yields only current slot + 1 samples.
                  if (TrendVariableData == -1)
                     break;
               }

               if (!FullData && FirstItems.Count == 7)
                  break;
            }
         }
         else
         {
            // Same page as the last call: that page is read once and only the slots newer than the
            // saved slot are taken.
            status = _Device.Write("MC_Trend_Data_Index", DataIndexValue);
            if (!ProLink.Core.StatusCode.IsGood(status))
            {
               log.Error(string.Format(
                  "MultiPhaseViewModel :: ReadData() : Write is failed for Data Index variable. Status code : {0}",
                  status));
               return;
            }

            object obj;
            status = _Device.Read("MC_Trend_VariableData", out obj);
            if (!ProLink.Core.StatusCode.IsGood(status))
            {
               log.Error(string.Format(
                  "MultiPhaseViewModel :: ReadData() : Read is failed for Trend Data Point. Status code : {0}",
                  status));
               return;
            }

            byte[] TrendData = (byte[]) obj;
            int TrendVariableData = CurrentVariableIndex;
            int previousVariableIndex = _LastVariableIndex;
            // Walks from the current slot down to, but not including, the saved slot; if the two
            // are equal nothing is added and the old list is redrawn.
            for (int k = TrendVariableData; k != previousVariableIndex; k--)
            {
               int index = TrendVariableData * 2;
               byte[] TrendPoints = new byte[] {TrendData[index++], TrendData[index++]};

               int value1 = TrendPoints[1] & 0x0F;
               int value2 = (TrendPoints[1] >> 4) & 0x0F;

               if (!isFirstTime)
               {
                  UpdateProcessStatus(value2, value1);
                  isFirstTime = true;
               }

               log.Debug(string.Format("MultiPhaseViewModel() :: ReadData() : Int value : {0}", value1));
               // Inserting at CurrentVariableIndex - k keeps newest first. Example: saved slot 3
               // and current slot 6 insert slot 6 at 0, slot 5 at 1 and slot 4 at 2, ahead of the
               // older codes.
               FirstItems.Insert(Math.Min(CurrentVariableIndex - k, FirstItems.Count), value1);
               // With FullData false, each insert past seven drops the eighth element, the oldest
               // one kept.
               if (!FullData && FirstItems.Count > 7)
                  FirstItems.RemoveAt(7);
               // Only the first iteration matches, recording the new newest position.
               if (k == CurrentVariableIndex)
               {
                  _LastVariableIndex = TrendVariableData;
                  _LastDataIndex = DataIndexValue;
               }

               TrendVariableData -= 1;
               if (TrendVariableData == -1)
                  break;
            }
         }

         tmpRTCtime = RTCDate;
         // Current lies six seconds after the device clock.
         Current = dateTime.AddSeconds(tmpRTCtime + 6);
         if (!FullData)
            DrawSeriesCondition(Current);

         // The newest code is plotted at the device clock time and each older one ten seconds
         // earlier.
         foreach (var TrendVariable in FirstItems)
         {
            DrawSeriesCondition(dateTime.AddSeconds(tmpRTCtime), TrendVariable);
            tmpRTCtime -= 10U;
         }

         // tmpRTCtime now sits ten seconds before the oldest point. Example: RTC 1000 with seven
         // codes plots 1000 down to 940 and leaves 930, so Initial is 945 with FullData false or
         // 934 with FullData true.
         Initial = dateTime.AddSeconds((FullData) ? tmpRTCtime + 4 : tmpRTCtime + 15);
         if (!FullData)
            DrawSeriesCondition(Initial);
      }

      /// <summary>
      /// Adds only background band points, used for the two time edges.
      /// </summary>
      public void DrawSeriesCondition(DateTime datetime)
      {
         BackSeries1.Append(datetime, 1);
         BackSeries2.Append(datetime, 1);
         BackSeries3.Append(datetime, 2);
      }

      /// <summary>
      /// Maps condition codes 0, 1 and 2 to heights 3, 1.5 and 0.5 and also plots each in that
      /// code's own series. Any other code goes only to FLowSeries with its raw value. Every call
      /// also adds background band points.
      /// </summary>
      public void DrawSeriesCondition(DateTime datetime, double value)
      {
         if (value == 0)
         {
            value = 3;
            SinglePhaseSeries.Append(datetime, value);
         }
         else if (value == 1)
         {
            value = 1.5;
            ModerateAirSeries.Append(datetime, value);
         }
         else if (value == 2)
         {
            value = 0.5;
            SevereAirSeries.Append(datetime, value);
         }

         FLowSeries.Append(datetime, value);
         BackSeries1.Append(datetime, 1);
         BackSeries2.Append(datetime, 1);
         BackSeries3.Append(datetime, 2);
      }

      /// <summary>
      /// Clears and drops every series and the code list; ReadPhaseFlowData must not run after
      /// this.
      /// </summary>
      protected override void Dispose(bool isDisposable)
      {
         if (FirstItems != null)
         {
            FirstItems.Clear();
            FirstItems = null;
         }

         if (FLowSeries != null)
         {
            FLowSeries.Clear();
            FLowSeries = null;
         }

         if (SevereAirSeries != null)
         {
            SevereAirSeries.Clear();
            SevereAirSeries = null;
         }

         if (ModerateAirSeries != null)
         {
            ModerateAirSeries.Clear();
            ModerateAirSeries = null;
         }

         if (SinglePhaseSeries != null)
         {
            SinglePhaseSeries.Clear();
            SinglePhaseSeries = null;
         }

         if (BackSeries1 != null)
         {
            BackSeries1.Clear();
            BackSeries1 = null;
         }

         if (BackSeries2 != null)
         {
            BackSeries2.Clear();
            BackSeries2 = null;
         }

         if (BackSeries3 != null)
         {
            BackSeries3.Clear();
            BackSeries3 = null;
         }
      }

      /// <summary>
      /// Called with the high nibble as flowValue and the low nibble as multiValue. A multiphase
      /// code of 2 takes precedence and is flagged true; otherwise a flow code of 2 is flagged
      /// false; any other pair leaves the process-effect values as they were.
      /// </summary>
      private void UpdateProcessStatus(int flowValue, int multiValue)
      {
         Device.FlowRangeValue = flowValue;
         Device.MultiPhaseValue = multiValue;
         if (multiValue == 2)
         {
            SetOverallProcessStatus(multiValue, true);
         }
         else if (flowValue == 2 && multiValue != 2)
         {
            SetOverallProcessStatus(flowValue, false);
         }
      }

      private void SetOverallProcessStatus(int value, bool processType)
      {
         Device.ProcessEffects = value;
         Device.TypeOfProcessEffects = processType;
      }
   }
}
