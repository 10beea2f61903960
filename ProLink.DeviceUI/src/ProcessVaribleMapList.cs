/*
 * Names a dictionary of ProcessVariableMap values keyed by integer, adding no members.
 */
using ProLink.Core.Client;
using System.Collections.Generic;

namespace ProLink.DeviceUI
{
    public class ProcessVaribleMapList : Dictionary<int, ProcessVariableMap>
    {
    }
}
