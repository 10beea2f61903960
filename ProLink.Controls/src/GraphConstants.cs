/*
 * Holds shared integer and float constants for graph controls, such as menu indexes, a variable
 * limit and point counts.
 */
namespace ProLink.Controls
{
    public class GraphConstants
    {
        public const int MAXIMIZE_MENU_INDEX = 0;
        public const int REMOVE_VARIABLE = 1;
        public const int MAX_VARIABLE_COUNT = 4;
        public const float NULL_DATA_VALUE = -9999f;
        public const int DATA_POINTS = 20;
        public const int POINTS_TO_GRAPH = 20;
    }
}
