/*
 * Settable name, label, width, style and initialisation flag for a bound control; ControlType
 * takes one of the ControlStyle values Wave, Line, TextUnit, Plain or SelectButton.
 */
namespace ProLink.Controls
{
    public interface IBindControl
    {
        string ControlName { get; set; }
        ControlStyle ControlType { get; set; }
        string ControlLabel  { get; set; }
        bool ControlInitializeRequired  { get; set; }
        int ControlWidth { get; set; }

        void ControlInitialize();
    }
}
