/*
 * Provides OPC-style item bookkeeping: name/path identifiers, per-item results that carry a status
 * code and diagnostics, collections keyed by item name, and a StatusCode class wrapping a 32-bit
 * code. Each collection's GetKeyForItem returns the item's Name, so lookups by string and
 * duplicate checks both go through that name. Results get their status through StatusCode's
 * implicit conversion from UInt32, which is why constructors can assign a plain uint or 0 to a
 * StatusCode property. StatusCode classifies a code by its bits: it is good only at exactly 0, an
 * error when the top bit is set, and uncertain when bit 30 is set.
 */
using System;
using System.Collections.ObjectModel;
using System.Text;

namespace ProLink.Core
{
    #region ItemCollection Class
    /// <summary>
    /// Defines aKeyedCollection of Items
    /// </summary>
    public class ItemCollection : KeyedCollection<string, Item>, IDisposable
    {
        #region Protected Methods
        /// <summary>
        /// Overriden implementation that returns the name of the item.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected override string GetKeyForItem(Item item)
        {
            // KeyedCollection indexes by this value, so adding a second item with the same Name
            // throws ArgumentException, and adding a null item throws NullReferenceException here.
            return item.Name;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns a string representation of the collection.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Uses the IEnumerable overload of String.Join, so each element's own ToString is
            // joined with ", " and an empty collection gives an empty string.
            return String.Join(", ", this);
        }

        /// <summary>
        /// Add the specified array of items to the collection.
        /// </summary>
        /// <param name="items"></param>
        public void AddItems(params string[] items)
        {
            // Each name becomes a new Item; a duplicate name throws partway through, and the items
            // added before it stay in the collection.
            foreach (string item in items)
                Add(new Item(item));
        }

        /// <summary>
        /// Linear scan by position using ordinal string equality; returns the first matching index,
        /// or -1 when no item has that name (including a null name when no item's Name is null).
        /// </summary>
        public int IndexOf(string name)
        {
            for (int i = 0; i < Count; ++i)
            {
                if (this[i].Name == name)
                    return i;
            }

            return -1;
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Only empties the collection; the items themselves are not disposed, and calling Dispose
        /// again just clears an already empty collection.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposable)
        {
            if (disposable)
            {
                // ClearItems also drops the name-to-item lookup, so the collection is reusable
                // afterwards.
                ClearItems();
            }
        }
        #endregion
    }
    #endregion

    #region ItemResultCollection Class
    /// <summary>
    /// Unlike the other collections here, this one has no Dispose, and it accepts null items.
    /// </summary>
    public class ItemResultCollection : KeyedCollection<string, ItemResult>
    {
        #region Protected Methods
        protected override String GetKeyForItem(ItemResult item)
        {
            // Returning null for a null item lets KeyedCollection store it without a key, so it
            // can be reached by index but never by name.
            if (item != null)
                return item.Name;

            return null;
        }
        #endregion

        #region Public Methods
        public override String ToString()
        {
            StringBuilder sb = new StringBuilder();

            // Produces one Name per line, each followed by Environment.NewLine; status codes are
            // not included.
            foreach (ItemResult item in this)
            {
                sb.Append(item.Name);
                sb.AppendLine();
            }

            return sb.ToString();
        }
        #endregion
    }
    #endregion

    #region ItemResult Class
    /// <summary>
    /// The status field starts as null in every constructor that is not given a code, so callers
    /// must set StatusCode before testing it.
    /// </summary>
    public class ItemResult : Item
    {
        StatusCode m_StatusCode;
        string m_DiagnosticInfo = null;

        #region Constructors
        public ItemResult() { }

        public ItemResult(ItemIdentifier item)
            : base(item) { }

        public ItemResult(ItemIdentifier item, UInt32 statusCode)
            : base(item) { StatusCode = statusCode; }

        public ItemResult(Item item)
            : base(item) { }

        /// <summary>
        /// The uint argument is turned into a new StatusCode object by the implicit conversion
        /// operator.
        /// </summary>
        public ItemResult(Item item, UInt32 statusCode)
            : base(item) { StatusCode = statusCode; }

        /// <summary>
        /// Copies the StatusCode reference, so both results share one mutable object and setting
        /// Code through either shows in the other.
        /// </summary>
        public ItemResult(ItemResult item)
            : base(item)
        {
            if (item != null)
            {
                m_StatusCode = item.StatusCode;
                DiagnosticInfo = item.DiagnosticInfo;
            }
        }
        #endregion

        #region Public Properties
        public String DiagnosticInfo
        {
            get { return m_DiagnosticInfo; }
            set { m_DiagnosticInfo = value; }
        }

