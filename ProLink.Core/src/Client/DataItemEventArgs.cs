/*
 * Event data that hands one DataItem, set at construction, to event handlers.
 */
using System;

namespace ProLink.Core.Client {

    public class DataItemEventArgs : EventArgs {

        public DataItemEventArgs(DataItem dataItem) {
            Item = dataItem;
        }

        public DataItem Item { get; protected set; }
    }

}
