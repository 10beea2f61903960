namespace ProLink.Core
{
    using System;
    using ProLink.Core.Configuration;

    /// <summary>
    /// One row of a data table, read from XML; the row keeps its own autoWrite, image, height and
    /// margins.
    /// </summary>
    [Serializable]
    public class DataTableRowDefinition : ControlDefinition
    {
        /// <summary>
        /// A Boolean value that indicates whether the DataTableRow automatically 
        /// synchronizes its value to a data item when a change occurs.
        /// </summary>
        /// <value><c>true</c> if [auto write]; otherwise, <c>false</c>.</value>
        [ConfigXMLField("autoWrite")]
        public bool AutoWrite { get { return _autoWrite; } set { _autoWrite = value; } }
       
        /// <summary>
        /// Stays false unless the XML sets autoWrite.
        /// </summary>
        private bool _autoWrite = false;
        /// <summary>
        /// Path to image to use in TableRow
        /// </summary>
        /// <value>
        /// The image of DataTableRow.
        /// </value>
        [ConfigXMLField("imageSource")]
        public string ImageSource { get { return _ImageSource; } set { _ImageSource = value; } }
       
        private string _ImageSource;

        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        /// <value>
        /// The height.
        /// </value>
        [ConfigXMLField("height")]
        public int Height { get { return _height; } set { _height = value; } }

        /// <summary>
        /// A row with no height attribute is 20 high.
        /// </summary>
        private int _height = 20;

        /// <summary>
        /// Margin strings are kept exactly as written in the XML; no parsing is done here.
        /// </summary>
        [ConfigXMLField("margin")]
        public string Margin { get; set; }

        [ConfigXMLField("imageMargin")]
        public string ImageMargin { get; set; }

        [ConfigXMLField("radiobuttonMargin")]
        public string RadiobuttonMargin { get; set; }

    }   
}
