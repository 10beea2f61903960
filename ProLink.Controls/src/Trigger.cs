using NLog;

namespace ProLink.Controls
{
    
    /// <summary>
    /// Delegate declaration.
    /// </summary>
    /// <param name="sender"></param>
    public delegate void TriggerSignaledDelegate(Trigger sender);
    /// <summary>
    /// Subclasses decide when to fire in Check; a caller that gets true from Check is expected to
    /// call Execute.
    /// </summary>
    public abstract class Trigger
    {
        #region Events

        /// <summary>
        /// Event is fired when the trigger is executed.
        /// </summary>
        public event TriggerSignaledDelegate Signaled;

        #endregion

        #region Constructors

        public Trigger()
        {
            log.Debug("Trigger Constructor");
            // A fresh GUID gives every unnamed trigger a distinct name, so it can sit in a
            // TriggerCollection without clashing with other triggers.
            this._name = System.Guid.NewGuid().ToString();
        }
        
        public Trigger(string name)
        {
            log.Debug("Trigger Constructor");
            this._name = name;
        }
        #endregion

        private string _name;

        /// <summary>
        /// The name of the event.  It should be unique.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get
            {
                return _name;
            }
            // Renaming a trigger that is already in a TriggerCollection leaves the collection's
            // lookup under the old key.
            set
            {
                _name = value;
            }
        }
        #region Methods

        private  readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Execute event raise logic.
        /// </summary>
        /// <remarks>
        /// This method will raise the <see cref="Signaled"/> event.
        /// </remarks>
        public virtual void Execute()
        {
            log.Debug("Trigger Execute");
            // Signaled is null when nothing is subscribed. Subscribers run synchronously on the
            // caller's thread.
            if (Signaled != null)
            {
                Signaled(this);
            }
        }
        /// <summary>
        /// Check if event should fire.
        /// </summary>
        /// <returns>If true, the event should fire and the <see cref="Execute"/> method will be invoked.</returns>
        public abstract bool Check();

        #endregion
    }
}
