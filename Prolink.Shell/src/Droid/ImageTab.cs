/*
 * Image view that keeps the integer tab index given at construction.
 */
using Android.Content;
using Android.Widget;

namespace Prolink.Shell.Droid
{
    public class ImageTab : ImageView
    {
        public int Index { get; set; }

        public ImageTab(Context context, int index) : base(context)
        {
            Index = index;
        }
    }
}
