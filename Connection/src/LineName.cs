/*
 * Names three line segments, with fixed values 0 to 2.
 */
namespace Connection
{
    public enum LineName
    {
        Starting_Horizontal_Line = 0,
        Middle_Vertical_Line = 1,
        Ending_Horizontal_Line = 2
    }
}
