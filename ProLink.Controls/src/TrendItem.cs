using Gigasoft.ProEssentials.Enums;

namespace ProLink.Controls
{
    /// <summary>
    /// Class defination for adding variables to proenssistals in trend control plot
    /// </summary>
    public class TrendItem
    {
        private string _Name;
        private int _SubsetIndex;
        /// <summary>
        /// Stays at the enum's default value when the two-argument constructor is used.
        /// </summary>
        private AxisLocation _Axis;
        /// <summary>
        /// No constructor sets this, so it stays null until assigned.
        /// </summary>
        private string _AxisLabel;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public TrendItem()
        {

        }

        /// <summary>
        /// Constructor to set TrendItem
        /// </summary>
        /// <param name="itemName"></param>
        /// <param name="index"></param>
        public TrendItem(string itemName, int index)
        {
            _Name = itemName;
            _SubsetIndex = index;
        }

        /// <summary>
        /// Constructor to set TrendItem
        /// </summary>
        /// <param name="itemName"></param>
        /// <param name="index"></param>
        /// <param name="axis"></param>
        public TrendItem(string itemName, int index, AxisLocation axis)
        {
            _Name = itemName;
            _SubsetIndex = index;
            _Axis = axis;
        }

        /// <summary>
        /// Name of Trend item
        /// </summary>
        public string Name
        {
            get { return _Name; }
            // Name is the key in TrendItemList, and renaming an item already in a list does not
            // update its key there.
            set { _Name = value; }
        }

        /// <summary>
        /// Get Set SubSetIndex
        /// </summary>
        public int SubsetIndex
        {
            get { return _SubsetIndex; }
            set { _SubsetIndex = value; }
        }

        /// <summary>
        /// Get Set Axis
        /// </summary>
        public AxisLocation Axis
        {
            get { return _Axis; }
            set { _Axis = value; }
        }

        /// <summary>
        /// Get Set AxisLabel
        /// </summary>
        public string AxisLabel
        {
            get { return _AxisLabel; }
            set { _AxisLabel = value; }
        }

      
    }
}
