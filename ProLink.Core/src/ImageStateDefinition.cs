/*
 * A control definition for an image with states. It holds a default state, integer width and
 * height, and an action and action type kept in backing fields.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    [Serializable]
    public class ImageStateDefinition : ControlDefinition
    {
       [ConfigXMLField("defaultState")]
        public string DefaultState { get; set; }

        /// <summary>
        /// Unlike in ButtonDefinition, the action type has no default and stays null until
        /// configured.
        /// </summary>
        private string _ActionType;
        private string _Action;

        [ConfigXMLField("action")]
        public string Action
        {
            get
            {
                // A null action falls back to the inherited Name; an empty string is returned
                // unchanged.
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


        [ConfigXMLField("width")]
        public int Width { get; set; }

        [ConfigXMLField("height")]
        public int Height { get; set; }

    }
}
