using System;
using ProLink.Core.Configuration;


namespace ProLink.Core
{
    [Serializable]
    public class GridControlDefinition : ControlDefinition
    {
        /// <summary>
        /// Same size defaults as the group box: 200 high, 500 wide, with left and top zeroed for
        /// the overlay container.
        /// </summary>
        public GridControlDefinition()
            : base()
        {
            _Height = 200;
            _Width = 500;
            _left = 0;//OverlayContainer does not need left
            _top = 0;//OverlayContainer does not need top
        }
    }
}
