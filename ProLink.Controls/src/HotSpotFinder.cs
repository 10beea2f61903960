/*
 * Holds hot-spot records and finds one by the colour it is drawn with. Each HotSpotElement carries
 * an ID, title, description, a System.Drawing colour, location and size, a WPF Rectangle, and
 * focus, default and selection state. HotSpotElementCollection returns the first element whose
 * colour matches exactly, and HotSpotEventArgs passes one element to event handlers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Shapes;
using System.Collections.ObjectModel;


namespace ProLink.Controls
{
	#region HotSpotEventArgs

	/// <summary>
	/// The fields are public, so a handler can set CancelToolTip directly on the instance it
	/// receives.
	/// </summary>
	public class HotSpotEventArgs : EventArgs
	{
		public HotSpotElement HotSpot;
		public bool CancelToolTip;
	}

	#endregion


	#region HotSpotElement

	public class HotSpotElement
	{
		private Color hotspotcolor;
		private int hotspotid;
		private string description;
		private string title;
		private string _Name;
        /// <summary>
        /// This is a WPF shape, while the colour, location and size fields use System.Drawing
        /// types.
        /// </summary>
        private System.Windows.Shapes.Rectangle rectangle;
		/// <summary>
		/// This string is stored separately from hotspotcolor, and nothing here keeps the two in
		/// step.
		/// </summary>
		private string color;
		private bool _IsDefault;
		private bool _IsFocused;
		private Point _Location;
		private SelectionType _Selection;
		private Size _Size;

        public System.Windows.Shapes.Rectangle Rectangle
        {
            get { return rectangle; }
            set { rectangle = value; }
        }

        public string Color
        {
            get { return color; }
            set { color = value; }
        }

		public bool IsDefault
		{
			get { return _IsDefault; }
			set { _IsDefault = value; }
		}

		public bool IsFocused
		{
			get { return _IsFocused; }
			set { _IsFocused = value; }
		}

		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}

		
		public SelectionType Selection
		{
			get { return _Selection; }
			set { _Selection = value; }
		}

		
		public Point Location
		{
			get { return _Location; }
			set { _Location = value; }
		}

		
		public Size Size
		{
			get { return _Size; }
			set { _Size = value; }
		}
		
		public Color HotSpotColor
		{
			get { return hotspotcolor; }
			set { hotspotcolor = value; }
		}

		public int HotSpotID
		{
			get { return hotspotid; }
			set { hotspotid = value; }
		}

		public string Description
		{
			get { return description; }
			set { description = value; }
		}

		public string Title
		{
			get { return title; }
			set { title = value; }
		}

		public override string ToString()
		{
			// For example, ID 3 with colour (255, 0, 0) gives "Hot Spot: 3 (255-0-0)"; alpha is
			// left out.
			return string.Format("Hot Spot: {0} ({1}-{2}-{3})", this.HotSpotID, this.HotSpotColor.R, this.HotSpotColor.G, this.HotSpotColor.B);
		}
	}

	#endregion


	#region HotSpotElementCollection

    public class HotSpotElementCollection : Collection<HotSpotElement>
	{
        /// <summary>
        /// Scans in index order and returns the first match, so with duplicate colours the later
        /// elements are never found; returns null when nothing matches or the collection is empty.
        /// </summary>
        public HotSpotElement FindHotSpot(Color clr)
        {
            for (int i = 0; i <= Count - 1; i++)
            {
                HotSpotElement element = this.Items[i];
                // ToArgb is compared instead of Color equality, which also checks named-colour
                // state, so Color.Red and FromArgb(255, 255, 0, 0) count as equal here; alpha
                // still counts.
                if (element.HotSpotColor.ToArgb() == clr.ToArgb())
                {
                    return element;
                }
            }
            return null;
        }

        /// <summary>
        /// Passes straight to the base class, so null items and duplicate colours are accepted.
        /// </summary>
        protected override void InsertItem(int index, HotSpotElement item)
        {
            base.InsertItem(index, item);
  
        }

        protected override void SetItem(int index, HotSpotElement item)
        {
            base.SetItem(index, item);
        }
	}

	#endregion
}
