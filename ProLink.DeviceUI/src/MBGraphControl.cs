/*
 * Implements IMBGraphControl with an Update that ignores the values passed to it.
 */
using ProLink.Core;

namespace ProLink.DeviceUI
{
    public class MBGraphControl : IMBGraphControl
    {
        public MBGraphControl()
        {
            //Place holder.
        }

        public void Update(ItemValueResultCollection nddaDataItemCollection)
        {
            //Place holder.
        }
    }
}
