/*
 * Progress report for transferring one item: name, label, status, remaining and elapsed time as
 * DateTime values, and percent completed, plus optional curve, alert and sensor indices. Every
 * property has a public setter, so handlers can change them.
 */
using System;

namespace ProLink.Core.Client
{
    public class TransferEventArgs : EventArgs
    {
        public String ItemName { get; set; }
        public StatusCode StatusCode { get; set; }
        public DateTime RemainingTime { get; set; }
        public DateTime ElapsedTime { get; set; }
        public Int32 PrecentCompleted { get; set; }
        public String ItemLabel { get; set; }
        public String CurveIndex { get; set; }
        public String AlertIndex { get; set; }
        public String SensorIndex { get; set; }

        /// <summary>
        /// This constructor leaves CurveIndex, AlertIndex and SensorIndex null.
        /// </summary>
        public TransferEventArgs(String itemName, String label, StatusCode statusCode, DateTime remainingTme,
                                 DateTime elapsedTime, Int32 precentCompleted)
        {
            ItemName = itemName;
            StatusCode = statusCode;
            RemainingTime = remainingTme;
            ElapsedTime = elapsedTime;
            PrecentCompleted = precentCompleted;
            ItemLabel = label;
        }

        /// <summary>
        /// Copies every field from the given TransferItems, indices included.
        /// </summary>
        public TransferEventArgs(TransferItems transferedItems)
        {
            ItemName = transferedItems.itemName;
            StatusCode = transferedItems.statCode;
            RemainingTime = transferedItems.remainingTime;
            ElapsedTime = transferedItems.elapsedTime;
            PrecentCompleted = transferedItems.percentCompleted;
            ItemLabel = transferedItems.itemlabel;
            CurveIndex = transferedItems.curveindex;
            AlertIndex = transferedItems.alertIndex;
            SensorIndex = transferedItems.sensorIndex;
        }
    }
}
