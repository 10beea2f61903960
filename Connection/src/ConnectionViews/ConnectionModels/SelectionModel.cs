/*
 * Holds one selectable choice, keyed by Name, with optional string ID, display text, value and
 * description. Equality depends only on Name: Equals is true only for another SelectionModel with
 * the same Name.
 */
namespace Connection.ConnectionViews.ConnectionModels
{
    using System;

    public class SelectionModel : IComparable
    {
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

        public string Name { get; set; }

        public string StringID { get; set; }

        public string Text { get; set; }

        public object Value { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Returns 0 only for a SelectionModel with the same Name. It returns 1 otherwise,
        /// including for null or another type. It never returns a negative value.
        /// </summary>
        public int CompareTo(object obj)
        {
            var model = obj as SelectionModel;
            if (model != null && Name == model.Name)
            {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Text, Value, StringID and Description are ignored here. Two entries named "COM1" with
        /// different text are equal.
        /// </summary>
        public override bool Equals(Object obj)
        {
            var model = obj as SelectionModel;
            if (model != null)
            {
                return (Name == model.Name);
            }

            return false;
        }
    }
}
