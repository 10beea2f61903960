/*
 * Holds an integer badge count on a toolbar item, zero by default, and broadcasts through the
 * Xamarin.Forms MessagingCenter whenever the bindable property reports a change. It sends the item
 * itself, so receivers can read its new BadgeValue.
 */
using Xamarin.Forms;

namespace Prolink.Shell.Connection.Controls
{
    public class BadgeToolbarItem : ToolbarItem
    {
        public const string BadgeValueChangedMessage = "MenuItemBadgeValueChanged";

        public static BindableProperty BadgeValueProperty = BindableProperty.Create("BadgeValue",
                                                                        typeof(int),
                                                                        typeof(BadgeToolbarItem),
                                                                        0,
                                                                        propertyChanged: BadgeValuePropertyChanged);

        public int BadgeValue
        {
            get { return (int)GetValue(BadgeValueProperty); }
            set { SetValue(BadgeValueProperty, value); }
        }

        private static void BadgeValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var toolbarItem = (BadgeToolbarItem)bindable;
            if (oldValue != newValue)
            {
                // Subscribers must use this message name and BadgeToolbarItem as the sender type
                // to receive it.
                MessagingCenter.Send(toolbarItem, BadgeValueChangedMessage);
            }
        }
    }
}
