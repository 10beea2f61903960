/*
 * Holds the configuration for one alert: names for its active, severity and acknowledge items,
 * plus a code, resolution text, an image and whether the acknowledge checkbox shows. Each value is
 * bound to an XML attribute through ConfigXMLField and backed by a private field.
 */
using ProLink.Core.Configuration;
using System;

namespace ProLink.Core {
	/// <summary>
	/// Configuration definition for Alert widget on meter status screen.
	/// Alerts on devcie like Void/ Slug/ ZeroCut
	/// </summary>
	[Serializable]
	public class MCAlertDefinition : ElementDefinition {
		/// <summary>
		/// String fields start empty rather than null, so a value that is never assigned reads as
		/// an empty string.
		/// </summary>
		private string _resolution = String.Empty;

		[ConfigXMLField("ackCheckboxVisibility")]
		public bool AckCheckboxVisibility {
			get { return this._AckCheckboxVisibility; }
			set { this._AckCheckboxVisibility = value; }
		}

		[ConfigXMLField("resolution")]
		public string Resolution {
			get { return this._resolution; }
			set { this._resolution = value; }
		}

		/// <summary>
		/// Declared below its property; starts true, so the acknowledge checkbox setting is on
		/// unless assigned otherwise.
		/// </summary>
		private bool _AckCheckboxVisibility = true;

		private string _acknowledgeItemName = String.Empty;

		[ConfigXMLField("acknowledgeItem")]
		public string AcknowledgeItemName {
			get { return this._acknowledgeItemName; }
			set { this._acknowledgeItemName = value; }
		}

		private string _activeItemName = String.Empty;

		[ConfigXMLField("activeItem")]
		public string ActiveItemName {
			get { return this._activeItemName; }
			set { this._activeItemName = value; }
		}

		private string _severityItemName = String.Empty;

		[ConfigXMLField("severityItem")]
		public string SeverityItemName {
			get { return this._severityItemName; }
			set { this._severityItemName = value; }
		}

		private string _code = String.Empty;

		[ConfigXMLField("code")]
		public string Code {
			get { return this._code; }
			set { this._code = value; }
		}

		private string _AlertImage = String.Empty;

		[ConfigXMLField("alertImage")]
		public string AlertImage {
			get { return this._AlertImage; }
			set { this._AlertImage = value; }
		}
	}

}
