/*
 * Pairs an item name with an integer index, both fixed at construction. IndexItemCollection is a
 * plain list of these, with no extra behavior or duplicate checks.
 */
using System;
using System.Collections.Generic;

namespace ProLink.Core.Client
{
    public class IndexedItem
    {
        private readonly String _itemName;
        private readonly Int32 _index;

        public string ItemName
        {
            get { return _itemName; }
        }

        public Int32 Index
        {
            get { return _index; }
        }

        public IndexedItem(String itemName, Int32 index)
        {
            _itemName = itemName;
            _index = index;
        }
    }

    public class IndexItemCollection : List<IndexedItem>
    {

    }
}
