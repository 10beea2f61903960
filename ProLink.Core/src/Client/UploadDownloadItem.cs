/*
 * Describes one device item to upload or download: its name, value, optional Modbus text, curve,
 * alert and sensor indices, and indexing details. IsHartOnly is static, so one value is shared by
 * every item. UploadDownloadResultItem adds a status code, and the two collection classes are
 * plain lists with no extra behavior.
 */
using System;
using System.Collections.Generic;

namespace ProLink.Core.Client
{
    public class UploadDownloadItem
    {
        private string _itemName;
        private String modbus;
        private String curveIndex;
        private String alertIndex;
        private String sensorIndex;
        private Object _value;
        /// <summary>
        /// Set by the caller; nothing here keeps it consistent with IndexType or IndexItemList.
        /// </summary>
        private Boolean _isIndexed;
        private IndexType _indexType;
        private IndexItemCollection _indexItemList;
        private String _indexItemName;
        public string ItemName
        {
            get { return _itemName; }
            set { _itemName = value; }
        }
        /// <summary>
        /// Set only by the four-argument constructor or this setter.
        /// </summary>
        public String Modbus
        {
            get { return modbus; }
            set { modbus = value; }
        }

        public String CurveIndex
        {
            get { return curveIndex; }
            set { curveIndex = value; }
        }
        public String AlertIndex
        {
            get { return alertIndex; }
            set { alertIndex = value; }
        }
        public String SensorIndex
        {
            get { return sensorIndex; }
            set { sensorIndex = value; }
        }
        public Object Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public Boolean IsIndexed
        {
            get { return _isIndexed; }
            set { _isIndexed = value; }
        }

        /// <summary>
        /// Indicates if this item is for hart only devices
        /// </summary>
        public static bool IsHartOnly { get; set; }

        public IndexType IndexType
        {
            get { return _indexType; }
            set { _indexType = value; }
        }


        /// <summary>
        /// List of Index and IndexNames when dealing with NamedMultiple
        /// </summary>
        public IndexItemCollection IndexItemList
        {
            get { return _indexItemList; }
            set { _indexItemList = value; }
        }
        public string IndexItemName
        {
            get { return _indexItemName; }
            set { _indexItemName = value; }
        }

        /// <summary>
        /// The first three constructors start with an empty IndexItemList, so callers can add
        /// entries directly.
        /// </summary>
        public UploadDownloadItem()
        {
            _indexItemList = new IndexItemCollection();
        }

        public UploadDownloadItem(String itemName)
        {
            _itemName = itemName;
            _indexItemList = new IndexItemCollection();
        }

        public UploadDownloadItem(String itemName, Object value)
        {
            _itemName = itemName;
            _value = value;
            _indexItemList = new IndexItemCollection();
        }

        /// <summary>
        /// Unlike the other constructors, this one leaves IndexItemList null, so code that adds
        /// index entries must create the list first.
        /// </summary>
        public UploadDownloadItem(String itemName, Object value, String Modbus)
        {
            _itemName = itemName;
            _value = value;
            modbus = Modbus;
        }


    }
    public class UploadDownloadResultItem : UploadDownloadItem
    {
        public StatusCode Statuscode { get; set; }
        public UploadDownloadResultItem()
        {
            Statuscode = StatusCode.Good;
        }

        public UploadDownloadResultItem(string itemName)
            : base(itemName)
        {
            Statuscode = StatusCode.Good;
        }

        public UploadDownloadResultItem(string itemName, object value)
            : base(itemName, value)
        {
            Statuscode = StatusCode.Good;
        }

        /// <summary>
        /// The only constructor that takes a status; all the others start at StatusCode.Good.
        /// </summary>
        public UploadDownloadResultItem(string itemName, object value, StatusCode statusCode)
            : base(itemName, value)
        {
            Statuscode = statusCode;
        }
        /// <summary>
        /// Sets the three index strings through the inherited setters after the base stores name
        /// and value; Modbus stays null.
        /// </summary>
        public UploadDownloadResultItem(string itemName, object value, String CurveIndex, String AlertIndex, String SensorIndex)
            : base(itemName, value)
        {
            Statuscode = StatusCode.Good;
            this.CurveIndex = CurveIndex;
            this.AlertIndex = AlertIndex;
            this.SensorIndex = SensorIndex;
        }

    }

    /// <summary>
    /// Plain lists that accept duplicates and nulls.
    /// </summary>
    public class UploadDownloadItemCollection : List<UploadDownloadItem>
    { }

    public class UploadDownloadResultItemCollection : List<UploadDownloadResultItem>
    { }
}