        public StatusCode StatusCode
        {
            get { return m_StatusCode; }
            set { m_StatusCode = value; }
        }
        #endregion
    }
    #endregion

    #region ItemIdentifier Class
    /// <summary>
    /// Defines an identifier that uniquely identifies a Item
    /// </summary>
    public class ItemIdentifier : ICloneable
    {
        #region Private Members
        String m_ItemName = null;        
        String m_ItemPath = null;       
        Object m_ClientHandle = null;
        Object m_ServerHandle = null;
        #endregion

        #region Public Properties
        public String Name
        {
            get { return m_ItemName; }
            set { m_ItemName = value; }
        }

        public String ItemPath
        {
            get { return m_ItemPath; }
            set { m_ItemPath = value; }
        }

        public Object ClientHandle
        {
            get { return m_ClientHandle; }
            set { m_ClientHandle = value; }
        }

        public Object ServerHandle
        {
            get { return m_ServerHandle; }
            set { m_ServerHandle = value; }
        }

        /// <summary>
        /// Gets a unique key for the item that can be used in a hashtable.
        /// </summary>
        public string Key
        {
            // Builds the key from Name and ItemPath separated by CR LF, writing a null part as the
            // text null; e.g. Name "Flow" with no path gives "Flow\r\nnull". The handles are not
            // part of the key.
            get
            {
                var key = new StringBuilder(64);

                key.Append(Name == null ? "null" : Name);
                key.Append("\r\n");
                key.Append(ItemPath == null ? "null" : ItemPath);

                return key.ToString();
            }
        }
        #endregion

        #region Constructors
        public ItemIdentifier() { }

        /// <summary>
        /// The path is set to null explicitly, so the Key of such an identifier always ends in
        /// "null".
        /// </summary>
        public ItemIdentifier(String itemName)
        {
            ItemPath = null;
            Name = itemName;
        }

        public ItemIdentifier(String itemPath, String itemName)
        {
            ItemPath = itemPath;
            Name = itemName;
        }

        /// <summary>
        /// A null source leaves every field null; otherwise the handle objects are shared by
        /// reference, not duplicated.
        /// </summary>
        public ItemIdentifier(ItemIdentifier itemID)
        {
            if (itemID != null)
            {
                ItemPath = itemID.ItemPath;
                Name = itemID.Name;
                ClientHandle = itemID.ClientHandle;
                ServerHandle = itemID.ServerHandle;
            }
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Creates a shallow copy of the ItemIdentifier object.
        /// </summary>
        public virtual object Clone()
        {
            // MemberwiseClone copies the runtime type, so cloning a derived result also copies its
            // status and value fields, still sharing any referenced objects.
            return MemberwiseClone();
        }
        #endregion
    }
    #endregion

    #region ItemValueResult Class
    public class ItemValueResult : ItemValue
    {
        /// <summary>
        /// The initializer runs before every constructor body and converts 0 into a new good
        /// StatusCode, so unlike ItemResult every instance starts with a non-null status.
        /// </summary>
        private StatusCode m_StatusCode = 0;
        private DiagnosticInfo m_DiagnosticInfo = null;

        #region Constructors
        public ItemValueResult()
        {
            StatusCode = 0;
        }

        public ItemValueResult(ItemIdentifier item)
            : base(item) { }

        public ItemValueResult(String name)
            : base(new ItemIdentifier(name))
        { }

        public ItemValueResult(ItemValue item)
            : base(item) { }

        /// <summary>
        /// Status and diagnostic objects are shared by reference with the source result.
        /// </summary>
        public ItemValueResult(ItemValueResult item)
            : base(item)
        {
            if (item != null)
            {
                StatusCode = item.StatusCode;
                DiagnosticInfo = item.DiagnosticInfo;
            }
        }

        public ItemValueResult(String itemName, UInt32 statusCode)
            : base(itemName) { StatusCode = statusCode; }

        public ItemValueResult(String itemName, UInt32 statusCode, DiagnosticInfo diagnosticInfo)
            : base(itemName)
        {
            StatusCode = statusCode;
            m_DiagnosticInfo = diagnosticInfo;
        }

        public ItemValueResult(ItemIdentifier item, UInt32 statusCode)
            : base(item) { StatusCode = statusCode; }

        public ItemValueResult(ItemIdentifier item, UInt32 statusCode, DiagnosticInfo diagnosticInfo)
            : base(item)
        {
            StatusCode = statusCode;
            m_DiagnosticInfo = diagnosticInfo;
        }
        #endregion

        #region Public Properties
        public StatusCode StatusCode
        {
            get { return m_StatusCode; }
            set { m_StatusCode = value; }
        }

