// Stand-in for DbLinq's EntityRef, written for this program: the one side of an association, assigned in code or
// loaded on first read from the source a data context gives it.
using System.Collections.Generic;
using System.Linq;

namespace DbLinq.Data.Linq
{
    /// <summary>
    /// A struct, so an entity's field holds a usable value without being constructed. Reading Entity loads the
    /// deferred source once.
    /// </summary>
    public struct EntityRef<TEntity> where TEntity : class
    {
        private TEntity _Entity;
        private IEnumerable<TEntity> _Source;
        private bool _HasLoadedOrAssignedValue;

        public EntityRef(TEntity entity)
        {
            _Entity = entity;
            _Source = null;
            _HasLoadedOrAssignedValue = true;
        }

        public EntityRef(IEnumerable<TEntity> source)
        {
            _Entity = null;
            _Source = source;
            _HasLoadedOrAssignedValue = false;
        }

        public TEntity Entity
        {
            get
            {
                if (_Source != null)
                {
                    IEnumerable<TEntity> source = _Source;
                    _Source = null;
                    _Entity = source.FirstOrDefault();
                    _HasLoadedOrAssignedValue = true;
                }
                return _Entity;
            }
            set
            {
                _Entity = value;
                _Source = null;
                _HasLoadedOrAssignedValue = true;
            }
        }

        public bool HasLoadedOrAssignedValue
        {
            get { return _HasLoadedOrAssignedValue; }
        }

        /// <summary>The entity without loading the deferred source (for the change tracker).</summary>
        internal TEntity AssignedEntity
        {
            get { return _HasLoadedOrAssignedValue ? _Entity : null; }
        }
    }
}
