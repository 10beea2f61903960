using System.Collections.Generic;
using ProLink.Core;
using ProLink.Core.Configuration;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Represents a request/response pair.
    /// </summary>
    public class ModbusItem
    {
        /// <summary>
        /// Initializes a new instance of the ModbusItem class.
        /// </summary>
        public ModbusItem()
        {
        }

        /// <summary>
        /// Initializes a new instance of the ModbusItem class.
        /// </summary>
        /// <param name="tag">The data item tag.</param>
        public ModbusItem(ModbusDataItemDefinition tag) 
        {
            // Tag may be null; ToString and the collection lookups treat that case differently.
            Tag = tag;
        }

        /// <summary>
        /// Gets or sets the data item tag.
        /// </summary>
        public ModbusDataItemDefinition Tag { get; set; }
        /// <summary>
        /// Gets or sets the request ModbusFrame.
        /// </summary>
        public ModbusFrame RequestFrame { get; set; }

        /// <summary>
        /// Gets or sets the response ModbusFrame.
        /// </summary>
        public ModbusFrame ResponseFrame { get; set; }

        /// <summary>
        /// Returns the tag name so items show by name in logs and lists.
        /// </summary>
        public override string ToString()
        {
            // A missing tag gives an empty name rather than throwing.
            if(Tag != null)
                return Tag.Name;
            else
                return "";
        }
    }

    /// <summary>
    /// A ModbusItem that contains Value property
    /// </summary>
    public class ModbusItemValue : ModbusItem
    {
        /// <summary>
        /// Initializes a new instance of the ModbusItemValue class.
        /// </summary>
        public ModbusItemValue()
            : base()
        {
        }
        /// <summary>
        /// Initializes a new instance of the ModbusItemValue class.
        /// </summary>
        /// <param name="tag">The data item tag</param>
        public ModbusItemValue(ModbusDataItemDefinition tag)
            : base(tag)
        {
        }
        /// <summary>
        /// Initializes a new instance of the ModbusItemValue class.
        /// </summary>
        /// <param name="tag">The data item tag</param>
        /// <param name="value">The item value</param>
        public ModbusItemValue(ModbusDataItemDefinition tag, object value)
            : base(tag)
        {
            // Value is stored as given, with no type check against the tag.
            Value = value;
        }

        /// <summary>
        /// Gets or sets the items value.
        /// </summary>
        public object Value
        {
            get;
            set;
        }
    }

    /// <summary>
    /// A ModbusItem that contains StatusCode property
    /// </summary>
    public class ModbusItemResult : ModbusItem
    {
        /// <summary>
        /// Initializes a new instance of the ModbusItemResult class.
        /// </summary>
        public ModbusItemResult()
            : base()
        {
        }
        /// <summary>
        /// Initializes a new instance of the ModbusItemResult class.
        /// </summary>
        /// <param name="tag">The data item tag</param>
        public ModbusItemResult(ModbusDataItemDefinition tag)
            : base(tag)
        {
        }
        /// <summary>
        /// Initializes a new instance of the ModbusItemResult class.
        /// </summary>
        /// <param name="tag">The data item tag</param>
        /// <param name="statusCode">The status code</param>
        public ModbusItemResult(ModbusDataItemDefinition tag, uint statusCode)
            : base(tag)
        {
            // StatusCode is a plain unsigned value; this class gives no meaning to particular
            // codes.
            StatusCode = statusCode;
        }

        /// <summary>
        /// Gets or sets the items status code.
        /// </summary>
        public uint StatusCode
        {
            get;
            set;
        }
    }

    /// <summary>
    /// A ModbusItemValueResult that contains Value and StatusCode property
    /// </summary>
    public class ModbusItemValueResult : ModbusItemValue
    {
        /// <summary>
        /// Initializes a new instance of the ModbusItemValueResult class.
        /// </summary>
        public ModbusItemValueResult()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the ModbusItemValueResult class.
        /// </summary>
        /// <param name="tag">The data item tag</param>
        public ModbusItemValueResult(ModbusDataItemDefinition tag)
            : base(tag)
        {
        }

        /// <summary>
        /// Initializes a new instance of the ModbusItemValueResult class.
        /// </summary>
        /// <param name="tag">The data item tag</param>
        /// <param name="value">The item value</param>
        /// <param name="statusCode">The status code</param>
        public ModbusItemValueResult(ModbusDataItemDefinition tag, object value, uint statusCode)
            : base(tag, value)
        {
            // This class derives from ModbusItemValue, not ModbusItemResult, so it declares its
            // own StatusCode and is not a ModbusItemResult.
            StatusCode = statusCode;
        }

        /// <summary>
        /// Gets or sets the items status code.
        /// </summary>
        public uint StatusCode
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Represents a collection of ModbusItem objects.
    /// </summary>
    public class ModbusItemCollection : List<ModbusItem>
    {
        /// <summary>
        /// Returns the index of the specified item name.
        /// </summary>
        /// <param name="name">The name of the item to find.</param>
        /// <returns>The zero-based index of the item to find.</returns>
        public int IndexOf(string name)
        {
            // Linear search that returns the first match, so with duplicate names later items are
            // never found.
            for (int i = 0; i < this.Count; i++)
            {
                // An item with a null Tag throws here, unlike ToString, which tolerates it.
                if (this[i].Tag.Name == name)
                {
                    return i;
                }
            }

            // Returns -1 when nothing matches, including on an empty list.
            return -1;
        }
    }

    /// <summary>
    /// Represents a collection of ModbusItemValue objects.
    /// </summary>
    public class ModbusItemValueCollection : List<ModbusItemValue>
    {
        /// <summary>
        /// Returns the index of the specified item name.
        /// </summary>
        /// <param name="name">The name of the item to find.</param>
        /// <returns>The zero-based index of the item to find.</returns>
        public int IndexOf(string name)
        {
            // Same first-match linear search as in ModbusItemCollection; a null Tag throws.
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].Tag.Name == name)
                {
                    return i;
                }
            }

            return -1;
        }
    }

    /// <summary>
    /// Represents a collection of ModbusItemResult objects.
    /// </summary>
    public class ModbusItemResultCollection : List<ModbusItemResult>
    {
        /// <summary>
        /// Returns the index of the specified item name.
        /// </summary>
        /// <param name="name">The name of the item to find.</param>
        /// <returns>The zero-based index of the item to find.</returns>
        public int IndexOf(string name)
        {
            // Same first-match linear search; returns -1 when nothing is found.
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].Tag.Name == name)
                {
                    return i;
                }
            }

            return -1;
        }
    }

    /// <summary>
    /// Represents a collection of ModbusItemValueResult objects.
    /// </summary>
    public class ModbusItemValueResultCollection : List<ModbusItemValueResult>
    {
        /// <summary>
        /// Returns the index of the specified item name.
        /// </summary>
        /// <param name="name">The name of the item to find.</param>
        /// <returns>The zero-based index of the item to find.</returns>
        public int IndexOf(string name)
        {
            // Same first-match linear search; a null Tag throws.
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].Tag.Name == name)
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
