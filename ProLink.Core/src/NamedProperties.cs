#region Using
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ProLink.Core.Util;
using System.Collections;
using NLog;
#endregion

namespace ProLink.Core
{
    /// <summary>
    /// List of named properties, usually values pairs of name and value.
    /// This is used mostly for connection string
    /// </summary>
    [Serializable]
    public class NamedProperties : SerializableDictionary<string, object>, IDisposable
    {
        #region Constructor
		/// <summary>
        /// Constructor with collection
        /// </summary>
        /// <param name="dictionary">collection of named properties</param>
        public NamedProperties(IDictionary<string, object> dictionary)
            : base(dictionary)
		{
		}

        /// <summary>
        /// Constructor
        /// </summary>
        public NamedProperties()
            : base()
        {
        }

        #endregion

        #region static methods

        /// <summary>
        /// Split the connection string into NamedProperties collection. This Method is the reverse 
        /// of the ToString static method.
        /// </summary>
        /// <param name="connectionString">named properties as string [PORT=COMX;BAUDRATE=9600]</param>
        /// <returns>NamedProperties</returns>
        public static NamedProperties Split(string connectionString)
        {
            Guard.StringNotNullOrEmpty(connectionString, "connectionString");
            // Segments without "=" are skipped, and text after a second "=" is dropped. For
            // example "A=1=2" yields A="1". Duplicate names keep the last value. Values stay
            // strings.
            string[] nameValuePair = connectionString.Split(';');
            NamedProperties namedProperties = new NamedProperties();
            foreach (string pair in nameValuePair)
            {
                string[] nameValue = pair.Split('=');
                if (nameValue != null)
                {
                    if (nameValue.Length > 1)
                        namedProperties[nameValue[0]] = (object)nameValue[1];
                }
            }
            return namedProperties;
        }

        /// <summary>
        /// Creates a string that defines the NamedProperties collection
        /// </summary>
        /// <returns>String of named properties, this string can be used as connection string [PORT=COMX;BAUDRATE=9600]</returns>
        
        public override string ToString()
        {
            if (Count == 0)
                return String.Empty;
            return ToString(this);
        }

        /// <summary>
        /// Creates a string from a collection of named properties.
        /// </summary>
        /// <param name="namedProperties">NamedProperties collection</param>
        /// <returns>String of named properties, this string can be used as connection string [PORT=COMX;BAUDRATE=9600]</returns>
        /// <exception cref="ArgumentNullException">Thrown when a null argument has been passed.</exception>
        /// <exception cref="ArgumentException">Thrown when an empty argument has been passed.</exception>
        public static string ToString(NamedProperties namedProperties)
        {
            // Each pair ends with ";", including the last one. For example {PORT=COM1} gives
            // "PORT=COM1;". An empty collection throws.
            Guard.CollectionNotNullOrEmpty(namedProperties, "namedProperties");
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> item in namedProperties )
            {
                sb.Append(item.Key);
                sb.Append("=");
                sb.Append(item.Value);
                sb.Append(";");
            }
            return sb.ToString();
        }
        #endregion

        /// <summary>
        /// Expands text such as "1,3-5" into 1,3,4,5. A range whose start is greater than its end
        /// adds nothing. Non-numeric tokens throw FormatException. A null address throws.
        /// </summary>
        public List<int> ParseToStringList(string address)
        {
            var stringList = new List<int>();
            var token = address.Split(',');
            
            if (token != null)
            {
                foreach (var s in token)
                {
                    var actualToken = s.Trim();
                    if (!(String.IsNullOrEmpty(actualToken)))
                    {
                        var splittedString = actualToken.Split('-');
                        if (splittedString != null)
                        {
                            if (splittedString.Length == 1 )
                            {
                                stringList.Add(Convert.ToInt32(actualToken));
                            }
                            else
                            {
                                var begin = Convert.ToInt32(splittedString[0]);
                                var end = Convert.ToInt32(splittedString[1]);
                                for (int index = begin; index <= end; index++)
                                {
                                    stringList.Add(index);
                                }
                            }
                        }
                    }
                }
            }
            return stringList;
        }

