using System.Collections.Generic;

namespace ProLink.DA.HART
{
    /// <summary>
    /// Treats x as greater whenever its priority is greater or equal, and never returns a negative
    /// value.
    /// </summary>
    public class HartParamInfoComparer : IComparer<HartParamInfo>
    {
        int IComparer<HartParamInfo>.Compare(HartParamInfo x, HartParamInfo y)
        {
            if (x.Priority >= y.Priority)
            {
                return 1;
            }
            return 0;
        }
    }
}
