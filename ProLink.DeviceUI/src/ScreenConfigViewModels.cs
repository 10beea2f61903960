using System.Runtime.CompilerServices;

namespace ProLink.DeviceUI
{
    #region CompositeScreen
    #endregion
}
