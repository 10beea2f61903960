using ProLink.Core;
using ProLink.Core.Configuration;

namespace ProLink.DeviceUI
{
    public class FixDiscreteOutputState_Value
    {
        /// <summary>
        /// DO_STATE as the state argument means release rather than fix; it matches the 255 reset
        /// value UnFix writes.
        /// </summary>
        public const int DO_STATE = 255; // User Value
        public const int INITIALDO_VALUE = -1; // Device Value
        /// <summary>
        /// Indexes of the outputs passed as DOVal to FixUnfixDO.
        /// </summary>
        public const int DO1_VALUE = 0; // Device Value
        public const int DO2_VALUE = 1; // Device Value
        public const int DO3_VALUE = 2; // Device Value
        public const int PRECISIONDO_VALUE = 3;
        public const int DOFIX_VALUE = 0;	//User Value
        public const int DOUNFIX_VALUE = 1;	// User Value
    }
}
