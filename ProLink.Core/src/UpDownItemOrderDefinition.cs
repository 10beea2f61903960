using ProLink.Core.Configuration;
using System;


namespace ProLink.Core
{
    /// <summary>
    /// Both orders are ints defaulting to 0; NDDADeviceConfiguration sorts by them and keeps
    /// section order for ties.
    /// </summary>
    [Serializable]
    /// <summary>
    /// UpDownItem of config element
    /// </summary>
    public class UpDownItemOrderDefinition : ElementDefinition
    {

        /// <summary>
        /// Gets or sets the upload order.
        /// </summary>
        /// <value>
        /// The upload order.
        /// </value>
        [ConfigXMLField("uploadOrder")]
        public int UploadOrder { get; set; }

        /// <summary>
        /// Gets or sets the downlaod order.
        /// </summary>
        /// <value>
        /// The downlaod order.
        /// </value>
        [ConfigXMLField("downloadOrder")]
        public int DownloadOrder { get; set; }
    }

}
