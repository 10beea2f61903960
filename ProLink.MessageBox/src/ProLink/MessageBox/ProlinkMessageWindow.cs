/*
 * Provides the base window for the message box. Its static constructor points the default style
 * key at this type, so a theme style for it supplies the template. OnApplyTemplate wires the
 * template's PART_Border for dragging and PART_button for closing, and it skips either part when
 * it is missing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ProLink.MessageBox
{
    public class ProlinkMessageWindow : Window
    {

        static ProlinkMessageWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ProlinkMessageWindow), new FrameworkPropertyMetadata(typeof(ProlinkMessageWindow)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            Border border = GetTemplateChild("PART_Border") as Border;
            if (border != null)
            {

                border.MouseLeftButtonDown += new MouseButtonEventHandler(border_MouseLeftButtonDown);
            }

            Button closebutton = GetTemplateChild("PART_button") as Button;
            if (closebutton != null)
            {
                closebutton.Click += button_Click;
                // IsCancel makes Escape click this close button. The button only closes the
                // window, so the subclass's ProDialogResult stays at Cancel.
                closebutton.IsCancel = true;
            }
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
