namespace GALRAVIO.Device
{
    //=============================================================================
    //==================== GALRAVIO Device Update Rate =================================
    //=============================================================================

    public static class GalravioDeviceUpdateRate
    {
        //GALRAVIO pushes updates to interested parties at this rate.
        public const int UPDATE_NORMAL = 20;  //20 Hz
        /// <summary>
        /// Faster push rate, used when a special update mode is active.
        /// </summary>
        public const int UPDATE_SPECIAL = 100; //100 Hz
        //
        public const int UPDATE_HART_NORMAL = 0; //Piggy-back on device update, don't loop.
        /// <summary>
        /// The HART special rate is far below the normal device rate of 20 Hz.
        /// </summary>
        public const int UPDATE_HART_SPECIAL = 2; //2 Hz
        //
        public const int UPDATE_GEN5_SPECIAL = 200; //200 Hz

    }//End of class.

}//End of namespace
