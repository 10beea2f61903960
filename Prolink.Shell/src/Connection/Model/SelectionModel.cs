/*
 * Describes one selectable option with a name, display text, an arbitrary value and optional
 * identifiers. Ordering, equality and hashing all compare only Name. So two options with different
 * text or value but the same name count as equal and sort together.
 */
using System;

namespace Prolink.Shell.Connection.Model
{
    public class SelectionModel : IComparable
    {
        public string Name { get; set; }

        public string StringID { get; set; }

        public string Text { get; set; }

        public object Value { get; set; }

        public string Description { get; set; }

        public SelectionModel()
        {
        }

        public SelectionModel(string name)
        {
            Name = name;
        }

        public SelectionModel(string name, string text)
        {
            Name = name;
            Text = text;
        }

        public SelectionModel(string name, string text, object value)
        {
            Name = name;
            Text = text;
            Value = value;
        }

        public SelectionModel(string name, string stringId, string text, object value)
        {
            Name = name;
            StringID = stringId;
            Text = text;
            Value = value;
        }

        /// <summary>
        /// Returns 0 only when both names match, otherwise orders by name; any other object, null included, gives 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is SelectionModel)
            {
                SelectionModel selectionModelObj = obj as SelectionModel;
                // Ordinal, case-sensitive comparison: a null Name sorts before any non-null name,
                // and two null names compare as 0.
                return string.CompareOrdinal(this.Name, selectionModelObj.Name);
            }

            return 1;
        }
        public override bool Equals(object obj)
        {
            if (obj is SelectionModel)
            {
                SelectionModel selectionModelObj = obj as SelectionModel;
                // Two null names also count as equal.
                if (this.Name == selectionModelObj.Name)
                    return (true);
            }

            return false;
        }

        public override int GetHashCode()
        {
            // Hashes Name so that options which are equal hash alike, as hash-based collections
            // require.
            return Name == null ? 0 : Name.GetHashCode();
        }
        public override string ToString()
        {
            // Gives the type's full name, not Name or Text.
            return base.ToString();
        }
    }
}