        public static List<int> ToList(string inputString)
        {
            Guard.StringNotNullOrEmpty( inputString, "inputString" );
            var stringList = new List<int>();
            Logger log = LogManager.GetCurrentClassLogger();
            StringBuilder input = new StringBuilder( inputString );
            // Brackets and spaces are removed first, so "[1, 3-5]" is parsed as "1,3-5".
            input.Replace( "[", "" );
            input.Replace( "]", "" );
            input.Replace(" ","");
            inputString = input.ToString();
            var activeSensorIdsList = inputString.Split(',');

            foreach (var activeSensorIDs in activeSensorIdsList)
            {
                try
                {
                    // Plain numbers are added directly. A failed parse is logged and the token is
                    // then tried as a range.
                    stringList.Add(Convert.ToInt32(activeSensorIDs.Trim()));
                    continue;
                }
                catch (Exception e)
                {
                    log.Error("NamedProperties :: ToList(): Got exception while input.Trim() is performed" + e);
                }
                // Tokens without "-" that failed to parse are dropped after logging. A bad range
                // bound still throws.
                if (activeSensorIDs.Contains('-'))
                {
                    var splitterIDs = activeSensorIDs.Split('-');

                    if (splitterIDs.Length == 1)
                    {
                        stringList.Add(Convert.ToInt32(splitterIDs[0]));
                    }
                    else
                    {
                        var begin = Convert.ToInt32(splitterIDs[0]);
                        var end = Convert.ToInt32(splitterIDs[1]);
                        for (int index = begin; index <= end; index++)
                        {
                            stringList.Add(index);
                        }
                    }
                }
            }
           return stringList;
        }

        public static List<string> ToStringList(string inputString)
        {
        
            Guard.StringNotNullOrEmpty( inputString, "inputString" );
            var stringList = new List<string>();
            Logger log = LogManager.GetCurrentClassLogger();
            StringBuilder input = new StringBuilder( inputString );
            input.Replace( "[", "" );
            input.Replace( "]", "" );
            input.Replace( " ", "" );
            inputString = input.ToString();
            var activeSensorIdsList = inputString.Split(',');

            foreach (var activeSensorIDs in activeSensorIdsList)
            {
                try
                {
                    // Tokens are kept as text, and empty tokens such as those from ",," are kept
                    // as empty strings.
                    stringList.Add(Convert.ToString(activeSensorIDs.Trim()));
                }
                catch (Exception e)
                {
                    log.Error("NamedProperties :: ToStringList(): Got exception while input.Trim() is performed" + e);
                }
                
            }
            return stringList;
        }

        public static string ToActivityLogString(NamedProperties connectionProperties)
        {
            Guard.CollectionNotNullOrEmpty(connectionProperties, "connectionProperties");
            StringBuilder sb = new StringBuilder();

            // Only known keys are written, in a fixed order. Keys are matched case-sensitively in
            // upper case.
            if (connectionProperties.ContainsKey("PORT"))
            {
                sb.Append("Port=");
                sb.Append(connectionProperties["PORT"]);
                sb.Append(";");
                sb.AppendLine();
            }
            if (connectionProperties.ContainsKey("ADDRESS"))
            {
                sb.Append("Device Address=");
                sb.Append(connectionProperties["ADDRESS"].ToString());
                sb.Append(";");
                sb.AppendLine();
            }
            if (connectionProperties.ContainsKey("BAUDRATE"))
            {
                sb.Append("Baud Rate=");
                sb.Append(connectionProperties["BAUDRATE"].ToString());
                sb.Append(";");
                sb.AppendLine();
            }
            if (connectionProperties.ContainsKey("PARITY"))
            {
                sb.Append("Parity=");
                string parity = "None";
                // Parity "1" means Odd and "2" means Even. Any other value shows as None.
                if (connectionProperties["PARITY"].ToString() == "1") { parity = "Odd"; }
                if (connectionProperties["PARITY"].ToString() == "2") { parity = "Even"; }
                sb.Append(parity);
                sb.Append(";");
                sb.AppendLine();
            }
            if (connectionProperties.ContainsKey("STOP_BITS"))
            {
                sb.Append("Stop Bits=");
                string stopbits = "One";
                // Only "1" shows as Two; every other value shows as One.
                if (connectionProperties["STOP_BITS"].ToString() == "1") { stopbits = "Two"; }
                sb.Append(stopbits);
                sb.Append(";");
                sb.AppendLine();
            }
            if (connectionProperties.ContainsKey("CONNECTION_TYPE"))
            {
                sb.Append("Protocol=");
                String strConnectionType = connectionProperties["CONNECTION_TYPE"].ToString();
                // Checked in order, so a type whose name contains both "rtu" and "ascii" is shown
                // as Modbus ASCII.
                if (connectionProperties["CONNECTION_TYPE"].ToString().ToLower().Contains("rtu"))
                {
                    strConnectionType = "Modbus RTU";
                }
                if (connectionProperties["CONNECTION_TYPE"].ToString().ToLower().Contains("ascii"))
                {
                    strConnectionType = "Modbus ASCII";
                }
                sb.Append(strConnectionType);
                sb.Append(";");
                sb.AppendLine();
            }
            return sb.ToString();
        }
		
