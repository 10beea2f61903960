// Stand-in for DbLinq's EntitySet, written for this program: the many side of an association. Adding or removing
// an entity calls the owner's attach/detach callbacks; a data context gives it a source that is loaded on first use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DbLinq.Data.Linq
{
    public sealed class EntitySet<TEntity> : IList<TEntity>, IList, IEntitySet where TEntity : class
    {
        private readonly List<TEntity> _Entities = new List<TEntity>();
        private readonly Action<TEntity> _OnAdd;
        private readonly Action<TEntity> _OnRemove;
        private IEnumerable<TEntity> _Source;

        public EntitySet()
        {
        }

        public EntitySet(Action<TEntity> onAdd, Action<TEntity> onRemove)
        {
            _OnAdd = onAdd;
            _OnRemove = onRemove;
        }

        /// <summary>Gives the set a source that is read the first time the set is used.</summary>
        public void SetSource(IEnumerable<TEntity> entitySource)
        {
            _Source = entitySource;
        }

        public bool HasLoadedOrAssignedValues
        {
            get { return _Source == null || _Entities.Count > 0; }
        }

        public bool IsDeferred
        {
            get { return _Source != null; }
        }

        public void Load()
        {
            if (_Source == null)
            {
                return;
            }
            IEnumerable<TEntity> source = _Source;
            _Source = null;
            foreach (TEntity entity in source)
            {
                if (!_Entities.Contains(entity))
                {
                    _Entities.Add(entity);
                }
            }
        }

        public void Add(TEntity entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }
            Load();
            if (_Entities.Contains(entity))
            {
                return;
            }
            _Entities.Add(entity);
            if (_OnAdd != null)
            {
                _OnAdd(entity);
            }
        }

        public void AddRange(IEnumerable<TEntity> collection)
        {
            foreach (TEntity entity in collection)
            {
                Add(entity);
            }
        }

        public bool Remove(TEntity entity)
        {
            Load();
            if (entity == null || !_Entities.Remove(entity))
            {
                return false;
            }
            if (_OnRemove != null)
            {
                _OnRemove(entity);
            }
            return true;
        }

        public void Clear()
        {
            Load();
            foreach (TEntity entity in _Entities.ToArray())
            {
                Remove(entity);
            }
        }

        public bool Contains(TEntity entity)
        {
            Load();
            return _Entities.Contains(entity);
        }

        public int IndexOf(TEntity entity)
        {
            Load();
            return _Entities.IndexOf(entity);
        }

        public void Insert(int index, TEntity entity)
        {
            Load();
            if (_Entities.Contains(entity))
            {
                throw new InvalidOperationException("The entity is already in the set.");
            }
            _Entities.Insert(index, entity);
            if (_OnAdd != null)
            {
                _OnAdd(entity);
            }
        }

        public void RemoveAt(int index)
        {
            Load();
            Remove(_Entities[index]);
        }

        public TEntity this[int index]
        {
            get
            {
                Load();
                return _Entities[index];
            }
            set
            {
                Load();
                TEntity old = _Entities[index];
                if (old == value)
                {
                    return;
                }
                RemoveAt(index);
                Insert(index, value);
            }
        }

        public int Count
        {
            get
            {
                Load();
                return _Entities.Count;
            }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public void CopyTo(TEntity[] array, int arrayIndex)
        {
            Load();
            _Entities.CopyTo(array, arrayIndex);
        }

        public IEnumerator<TEntity> GetEnumerator()
        {
            Load();
            return _Entities.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>The entities held without loading the source (for the change tracker).</summary>
        IEnumerable IEntitySet.LoadedEntities
        {
            get { return _Entities.ToArray(); }
        }

        #region IList

        int IList.Add(object value)
        {
            Add((TEntity)value);
            return IndexOf((TEntity)value);
        }

        bool IList.Contains(object value)
        {
            return Contains(value as TEntity);
        }

        int IList.IndexOf(object value)
        {
            return IndexOf(value as TEntity);
        }

        void IList.Insert(int index, object value)
        {
            Insert(index, (TEntity)value);
        }

        void IList.Remove(object value)
        {
            Remove(value as TEntity);
        }

        object IList.this[int index]
        {
            get { return this[index]; }
            set { this[index] = (TEntity)value; }
        }

        bool IList.IsFixedSize
        {
            get { return false; }
        }

        void ICollection.CopyTo(Array array, int index)
        {
            Load();
            ((ICollection)_Entities).CopyTo(array, index);
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        object ICollection.SyncRoot
        {
            get { return this; }
        }

        #endregion
    }

    /// <summary>What the change tracker reads from any EntitySet.</summary>
    internal interface IEntitySet
    {
        IEnumerable LoadedEntities { get; }
    }
}
