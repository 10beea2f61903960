/*
 * Reports which special equation type the device's DEN_SpecialEquationType item holds, answering
 * per query name. The constructor hooks the item's value container when the configuration defines
 * the tag, so later changes update SpecialEquationType. Initialize then seeds the code from the
 * load-time cache or, failing that, from a direct read. IsFeatureEnabled matches the requested
 * name against the stored code.
 */
using ProLink.Core.Client;
using System;
namespace ProLink.Density
{
    public class IsSpecialEquationType : FeatureBase, IFeature
    {
        #region Properties
        public System.Collections.Generic.Dictionary<string, object> OldValueDic { get; set; }
        public System.Collections.Generic.Dictionary<string, object> CurrentValueDic { get; set; }
        /// <summary>
        /// Defaults to 0, so until a value is read a query for IsSpecialEquationTypeGeneral answers
        /// true.
        /// </summary>
        private int SpecialEquationType { get; set; }
        #endregion

        #region Constructor
        public IsSpecialEquationType(string value, ClientNDDADevice device)
            : base(value, device)
        {
            // Without the tag no change handler is attached, and only the single read in
            // Initialize sets the code.
            if (device.NDDADeviceConfiguration.GetDataItemTag("DEN_SpecialEquationType") != null)
            {
                var container = device.GetOrCreateValueContainer("DEN_SpecialEquationType");
                if (container != null)
                {
                    container.ValueChanged += container_ValueChanged;
                }
            }
            Initialize();
        }

        private void container_ValueChanged(object sender, ProLink.Core.ValueChangedEventArgs args)
        {
            // Null values are skipped, keeping the last code. Convert.ToInt16 throws for values
            // outside the Int16 range or for non-numeric text.
            if (args.Value != null)
            {
                SpecialEquationType = Convert.ToInt16(args.Value);
            }
        }
        #endregion

        #region Methods
        private void Initialize()
        {
            object value = null;
            ProLink.Core.StatusCode result = ProLink.Core.StatusCode.Good;
            // The cached entry is used only if it exists and is non-null; in that branch the
            // status stays Good.
            if (_Device.DataSource.ReadonLoadValueResultCollection != null && _Device.DataSource.ReadonLoadValueResultCollection.Contains("DEN_SpecialEquationType")
                && _Device.DataSource.ReadonLoadValueResultCollection["DEN_SpecialEquationType"].Value != null)
            {
                value = _Device.DataSource.ReadonLoadValueResultCollection["DEN_SpecialEquationType"].Value;
            }
            else
            {
                result = _Device.Read("DEN_SpecialEquationType", out value);
            }

            // On a bad status or a null value, the code keeps its earlier value.
            if (ProLink.Core.StatusCode.IsGood(result) && value != null)
            {
                SpecialEquationType = Convert.ToInt16(value);
            }
        }

        /// <summary>
        /// returns feature control is visible
        /// </summary>
        public bool IsFeatureEnabled(string name)
        {
            // Each name is true for exactly one code: Quartic for 2, Exponential for 1, General
            // for 0 and None for 99. For example, a stored 2 makes only
            // IsSpecialEquationTypeQuartic true, while a code such as 3, or any unlisted name,
            // gives false.
            if ((name == "IsSpecialEquationTypeQuartic" && SpecialEquationType == 2) ||
                (name == "IsSpecialEquationTypeExponential" && SpecialEquationType == 1) ||
                (name == "IsSpecialEquationTypeGeneral" && SpecialEquationType == 0) ||
                (name == "IsSpecialEquationTypeNone" && SpecialEquationType == 99))
            {
                return true;
            }

            return false;
        }
        #endregion
    }
}
