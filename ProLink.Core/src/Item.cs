using System;

namespace ProLink.Core
{
    /// <summary>
    /// An item to read or subscribe, named by its identifier.
    /// </summary>
    public class Item : ItemIdentifier
    {
        public Item() { }

        public Item(string itemName)
            : base(itemName) { }

        public Item(ItemIdentifier item)
            : base(item) { }

        public Item(Item item)
            : base(item) { }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// An item with the value read from or to be written to a device.
    /// </summary>
    public class ItemValue : ItemIdentifier
    {
        public ItemValue() { }

        public ItemValue(string itemName)
            : base(itemName) { }

        public ItemValue(string itemName, object value)
            : base(itemName)
        {
            Value = value;
        }

        public ItemValue(ItemIdentifier item)
            : base(item) { }

        public ItemValue(ItemValue item)
            : base(item)
        {
            if (item != null)
            {
                Value = item.Value;
                Timestamp = item.Timestamp;
                TimestampSpecified = item.TimestampSpecified;
                QualitySpecified = item.QualitySpecified;
                Unit = item.Unit;
                Label = item.Label;
                Modbus = item.Modbus;
                SensorIndex = item.SensorIndex;
                CurveIndex = item.CurveIndex;
                AlertIndex = item.AlertIndex;
            }
        }

        /// <summary>
        /// The item's identifier (the item itself), as callers name it: itemValue.ID.Name.
        /// </summary>
        public ItemIdentifier ID
        {
            get { return this; }
        }

        public object Value { get; set; }

        public DateTime Timestamp { get; set; }

        public bool TimestampSpecified { get; set; }

        public bool QualitySpecified { get; set; }

        /// <summary>
        /// The unit text shown with the value.
        /// </summary>
        public string Unit { get; set; }

        public string Label { get; set; }

        /// <summary>
        /// The item's Modbus address, kept with values saved to a configuration file.
        /// </summary>
        public string Modbus { get; set; }

        /// <summary>
        /// Indexes of indexed items (sensor, concentration curve, alert) saved with their values.
        /// </summary>
        public string SensorIndex { get; set; }

        public string CurveIndex { get; set; }

        public string AlertIndex { get; set; }

        public override string ToString()
        {
            return Name + " = " + (Value == null ? "Null" : Value.ToString());
        }
    }
}
