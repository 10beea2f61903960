using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    [Serializable]
    public class GroupBoxLayoutDefinition : ContainerDefinition
    {
        /// <summary>
        /// Starts at 200 high and 500 wide; left and top are zeroed because the overlay container
        /// places it.
        /// </summary>
        public GroupBoxLayoutDefinition()
            : base()
        {
            _Height = 200;
            _Width = 500;
            _left = 0;//OverlayContainer does not need left
            _top = 0;//OverlayContainer does not need top
        }
    }
}
