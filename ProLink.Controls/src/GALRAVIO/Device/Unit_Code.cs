/*
 * Numeric unit codes for temperature, density, pressure, mass flow, volume flow, time and base
 * mass and volume units, in an int-backed enum grouped by quantity rather than by value. The
 * groups interleave numerically and a few values are shared between members, so a value alone does
 * not always give back one name. No member is 0, so default(Unit_Code) names no unit.
 */
namespace GALRAVIO.Device
{
    public enum Unit_Code
    {
        //Temp
        TU_CELSIUS                      = 32,
        TU_FAHRENHEIT                   = 33,
        TU_RANKINE                      = 34,
        TU_KELVIN                       = 35,
        //Density
        DU_SG                           = 90,
        DU_GRAMS_PER_CUCENTIMETER       = 91,
        DU_KG_PER_CUMETER               = 92,
        DU_POUNDS_PER_USGAL             = 93,
        DU_POUNDS_PER_CUFT              = 94,
        DU_GRAMS_PER_MILLILITER         = 95,
        DU_KG_PER_LITER                 = 96,
        DU_GRAMS_PER_LITER              = 97,
        DU_POUNDS_PER_CUINCH            = 98,
        DU_SHORT_TONS_PER_CUYD          = 99,
        DU_DEGREES_BAUME_HEAVY          = 102,
        DU_DEGREES_BAUME_LIGHT          = 103,
        DU_DEGRESS_API                  = 104, 
        
        //Pressure
        PU_IN_H20_68_DEG_F              = 1,    
        /// <summary>
        /// Pressure codes run from 1 to 14 without a gap, then jump to 145 and 237 to 239, so a
        /// range test of 1 to 14 misses the last four.
        /// </summary>
        PU_IN_HG_0_DEG_C                = 2,     
        PU_FT_H20_68_DEG_F              = 3,     
        PU_MM_H20_68_DEG_F              = 4,     
        PU_MM_HG_0_DEG_C                = 5,     
        PU_PSI                          = 6,     
        PU_BAR                          = 7,     
        PU_MBAR                         = 8,     
        PU_GRAM_PER_CM2                 = 9,      
        PU_KG_PER_CM2                   = 10,       
        PU_PA                           = 11,       
        PU_KPA                          = 12,       
        PU_TORR                         = 13,       
        PU_ATM                          = 14,
        PU_IN_H20_60_DEG_F              = 145,      
        PU_MPA                          = 237,      
        PU_IN_H20_4_DEG_C               = 238,      
        PU_MM_H20_4_DEG_C               = 239,      

        //Mass Flow
        MU_GM_PER_SEC                   = 70, 
        /// <summary>
        /// Mass flow codes from 70 to 88 run without a gap.
        /// </summary>
        MU_GM_PER_MIN                   = 71, 
        MU_GM_PER_HR                    = 72, 
        MU_KG_PER_SEC                   = 73, 
        MU_KG_PER_MIN                   = 74,
        MU_KG_PER_HR                    = 75, 
        MU_KG_PER_DAY                   = 76, 
        MU_MT_PER_MIN                   = 77, 
        MU_MT_PER_HR                    = 78, 
        MU_MT_PER_DAY                   = 79, 
        MU_LB_PER_SEC                   = 80, 
        MU_LB_PER_MIN                   = 81, 
        MU_LB_PER_HR                    = 82, 
        MU_LB_PER_DAY                   = 83, 
        MU_STON_PER_MIN                 = 84, 
        MU_STON_PER_HR                  = 85, 
        MU_STON_PER_DAY                 = 86, 
        MU_LTON_PER_HR                  = 87, 
        MU_LTON_PER_DAY                 = 88, 

        //Mass Flow
        MU_MT_PER_SEC                   = 7700, 
        MU_STON_PER_SEC                 = 8400, 
        MU_LTON_PER_MIN                 = 8700, 
        MU_LTON_PER_SEC                 = 8800, 
        MU_GM_PER_DAY                   = 7000, 

