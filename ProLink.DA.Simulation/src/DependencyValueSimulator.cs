/*
 * Keeps a float total that changes only when another item's value changes. OnDataChanged finds the
 * ValueChangeDefinition child of Definition named after that item, tests the new value against the
 * child's optional condition, and then adds the value to the total or resets it to zero. Read and
 * GetValue both return the total without changing it, and Write refuses every value. Initialize
 * only loads the shared data item fields from the base class, so Definition and DataSource must be
 * set before it is called.
 */
namespace ProLink.DA.Simulation
{
    using System;
    using System.Linq;

    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.Configuration;
    using ProLink.Core.Util;
    using NLog;

    /// <summary>
    ///     Simulater whose value is updated when dependent items change
    /// </summary>
    public class DependencyValueSimulator : DataSimulatorBase, IDataSimulator, IDisposable
    {
        #region Fields

        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// The running total. It starts at 0 and is changed only by OnDataChanged, which also
        /// resets it to 0 on any exception.
        /// </summary>
        private float _CurrentValue;
        
        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DependencyValueSimulator" /> class.
        /// </summary>
        public DependencyValueSimulator()
        {

        }

        #endregion Constructors
        #region Communication

        public object Read()
        {
                        return _CurrentValue;

        }

        /// <summary>
        /// Rejects direct writes.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>Always <see langword="false" />.</returns>
        public bool Write(object value)
        {
            // Writes never change the total; only OnDataChanged does.
            return false;
        }

        #region IDataSimulator Members

        /// <summary>
        /// Called when [data changed].
        /// </summary>
        /// <param name="itemName">Name of the item.</param>
        /// <param name="value">The value.</param>
        public void OnDataChanged(string itemName, object value)
        {
            try
            {
                ValueChangeDefinition dependencyItem = null;
                // Only the first child whose Name equals itemName exactly is used. Later children
                // with the same name are ignored.
                foreach (ValueChangeDefinition valueChangeDefinition in Definition.Children.OfType<ValueChangeDefinition>())
                {
                    if (valueChangeDefinition.Name == itemName)
                    {
                        dependencyItem = valueChangeDefinition;
                        break;
                    }
                }
                // An item with no matching definition leaves the total unchanged.
                if (dependencyItem != null)
                {
                    // The value is converted before the condition is checked. A value that cannot
                    // become a float throws here, and the catch block then resets the total.
                    float writeValue = Convert.ToSingle(value);
                    bool isEligible = true;
                    // With no condition or no compare value, every change qualifies. With both
                    // set, only a matching operator can make the change qualify.
                    if (dependencyItem.Condition != null && dependencyItem.Value != null)
                    {
                        isEligible = false;
                        float comapreValue = Convert.ToSingle(dependencyItem.Value);
                        // An operator other than the six listed leaves isEligible false, so the
                        // change is ignored. Example: Condition ">=", Value "10" and new value 12
                        // give 12 >= 10, so the change is eligible.
                        switch (dependencyItem.Condition)
                        {
                            case "=":
                                if (writeValue == comapreValue)
                                {
                                    isEligible = true;
                                }
                                break;
                            case ">":
                                if (writeValue > comapreValue)
                                {
                                    isEligible = true;
                                }
                                break;
                            case "<":
                                if (writeValue < comapreValue)
                                {
                                    isEligible = true;
                                }
                                break;
                            case ">=":
                                if (writeValue >= comapreValue)
                                {
                                    isEligible = true;
                                }
                                break;
                            case "<=":
                                if (writeValue <= comapreValue)
                                {
                                    isEligible = true;
                                }
                                break;
                            case "!=":
                                if (writeValue != comapreValue)
                                {
                                    isEligible = true;
                                }
                                break;

                        }
                    }
                    if (!isEligible)
                        return;
                    // Actions other than "Add" and "Reset" do nothing, even when the change is
                    // eligible. Example: a total of 5 with a new value of 3 and "Add" gives 8; a
                    // later "Reset" gives 0.
                    switch (dependencyItem.Action)
                    {
                        case "Add":
                            _CurrentValue = _CurrentValue + writeValue;
                            break;

                        case "Reset":
                            _CurrentValue = 0;
                            break;
                    }
                    
                    
                    
                }
            }
            catch (Exception e)
            {
                // Any failure while matching or converting zeroes the total rather than leaving it
                // partly updated.
                _CurrentValue = 0;
                log.Error("Exception Captured", e);
            }
        }

        #endregion
        #endregion
        #region Initialize

        /// <summary>
        ///  Initializes this instance.
        /// </summary>
        public void Initialize()
        {
            // Sets the shared simulation data source and data item definition. Nothing else is
            // prepared, and the total stays 0.
            InitializeDataItem();
        }

        /// <summary>
        /// Gets the current value.
        /// </summary>
        public object GetValue()
        {
            return _CurrentValue;
        }

        #endregion
    }
}