        /// <summary>
        /// Gets a string that is associated with the specified key.
        /// </summary>
        /// <param name="key">Name of the property to look for.</param>
        /// <returns>String or empty string.</returns>
        /// <exception cref="ArgumentNullException">Thrown when key is null.</exception>
        /// <exception cref="ArgumentException">Thrown when key is empty.</exception>
        public string GetFailSafeString(string key)
        {
            Guard.StringNotNullOrEmpty(key, "key");
            if (ContainsKey(key))
                return Convert.ToString(this[key]);
            return String.Empty;
        }

        /// <summary>
        /// Gets an interger that is associated with the specified key.
        /// </summary>
        /// <param name="key">Name of the property to look for.</param>
        /// <returns>-1 when it does not exist else an integer.</returns>
        public int GetAsInteger(string key)
        {
            // A missing or empty value gives -1. Non-numeric text throws.
            string value = GetFailSafeString(key);
            if (String.IsNullOrEmpty(value))
                return -1;
            return Convert.ToInt32(value);
        }

        /// <summary>
        /// Get bool for the specified key
        /// </summary>
        /// <param name="key">Name of the property to look for.</param>
        /// <returns>false when it does not exist else the boolean value.</returns>
        public bool GetAsBool(string key)
        {
            string value = GetFailSafeString( key );
            if (String.IsNullOrEmpty(value))
                return false;
            // Missing or empty gives false. Anything other than "True" or "False" throws
            // FormatException.
            return Convert.ToBoolean(value);
        }

        /// <summary>
        /// Gets the value as a string for the specified key.
        /// </summary>
        /// <param name="key">Name of the property to look for.</param>
        /// <returns>
        /// String
        /// </returns>
        public string GetValueAsString(string key)
        {
            // Non-string values come back as null rather than throwing.
            if (ContainsKey(key))
                return this[key] as string;
            else
                throw new System.Collections.Generic.KeyNotFoundException( String.Format( "key {0} not found in the connection string", key));
        }

        /// <summary>
        /// Gets the value as a string, otherwise return the default.
        /// </summary>
        /// <param name="key">Name of the property to look for.</param>
        /// <param name="defaultString">Value returned when the key does not exist.</param>
        /// <returns>
        /// String
        /// </returns>
        public string GetValueAsString(string key, string defaultString)
        {
            if (ContainsKey(key))
                return this[key] as string;
            else
                return defaultString;
        }

        /// <summary>
        /// Set the value only if the specified does not exist
        /// </summary>
        /// <param name="key">Name of the property.</param>
        /// <param name="value">Value to set.</param>
        public void SetValueIfNoExists(string key, string value)
        {
            if (!ContainsKey(key))
                this[key] = value;
        }

        /// <summary>
        /// Creates a copy of this instance.
        /// </summary>
        /// <returns>
        /// New copy of NamedProperties.
        /// </returns>
        public NamedProperties Clone()
        {
            // Values are shared with the copy; only the dictionary is new.
            return new NamedProperties(this);
        }           

        #region IDisposable Members

        /// <summary>
        /// Dispose()  executes in two distinct scenarios.
        /// If disposing equals true, the method has been called directly
        /// or indirectly by a user's code. Managed and unmanaged resources
        /// can be disposed.
        /// </summary>
        public void Dispose()
        {
            Dispose( true );
            System.GC.SuppressFinalize( this );
        }

        /// <summary>
        /// Dispose the object.
        /// </summary>
        protected virtual void Dispose( bool isDisposable )
        {
            if (isDisposable)
            {
                // Disposing only empties the dictionary. The stored values themselves are not
                // disposed.
                Clear();
            }
        }

        #endregion
    }
}
