/*
 * Shows a device's sensor details on the customer info page and copies meter verification run
 * reports from its 20-slot history log into the local database on a background thread. Progress
 * goes to the page and to the optional graph page. Before scanning, each sync waits while the use
 * case launcher's background pass runs and forwards its progress; if it had to wait, it only marks
 * the status complete. Gen5 and FRP logs are read backward from the most recent slot with
 * wraparound, others forward from slot 0. The single-read methods check just the newest entry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DataEntityLibrary;

namespace ProLink.DeviceUI
{
  public class MVCutomerInfoViewModel : INotifyPropertyChanged
  {
    private readonly Logger log = LogManager.GetCurrentClassLogger();
    private readonly List<MVReport> lstReport = new List<MVReport>();
    public IMVCustomerInfoPage View;
    private readonly IMVGraphPage grph;
    private readonly ClientNDDADevice _Device;
    private readonly MVDeviceData _DeviceInfo;
    private MVHistoryDataLog _Sync;
    private MeterVerificationContext _dbContext;
    /// <summary>
    /// Checked at the top of each scan loop; setting it to true ends the scan before the next slot
    /// is read.
    /// </summary>
    public bool IsStopSync { get; set; }
    protected string _SensorSerialNumber;
    protected string _SensorModel;

    /// <summary>
    /// The graph page is optional; without a view the constructor returns before reading any sensor
    /// values.
    /// </summary>
    public MVCutomerInfoViewModel(IMVCustomerInfoPage view, ClientNDDADevice device, MeterVerificationContext dbContext, MVDeviceData deviceData, IMVGraphPage Grph)
    {
      if (Grph != null)
        grph = Grph;
      _Device = device;
      _dbContext = dbContext;
      _DeviceInfo = deviceData;
      if (view == null)
        return;
      View = view;
      UpdateBasicTransmitterValues();
    }

    public void StartSyncingDeviceHistoryData()
    {
      // Same gate as the use case launcher; a device that fails it gets IsStopSync set and no
      // thread is started.
      if ((_DeviceInfo.IsOnlineSupported && !_Device.IsFeatureEnabled("IsValnelio")) || _Device.IsFeatureEnabled("IsMCValnelioV623"))
      {
        _Sync = new MVHistoryDataLog(_Device, ref _dbContext);
        Thread thread = null;
        // A serial number that differs from the one the launcher cached means its background pass
        // belongs to another sensor, so that pass is told to stop and is not waited on.
        if (_Device.ReadValue<uint>("SensorSerialNumber") != _Device.SensorSerialNumber)
        {          
          _Device.IsBackgroundSyncCall = false;
          _Device.IsStopSync = true;
        }
        if (_Device.IsGen5Device || _Device.IsFRPDevice)
        {
          thread = new Thread(new ThreadStart(SyncGen5HistoryData));
        }
        else
        {          
          thread = new Thread(new ThreadStart(SyncHistoryData));
        }
        // A background thread does not keep the process alive when the application exits.
        thread.IsBackground = true;
        thread.Start();
      }
      else 
      {
        _Device.IsStopSync = true;
      }
    }

    /// <summary>
    /// Reads slot 0 once and returns false when that report already exists or its run number is 0,
    /// and true otherwise.
    /// </summary>
    public bool SyncSingleHistoryData()
    {
      int recentRun = 0;
      var indexValue = 0;

      if (_Sync == null)
        _Sync = new MVHistoryDataLog(_Device, ref _dbContext);
      _Sync.SetDataLogIndex(indexValue);
      if (_Device.IsFeatureEnabled("IsHart"))
      {
        Thread.Sleep(2000);
      }
      Thread.Sleep(2000);
      MVReport mvReport = _Sync.SyncData();
      if (indexValue == 0)
      {
        _ = _Sync.RunNumber;
        recentRun = _Sync.RunNumber;
        int onlineMaxRunNumber = _Sync.OnlineMaxRunNumber;
        if (onlineMaxRunNumber < recentRun && onlineMaxRunNumber > 0)
          recentRun -= onlineMaxRunNumber;
        if (recentRun > 20)
          recentRun = 20;
      }
      if (_Sync.IsReportExists || Convert.ToInt32(mvReport.RunNumber) == 0)
        return false;
      return true;
    }

    /// <summary>
    /// Reads the most recent Gen5 slot once, taken as LastMVRunIndexNumber modulo 20 (23 gives 3,
    /// 20 gives 0), and returns false when that report already exists.
    /// </summary>
    public bool SyncSingleGen5HistoryData()
    {
      int recentRun = 0;
      ushort gen5MaxCount = 20;
      ushort lastRunCount = _Device.ReadValue<ushort>("LastMVRunIndexNumber");
      int runCount = 0;

      if (_Sync == null)
        _Sync = new MVHistoryDataLog(_Device,ref _dbContext);
      int indexVal = ((int)gen5MaxCount + (int)lastRunCount) % (int)gen5MaxCount;
      lastRunCount--;
      if (lastRunCount == ushort.MaxValue)
        lastRunCount = 19;
      _Sync.SetDataLogIndex(indexVal);
      if (_Device.IsFeatureEnabled("IsHart"))
      {
        _Sync.SetDataLogIndexModbus(indexVal);
        Thread.Sleep(2000);
      }
      Thread.Sleep(2000);
      _Sync.SyncGen5Data();

      if (runCount == 0)
      {
        _ = _Sync.RunNumber;
        recentRun = _Sync.RunNumber;
        int onlineMaxRunNumber = _Sync.OnlineMaxRunNumber;
        if (onlineMaxRunNumber < recentRun && onlineMaxRunNumber > 0)
          recentRun -= onlineMaxRunNumber;
        if (recentRun > 20)
          recentRun = 20;
      }
      if (_Sync.IsReportExists)
        return false;
      return true;
    }

    private void SyncGen5HistoryData()
    {
      // logIndex walks backward from the most recent slot, and lastRunCount keeps the starting
      // slot so the index can be restored.
      ushort logIndex = _Device.ReadValue<ushort>("LastMVRunIndexNumber");
      ushort lastRunCount = logIndex;
      var indexValue = 0;
      ushort gen5MaxCount = 20;
      int runCount = 0;
      // Waits out any launcher pass first; a false result means that pass has already saved the
      // reports.
      bool canSync = BackGroundCallSync();
      if (_Device.IsFeatureEnabled("IsHart"))
      {
        Thread.Sleep(4000);
      }
      Thread.Sleep(2000);
      if (!canSync)
      {
        if (grph != null)
          grph.ShowStatus(true, 0, 0);
        if (View != null)
          View.ShowStatus(true, 0, 0);
      }
      else
      {
        int feedCount = 0;
        while (feedCount <= 19)
        {
          if (IsStopSync)
            break;

          // Modulo 20 keeps the slot in range after a wrap or a step back. Starting from logIndex
          // 2, slots 2, 1, 0, 19, 18 and so on are read; after a repeat at slot 0, logIndex goes
          // from 19 to 20, which still maps to slot 0.
          int indexVal = ((int)gen5MaxCount + (int)logIndex) % (int)gen5MaxCount;
          logIndex--;
          if (logIndex == ushort.MaxValue)
            logIndex = (ushort)19;
          _Sync.SetDataLogIndex(indexVal);
          if (_Device.IsFeatureEnabled("IsHart"))
          {
            _Sync.SetDataLogIndexModbus(indexVal);
            Thread.Sleep(2000);
          }
          Thread.Sleep(2000);
          MVReport mvReport = _Sync.SyncGen5Data();          
          // The first read sets the repeat check and the progress total, which is the run number
          // minus the online maximum when that maximum is positive and smaller, capped at 20.
          // Example: run 27 with online maximum 20 gives a total of 7.
          if (feedCount == 0)
          {
            runCount = _Sync.RunNumber;
            indexValue = _Sync.RunNumber;
            int onlineMaxRunNumber = _Sync.OnlineMaxRunNumber;
            if (onlineMaxRunNumber < indexValue && onlineMaxRunNumber > 0)
              indexValue -= onlineMaxRunNumber;
            if (indexValue > 20)
              indexValue = 20;
          }
          // The scan stops at the first report that already exists, or at run number 0.
          if (_Sync.IsReportExists)
            break;
          int runNumber = Convert.ToInt32(mvReport.RunNumber);
          if (runNumber == 0)
            break;
          else if (runCount == runNumber && feedCount != 0)
          {
            // The slot index is stepped back and feedCount is left as it is, so the same slot is
            // read again and the pass does not count.
            ++logIndex;
          }
          else
          {
            runCount = runNumber;
            if (mvReport.CPHartUniqueID != null && mvReport.SensorSerialNumber != null)
            {
              lstReport.Add(mvReport);              
              // Progress is shown only while feedCount is below the total; feedCount counts every
              // new run, including ones not kept for a missing id.
              if (feedCount < indexValue)
              {
                if (grph != null)
                  grph.ShowStatus(false, feedCount, indexValue);
                if (View != null)
                  View.ShowStatus(false, feedCount, indexValue);
              }
            }
            feedCount++;
          }         
        }
        if (lstReport.Count > 0)
        {
          var finalAssyNumber = "0";
          try
          {
            var finalAsmNum = _Device.ReadValue<string>("FinalAssemblyNumber");
            if (!string.IsNullOrEmpty(finalAsmNum))
              finalAssyNumber = finalAsmNum;
          }
          catch (Exception exp)
          {
            log.Error("Exception Captured", exp);
          }
          // Saved oldest run first, each with its own device info row and Save call; the final
          // assembly number stays "0" if the read fails or comes back empty.
          foreach (MVReport Run in lstReport.OrderBy((Run) =>
          {
            return Convert.ToInt32(Run.RunNumber);
          }).ToList())
          {
            _dbContext.AddReport(Run);
            MVDeviceInfo mvDeviceInfo = new MVDeviceInfo();
            mvDeviceInfo.TransmitterModel = _Device.DeviceName;
            mvDeviceInfo.Tag = _Device.Identity.DeviceTag;
            mvDeviceInfo.TransmitterSerialNumber = finalAssyNumber;
            mvDeviceInfo.SensorModel = _SensorModel;
            mvDeviceInfo.ReportID = Run.ID;
            mvDeviceInfo.MVReport = Run;            
            _dbContext.AddDeviceInfo(mvDeviceInfo);
            _dbContext.Save();
          }
        }
        // Restores the log index to the slot the scan started from, and the Modbus index as well
        // on HART devices.
        _Sync.SetDataLogIndex(lastRunCount);
        if (_Device.IsFeatureEnabled("IsHart"))
        {
          _Sync.SetDataLogIndexModbus(lastRunCount);
        }
        if (grph != null)
          grph.ShowStatus(true, 0, 0);
        if (View != null)
          View.ShowStatus(true, 0, 0);
      }
    }

    private void SyncHistoryData()
    {
      int recentRun = 0;
      int indexValue = 0;
      bool canSync = BackGroundCallSync();
      if (_Device.IsFeatureEnabled("IsHart"))
      {
        Thread.Sleep(4000);
      }
      Thread.Sleep(2000);
      if (!canSync)
      {
        if (grph != null)
          grph.ShowStatus(true, 0, 0);
        if (View != null)
          View.ShowStatus(true, 0, 0);
      }
      else
      {
        // Legacy logs are read from slot 0 upward, at most 20 slots.
        for (int index = 0; index <= 19; ++index)
        {
          if (IsStopSync)
            break;
          {
            _Sync.SetDataLogIndex(index);
            if (_Device.IsFeatureEnabled("IsHart"))
            {
              Thread.Sleep(1000);
            }
            Thread.Sleep(2000);
            MVReport mvReport = _Sync.SyncData();
            if (index == 0)
            {
              indexValue = _Sync.RunNumber;
              recentRun = _Sync.RunNumber;
              int onlineMaxRunNumber = _Sync.OnlineMaxRunNumber;
              if (onlineMaxRunNumber < recentRun && onlineMaxRunNumber > 0)
                recentRun -= onlineMaxRunNumber;
              if (recentRun > 20)
                recentRun = 20;
            }
            if (_Sync.IsReportExists)
              break;
            int runNumber = Convert.ToInt32(mvReport.RunNumber);
            if (runNumber == 0)
              break;
            // On a repeated run number, index is decremented so that the loop's ++index reads the
            // same slot again.
            if (indexValue == runNumber && index != 0)
            {
              --index;
            }
            else
            {
              indexValue = runNumber;
              if (mvReport.CPHartUniqueID != null && mvReport.SensorSerialNumber != null)
              {
                lstReport.Add(mvReport);
                // recentRun, the run number reduced by the online maximum and capped at 20, serves
                // as the progress total.
                if (index < recentRun)
                {
                  if (grph != null)
                    grph.ShowStatus(false, index, recentRun);
                  if (View != null)
                    View.ShowStatus(false, index, recentRun);
                }
              }
            }
          }
        }
        if (lstReport.Count > 0)
        {
          var finalAssyNumber = "0";
          try
          {
            var finalAsmNum = _Device.ReadValue<string>("FinalAssemblyNumber");
            if (!string.IsNullOrEmpty(finalAsmNum))
              finalAssyNumber = finalAsmNum;
          }
          catch (Exception exp)
          {
            log.Error("Exception Captured", exp);
          }
          foreach (MVReport Run in lstReport.OrderBy((Run) =>
          {
            return Convert.ToInt32(Run.RunNumber);
          }).ToList())
          {
            _dbContext.AddReport(Run);
            MVDeviceInfo mvDeviceInfo = new MVDeviceInfo();
            mvDeviceInfo.TransmitterModel = _Device.DeviceName;
            mvDeviceInfo.Tag = _Device.Identity.DeviceTag;
            mvDeviceInfo.TransmitterSerialNumber = finalAssyNumber;
            mvDeviceInfo.SensorModel = _SensorModel;
            mvDeviceInfo.ReportID = Run.ID;
            mvDeviceInfo.MVReport = Run;            
            _dbContext.AddDeviceInfo(mvDeviceInfo);
            _dbContext.Save();
          }
        }
        // Leaves the log at slot 0 and marks the status complete.
        _Sync.SetDataLogIndex(0);
        if (grph != null)
          grph.ShowStatus(true, 0, 0);
        if (View == null)
          return;
        View.ShowStatus(true, 0, 0);
      }
    }

      /// <summary>
      /// Waits while a background sync is running and shows its progress
      /// </summary>
      /// <returns>false if a background sync was running</returns>
    private bool BackGroundCallSync()
    {
      // flag turns false once the loop body runs at all. Each pass forwards the launcher's
      // Iteration and MaxCount to the pages while Iteration is below MaxCount.
      var flag = true;
      while (_Device.IsBackgroundSyncCall)
      {
          if (_Device.Iteration < _Device.MaxCount)
          {
              if (grph != null)
                  grph.ShowStatus(false, _Device.Iteration, _Device.MaxCount);
              if (View != null)
              {
                  View.ShowStatus(false, _Device.Iteration, _Device.MaxCount);
                  System.Threading.Thread.Sleep(100);
              }
          }
          flag = false;
      }
      return flag;
    }

    /// <summary>
    /// Shows the sensor serial number, then shows the sensor model only when the MVMasterVars group
    /// lists SensorType_Str16 and hides those controls otherwise; a missing group leaves the
    /// controls as they are.
    /// </summary>
    private void UpdateBasicTransmitterValues()
    {
      _SensorSerialNumber = _Device.ReadValue<string>("SensorSerialNumber");            
      View.SetSensorSerialNumber(_SensorSerialNumber);
      Group group = _Device.GetGroup("MVMasterVars");
      if (group == null)
        return;
      if (group.ItemList.Contains("SensorType_Str16"))
      {
        _SensorModel = _Device.ReadValue<string>("SensorType_Str16");        
        View.SetSensorModel(_SensorModel);
      }
      else
        View.HideSensorModelControls();
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raises PropertyChanged only when a handler is attached.
    /// </summary>
    protected void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged == null)
        return;
      PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
