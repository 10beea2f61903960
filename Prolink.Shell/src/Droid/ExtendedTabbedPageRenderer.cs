/*
 * Colours the tab icons of an ExtendedTabbedPage: the selected tab uses the page's TintColor,
 * which is black until one is set, and unselected tabs use a darkened gray. With top placement it
 * works with the base class's private TabLayout and the ViewPager among its children, tinting
 * icons as tabs are selected and unselected. With bottom placement it uses the private
 * BottomNavigationView instead. Colour setup is redone when the element changes and when
 * BarBackgroundColor or TintColor changes.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.BottomNavigation;
using Google.Android.Material.Navigation;
using Google.Android.Material.Tabs;
using Prolink.Shell.Connection.Controls;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using TabPosition = Prolink.Shell.Connection.Controls.TabPosition;
using Color = Android.Graphics.Color;
using TabLayout = Google.Android.Material.Tabs.TabLayout;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;
using Xamarin.Forms.Platform.Android;

namespace Prolink.Shell.Droid
{
    public partial class ExtendedTabbedPageRenderer : Xamarin.Forms.Platform.Android.AppCompat.TabbedPageRenderer
    {
        Android.Graphics.Color _selectedColor = Android.Graphics.Color.Black;
        Android.Graphics.Color _unselectedColor;
        ViewPager _viewPager;
        TabLayout _tabLayout;
        private int[] defaultColors = new int[] { Android.Graphics.Color.Red, Android.Graphics.Color.Green, Android.Graphics.Color.Blue, Android.Graphics.Color.Black };
        private static readonly int[][] s_colorStates =
{
                    new int[] { Android.Resource.Attribute.StateChecked },
                    new int[] { -Android.Resource.Attribute.StateChecked },
                    new int[] { 16843014 },
                    new int[] { -16843014 }
            };
        FormsAppCompatActivity activity;
        ExtendedTabbedPage Page => (ExtendedTabbedPage)Element;
        /// <summary>
        /// False when there is no element, so a missing element takes the top-tab path.
        /// </summary>
        bool IsBottomTabPlacement => Element != null && Xamarin.Forms.PlatformConfiguration.AndroidSpecific.TabbedPage.GetToolbarPlacement(Element.OnThisPlatform()) == Xamarin.Forms.PlatformConfiguration.AndroidSpecific.ToolbarPlacement.Bottom;
        BottomNavigationView bottomNavigationView;
        /// <summary>
        /// Copied into _unselectedColor on every element change, replacing any earlier value.
        /// </summary>
        Android.Graphics.Color DefaultUnselectedColor = Prolink.Shell.Connection.Controls.ColorExtensions.Darken(global::Xamarin.Forms.Color.Gray).ToAndroid();


        public ExtendedTabbedPageRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TabbedPage> e)
        {
            base.OnElementChanged(e);
            // The cast throws if the renderer's context is not a FormsAppCompatActivity.
            activity = (FormsAppCompatActivity)Context;
            _unselectedColor = DefaultUnselectedColor;
            if (!IsBottomTabPlacement)
            {
                _tabLayout = (TabLayout)typeof(Xamarin.Forms.Platform.Android.AppCompat.TabbedPageRenderer).GetField("_tabLayout", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(this);
                // Minimum heights are in pixels: 150 for the top tab strip and 50 for the bottom
                // bar.
                _tabLayout?.SetMinimumHeight(150);
                // A TabLayout found among the direct children replaces the one read by reflection;
                // the ViewPager is found only this way.
                for (int i = 0; i < ChildCount; i++)
                {
                    var child = GetChildAt(i);

                    if (child is ViewPager)
                    {
                        _viewPager = (ViewPager)child;
                    }
                    else if (child is TabLayout)
                    {
                        _tabLayout = (TabLayout)child;
                    }
                }
            }
            else
            {
                bottomNavigationView = (BottomNavigationView)typeof(Xamarin.Forms.Platform.Android.AppCompat.TabbedPageRenderer).GetField("_bottomNavigationView", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(this);
                bottomNavigationView?.SetMinimumHeight(50);
            }

            if (e.OldElement != null)
            {
                // Handlers are attached only in top placement, so only then are they detached;
                // this check uses the current element's placement.
                if (!IsBottomTabPlacement)
                {
                    _tabLayout.TabSelected -= TabLayout_TabSelected;
                    _tabLayout.TabUnselected -= TabLayout_TabUnselected;
                }
            }

            if (e.NewElement != null)
            {

                // Runs before the setup and selection below, so _selectedColor already holds the
                // new tint when they run.
                SetTintColor();

                if (!IsBottomTabPlacement)
                {
                    _tabLayout.TabSelected += TabLayout_TabSelected;
                    _tabLayout.TabUnselected += TabLayout_TabUnselected;
                }
                SetupTabColors();
                SelectTab(0);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Captured before handling: the top strip's selected position, or in bottom placement
            // the navigation view's selected item id, which is passed to SelectTab unchanged.
            var _selectedIndex = !IsBottomTabPlacement ? _tabLayout.SelectedTabPosition : bottomNavigationView.SelectedItemId;
            // BarBackgroundColor and TintColor are handled here and never reach the base renderer;
            // every other property goes to base.
            switch (e.PropertyName)
            {
                case "BarBackgroundColor":
                    SetupTabColors();
                    SelectTab(_selectedIndex);
                    break;
                case "TintColor":
                    SetTintColor();
                    SetupTabColors();
                    SelectTab(_selectedIndex);
                    break;
                default:
                    base.OnElementPropertyChanged(sender, e);
                    break;
            }

        }

        void TabLayout_TabUnselected(object sender, TabLayout.TabUnselectedEventArgs e)
        {
            // SrcIn recolours the icon while keeping its shape, and the null check skips tabs
            // without an icon.
            e.Tab.Icon?.SetColorFilter(_unselectedColor, PorterDuff.Mode.SrcIn);
        }

        void TabLayout_TabSelected(object sender, TabLayout.TabSelectedEventArgs e)
        {
            e.Tab.Icon?.SetColorFilter(_selectedColor, PorterDuff.Mode.SrcIn);
        }

        void SetTintColor()
        {
            // A default (unset) TintColor leaves _selectedColor unchanged, which is black at first
            // or the last tint applied.
            if (Page.TintColor != default(Xamarin.Forms.Color))
            {
                _selectedColor = Page.TintColor.ToAndroid();
            }
        }
    }
}
