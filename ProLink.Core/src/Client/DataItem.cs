/*
 * Wraps one configured device value and keeps two copies of it: the device value last read and the
 * user value shown and edited in the UI. Device reads arrive through SetDeviceValue or
 * ForceSetDeviceValue, and UI edits through Text, UserValue or SetUserValue. Both paths end in the
 * Value setter, which calls the SetValue override here to raise change notifications. Comparing
 * the two copies sets IsHot, and a hot item keeps a pending edit when later device reads arrive.
 * DataItemCollection indexes items by name.
 */
using ProLink.Core.Util;
using System;
using NLog;

namespace ProLink.Core.Client
{
    public class DataItem : DataItemBase, IDataItem, ILocalizable
    {
        #region Fields
        /// <summary>
        /// These backing delegates stay null until a handler is added, which is why each On...
        /// raiser below checks for null.
        /// </summary>
        private DataItemHiddenEventDelegate _DataItemHidden;
        private DataItemVisibleEventDelegate _DataItemVisible;
        private DataItemEnabledEventDelegate _DataItemEnabled;
        private DataItemDisabledEventDelegate _DataItemDisabled;
        #endregion

        #region Fields

        private readonly Logger log = LogManager.GetCurrentClassLogger();


        #endregion

        #region Constructors

        public DataItem(DataItemDefinition dataItemDefinition, ClientNDDADevice device, IResourceProvider stringProvider)
            :base(dataItemDefinition,device,stringProvider)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// The getter never throws: any formatting error is logged and gives empty text. The setter
        /// acts only while _TextChangeNotify is true. SetValue clears that flag while it raises its
        /// notifications, so a binding that writes Text back during them does not re-enter
        /// SetUserValue. The flag starts false, so assignments to Text before the first SetValue
        /// are ignored.
        /// </summary>
        public virtual string Text
        {

            get 
            {
                try
                {
                    return GetFormatedText();
                }
                catch (Exception ex)
                {
                    log.Error("error while format text",ex);
                }
                return "";

            }
            set
            {
                try
                {
                    if (_TextChangeNotify)
                    {
                        SetUserValue(value);
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Error in set user value ",ex);
                }
            }
        }

        /// <summary>
        /// Checks run in order. Null gives empty text, and "NaN" with IsAvoidNaN set also gives
        /// empty text. Float items then get their own branch, and everything else goes through the
        /// generic numeric test. A branch that throws logs the error and falls through to the next
        /// one, and the method returns empty text when the last one fails.
        /// </summary>
        public virtual string GetFormatedText()
        {
            if (Value == null)
            {
                return "";
            }

            if (Definition.IsAvoidNaN && Value.ToString() == "NaN")
            {
                try
                {
                    return Value.ToString().Replace("NaN", "");
                }

                catch (Exception ex)
                {
                    log.Error("Error while formatting text", ex);
                }

            }
             
            // For Float items, values of 100000 or more use the "e9" form, so 123456 becomes
            // 1.234560000e+005. Smaller values use the 0.00000 pattern, so 3.5 becomes 3.50000.
            // Negative values never take the exponential form, because the test is value >=
            // 100000.
            if (Definition.DataType == "Float")
            {
                try
                {
                    double value = Convert.ToDouble(Value);
                    if (value >= 100000)
                    {
                        return string.Format("{0:0.00000}", value.ToString("e9").Trim('\0'));
                    }
                    else
                    {
                        return string.Format("{0:0.00000}", Convert.ToDouble(Value));
                    }
                }

                catch (Exception ex)
                {
                    log.Error("Error while formatting text", ex);
                }
            }

            try
            {
                double doubleValue;
                // Other items show in exponential form only when the text parses as a double, the
                // type is not String, and the value is at least 100000. For example, 250000 shows
                // as 2.500000000e+005, while 250 and any String item come back as their own text.
                // NUL characters are trimmed from both ends of each returned text.
                if(double.TryParse(Value.ToString(), out doubleValue) && Definition.DataType != "String")
                {
                    //Test for Sci Notation Addition
                    double convertedValue = Convert.ToDouble(Value);
                    if (convertedValue >= 100000)
                    {
                        return convertedValue.ToString("e9").Trim('\0');
                    }
                    else
                    {
                        return Value.ToString().Trim('\0');
                    }
                }
                else
                {
                    return Value.ToString().Trim('\0');
                }

            }
            catch (Exception ex)
            {

                log.Error("Error while formatting text " , ex);
            }

           
            return "";
            
        }


        /// <summary>
        /// get angular conversion for complex values
        /// </summary>
        /// <returns></returns>
        public virtual string GetAngularConvertedText(object Value)
        {
            if (Value == null)
            {
                return "";
            }

            if (Definition.IsAvoidNaN && Value.ToString() == "NaN")
            {
                try
                {
                    return Value.ToString().Replace("NaN", "");
                }
                catch (Exception ex)
                {
                    log.Error("Error while formatting text", ex);
                }

            }

            if (Definition.DataType == "Float")
            {
                // Only Float items flagged IsReal or IsImaginary produce text; every other case
                // returns empty. The second component is read from the device under
                // Definition.BindedElement, and the passed value is used as the real part. An
                // IsReal item shows the magnitude sqrt(re² + im²), so 3 and 4 give 5.00000. An
                // IsImaginary item shows the Math.Atan2(real, imaginary) result multiplied by
                // 180/π, which converts radians to degrees.
                if (Definition.IsReal || Definition.IsImaginary)
                {
                    try
                    {
                        var imagPoValue = _Device.ReadValue<float>(Definition.BindedElement);
                        double real = Convert.ToDouble(Value);
                        double imaginary = Convert.ToDouble(imagPoValue);
                        double realSquare = Math.Pow(Convert.ToDouble(Value), 2);
                        double ImaginarySquare = Math.Pow(Convert.ToDouble(imagPoValue), 2);

                        if (Definition.IsReal)
                        {
                            var pV = Math.Sqrt(realSquare + ImaginarySquare);
                            return string.Format("{0:0.00000}", Convert.ToDouble(pV));
                        }
                        else
                        {
                            var pa = Math.Atan2(real, imaginary);
                            return string.Format("{0:0.00000}", Convert.ToDouble(pa * 57.29577951308231965601795800856));
                    }
                    }
                    catch (Exception ex)
                    {
                        log.Error("Error while formatting text", ex);
                    }
                }
            } 
            return "";
        }


        /// <summary>
        /// Reads the same storage as Value, but assignment goes through SetUserValue, which
        /// converts the type, updates IsHot and raises UserChangedDataItem.
        /// </summary>
        public object UserValue
        {
            get { return Value; }
            set 
            {
                SetUserValue(value);
            }
        }

        /// <summary>
        /// Raises UserChangedDataItem for the current value without converting it or recomputing
        /// IsHot.
        /// </summary>
        public virtual void SetTextChangedUserValue()
        {
            OnUserValueChanged(this, new DataItemEventArgs(this));
        }

        /// <summary>
        /// The raw value is stored first. It is then replaced by its native-type conversion when
        /// SystemLanguageConvertor succeeds, so a failed conversion keeps the raw input. IsHot
        /// becomes true when the result differs from the last device value and false when it
        /// matches, so typing back the device's own value clears the edit state. Exceptions in
        /// these steps are ignored, and UserChangedDataItem is raised afterwards in every case.
        /// </summary>
        public virtual void SetUserValue(object value)
        {
            try
            {
                
                Guard.ArgumentNotNull(value, "value");
                Value = value;

                object convertedValue = null;

                if (base.Definition.DataType != null && SystemLanguageConvertor.ConvertValueToNativeType(base.Definition.DataType, value, out convertedValue))
                {
                    Value = convertedValue;
                }

                ValueComparer _comparer = new ValueComparer(Definition.DataType);
                if (_comparer.Comapre(_DeviceValue, Value) != 0)
                {
                    IsHot = true;
                }
                else
                {
                    IsHot = false;
                }

            }
            catch (Exception)
            {
            }
            OnUserValueChanged(this, new DataItemEventArgs(this));
        }


        /// <summary>
        /// Records the device value first, then copies it into Value only when no edit is pending,
        /// so a hot item keeps the user's value. IsHot is not recomputed here.
        /// </summary>
        public virtual void SetDeviceValue(ItemValueResult itemValueResult)
        {
            try
            {
                SetDeviceValueInternal(itemValueResult.Value);
                
                if (IsHot)
                {
                    return;
                }
                Value = itemValueResult.Value;
            }
            catch (Exception ex)
            {
                log.Error("Error while setting device value ",ex);
            }

        }

        /// <summary>
        /// Stores the value and raises DeviceValueChanged only when the comparer reports a
        /// difference, so repeated identical reads raise no event. Nothing is stored when there is
        /// no Definition.
        /// </summary>
        protected void SetDeviceValueInternal(object value)
        {
            try
            {
                if (Definition != null)
                {
                    ValueComparer _comparer = new ValueComparer(Definition.DataType);

                    if (_comparer.Comapre(_DeviceValue, value) != 0)
                    {
                        _DeviceValue = value;

                        OnDeviceValueChanged(this, new DataItemEventArgs(this));
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Error on setting device value", ex);
            }
 
        }


        /// <summary>
        /// Unlike SetDeviceValue, this overwrites Value even while IsHot is set and leaves IsHot
        /// unchanged. Value is assigned first, so property-change handlers run before
        /// DeviceValueChanged.
        /// </summary>
        public virtual void ForceSetDeviceValue(ItemValueResult itemValueResult)
        {
            Guard.ArgumentNotNull(itemValueResult, "itemValueResult");
            try
            {
                Value = itemValueResult.Value;
                SetDeviceValueInternal(itemValueResult.Value);
            }
            catch (Exception ex)
            {
                log.Error("Exception in ForceSetDeviceValue", ex);
            }
        }

        /// <summary>
        /// Same as the overload above, but takes a bare value and has no null guard.
        /// </summary>
        public virtual void ForceSetDeviceValue(object itemValueResult)
        {
            try
            {
                Value = itemValueResult;
                SetDeviceValueInternal(itemValueResult);
            }
            catch (Exception ex)
            {
                log.Error("Exception in ForceSetDeviceValue", ex);
            }
        }

        /// <summary>
        /// Packages the current user value under the definition's name for a write. GetItemToRead
        /// builds the matching read request from the name alone.
        /// </summary>
        public virtual ItemValue GetWritableValue()
        {
            ItemValue writableValue = new ItemValue(new ItemIdentifier(Definition.Name));
            writableValue.Value = Value;
            return writableValue;
        }

        public virtual Item GetItemToRead()
        {
            return new Item(new ItemIdentifier(Definition.Name));
        }

        #endregion

        #region Events&Exceptions

        public event DataItemHiddenEventDelegate DataItemHidden
        {
            add { _DataItemHidden += value; }
            remove { _DataItemHidden -= value; }
        }

        public event DataItemVisibleEventDelegate DataItemVisible
        {
            add { _DataItemVisible += value; }
            remove { _DataItemVisible -= value; }
        }
        
        public event DataItemEnabledEventDelegate DataItemEnabled
        {
            add { _DataItemEnabled += value; }
            remove { _DataItemEnabled -= value; }
        }

        public event DataItemDisabledEventDelegate DataItemDisabled
        {
            add { _DataItemDisabled += value; }
            remove { _DataItemDisabled -= value; }
        }

        protected void OnDataItemHidden()
        {
            if (_DataItemHidden != null)
            {
                _DataItemHidden(this, new DataItemEventArgs(this));
            }
        }

        protected void OnDataItemVisible()
        {
            if (_DataItemVisible != null)
            {
                _DataItemVisible(this, new DataItemEventArgs(this));
            }
        }

        protected void OnDataItemEnabled()
        {
            if (_DataItemEnabled != null)
            {
                _DataItemEnabled(this, new DataItemEventArgs(this));
            }
        }

        protected void OnDataItemDisabled()
        {
            if (_DataItemDisabled != null)
            {
                _DataItemDisabled(this, new DataItemEventArgs(this));
            }
        }
        #endregion

        /// <summary>
        /// Set before the change notifications are raised, so their handlers can see the value
        /// being replaced.
        /// </summary>
        public object OldValue { get; set; }

        /// <summary>
        /// Every Value assignment lands here and raises changes for Value, Text and UserValue, with
        /// _TextChangeNotify cleared during them.
        /// </summary>
        public override void SetValue(object value)
        {
            try
            {
                _TextChangeNotify = false;

                OldValue = _UserValue;
                _UserValue = value;

                OnPropertyChanged("Value");
                OnPropertyChanged("Text");
                OnPropertyChanged("UserValue");

                _TextChangeNotify = true;
            }
            catch (Exception ex)
            {
                log.Error("Error while setting value", ex);
            }
        }

        #region System and Object Methods

        /// <summary>
        /// Uses Text, so formatting errors appear as an empty value instead of an exception.
        /// </summary>
        public override string ToString()
        {
            return Name + " = " + Text;
        }


        #endregion

        #region ILocalizable Members

        public virtual void OnCultureChanged(string culture)
        {
        }
        #endregion
    }

    
    /// <summary>
    /// Items are keyed by Name, and adding a second item with an existing name throws
    /// ArgumentException because keys must be unique.
    /// </summary>
    public class DataItemCollection : System.Collections.ObjectModel.KeyedCollection<string, IDataItem>
    {

        #region Constructors
        #endregion

        #region KeyedCollection<string,IDataItem> methods

        protected override string GetKeyForItem(IDataItem item)
        {
            return item.Name;
        }	
        #endregion
    }

   
}
