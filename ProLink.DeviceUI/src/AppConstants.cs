namespace ProLink.DeviceUI
{
    /// <summary>
    /// Names the frequency, secondary frequency, secondary mA and discrete output settings screens use: the property
    /// grid widgets their read-only screens read from (XxxWidgetName: the widget's name, "XxxWidget", as the read-only
    /// widgets are named "XxxPropertyGridReadOnlyWidget"), the read-only screens' radio button controls
    /// (XxxControlName: the control's name, "XxxControl"), and, in ItemName and OperationName, the device data items
    /// and the operation they name; each value is the name without the trailing "Name".
    /// </summary>
    public static class AppConstants
    {
        public const string DiscreteOutputPropertyGridWidgetName = "DiscreteOutputPropertyGridWidget";
        public const string DiscreteOutput2PropertyGridWidgetName = "DiscreteOutput2PropertyGridWidget";
        public const string DiscreteOutput3PropertyGridWidgetName = "DiscreteOutput3PropertyGridWidget";
        public const string FrequencyOutputPropertyGridWidgetName = "FrequencyOutputPropertyGridWidget";
        public const string SecondaryFrequencyOutputPropertyGridWidgetName = "SecondaryFrequencyOutputPropertyGridWidget";
        public const string FOFixedReadOnlyControlName = "FOFixedReadOnlyControl";
        public const string FOFixedVariableReadOnlyControlName = "FOFixedVariableReadOnlyControl";
        public const string FO2FixedReadOnlyControlName = "FO2FixedReadOnlyControl";
        public const string FO2FixedVariableReadOnlyControlName = "FO2FixedVariableReadOnlyControl";
        public const string OnDO1ReadOnlyControlName = "OnDO1ReadOnlyControl";
        public const string OffDO1ReadOnlyControlName = "OffDO1ReadOnlyControl";
        public const string OnDO2ReadOnlyControlName = "OnDO2ReadOnlyControl";
        public const string OffDO2ReadOnlyControlName = "OffDO2ReadOnlyControl";
        public const string OnDO3ReadOnlyControlName = "OnDO3ReadOnlyControl";
        public const string OffDO3ReadOnlyControlName = "OffDO3ReadOnlyControl";

        /// <summary>
        /// Names of the device data items; each value is the item's name.
        /// </summary>
        public static class ItemName
        {
            public const string FixedFrequency = "FixedFrequency";
            public const string FrequencyOutputFlowrate = "FrequencyOutputFlowrate";
            public const string FrequencyOutputFrequency = "FrequencyOutputFrequency";
            public const string FrequencyOutputVariable = "FrequencyOutputVariable";
            public const string OnDO1 = "OnDO1";
            public const string OnDO2 = "OnDO2";
            public const string OnDO3 = "OnDO3";
            public const string SecondaryFrequencyOutput2FixedMode = "SecondaryFrequencyOutput2FixedMode";
            public const string SecondaryFrequencyOutputVariable = "SecondaryFrequencyOutputVariable";
            public const string SecondaryMaOFixed = "SecondaryMaOFixed";
            public const string SecondaryMaOutputFixed = "SecondaryMaOutputFixed";
            public const string SecondaryVariableAt20mA = "SecondaryVariableAt20mA";
            public const string SecondaryVariableAt4mA = "SecondaryVariableAt4mA";
            public const string SecondaryVariableCodeHART = "SecondaryVariableCodeHART";
        }

        /// <summary>
        /// Names of the operations run through ExecuteOperation; each value is the operation's name.
        /// </summary>
        public static class OperationName
        {
            public const string SecondaryOutputSettingsReadOnlyOperation = "SecondaryOutputSettingsReadOnlyOperation";
        }
    }
}
