/*
 * Lets a CustomMasterDetailPage choose its drawer width by temporarily replacing the display width
 * while the base renderer lays out.
 */
using System;
using Android.Content;
using Prolink.Shell.Connection.Controls;
using Xamarin.Forms.Platform.Android.AppCompat;

namespace Prolink.Shell.Droid
{
    public class CustomMasterDetailPageRenderer : MasterDetailPageRenderer
    {
        private CustomMasterDetailPage customMasterDetailPage;
        public CustomMasterDetailPageRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(Xamarin.Forms.VisualElement oldElement, Xamarin.Forms.VisualElement newElement)
        {
            base.OnElementChanged(oldElement, newElement);

            if (newElement != null)
                customMasterDetailPage = newElement as CustomMasterDetailPage;
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            try
            {
                var width = Resources.DisplayMetrics.WidthPixels;
                // The display width is set to the drawer width, or to 260 when the element is not
                // a CustomMasterDetailPage, only for the base layout call. The saved width is
                // restored right after, so other readers of DisplayMetrics see the real value. Any
                // exception is discarded.
                Resources.DisplayMetrics.WidthPixels = customMasterDetailPage == null ? 260 : customMasterDetailPage.DrawerWidth;
                base.OnLayout(changed, l, t, r, b);
                Resources.DisplayMetrics.WidthPixels = width;
            }
            catch (Exception) { }
        }
    }
}
