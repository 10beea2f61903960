/*
 * Holds seven settable strings and two flags with no logic or validation of its own; unset strings
 * stay null and unset flags stay false.
 */
namespace ProLink.Controls {
    public class CellModelComparer {
        
        public string FormatString {get;set;}
        public bool IsUnitText { get; set; }
        public bool IsDateField { get; set; }
        public string Label { get; set; }
        public string RowName { get; set; }
        public string ParameterName { get; set; }
        public string PropertyName { get; set; }
        public string ParameterDataItem { get; set; }
        public string IncludeIf { get; set; }

    }
}
