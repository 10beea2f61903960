/*
 * Holds per-item fields (name, label, status code, two times, a completion percentage and three
 * string indices) with no logic of its own.
 */
using System;

namespace ProLink.Core.Client {
    public class TransferItems {
        public string itemName { get; set; }
        public string itemlabel { get; set; }
        public StatusCode statCode { get; set; }
        public DateTime remainingTime { get; set; }
        public DateTime elapsedTime { get; set; }
        public int percentCompleted { get; set; }
        public string curveindex { get; set; }
        public string alertIndex { get; set; }

        public string sensorIndex { get; set; }
    }
}
