/*
 * A control definition holding an integer increment and a float minimum and maximum, each in a
 * backing field.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
	[Serializable]
	public class UpdownControlDefinition : ControlDefinition
	{
		public UpdownControlDefinition()
		{
			// All three start at 1, so an unconfigured control has both its minimum and maximum at
			// 1 and steps by 1.
			_IncrementValue = 1;
			_MaxValue = 1;
			_MinValue = 1;
		}

		private int _IncrementValue;
		private float _MaxValue;
		private float _MinValue;

		[ConfigXMLField("incrementValue")]
		public int IncrementValue 
		{ 
			get {
				return _IncrementValue;
			}
			set
			{
				_IncrementValue = value;
			}
		}
		[ConfigXMLField("maxValue")]
		public float MaxValue 
		{
			get
			{
				return _MaxValue;
			}
			set
			{
				_MaxValue = value;
			}
		}
		[ConfigXMLField("minValue")]
		public float MinValue 
		{
			get
			{
				return _MinValue;
			}
			set
			{
				_MinValue = value;
			}
		}
	}
}
