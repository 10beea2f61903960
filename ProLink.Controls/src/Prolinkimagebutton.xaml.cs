/*
 * Shows a button with an image and runs the action its definition names when clicked. Size,
 * margin, image source and tooltip are applied from the definition when the control loads and
 * again on each culture change. A click dispatches Action as a use case, an event or an operation,
 * depending on ActionType. Dispose detaches the load handler and clears the references the control
 * holds.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ProLink.Core;
using ProLink.Core.UI;
using ProLink.Core.Util;

namespace ProLink.Controls
{
    public partial class ProlinkImageButton : ProLinkDataControl
    {
        /// <summary>
        /// Set only on click, so Dispose has a definition to dispose only after a click has
        /// happened.
        /// </summary>
        private MCImageButtonDefinition BtnDefinition;
        public ProlinkImageButton()
        {
            InitializeComponent();
            // Labels are applied on Loaded rather than in Initialize, because the image part is
            // looked up inside the button's template, which FindName can search only after the
            // template has been applied.
            this.Loaded += new RoutedEventHandler(ProlinkImageButton_Loaded);

        }

        public override void Initialize()
        {
            base.Initialize();
        }

        void ProlinkImageButton_Loaded(object sender, RoutedEventArgs e)
        {
            ApplyLabels();
        }

        private void ApplyLabels()
        {
            MCImageButtonDefinition definition = Definition as MCImageButtonDefinition;
            if (definition != null)
            {
                // -1 means no size was given, so the button keeps its own sizing.
                if (definition.Width != -1)
                {
                    ButtonWithImage.Width = (double)definition.Width;
                }
                if (definition.Height != -1)
                {
                    ButtonWithImage.Height = (double)definition.Height;
                }
                if (!string.IsNullOrEmpty(definition.Margin))
                {
                    var marginParams = definition.Margin.Split(',');
                    ButtonWithImage.Margin = new Thickness(Convert.ToDouble(marginParams[0]), Convert.ToDouble(marginParams[1]), Convert.ToDouble(marginParams[2]), Convert.ToDouble(marginParams[3]));
                }
                // FindName returns null if the template has no part named ButtonImage, and the
                // image is then left unset.
                Image ButtonImage = (Image)ButtonWithImage.Template.FindName("ButtonImage", ButtonWithImage);
                if (ButtonImage != null)
                {
                    // The image path from the definition is made absolute through ProLinkPath
                    // before the BitmapImage is created from it.
                    ButtonImage.Source = new BitmapImage(new Uri(ProLinkPath.GetAbsoultePath(definition.ImageSource)));
                }

                ButtonWithImage.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                ButtonWithImage.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                // The tooltip is the resource string keyed by the definition's Name, so it follows
                // the current culture.
                ToolTip = DeviceWidget.ResourceProvider.GetString(definition.Name);
            }
        }

        protected override void Dispose(bool disposable)
        {
            if (disposable)
            {
                // A new handler over the same method and instance compares equal to the one added
                // in the constructor, so this line removes it.
                this.Loaded -= new RoutedEventHandler(ProlinkImageButton_Loaded);

                if (BtnDefinition != null)
                {
                    BtnDefinition.Dispose();
                    BtnDefinition = null;
                }

                DeviceWidget = null;
                Context = null;
                Container = null;
                EventAggregator = null;
            }
        }
        public override void OnCultureChanged(string culture)
        {
            base.OnCultureChanged(culture);
            // Applying the labels again after the base handling refreshes the tooltip in the new
            // language.
            ApplyLabels();
        }
        public override void Close()
        {
            base.Close();
        }
        private void ButtonWithImage_Click(object sender, RoutedEventArgs e)
        {
            BtnDefinition = Definition as MCImageButtonDefinition;
            (sender as Button).Focus();

            if (DeviceWidget != null && BtnDefinition != null)
            {
                // ActionType is compared case-sensitively. A value other than UseCase, Event or
                // Operation, or a null DeviceWidget, makes the click do nothing.
                if (!string.IsNullOrEmpty(BtnDefinition.ActionType) && BtnDefinition.ActionType.Equals("UseCase"))
                {
                    DeviceWidget.Context.UseCaseController.LaunchUseCase(BtnDefinition.Action);
                }
                else if (BtnDefinition.ActionType == "Event")
                {
                    DeviceWidget.ExecuteEvent(BtnDefinition.Action);
                }
                else if (BtnDefinition.ActionType == "Operation")
                {
                    DeviceWidget.ExecuteOperation(BtnDefinition.Action);
                }
            }
        }
    }
}
