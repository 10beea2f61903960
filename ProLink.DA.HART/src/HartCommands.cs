/*
 * Holds the configuration model of HART commands and the request and response parameter holders
 * that HartCommand works with. A HartCommandDefinition carries ordered request and reply parameter
 * tags, extended variants, and a table from response code to error definition. HartCommand builds
 * its parameter collections from Request and Reply, and Unpack looks up codes in CommandStatus.
 * HartDataItemDefinition adds configuration-mapped string fields such as number and frame type,
 * which the command parses later. The keyed collections index definitions by Name, while
 * HartParameterTagCollection is a plain list searched by name or by group.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    /// <summary>
    /// Its Parameters list starts empty and can be replaced; HartCommand.Pack serialises it in list
    /// order.
    /// </summary>
    public class HartCommandRequest
    {
        private HartParameterCollection _parameters;

        public HartCommandRequest()
        {
            _parameters = new HartParameterCollection();
        }

        /// <summary>
        /// The parameters that describe this request.
        /// </summary>
        public HartParameterCollection Parameters
        {
            get { return _parameters; }
            set { _parameters = value; }
        }
    }

    /// <summary>
    /// Unpack assigns reply bytes to these parameters in list order, so the order must match the
    /// reply layout. An empty list means nothing is decoded, and a null one ends Unpack early.
    /// </summary>
    public class HartCommandResponse
    {
        private HartParameterCollection _parameters;

        public HartCommandResponse()
        {
            _parameters = new HartParameterCollection();
        }

        /// <summary>
        /// The parameters that this response supports
        /// </summary>
        public HartParameterCollection Parameters
        {
            get { return _parameters; }
            set { _parameters = value; }
        }
    }

    /// <summary>
    /// Describes one parameter in a command's request or reply list; HartCommand copies Name,
    /// Length, DataType and, for requests, Value into a HartParameter.
    /// </summary>
    public class HartParameterTag
    {
        private string _name;
        private string _source;
        private string _dataType;
        private int _length;
        private object _value;
        private string _group;
        private int _index;

        public HartParameterTag()
        {
            IsCacheable = false;
        }
  
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Source
        {
            get { return _source; }
            set { _source = value; }
        }
        
        public string DataType
        {
            get { return _dataType; }
            set { _dataType = value; }
        }
        public int Length
        {
            get { return _length; }
            set { _length = value; }
        }

        public object Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public string Group
        {
            get { return _group; }
            set { _group = value; }
        }

        public int Index
        {
            get { return _index; }
            set { _index = value; }
        }

        public bool UseModbusOverHart { get; set; }

        public bool IsCacheable { get; set; }

        public bool IsHART7Index { get; set; }
    }

    /// <summary>
    /// Every configuration-mapped value here except Priority is a string. When a HartCommand is
    /// constructed, Number is parsed with Convert.ToInt32 and FrameType is mapped by
    /// HartConfiguration.
    /// </summary>
    public class HartDataItemDefinition : DataItemDefinition
    {
        /// <summary>
        /// WriteValue has no ConfigXMLField, so it is not loaded from configuration.
        /// </summary>
        private object _writeValue;
        private string _group;
        private string _index;

        private string _useExtention;
        private string _frameType;
        private string _length;
        private string _number;
        private int _priority;

        /// <summary>
        /// The value to write.
        /// </summary>
        public object WriteValue
        {
            get { return _writeValue; }
            set { _writeValue = value; }
        }

        /// <summary>
        /// This is the group that the read or write should be for.
        /// </summary>
        [ConfigXMLField("group")]
        public string Group
        {
            get { return _group; }
            set { _group = value; }
        }

        /// <summary>
        /// This is the index that the read or write should be for.
        /// </summary>
        [ConfigXMLField("index")]
        public string Index
        {
            get { return _index; }
            set { _index = value; }
        }

        [ConfigXMLField("useExtention")]
        public string UseExtention
        {
            get { return _useExtention; }
            set { _useExtention = value; }
        }

        [ConfigXMLField("frameType")]
        public string FrameType
        {
            get { return _frameType; }
            set { _frameType = value; }
        }

        [ConfigXMLField("length")]
        public string Length
        {
            get { return _length; }
            set { _length = value; }
        }

        [ConfigXMLField("number")]
        public string Number
        {
            get { return _number; }
            set { _number = value; }
        }

        [ConfigXMLField("priority")]
        public int Priority
        {
            get { return _priority; }
            set { _priority = value; }
        }
    }

    /// <summary>
    /// Keyed by Name; adding a duplicate name throws ArgumentException.
    /// </summary>
    public class HartDataItemTagCollection : KeyedCollection<string,HartDataItemDefinition>
    {
        protected override string GetKeyForItem(HartDataItemDefinition item)
        {
            Guard.ArgumentNotNull(item, "item");

            return item.Name;
        }
    }

    /// <summary>
    /// This object represents a Hart command that we may read or write to a Hart Device.
    /// </summary>
    public class HartCommandDefinition : HartDataItemDefinition
    {                
        private string _writeindex;

        /// <summary>
        /// Loaded from the attribute WriteIndex, which is capitalized unlike the other field names.
        /// </summary>
        [ConfigXMLField("WriteIndex")]
        public string writeIndex
        {
            get { return _writeindex; }
            set { _writeindex = value; }
        }

        /// <summary>
        /// Request and Reply drive HartCommand's parameter collections and so the bytes packed and
        /// unpacked; the extended lists appear only in the name lists returned below.
        /// </summary>
        private HartParameterTagCollection _request = new HartParameterTagCollection();
        private HartParameterTagCollection _reply = new HartParameterTagCollection();
        private HartParameterTagCollection _extendedRequest = new HartParameterTagCollection();
        private HartParameterTagCollection _extendedReply = new HartParameterTagCollection();
        /// <summary>
        /// Keyed by the response code byte as an int; Unpack looks up only nonzero codes.
        /// </summary>
        private Dictionary<int, HartCommandErrorDefinition> _CommandStatus = new Dictionary<int, HartCommandErrorDefinition>();
               
        public HartParameterTagCollection Request { get { return _request; } set { _request = value; } }
        public HartParameterTagCollection Reply { get { return _reply; } set { _reply = value; } } 
        public HartParameterTagCollection ExtendedRequest { get { return _extendedRequest; } set { _extendedRequest = value; } }
        public HartParameterTagCollection ExtendedReply { get { return _extendedReply; } set { _extendedReply = value; } }        
        public Dictionary<int, HartCommandErrorDefinition> CommandStatus {get { return _CommandStatus; } set { _CommandStatus = value; }}

        /// <summary>
        /// Returns reply names first, then extended reply names, each in list order; a name present
        /// in both lists appears twice.
        /// </summary>
        public StringCollection GetReadParameters()
        {
            StringCollection res = new StringCollection();

            foreach (HartParameterTag i in _reply)
                res.Add(i.Name);

            foreach (HartParameterTag i in _extendedReply)
                res.Add(i.Name);

            return res;
        }

        public StringCollection GetWriteParameters()
        {
            // Request names, then extended request names, in list order; duplicates are kept.
            StringCollection res = new StringCollection();

            foreach (HartParameterTag i in _request)
                res.Add(i.Name);

            foreach (HartParameterTag i in _extendedRequest)
                res.Add(i.Name);

            return res;
        }
    }

    /// <summary>
    /// A special Hart Command tag used for reading data from the flow computer.  
    /// </summary>
    public class SimplyReadCommandTag : HartCommandDefinition
    {
               
    }
  
    /// <summary>
    /// This object represents a collection of Hart data item request. 
    /// </summary>
    public class HartParameterTagCollection : List<HartParameterTag>
    {
        /// <summary>
        /// Finds a Hart item.
        /// </summary>
        /// <param name="itemName"></param>
        /// <returns></returns>
        public HartParameterTag Find(string itemName)
        {
            Guard.StringNotNullOrEmpty(itemName, "ItemName");
                        
            // Resolves to List<T>.Find with a predicate, returning the first tag whose Name
            // matches exactly (case-sensitive), or null.
            return Find(delegate(HartParameterTag compareItem)
            {
                return itemName == compareItem.Name;
            });
        }

        public HartParameterTagCollection FindAll(string itemName)
        {
          // Matches itemName against each tag's Group, not its Name, and returns a new collection
          // in list order that is empty when nothing matches.
          Guard.StringNotNullOrEmpty(itemName, "ItemName");

          HartParameterTagCollection res = new HartParameterTagCollection();
          
          List<HartParameterTag> resultList = FindAll(delegate(HartParameterTag compareItem)
          {
            return itemName == compareItem.Group;
          });

          if (resultList != null)
          {
            foreach (HartParameterTag i in resultList)
              res.Add(i);
          }
          return res;
        }

        /// <summary>
        /// Determines if a tag is present.
        /// </summary>
        /// <param name="itemName"></param>
        /// <returns></returns>
        public bool Contains(string itemName)
        {
            // True when Find by name returns a tag; this overloads
            // List<T>.Contains(HartParameterTag) rather than replacing it.
            Guard.StringNotNullOrEmpty(itemName, "ItemName");

            bool containsItem = false;

            if (Find(itemName) != null)
            {
                containsItem = true;
            }

            return containsItem;
        }
    }

    /// <summary>
    /// This object represents a collection of Hart commands that we may read or write
    /// to a Hart device.
    /// </summary>
    public class HartCommandTagCollection : KeyedCollection<string, HartCommandDefinition>
    {
        /// <summary>
        /// Keyed by Name; adding two definitions with the same name throws ArgumentException.
        /// </summary>
        protected override string GetKeyForItem(HartCommandDefinition item)
        {
            Guard.ArgumentNotNull(item, "HartCommandDefinition");

            return item.Name;
        }

    }
}