        public DiagnosticInfo DiagnosticInfo
        {
            get { return m_DiagnosticInfo; }
            set { m_DiagnosticInfo = value; }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// True only for a code of exactly 0; an uncertain code such as 0x40000000 is not a
        /// success. A null StatusCode makes this throw NullReferenceException.
        /// </summary>
        public Boolean IsSuccess()
        {
            if (StatusCode.IsGood(StatusCode))
                return true;

            return false;
        }

        public override String ToString()
        {
            // For Name "Flow" and Value 3.5 this gives "Flow = 3.5"; a null Value prints as
            // "Null".
            return Name + " = " + ((Value == null) ? "Null" : Value.ToString());
        }
        #endregion
    }

    public class ItemValueResultCollection : KeyedCollection<String, ItemValueResult>, IDisposable
    {
        #region Protected Methods
        protected override String GetKeyForItem(ItemValueResult item)
        {
            return item.Name;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Contains is checked first so the indexer never throws KeyNotFoundException; e.g. an item
        /// "Flow" whose Value is null gives false, as does a missing name. A null name makes
        /// Contains throw ArgumentNullException.
        /// </summary>
        public bool HasValidValue(string name) 
        {
            return (Contains(name) && this[name] != null && this[name].Value != null);
        }

        public override String ToString()
        {
            StringBuilder sb = new StringBuilder();

            foreach (ItemValueResult item in this)
            {
                sb.Append(item.Name);
                sb.Append(" = ");

                // A null value is written as " Null " with surrounding spaces, unlike
                // ItemValueResult.ToString.
                if (item.Value == null)
                    sb.Append(" Null ");
                else
                    sb.Append(item.Value.ToString());

                sb.AppendLine();
            }

            return sb.ToString();
        }
        #endregion

        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ClearItems();
            }
        }
        #endregion
    }
    #endregion

    #region ItemValueCollection Class
    /// <summary>
    /// Same name keying and Clear-on-Dispose rules as ItemValueResultCollection, for plain values
    /// without status.
    /// </summary>
    public class ItemValueCollection : KeyedCollection<string, ItemValue>, IDisposable
    {
        #region Protected Methods
        protected override string GetKeyForItem(ItemValue item)
        {
            return item.Name;
        }
        #endregion

        #region Public Methods
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            foreach (ItemValue item in this)
            {
                sb.Append(item.Name);
                sb.Append(" = ");

                if (item.Value == null)
                    sb.Append(" Null ");
                else
                    sb.Append(item.Value.ToString());

                sb.AppendLine();
            }

            return sb.ToString();
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ClearItems();
            }
        }

        #endregion
    }
    #endregion

    #region StatusCode Class
    /// <summary>
    /// Mutable reference type; every static factory below returns a fresh instance, so changing
    /// Code on one result never affects another.
    /// </summary>
    public class StatusCode
    {
        private UInt32 code;
        private String message;

        /// <summary>
        /// Gets or sets the code.
        /// </summary>
        /// <value>The code.</value>
        public UInt32 Code
        {
            get { return code; }
            set { code = value; }
        }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>The message.</value>
        public String Message
        {
            get { return message; }
            set { message = value; }
        }

        #region Constructors
        public StatusCode() { }

        public StatusCode(UInt32 code)
        {
            this.code = code;
        }

        /// <summary>
        /// The exception is accepted but not kept; only the code is stored and Message stays null.
        /// </summary>
        public StatusCode(Exception e, UInt32 code)
        {
            this.code = code;
        }

