using System;
using NLog;

namespace ProLink.Core.Client
{
    /// <summary>
    /// This data item returns the unit for the viscosity.
    /// It follows the items DEN_ReferredViscMethod and MatrixDataUnit: with referred method 2 and a
    /// matrix data unit of 163, or with any other referred method, the kinematic viscosity units are used;
    /// with referred method 2 and any other matrix data unit the dynamic viscosity units are used.
    /// </summary>
    ///
    public class BindableViscosityUnitDataItem : EnumDataItem
    {
        #region Private members
        private string FormattedText;
        private Logger log = LogManager.GetCurrentClassLogger();
        // The containers the handler is added to, kept so that Dispose removes it from the same ones.
        private readonly IValueContainer vc1, vc2, vc3, vc4;
        #endregion

        #region Constructor

        /// <summary>
        ///  BindableViscosityUnitDataItem Constructor. Stores the device and resource provider 
        ///  as member objects.
        ///  Subscribes to DEN_ReferredViscMethod item (required to call GetFormatedText()).
        ///  Uses the super class to complete the rest of the initialization.
        /// </summary>
        public BindableViscosityUnitDataItem(DataItemDefinition dataItemDefinition, ClientNDDADevice device, IResourceProvider stringProvider)
            : base(dataItemDefinition, device, stringProvider)
        {
            // All four containers feed the same handler, so a change in method, matrix unit or
            // either unit list rebuilds the enumeration and text through Initialize.
            vc1 = _Device.GetOrCreateValueContainer("DEN_ReferredViscMethod");
            if (vc1 != null)
            {
                // Removing before adding keeps a single handler on the container even if the same
                // container instance was already hooked.
                vc1.ValueChanged -= ReferredViscMethod_ValueChanged;
                vc1.ValueChanged += ReferredViscMethod_ValueChanged;
            }
            vc2 = _Device.GetOrCreateValueContainer("MatrixDataUnit");
            if (vc2 != null)
            {
                vc2.ValueChanged -= ReferredViscMethod_ValueChanged;
                vc2.ValueChanged += ReferredViscMethod_ValueChanged;
            }
            vc3 = _Device.GetOrCreateValueContainer("DEN_KinematicViscosityUnits");
            if (vc3 != null)
            {
                vc3.ValueChanged -= ReferredViscMethod_ValueChanged;
                vc3.ValueChanged += ReferredViscMethod_ValueChanged;
            }
            vc4 = _Device.GetOrCreateValueContainer("DEN_DynamicViscosityUnits");
            if (vc4 != null)
            {
                vc4.ValueChanged -= ReferredViscMethod_ValueChanged;
                vc4.ValueChanged += ReferredViscMethod_ValueChanged;
            }

            // Runs after the subscriptions so the first text and value are set even if no change
            // event ever fires.
            Initialize();
        }

        #endregion Constructor

        #region methods

        private void Initialize()
        {
            string value;
            string dataname;
            string Viscosityvalue;
            // Only method 2 can select the dynamic list; every other method value, including zero
            // from an unread item, falls through to the kinematic list.
            if (_Device.ReadValue<int>("DEN_ReferredViscMethod") == 2)
            {
                // With method 2, only matrix unit 163 keeps the kinematic list; any other value
                // switches to dynamic.
                if (_Device.ReadValue<int>("MatrixDataUnit") == 163)
                {
                    Viscosityvalue = _Device.ReadValue<string>("DEN_KinematicViscosityUnits");
                    // The enumeration must be attached before FormatText, because FormatText
                    // searches this.Enumeration for the matching label.
                    AttachEnumeration(_Device.NDDADeviceConfiguration.GetEnumeration("DEN_KinematicViscosityUnitsEnumeration"));
                    dataname = "DEN_KinematicViscosityUnits";
                    FormattedText = FormatText(Viscosityvalue, dataname);
                    SetValue(Viscosityvalue);
                }
                else
                {
                    //If the Matrix Uncertainty Unit is NOT Kinematic maybe it is Dynamic.
                    AttachEnumeration(_Device.NDDADeviceConfiguration.GetEnumeration("DEN_DynamicViscosityUnitsEnumeration"));
                    dataname = "DEN_DynamicViscosityUnits";
                    value = _Device.ReadValue<string>("DEN_DynamicViscosityUnits");
                    FormattedText = FormatText(value, dataname);
                    SetValue(value);
                }

            }
            else
            {
                AttachEnumeration(_Device.NDDADeviceConfiguration.GetEnumeration("DEN_KinematicViscosityUnitsEnumeration"));
                dataname = "DEN_KinematicViscosityUnits";
                {
                    string Kinematicvalue = _Device.ReadValue<string>("DEN_KinematicViscosityUnits");
                    FormattedText = FormatText(Kinematicvalue, dataname);
                    SetValue(Kinematicvalue);
                }
            }
        }

        #endregion methods

        #region Event Handlers
        void ReferredViscMethod_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            Initialize();
        }
        #endregion Event Handlers

        #region Public Overridden Methods

        /// <summary>
        /// Get the formatted Text of the BindableViscosityUnitDataItem.
        /// Please refer to the summary header of this class file for details.
        ///  </summary>
        /// <returns>The formatted text of the BindableViscosityUnitDataItem</returns>
        ///
        public override string GetFormatedText()
        {
            return FormattedText;
        }

        /// <summary>
        /// Codes 253 and 255 are read as free text from the definition's SpecialUnit item; any
        /// other code is mapped to its enumeration label, and the raw code is returned if no label
        /// matches.
        /// </summary>
        public string FormatText(string itemvalue, string name)
        {
            //Need to handle for 253 and 255 cases.
            if (itemvalue == "253" || itemvalue == "255")
            {
                object tempvalue = null;
                DataItemDefinition SpecialUnitdataItemDef = _Device.GetDataItemDefinition(name);
                // Without a definition there is no SpecialUnit item to read, so the special text
                // is empty.
                if (SpecialUnitdataItemDef == null)
                    return string.Empty;

                StatusCode sc = _Device.Read(SpecialUnitdataItemDef.SpecialUnit, out tempvalue);
                if (StatusCode.IsGood(sc) && tempvalue != null)
                {
                    // The device string may carry NUL padding, so the NULs are removed and the
                    // result trimmed, for example "cSt\0\0" becomes "cSt".
                    return tempvalue.ToString().Replace("\0", "").Trim();
                }
                return string.Empty;
            }
            else
            {
                try
                {
                    // A failure while walking the enumeration is only logged; the raw code is
                    // still returned below.
                    foreach (EnumItem eitem in this.Enumeration)
                    {
                        if (eitem.Value.ToString() == itemvalue)
                        {
                            return eitem.Text;
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Error while formatting", ex);
                }
                return itemvalue;
            }
        }
        #endregion Public Overridden Methods 

        #region Dispose
        /// <summary>
        /// Removes the handler from the containers it was added to. The device keeps those
        /// containers, so they would otherwise keep this item alive and re-initialize it on every
        /// change.
        /// </summary>
        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                foreach (IValueContainer vc in new[] { vc1, vc2, vc3, vc4 })
                {
                    if (vc != null)
                    {
                        vc.ValueChanged -= ReferredViscMethod_ValueChanged;
                    }
                }
            }
            base.Dispose(isDisposing);
        }
        #endregion Dispose
    }
}
