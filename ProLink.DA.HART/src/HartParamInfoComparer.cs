using System.Collections.Generic;

namespace ProLink.DA.HART
{
    /// <summary>
    /// Orders items by ascending priority; items with equal priority compare as equal.
    /// </summary>
    public class HartParamInfoComparer : IComparer<HartParamInfo>
    {
        int IComparer<HartParamInfo>.Compare(HartParamInfo x, HartParamInfo y)
        {
            if (x.Priority >= y.Priority)
            {
                return y.Priority >= x.Priority ? 0 : 1;
            }
            return -1;
        }
    }
}
