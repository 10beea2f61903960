using System;

namespace ProLink.Core.Client
{
    /// <summary>
    ///   This data item class is used for SI_Special mass, volume units. 
    /// </summary>
    public class BindableSpecialUnitDataItem : EnumDataItem
    {
        #region Constructor
        /// <summary>
        ///  BindableSpecialUnitDataItem Constructor. Stores the device and resource provider 
        ///  as member objects.
        /// </summary>
        public BindableSpecialUnitDataItem(DataItemDefinition dataItemDefinition, ClientNDDADevice device, IResourceProvider stringProvider)
            : base(dataItemDefinition, device, stringProvider)
        { }
        #endregion

        /// <summary>
        /// Gets the text.
        /// </summary>
        public override string GetFormatedText()
        {
            // An unset value gives empty text instead of the base formatting.
            if (Value == null)
            {
                return string.Empty;
            }
            // To reflect one exceptional case
            if (base.CurrentEnumDataValue != null && base.CurrentEnumDataValue.EnumItemDefinition != null && !base.CurrentEnumDataValue.EnumItemDefinition.AlteredValue)
            {
                // && binds tighter than ||, so the vendor-code test applies only to 249; 253 and
                // 255 qualify for any vendor.
                if (Value.ToString() == "253" || Value.ToString() == "255" || Value.ToString() == "249"
                    && _Device.Identity.VendorCode == 38) //originally was set to CM_EPM.CM_EPM_DeviceTypeCode) 
                {
                    //only if there is substitution we will update its name , reading the system value will provide the same.
                    if ((base.DeviceValue == null || base.DeviceValue.ToString() == Value.ToString())
                     || (base.CurrentEnumDataValue.EnumItemDefinition.AlternateValue.ToString() == base.DeviceValue.ToString()))//BindableSpecialUnitDataItem additional clause added for the custom 'None' unit in EPM/CMs
                    {
                        object text = null;
                        DataItemDefinition _SpecialUnitdataItemDef = _Device.GetDataItemDefinition(Name);
                        if (_SpecialUnitdataItemDef == null)
                            return string.Empty;

                        StatusCode sc = _Device.Read(_SpecialUnitdataItemDef.SpecialUnit, out text);
                        if (StatusCode.IsGood(sc) && text != null)
                        {
                            // NUL padding and surrounding whitespace are removed from the device
                            // string.
                            return text.ToString().Replace("\0", "").Trim();
                        }
                    }
                }
            }
            return base.GetFormatedText();
        }

        #region Dispose
        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && Definition != null)
            {
                // Disposing the shared definition affects any other holder of the same definition
                // object.
                Definition.Dispose();
                Definition = null;
            }
            base.Dispose(isDisposing);
        }
        #endregion Dispose
    }
}