        //Liquid Volume Flow
        VU_L_PER_DAY                    = 2400, 
        VU_B_PER_SEC                    = 132, 
        VU_B_PER_MIN                    = 133, 
        VU_B_PER_HR                     = 134, 
        VU_B_PER_DAY                    = 135, 
        /// <summary>
        /// VU_BB_PER_SEC, VU_BB_PER_MIN and VU_BB_PER_HR share 170, 171 and 172 with
        /// Base_Volume_In_BEERBARRELS, Base_GSV_IN_SL and Base_GSV_IN_SM3; C# allows this, but a
        /// switch cannot list both members of a pair as cases, and turning 171 back into a name
        /// yields only one of them.
        /// </summary>
        VU_BB_PER_SEC                   = 170, 
        VU_BB_PER_MIN                   = 171, 
        VU_BB_PER_HR                    = 172, 
        VU_BB_PER_DAY                   = 173, 
        /// <summary>
        /// Volume flow codes are scattered (26, 15, 130 and 27 for cubic feet), so the per-second,
        /// minute, hour and day units of one volume follow no fixed offset.
        /// </summary>
        VU_FT3_PER_SEC                  = 26, 
        VU_FT3_PER_MIN                  = 15, 
        VU_FT3_PER_HR                   = 130, 
        VU_FT3_PER_DAY                  = 27, 
        VU_IMPGAL_PER_SEC               = 137, 
        VU_IMPGAL_PER_MIN               = 18, 
        VU_IMPGAL_PER_HR                = 30, 
        VU_IMPGAL_PER_DAY               = 31, 
        VU_L_PER_SEC                    = 24, 
        VU_L_PER_MIN                    = 17, 
        VU_L_PER_HR                     = 138, 
        VU_USGal_PER_SEC                = 22, 
        VU_USGal_PER_MIN                = 16, 
        VU_USGal_PER_HR                 = 136, 
        VU_USGal_PER_DAY                = 235, 
        VU_M3_PER_SEC                   = 28, 
        VU_M3_PER_MIN                   = 131, 
        VU_M3_PER_HR                    = 19, 
        VU_M3_PER_DAY                   = 29, 
        VU_NL_PER_SEC                   = 176, 
        VU_NL_PER_MIN                   = 175, 
        VU_NL_PER_HR                    = 122, 
        VU_NL_PER_DAY                   = 174, 
        VU_SL_PER_SEC                   = 180, 
        VU_SL_PER_MIN                   = 179, 
        VU_SL_PER_HR                    = 178, 
        VU_SL_PER_DAY                   = 177, 
        VU_SM3_PER_SEC                  = 190, 
        VU_SM3_PER_MIN                  = 189, 
        VU_SM3_PER_HR                   = 188, 
        VU_SM3_PER_DAY                  = 187, 
        VU_NM3_PER_SEC                  = 183, 
        VU_NM3_PER_MIN                  = 182, 
        VU_NM3_PER_HR                   = 121, 
        VU_NM3_PER_DAY                  = 181, 
        VU_SCF_PER_SEC                  = 186, 
        VU_SCF_PER_MIN                  = 123, 
        VU_SCF_PER_HR                   = 185, 
        VU_SCF_PER_DAY                  = 184, 
        VU_MilL_PER_Day                 = 25, 
        VU_MilUSGal_PER_DAY             = 23, 

        //Time Units
        Time_Min                        = 50,
        TIME_SEC                        = 51,
        Time_Hour                       = 52,
        Time_Day                        = 53,

        // Base mass units
        Base_Mass_In_Gram               = 60,
        Base_Mass_In_KG                 = 61,
        Base_Mass_In_mTON               = 62,
        Base_Mass_In_LBS                = 63,
        Base_Mass_In_sTON               = 64,
        Base_Mass_In_lTON               = 65,

        // Base liquid volume units
        Base_Volume_In_USGal            = 40,
        Base_Volume_In_L                = 41,
        Base_Volume_In_IMPGal           = 42,
        Base_Volume_In_M3               = 43,
        Base_Volume_In_BARRELS          = 46,
        Base_Volume_In_FT3              = 112,
        Base_Volume_In_BEERBARRELS      = 170,

        // Base gas volume units
        Base_GSV_IN_NM3                 = 166,
        Base_GSV_IN_NL                  = 167,
        Base_GSV_IN_SCF                 = 168,
        Base_GSV_IN_SL                  = 171,
        Base_GSV_IN_SM3                 = 172,
    }
}
