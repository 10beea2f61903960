using System;
using ProLink.Core.Configuration;


namespace ProLink.Core
{
	[Serializable]
	public class WaveTextBoxDefinition : WaveControlDefinition
	{
		/// <summary>
		/// Units are shown, and the unit displayer is included, unless the XML turns them off.
		/// </summary>
		public WaveTextBoxDefinition()
		{
			ShowUnit = true;
		}

		private bool _includeUnit = true;

		/// <summary>
		/// Gets or sets a value indicating whether this  is includes the data unit displayer.
		/// </summary>
		[ConfigXMLField("includeUnit")]
		public bool IncludeUnit { get { return _includeUnit; } set { _includeUnit = value; } }
        
	}
}
