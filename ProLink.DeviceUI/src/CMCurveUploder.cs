/*
 * Writes a concentration curve to the device on a background thread and reports the outcome
 * through the Finished event. The curve is read from this object's public fields. The caller fills
 * individualItems and the curve arrays, subscribes to Finished, then calls Execute. Run writes the
 * individual items first, then for each of six temperature rows it writes a row index followed by
 * that row's values, pausing after every write. The first bad status or any exception raises
 * Finished(false), and a full pass raises Finished(true). A bad status returns at once, while the
 * other outcomes go on to refresh the configuration index list and the widget.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Util;
using System;
using System.Collections.Generic;
using System.Threading;

namespace ProLink.DeviceUI
{
    internal class CMCurveUploder
    {
        /// <summary>
        /// Raised from the upload thread, not the caller's thread, so handlers that touch the UI
        /// must marshal that work themselves.
        /// </summary>
        public event LoadPIICurveFinishDelegate Finished;
        
        /// <summary>
        /// Five concentration values, written through CurveN5x5ConcYValue only while the first
        /// temperature row is selected.
        /// </summary>
        public Object[] Curven5x5ConcentrationY = new Object[5];
        /// <summary>
        /// Six entries, one per concentration index 0 to 5, written through CurveN5x1DensityAtConcY
        /// during the first temperature row.
        /// </summary>
        public Object[] Curven5x1DensityAtConcentrationY = new Object[6];
        /// <summary>
        /// Six entries written through CurveN5x1ConcYValue, each just before the 5x1 density at the
        /// same concentration index.
        /// </summary>
        public Object[] Curven5x1ConcentrationY = new Object[6];
        /// <summary>
        /// One temperature per row; entry indY is written right after that row's
        /// CurveNTemperatureIndex write.
        /// </summary>
        public Object[] CurveN5x5TemperatureXValue = new Object[6];
        /// <summary>
        /// Written in collection order before any table value; each entry's Name is used directly
        /// as the device item name.
        /// </summary>
        public ItemValueCollection individualItems = new ItemValueCollection();
        /// <summary>
        /// Maps an address read from a curve file to the device item it updates; looking up an
        /// address not listed here makes the Dictionary indexer throw KeyNotFoundException in the
        /// caller.
        /// </summary>
        public Dictionary<int, string> _IndividualItemsMap = new Dictionary<int, string>();
        /// <summary>
        /// Six temperature rows by five concentration columns; cell [indY, indX] is written after
        /// both of its indices have been selected.
        /// </summary>
        public Object[,] CurveN5x5DensityAtTempXConcY = new Object[6, 5];

        private readonly ClientNDDADevice _Device;
        private readonly ProLinkProgressBar _ProgressBar;
        private readonly IDeviceWidget _DeviceWidget;
        /// <summary>
        /// Pause in milliseconds after each write; zero lets Run choose it from the device software
        /// revision, and any other value set before Execute is kept.
        /// </summary>
        public int delayInterval = 0;

        public CMCurveUploder(ClientNDDADevice device, ProLinkProgressBar progressBar, IDeviceWidget deviceWidget)
        {
            _Device = device;
            _ProgressBar = progressBar;
            _DeviceWidget = deviceWidget;

            _IndividualItemsMap[557] = "CurveNName_Str12";
            _IndividualItemsMap[547] = "CurveNSGWaterRefTemp";
            _IndividualItemsMap[545] = "CurveNRefTemp";
            _IndividualItemsMap[549] = "CurveNSGWaterRefDensity";
            _IndividualItemsMap[555] = "CurveNExtrapolationAlarmLimit";
            _IndividualItemsMap[551] = "CurveNSlopeTrim";
            _IndividualItemsMap[553] = "CurveNOffsetTrim";
            _IndividualItemsMap[570] = "CurveNConcUnitsCode";
            _IndividualItemsMap[573] = "CurveNConcUnits_Str8";
            _IndividualItemsMap[564] = "MaxCurveFitOrder";
        }

        public void Execute()
        {
            // A background thread lets the caller return at once and does not keep the process
            // alive on exit.
            new Thread(new ThreadStart(Run)) { IsBackground = true }.Start();
        }

        internal void Run()
        {
            float progressBarValue = 0;
            // Total progress steps. With ten individual items, the loops make 10 + 6 temperatures
            // + 30 densities + 17 first-row values = 63 steps, and the final step after the loops
            // gives 64 of 64, or 100 percent.
            float maxvalue = 64;
            if(delayInterval == 0)
            {
                // Revisions below 34 get 650 ms between writes and later revisions get 100 ms.
                delayInterval = _DeviceWidget.Device.Identity.SoftwareRevision < 34 ? 650 : 100;
            }
            bool isOkay = false;
            try
            {
                foreach (var itemValue in individualItems)
                {                   
                    // The first write whose status is not good ends the upload with a failure
                    // event; values already written are not rolled back.
                    if (!StatusCode.IsGood(_Device.Write(itemValue.Name, itemValue.Value)))
                    {
                        OnUploadFinished(false);
                        return;
                    }
                    // Percent is steps done over maxvalue, e.g. the fifth step gives 5 / 64 * 100
                    // = 7.8125, which Convert.ToInt32 rounds to 8.
                    _ProgressBar.UpdateProgressBarValue(Convert.ToInt32((++progressBarValue / maxvalue) * 100));
                    Thread.Sleep(delayInterval);
                }
                for (int indY = 0; indY < 6; indY++)
                {                   
                    // Selects the temperature row; the temperature and density writes in this
                    // iteration go out while row indY is selected.
                    if (!StatusCode.IsGood(_Device.Write("CurveNTemperatureIndex", indY)))
                    {
                        OnUploadFinished(false);
                        return;
                    }
                    Thread.Sleep(delayInterval);
                    if (!StatusCode.IsGood(_Device.Write("CurveN5x5TemperatureXValue", CurveN5x5TemperatureXValue[indY])))
                    {
                        OnUploadFinished(false);
                        return;
                    }
                    _ProgressBar.UpdateProgressBarValue(Convert.ToInt32((++progressBarValue / maxvalue) * 100));
                    Thread.Sleep(delayInterval);
                    
                    // Six concentration indices. Index 5 only carries the 5x1 values, because the
                    // 5x5 arrays have five columns.
                    for (int indX = 0; indX < 6; indX++)
                    {                       
                        if (!StatusCode.IsGood(_Device.Write("CurveNConcentrationIndex", indX)))
                        {
                            OnUploadFinished(false);
                            return;
                        }
                        Thread.Sleep(delayInterval);
                        if (indX < 5)
                        {
                            if (!StatusCode.IsGood(_Device.Write("CurveN5x5DensityAtTempXConcY", CurveN5x5DensityAtTempXConcY[indY, indX])))
                            {
                                OnUploadFinished(false);
                                return;
                            }
                            _ProgressBar.UpdateProgressBarValue(Convert.ToInt32((++progressBarValue / maxvalue) * 100));
                            Thread.Sleep(delayInterval);
                        }
                        // Concentration-only values do not vary by temperature row, so they are
                        // written once, during the first row, while each concentration index is
                        // selected.
                        if (indY == 0)
                        {
                            if (indX < 5)
                            {
                                if (!StatusCode.IsGood(_Device.Write("CurveN5x5ConcYValue", Curven5x5ConcentrationY[indX])))
                                {
                                    OnUploadFinished(false);
                                    return;
                                }
                                _ProgressBar.UpdateProgressBarValue(Convert.ToInt32((++progressBarValue / maxvalue) * 100));
                                Thread.Sleep(delayInterval);
                            }
                            if (!StatusCode.IsGood(_Device.Write("CurveN5x1ConcYValue", Curven5x1ConcentrationY[indX])))
                            {
                                OnUploadFinished(false);
                                return;
                            }
                            _ProgressBar.UpdateProgressBarValue(Convert.ToInt32((++progressBarValue / maxvalue) * 100));
                            Thread.Sleep(delayInterval);
                            if (!StatusCode.IsGood(_Device.Write("CurveN5x1DensityAtConcY", Curven5x1DensityAtConcentrationY[indX])))
                            {
                                OnUploadFinished(false);
                                return;
                            }
                            _ProgressBar.UpdateProgressBarValue(Convert.ToInt32((++progressBarValue / maxvalue) * 100));
                            Thread.Sleep(delayInterval);
                        }
                    }
                }
                isOkay = true;
            }
            catch (Exception)
            {
                // An exception reports failure but, unlike a bad status, falls through to the
                // final progress step and the refresh below.
                OnUploadFinished(false);
            }

            _ProgressBar.UpdateProgressBarValue(Convert.ToInt32((++progressBarValue / maxvalue) * 100));
            if (isOkay)
                OnUploadFinished(true);

            // Clears and reloads the CurveConfigurationIndex choices when that widget item is an
            // EnumDataItem; any other item type is skipped.
            var asItem = _DeviceWidget.GetItem("CurveConfigurationIndex") as EnumDataItem;
            if (asItem != null)
            {
                asItem.RemoveAllEnumItems();
                asItem.RefreshEnumItems();
            }
            _DeviceWidget.RefreshAsync();
        }

        /// <summary>
        /// Raises Finished with the outcome; with no subscribers nothing happens.
        /// </summary>
        public void OnUploadFinished(bool isLoaded)
        {
            if (Finished != null)
            {
                Finished(new LoadPIITransferEventArgs(isLoaded));
            }
        }
    }
}
