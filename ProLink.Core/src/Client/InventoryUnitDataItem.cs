/*
 * Builds the display text for an inventory unit by chaining lookups: the special unit's integer
 * selects an item in an enumeration, that item's Name leads to a data item whose Unit names a
 * totalizer definition, and the totalizer's value is turned into a label through the enumeration
 * named by its "Enum" property. Initialize does this chain and caches the result, which
 * GetFormatedText returns. Value-change events on the special unit and on the item's AlternateName
 * rerun Initialize, so the text follows the device.
 */
using System;

using log4net;


namespace ProLink.Core.Client
{
	public class InventoryUnitDataItem : DataItem
	{
		private readonly static ILog log = LogManager.GetLogger(typeof(BindableViscosityUnitDataItem));

		/// <summary>
		/// Holds the definition whose SpecialUnit Initialize reads on every rebuild.
		/// </summary>
		private DataItemDefinition dataItemDef = null;

		private IResourceProvider StringProvider;

		/// <summary>
		/// Is assigned only when a full chain succeeds, so a later failed lookup leaves the
		/// previous text in place.
		/// </summary>
		private string FormattedText = string.Empty;

		#region Constructors

		public InventoryUnitDataItem(DataItemDefinition dataItemDefinition, ClientNDDADevice device, IResourceProvider stringProvider)
			: base(dataItemDefinition, device, stringProvider)
		{
			/*
			 * We're using the special unit to determine the
			 * DataItemDefinition that contains the correct value,
			 * and then we're using the Unit property of that
			 * DataItemDefinition as the source for the text of
			 * this InventoryUnitDataItem object.
			*/
			
			dataItemDef = dataItemDefinition;
			StringProvider = stringProvider;

			 // Subscribing to the special unit's container means a change of selection rebuilds
			 // the text.
			 IValueContainer val = _Device.GetOrCreateValueContainer(dataItemDefinition.SpecialUnit);

			if (val != null)
			{
				// Removing the handler before adding it keeps this instance from attaching it
				// twice to the same container.
				val.ValueChanged -= new ValueChangedDelegate(InvTotalizerSource_ValueChanged);
				val.ValueChanged += new ValueChangedDelegate(InvTotalizerSource_ValueChanged);
			}

			// Computes the text at construction so GetFormatedText has a value before any change
			// event arrives.
			Initialize();

		}

		#endregion

		#region EventHandlers
		void InvTotalizerSource_ValueChanged(object sender, ValueChangedEventArgs args)
		{
			Initialize();
		}
		#endregion

		private void Initialize()
		{
			EnumerationDefinition enumerationT =  _Device.NDDADeviceConfiguration.GetEnumeration("ToalizerInventoryConfigurationEnumeration");
			EnumItemDefinition itemT = enumerationT.GetItemMatchingValue(_Device.ReadValue<int>(dataItemDef.SpecialUnit));
			
			if(itemT != null)
			{

				DataItemDefinition itemParentDataItem = _Device.GetDataItemDefinition(itemT.Name);
				
				if(itemParentDataItem != null && !string.IsNullOrWhiteSpace(itemParentDataItem.Unit))
				{
					DataItemDefinition Totalizer = _Device.GetDataItemDefinition(itemParentDataItem.Unit);
					if(Totalizer != null)
					{
						int  value = _Device.ReadValue<int>(Totalizer.Name);
						PropertyDefinition prop = Totalizer.GetElement("Enum") as PropertyDefinition;

						if(prop !=  null)
						{
							EnumerationDefinition enumeration =  _Device.NDDADeviceConfiguration.GetEnumeration(prop.Value);
							if(enumeration != null ) 
							{
								
								// These two values bypass the enumeration; the text comes from the
								// totalizer's own SpecialUnit through FormatText.
								if(value == 253 || value == 255)
								{
									FormattedText = FormatText(value.ToString(), Totalizer.Name);
								}
								else
								{
									EnumItemDefinition item = enumeration.GetItemMatchingValue(value);
									
									if(item != null)
									{
										FormattedText = StringProvider.GetString(item.Label);
									}
								}
								
								// The AlternateName item is resolved the same way but only to
								// subscribe, so its changes also rerun Initialize.
								itemParentDataItem = _Device.GetDataItemDefinition(itemT.AlternateName);

								if(itemParentDataItem != null && !string.IsNullOrWhiteSpace(itemParentDataItem.Unit))
								{
									Totalizer =  _Device.GetDataItemDefinition(itemParentDataItem.Unit);
									if(Totalizer != null)
									{
										IValueContainer val = _Device.GetOrCreateValueContainer(itemT.AlternateName);

										if (val != null)
										{
											val.ValueChanged -= new ValueChangedDelegate(InvTotalizerSourceUnitSource_ValueChanged);
											val.ValueChanged += new ValueChangedDelegate(InvTotalizerSourceUnitSource_ValueChanged);
										}
								
									}
								}
							}
						}
					 
					}
				}
			}
		}

		#region EventHandlers
		void InvTotalizerSourceUnitSource_ValueChanged(object sender, ValueChangedEventArgs args)
		{
			Initialize();
		}
		#endregion

		/// <summary>
		/// Returns the cached text without reading the device.
		/// </summary>
		public override string GetFormatedText()
		{
			return FormattedText;
		}

		/// <summary>
		/// Reads the named definition's SpecialUnit, strips NUL characters and trims, so "kg\0\0 "
		/// gives "kg"; a missing definition or a read that isn't good gives an empty string.
		/// </summary>
		public string FormatText(string itemvalue,string name)
		{
			

			object objVal = null;
			DataItemDefinition dataItemDef = _Device.GetDataItemDefinition(name);

			if (dataItemDef == null)
			{
				return string.Empty;
			}

			StatusCode result = _Device.Read(dataItemDef.SpecialUnit, out objVal);

			if (StatusCode.IsGood(result) && objVal != null)
			{
				string text = objVal.ToString().Replace("\0", "");
				text = text.Trim();

				return text;
			}

			return string.Empty;
		}
	}
}
