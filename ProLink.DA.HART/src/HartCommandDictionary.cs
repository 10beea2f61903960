using System.Collections.Generic;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    /// <summary>
    /// This class is a generic dictionary class. This has the command 
    /// name as a key and the parameter info list as a value
    /// </summary>
    public class HartCommandDictionary:Dictionary<string, List<HartParamInfo>>
    {
       
    }
}
