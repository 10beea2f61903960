using System;

namespace GALRAVIO.Device
{
    //=============================================================================
    //======================= Transmitter Information ============================
    //=============================================================================
    public static class GalravioTransmitter
    {
        //Infrared, version 1.0
        public const int TYPE_2700_CONFIGIO = 36; //2700 (Infrared: Analog/Digital config I/O).
        /// <summary>
        /// Values here are device-reported type codes, not a sequence, so the order in this file
        /// has no meaning.
        /// </summary>
        public const int TYPE_1500 = 37; //1500.
        public const int TYPE_2700_ISOUTPUT = 38; //2700 IS output.
        public const int TYPE_1700_ISOUTPUT = 39; //1700 IS output.
        public const int TYPE_1700_ANALOG = 41; //1700 
        public const int TYPE_2700_ANALOG = 42; //2700 
        public const int TYPE_2700_FIELDBUS = 43; //2700 
        public const int TYPE_2700_PROFIBUS = 44; //2700 
        public const int TYPE_2750_CONFIGIO = 45; //2750 
        /// <summary>
        /// Value 40 lies between 39 and 41 even though it is listed last.
        /// </summary>
        public const int TYPE_700_CORE = 40; //700

        //Used for all 800 ECP (SIIS).
        public const int TYPE_800_ECP = 50; //800 ECP

        //Infrared, version 2.0
        public const int TYPE_1400_ANALOG = 51; //1400 = USE 1535 instead.
        public const int TYPE_2400_ANALOG = 52; //2400 
        public const int TYPE_2400_FIELDBUS = 53; //2400 
        public const int TYPE_2400_DEVICENET = 54; //2400 
        public const int TYPE_2400_PROFIBUS = 55; //2400 

        public const int TYPE_FMT = 57; //9739 (field mount transmitter).
        public const int TYPE_2200S = 58; //2200S (sensor-less transmitter).
        public const int TYPE_FMT_PROFIBUS = 59; //9739 profibus (field mount transmitter).
        /// <summary>
        /// Value 80 is also the value of SensorTypeCode.SM_E400M_IS, so check which list a code
        /// came from.
        /// </summary>
        public const int TYPE_800M_ECP = 80; //800 family of SMART PMV

        //Sensor only types, special emulation for testing:
        public const int TYPE_IFT_9701_03 = 30; //IFT-9701-03.
        /// <summary>
        /// Several sensor-only codes reuse values found elsewhere in this class; see TYPE_GDM_SGM
        /// and TYPE_RFT_9739, which are both 21.
        /// </summary>
        public const int TYPE_RFT_9712 = 7; //RFT-9712
        public const int TYPE_RFT_9739 = 21; //RFT-9739
        public const int TYPE_RFT_9709 = 33; //RFT-9709
        public const int TYPE_ALTUS_NOC = 60; //Compressed air
        public const int TYPE_SERIES3000 = 65;

        /// <summary>
        /// The codes 998 and 999 lie outside the range of real device types.
        /// </summary>
        public const int TYPE_ALL = 999; //Send to all transmitters.
        public const int TYPE_MVD = 998; //MVD Bootloader 
        /// <summary>
        /// Shares value 22 with TYPE_FORK, so a lookup by value cannot tell the two apart.
        /// </summary>
        public const int TYPE_MVD_9739 = 22; //MVD Bootloader (Gen4ss Main Board Type)
        public const int TYPE_Neptune_LNG = 24; //Neptune LNG


        /// <summary>
        /// 361 and 421 are outside the two-digit range the other types use.
        /// </summary>
        public const int TYPE_2500 = 361; //2500 transmitter, sensor-less with ethernet
        public const int TYPE_2700AQIMING = 421; //2700 integral core board #2 with sensor support (manifold).
        public const int TYPE_ORION = 61; //2400,2500,2700/2800 with EMBER board
        public const int TYPE_FORK = 22; // EMBER+ISAC FORK design
        /// <summary>
        /// Shares value 23 with TYPE_Mercury, and 21 is shared between TYPE_GDM_SGM and
        /// TYPE_RFT_9739.
        /// </summary>
        public const int TYPE_CDM = 23; // Control Density Meter
        public const int TYPE_GDM_SGM = 21; // Small Gas Mass (GDM)

        //Gen5
        public const int TYPE_Gen5 = 70;
        public const int TYPE_5700IS = 71;
        public const int TYPE_5700E = 72;
        public const int TYPE_5700F = 73;
        public const int TYPE_5700P = 74;

        // Mercury (redefine CDM)
        public const int TYPE_Mercury = 23; // MERCURY SENSOR

        //Sirius
        public const int TYPE_4200 = 75;
        /// <summary>
        /// The Sirius codes are not in numeric order: 75, 78, 76, 77, 79, 82.
        /// </summary>
        public const int TYPE_1600E = 78;
        public const int TYPE_4700 = 76;
        public const int TYPE_824_ACP = 77;
        public const int TYPE_1600C = 79;
        public const int TYPE_4700IS = 82;



    }//End of class.
}//End of namespace.