        public StatusCode(UInt32 code, String message)
        {
            this.code = code;
            this.message = message;
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Equals and GetHashCode stay reference-based while == compares codes: two StatusCode(5)
        /// objects are == but not Equals, which matters for Contains, IndexOf and dictionary
        /// lookups.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public static bool operator !=(StatusCode a, StatusCode b)
        {
            return !(a == b);
        }

        /// <summary>
        /// A null StatusCode is unequal to every uint, including 0, matching the uint == overload
        /// which returns false for null.
        /// </summary>
        public static bool operator !=(StatusCode a, uint b)
        {
            return ReferenceEquals(a, null) || a.code != b;
        }

        /// <summary>
        /// Two nulls are equal, null and non-null are not, otherwise only the numeric codes are
        /// compared and Message is ignored.
        /// </summary>
        public static bool operator ==(StatusCode a, StatusCode b)
        {
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return ReferenceEquals(a, b);
            return a.code == b.code;
        }

        public static bool operator ==(StatusCode a, uint b)
        {
            return !ReferenceEquals(a, null) && a.code == b;
        }

        /// <summary>
        /// Compares raw unsigned codes, so every error code (top bit set) is greater than good 0; a
        /// null operand throws NullReferenceException.
        /// </summary>
        public static bool operator <(StatusCode a, StatusCode b)
        {
            return a.code < b.code;
        }

        public static bool operator >(StatusCode a, StatusCode b)
        {
            return a.code > b.code;
        }

        /// <summary>
        /// Maps null to 0, so a null status read through this cast looks like the good code.
        /// </summary>
        public static explicit operator UInt32(StatusCode code)
        {
            return ReferenceEquals(code, null) ? 0u : code.code;
        }

        /// <summary>
        /// Each conversion allocates a new object, which is what lets constructors write StatusCode
        /// = statusCode or = 0.
        /// </summary>
        public static implicit operator StatusCode(UInt32 code)
        {
            return new StatusCode(code);
        }

        /// <summary>
        /// Gets the good.
        /// </summary>
        public static StatusCode Good
        {
            get { return new StatusCode(0); }
        }

        /// <summary>
        /// Gets the bad.
        /// </summary>
        public static StatusCode Bad
        {
            // Only the top bit is set, so IsError is true and IsGood is false for it.
            get { return new StatusCode(0x80000000); }
        }

        // OPC UA codes the offline data source reports.
        public static StatusCode BadNoCommunication { get { return new StatusCode(0x80310000); } }
        public static StatusCode BadNodeIdInvalid { get { return new StatusCode(0x80330000); } }
        public static StatusCode BadOutOfService { get { return new StatusCode(0x808D0000); } }
        public static StatusCode BadDataNotAvailable { get { return new StatusCode(0x809B0000); } }
        #endregion

        #region Named codes
        // Codes the data-access parts report; OPC UA's values where OPC UA has the code.
        public const uint GoodCode = 0;
        /// <summary>
        /// Constants let callers compare with the uint == overload or use the codes in switch
        /// cases, which the allocating properties cannot do.
        /// </summary>
        public const uint BadCode = 0x80000000;
        public const uint BadCommunicationCode = 0x80050000;
        public const uint BadTimeoutCode = 0x800A0000;
        public const uint ChannelTimeoutCode = 0x80850000;
        public const uint BadInsufficientDataCode = 0x80110000;
        public const uint BadResponseWriteFailedCode = 0x80120000;

        public static StatusCode GoodValue { get { return new StatusCode(GoodCode); } }
        public static StatusCode BadCommunicationError { get { return new StatusCode(BadCommunicationCode); } }
        public static StatusCode BadTimeout { get { return new StatusCode(BadTimeoutCode); } }
        public static StatusCode BadResponseWriteFailed { get { return new StatusCode(BadResponseWriteFailedCode); } }
        public static StatusCode BadConfigurationError { get { return new StatusCode(0x80890000); } }
        public static StatusCode BadNodeIdUnknown { get { return new StatusCode(0x80340000); } }
        public static StatusCode Bad_TypeMismatch { get { return new StatusCode(0x80740000); } }

        /// <summary>The code, as a plain value.</summary>
        public UInt32 Value { get { return code; } }
        #endregion

        #region Public Members

        /// <summary>
        /// No status yet (the good code), and a plain failure (the bad code), as the screens name them.
        /// </summary>
        public static StatusCode None { get { return new StatusCode(GoodCode); } }

        /// <summary>
        /// Same code as Bad; both allocate a new instance on each read.
        /// </summary>
        public static StatusCode Failure { get { return new StatusCode(BadCode); } }

        /// <summary>
        /// IsGood and IsError of this status, as callers write them on a write's result.
        /// </summary>
        public bool IsGood()
        {
            // Delegates to the static overload with this instance, so it follows the same
            // exactly-zero rule.
            return IsGood(this);
        }

        public bool IsError()
        {
            return IsError(this);
        }

        public static bool IsGood(StatusCode code)
        {
            // Only exactly 0 is good. E.g. 0x40000000 is not good, not an error and is uncertain;
            // 0x80310000 is an error. A null argument throws here.
            return code.Code == 0;
        }

        public static bool IsGood(UInt32 code)
        {
            return code == 0;
        }

        public static bool IsUncertain(StatusCode code)
        {
            // Goes through the explicit uint cast, so a null code gives false here instead of
            // throwing; for 0x40000000 the masked value equals the mask and the result is true.
            return ((UInt32)code & 0x40000000) == 0x40000000;
        }

        public static bool IsError(StatusCode code)
        {
            // Tests only the top bit, so 0x80000000 and 0x809B0000 are both errors while uncertain
            // codes without that bit are not.
            return (code.Code & 0x80000000) == 0x80000000;
        }

        public override string ToString()
        {
            // Prints the code in decimal, e.g. Bad gives "Status Code = 2147483648"; Message is
            // not included.
            return string.Format("Status Code = {0}", code);
        }
        #endregion
    }
    #endregion
}
