/*
 * Holds named groups of named items: GroupItemName carries an item's name, label and two flags,
 * Group owns a label and an ItemNameList of such items, and GroupCollection indexes groups by
 * Name. ItemNameList, GroupItemCollection and GroupCollection are KeyedCollections that read the
 * key from Name when an item is inserted. A duplicate Name on Add therefore throws
 * ArgumentException, and renaming an item that is already stored leaves lookups on its old key.
 */
using System;
using System.Collections.ObjectModel;

namespace ProLink.Core
{
    [Serializable]
    public class GroupItemName
    {
        string label ;
        string name;
        bool _IsDefaultChecked = false;
        /// <summary>
        /// Items are included in trends unless told otherwise; no constructor changes this.
        /// </summary>
        bool _IsTrendInclude = true;

        public GroupItemName() {
            this.name = "";
        }

        /// <summary>
        /// Label is copied from name here; the two-string constructor leaves IsDefaultChecked
        /// false.
        /// </summary>
        public GroupItemName(string name, bool IsDefault) {
            this.name = name;
            this.label = name;
            this.IsDefaultChecked = IsDefault;
        }

        public GroupItemName(string name, string label){
            this.name = name;
            this.label = label;
        }

        public GroupItemName(string name, string label, bool IsDefault) {
            this.name = name;
            this.label = label;
            this.IsDefaultChecked = IsDefault;
        }

        public string Label
        {
            get { return label; }
            set { label = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public bool IsDefaultChecked
        {
            get { return _IsDefaultChecked; }
            set { _IsDefaultChecked = value; }
        }

        public bool IsTrendInclude {
            get { return _IsTrendInclude; }
            set { _IsTrendInclude = value; }
        }
        public override string ToString() {
            // Produces Item[Name=Flow] for an item named Flow.
            return "Item[Name="+name+"]";
        }
    }



    [Serializable]
    public class ItemNameList : KeyedCollection<string, GroupItemName>
    {
        protected override string GetKeyForItem(GroupItemName item)
        {
            return item.Name;
        }
    }


    [Serializable]
    public class Group
    {
        string name;
        string label;

        public string Label
        {
            get { return label; }
            set { label = value; }
        }

        ItemNameList itemList = new ItemNameList();
        public Group() { }

        public Group(string name) {
            this.name = name;
        }

        public string Name
        {
            get { return name ; }
            set { name = value; }
        }

        public ItemNameList ItemList
        {
            get { return itemList; }
            // Replacing the list swaps the whole collection; AddItem then works on the new one.
            set { itemList = value; }
        }

        public void AddItem(GroupItemName item)
        {
            // Contains is given the item, so it compares instances rather than names; a different
            // object with an existing Name passes this check, and Add then throws
            // ArgumentException.
            if (!itemList.Contains(item))
            {
                itemList.Add(item);
            }
        }
    }

    [Serializable]
    public class GroupItem
    {
        string name;
        string label;

        public string Label
        {
            get { return label; }
            set { label = value; }
        }

        public GroupItem(string name) {
            this.name = name;
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
    }

    [Serializable]
    public class GroupItemCollection : KeyedCollection<string, GroupItemName>
    {
        protected override string GetKeyForItem(GroupItemName item)
        {
            return item.Name;
        }
    }

    [Serializable]
    public class GroupCollection : KeyedCollection<string , Group>
    {
        protected override string GetKeyForItem(Group item)
        {
            return item.Name;
        }

    }


}
