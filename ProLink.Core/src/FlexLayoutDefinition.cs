/*
 * A layout definition whose constructor runs after ControlDefinition's, so its Scroll = true
 * overrides the base default of false. It also presets horizontal orientation and "strech"
 * alignment on both axes.
 */
using System;
using ProLink.Core.Configuration;
namespace ProLink.Core
{
	[Serializable]
    public class FlexLayoutDefinition : LayoutDefinition
	{
		public FlexLayoutDefinition ()
		{
            Scroll = true;
			Orientation = "Horizontal";
			VerticalAlignment = "strech";
			HorizontalAlignment = "strech";
            ReLoadAlphabeticalOrderonlanguageChange = false;
        }

        #region Public Variables

        /// <summary>
        /// Redeclares Orientation under the same key, hiding ControlDefinition.Orientation. The
        /// constructor's "Horizontal" goes to this property, so the base one stays null.
        /// </summary>
        [ConfigXMLField("orientation")]
        public string Orientation { get; set; }

        [ConfigXMLField("reLoadAlphabeticalOrderonlanguageChange")]
        public bool ReLoadAlphabeticalOrderonlanguageChange { get; set; }
        #endregion
    }
}
