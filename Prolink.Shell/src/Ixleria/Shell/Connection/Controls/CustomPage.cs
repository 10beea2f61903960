/*
 * A Xamarin.Forms content page that carries bindable back-button settings: a command with its
 * parameter, an override flag and an image flag. OnBackButtonClicked runs the bound command when
 * it can execute, and otherwise raises CustomBackButtonAction so code-behind can handle the press
 * instead.
 */
using System;
using System.Windows.Input;
using Prism.Common;
using Xamarin.Forms;

namespace Ixleria.Shell.Connection.Controls
{
    public class CustomPage : ContentPage
    {
        /// <summary>
        /// Defaults to false and binds one-way, so a view model can drive it but the page does not
        /// push changes back.
        /// </summary>
        public static readonly BindableProperty UseOriginalImageProperty =
            BindableProperty.Create(
                propertyName: nameof(UseOriginalImage),
                returnType: typeof(bool),
                declaringType: typeof(CustomPage),
                defaultValue: false,
                defaultBindingMode: BindingMode.OneWay);

        public bool UseOriginalImage
        {
            get { return (bool)GetValue(UseOriginalImageProperty); }
            // SetValue already notifies only on a real change; the extra OnPropertyChanged raises
            // PropertyChanged for this property on every set, even when the value is unchanged.
            set { SetValue(UseOriginalImageProperty, value); OnPropertyChanged(); }
        }

        /// <summary>
        /// Command which is executed when Back Button (toolbar item) is clicked
        /// </summary>
        public static readonly BindableProperty BackButtonCommandProperty =
            BindableProperty.Create(
                propertyName: nameof(BackButtonCommand),
                returnType: typeof(ICommand),
                declaringType: typeof(CustomPage),
                defaultValue: null,
                defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Null by default, in which case OnBackButtonClicked always falls through to the
        /// CustomBackButtonAction event.
        /// </summary>
        public ICommand BackButtonCommand
        {
            get { return (ICommand)GetValue(BackButtonCommandProperty); }
            set { SetValue(BackButtonCommandProperty, value); }
        }

        /// <summary>
        /// Command parameter for <seealso cref="BackButtonCommand"/>
        /// </summary>
        public static readonly BindableProperty BackButtonCommandParameterProperty =
            BindableProperty.Create(
                propertyName: nameof(BackButtonCommandParameter),
                returnType: typeof(Object),
                declaringType: typeof(CustomPage),
                defaultValue: null,
                defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// The same value is passed to both CanExecute and Execute.
        /// </summary>
        public object BackButtonCommandParameter
        {
            get { return GetValue(BackButtonCommandParameterProperty); }
            set { SetValue(BackButtonCommandParameterProperty, value); }
        }

        /// <summary>
        /// Defaults to false; this class only stores the flag and never reads it.
        /// </summary>
        public static readonly BindableProperty EnableBackButtonOverrideProperty =
            BindableProperty.Create(
                propertyName: nameof(EnableBackButtonOverride),
                returnType: typeof(bool),
                declaringType: typeof(CustomPage),
                defaultValue: false,
                defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Set to true to enable navigation with back gesture (android navigation bar) and back button (toolbar item)
        /// </summary>
        public bool EnableBackButtonOverride
        {
            get { return (bool)GetValue(EnableBackButtonOverrideProperty); }
            set { SetValue(EnableBackButtonOverrideProperty, value); }
        }

        /// <summary>
        /// If the command is null, or its CanExecute returns false, the event is raised instead, so
        /// a disabled command still lets subscribers react.
        /// </summary>
        internal void OnBackButtonClicked()
        {
            // Execute command if available
            if (BackButtonCommand?.CanExecute(BackButtonCommandParameter) == true)
            {
                BackButtonCommand.Execute(BackButtonCommandParameter);
            }
            else
            {
                // The page is the sender; with no subscribers the press does nothing.
                CustomBackButtonAction?.Invoke(this, new EventArgs());
            }
        }

        public event EventHandler CustomBackButtonAction;
    }
}
