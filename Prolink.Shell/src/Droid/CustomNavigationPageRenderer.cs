/*
 * Forwards toolbar navigation clicks to ExtendedTabbedPage or CustomPage and tints toolbar icons
 * with the page's BarTextColor. The toolbar is the base renderer's private _toolbar field, read by
 * reflection. Tinting runs when the element changes and whenever BarTextColor or CurrentPage
 * changes, and it is always queued onto the main thread.
 */
using System;
using System.ComponentModel;
using Android.Content;
using AndroidX.AppCompat.Widget;
using Prolink.Shell.Connection.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

namespace Prolink.Shell.Droid
{
    public class CustomNavigationPageRenderer : NavigationPageRenderer
    {
        Toolbar toolbar;
        NavigationPage Page => Element;

        public CustomNavigationPageRenderer(Context context) : base(context)
        {
        }
        protected override void OnElementChanged(ElementChangedEventArgs<NavigationPage> e)
        {
            base.OnElementChanged(e);
            if (Element == null)
                return;
            // Reads the base class's private _toolbar field by name; the cast expects an AndroidX
            // Toolbar.
            toolbar = (AndroidX.AppCompat.Widget.Toolbar)(typeof(NavigationPageRenderer).GetField("_toolbar", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(this));
            toolbar.NavigationClick += (sender, ee) =>
            {
                // Only the current page receives the click, and pages of other types get no
                // callback here.
                if (Page?.CurrentPage is ExtendedTabbedPage extendedTabbedPage)
                {
                    extendedTabbedPage.OnBackButtonClicked();
                }
                else if (Page?.CurrentPage is CustomPage customPage)
                {
                    customPage.OnBackButtonClicked();
                }
            };

            UpdateBarTextColor();

        }
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // A new current page brings its own toolbar items, so they are retinted along with any
            // colour change.
            if (e.PropertyName == "BarTextColor" || e.PropertyName == "CurrentPage")
            {
                UpdateBarTextColor();
            }
        }
        void UpdateBarTextColor()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // The toolbar is fetched again inside the queued action, so the tint applies to
                // whatever toolbar the base renderer holds when the action runs.
                toolbar = (AndroidX.AppCompat.Widget.Toolbar)(typeof(NavigationPageRenderer).GetField("_toolbar", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(this));
                if (toolbar != null)
                {
                    // SrcIn keeps each icon's shape (its alpha) and replaces its colour with
                    // BarTextColor. Navigation buttons, the action menu's overflow icon and any
                    // child menu item are covered.
                    for (int i = 0; i < toolbar.ChildCount; i++)
                    {
                        if (toolbar.GetChildAt(i) is Android.Widget.ImageButton button)
                            button.SetColorFilter(Page.BarTextColor.ToAndroid(), Android.Graphics.PorterDuff.Mode.SrcIn);

                        if (toolbar.GetChildAt(i) is ActionMenuView menuView)
                            menuView.OverflowIcon.SetColorFilter(Page.BarTextColor.ToAndroid(), Android.Graphics.PorterDuff.Mode.SrcIn);

                        if (toolbar.GetChildAt(i) is Android.Views.IMenuItem item)
                            item.Icon?.SetColorFilter(Page.BarTextColor.ToAndroid(), Android.Graphics.PorterDuff.Mode.SrcIn);
                    }
                    Android.Graphics.Drawables.Drawable nav_icon = toolbar.OverflowIcon;
                    nav_icon.SetColorFilter(Page.BarTextColor.ToAndroid(), Android.Graphics.PorterDuff.Mode.SrcIn);
                    toolbar.OverflowIcon = nav_icon;

                    // For a tabbed current page, the toolbar items belong to its selected child
                    // page, so that page's count is used.
                    if (Element.CurrentPage is TabbedPage tabbedPage)
                    {
                        UpdateToolbarItems(tabbedPage.CurrentPage.ToolbarItems.Count);
                    }
                    else
                    {
                        UpdateToolbarItems(Element.CurrentPage.ToolbarItems.Count);
                    }
                }
            });
        }

        private void UpdateToolbarItems(int count)
        {
            // Tints up to count menu items and stops at the menu's size. For example, count 3 with
            // a menu of 2 tints items 0 and 1, then returns at i = 2.
            for (int i = 0; i < count; i++)
            {
                if (i < toolbar.Menu.Size())
                {
                    toolbar.Menu.GetItem(i).Icon?.SetColorFilter(Page.BarTextColor.ToAndroid(), Android.Graphics.PorterDuff.Mode.SrcIn);
                }
                else
                {
                    return;
                }
            }
        }
    }
}
