using System.Collections.Generic;

namespace ProLink.Core.Client.Connection
{
    /// <summary>
    /// List of network channels; adds no behaviour beyond List&lt;T&gt;.
    /// </summary>
    public class ServerConnectionList : List<INetworkChannel>
    {
        #region Constructor

        /// <summary>
        /// Initializes an instance of a new object of type <see cref="ServerConnectionList"/>
        /// </summary>
        public ServerConnectionList()
            : base()
        {

        }

        #endregion
    }
}
