namespace ProLink.Core
{
    using System;

    using NLog;

    public class ValueContainer : IValueContainer, IDisposable
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        #region Constructors

        /// <summary>
        /// Property to expose the context of the object, used for the other object to access the context 
        /// </summary>
        public UI.IDeviceContext Context { get; protected set; }

        /// <summary>
        /// The event is kept in a private field so Close can drop every subscriber at once.
        /// </summary>
        private event ValueChangedDelegate _ValueChanged;

        public event ValueChangedDelegate ValueChanged
        {
            add
            {
                _ValueChanged += value;
            }

            remove
            {
                _ValueChanged -= value;
            }
        }

        public void Close()
        {
            _ValueChanged = null;
        }

        /// <summary>
        /// Property, used to expose the name of the data item
        /// </summary>
        public string Name { get; protected set; }

        /// <summary>
        /// Exposes old value of the data item
        /// </summary>
        public object OldValue { get; protected set; }

        /// <summary>
        /// Exposes value of the data item
        /// </summary>
        public object Value { get; protected set; }

        /// <summary>
        /// Exposes the timestamp of the value, update
        /// </summary>
        public DateTime Updated { get; protected set; }

        /// <summary>
        /// Exposes the definition of the data item, this will be intilized by Initialize
        /// </summary>
        public DataItemDefinition Definition { get; protected set; }

        /// <summary>
        /// Construtor, used for initialize the member variable
        /// </summary>
        /// <param name="name">Name of the data item</param>
        /// <param name="context">Context of the object used for the other object to access.</param>
        public ValueContainer(string name, UI.IDeviceContext context)
        {
            Name = name;
            Context = context;
        }

        #endregion

        #region Public API Functions

        /// <summary>
        /// Intilize the definition of the data item found in the device folder
        /// </summary>
        public void Initialize()
        {
            // Context and Context.Device must already be set; Definition stays null if the device
            // has no entry for Name.
            Definition = Context.Device.GetDataItemDefinition(Name);
        }

        /// <summary>
        /// Updating the old and new value of the data time found in the value container.
        /// This also notifies the device by pushing the notification to the device of the problem
        /// </summary>
        /// <param name="value">New value, value of the data item</param>
        public void UpdateValue(object value)
        {
            try
            {
                if (Definition != null)
                {
                    // For bool items, "true" and "false" text is stored as 1 and 0, so comparisons
                    // see the same form as "1" and "0" reads.
                    if (Definition.DataType.ToLower() == "bool")
                    {
                        if (Convert.ToString(value).ToLower() == "false" || Convert.ToString(value).ToLower() == "true")
                        {
                            value = Convert.ToString(value).ToLower() == "false" ? 0 : 1;
                        }
                    }
                }

                OldValue = Value;
                Value = value;
                Updated = DateTime.Now;

                // Comparison is by reference, so boxed equal numbers still count as changed;
                // FireValueChanged compares by text later.
                if (OldValue != Value)
                {
                    // Only queues this container; subscribers are told when FireValueChanged runs.
                    Context.Device.PublishChangeNotificationQueue.Enqueue(this);
                }
            }
            catch (Exception ex)
            {
                log.Error("Terminal Image Could not found", ex);
            }
        }

        /// <summary>
        /// Updating the old and new value of the data time found in the value container.
        /// This also notifies the device by pushing the notification to the device of the problem
        /// </summary>
        /// <param name="valueResult">ItemValueResult of the particular data item</param>
        public void UpdateValue(ItemValueResult valueResult)
        {
            UpdateValue(valueResult.Value);
        }

        /// <summary>
        /// This will publish the event to the subsrciber if the value is changed.
        /// </summary>
        public void FireValueChanged()
        {
            try
            {
                // Check if the member variable is null, render data also contains the value Null. Now render data is changed to 'Null' to 'FFFF'.
                if (_ValueChanged != null)
                {
                    // Nothing is raised when either value is null, so the first value and any
                    // change to or from null are never reported.
                    if (Value != null)
                    {
                        if (OldValue != null)
                        {
                            // Values are compared by text, so 1 and "1" count as unchanged.
                            if (Value.ToString() != OldValue.ToString())
                            {
                                _ValueChanged(this, new ValueChangedEventArgs(Value, OldValue, Name));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }
        #endregion
        #region Dispose

        /// <summary>
        /// Disposes the data item if it's being disposed off from the container.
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
                if (Definition != null)
                {
                    Definition.Dispose();
                    Definition = null;
                }
            }
        }
        #endregion
    }
}
