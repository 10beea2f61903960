/*
 * Holds a button's configured settings, each tied to a ConfigXMLField key. The constructor seeds
 * the action type and alignment. The action falls back to the inherited Name when none was set.
 * Link, image and file-open button definitions derive from it and inherit these defaults.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    [Serializable]
    public class ButtonDefinition : ControlDefinition
    {
        public ButtonDefinition()
        {
            // These defaults are assigned during construction, before any configured value can be
            // set. A button without actionType therefore reads "Event", and one without
            // horizontalAlignment reads "Left".
            _ActionType = "Event";
            _HorizontalAlignment = "Left";
        }
        [ConfigXMLField("margin")]
        public string Margin { get; set; }

        private string _ActionType;
        private string _Action;
        private bool _IsDefault;
        private string _HorizontalAlignment;
		/// <summary>
		/// Both width bounds default to zero when the configuration gives no value.
		/// </summary>
		private int _minwidth = 0;
		private int _maxwidth = 0;

        [ConfigXMLField("action")]
        public string Action
        {
            get
            {
                // A null backing field means no action was set, so the inherited Name is returned
                // instead; an empty string is returned unchanged.
                if (_Action == null)
                {
                    return Name;
                }
                return _Action;
            }
            set
            {
                _Action = value;
            }
        }

        [ConfigXMLField("isDefault")]
        public bool IsDefault
        {
            get
            {
                return _IsDefault;
            }
            set
            {
                _IsDefault = value;
            }
        }

        [ConfigXMLField("actionType")]
        public string ActionType
        {
            get
            {
                return _ActionType;
            }
            set
            {
                _ActionType = value;
            }
        }

        [ConfigXMLField("horizontalAlignment")]
        public string HorizontalAlignment
        {
            get
            {
                return _HorizontalAlignment;
            }
            set
            {
                _HorizontalAlignment = value;
            }
        }

		[ConfigXMLField("minwidth")]
		public int MinWidth
		{
			get
			{
				return _minwidth;
			}
			set
			{
				_minwidth = value;
			}
		}

		[ConfigXMLField("maxwidth")]
		public int MaxWidth
		{
			get
			{
				return _maxwidth;
			}
			set
			{
				_maxwidth = value;
			}
		}

    }
}
