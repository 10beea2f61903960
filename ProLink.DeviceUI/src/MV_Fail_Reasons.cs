/*
 * Groups MV_FAIL_ string constants whose values run from FaileBit6 to FaileBit13;
 * MV_FAIL_UNDEF_13_14_15 names three numbers but holds only FaileBit13.
 */
namespace ProLink.DeviceUI
{
    public class MV_Fail_Reasons
    {
        public const string MV_FAIL_TOO_HIGH = "FaileBit6";
        public const string MV_FAIL_COAT_CORR = "FaileBit7";
        public const string MV_FAIL_CORR = "FaileBit8";
        public const string MV_FAIL_DAMAGE = "FaileBit9";
        public const string MV_FAIL_COAT_DAMAGE = "FaileBit10";
        public const string MV_FAIL_CORR_ER = "FaileBit11";
        public const string MV_FAIL_COAT = "FaileBit12";
        public const string MV_FAIL_UNDEF_13_14_15 = "FaileBit13";        
    }    
}
