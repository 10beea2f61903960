/*
 * Provides a WPF TextBox that filters typed characters by a selectable data type and carries
 * label, unit and orientation values as dependency properties. Each text composition is checked
 * character by character against wtDataType before the TextBox inserts it, and one failing
 * character rejects the whole composition. For AlphaNumNoSpace, each text change also trims
 * surrounding whitespace and moves the caret after the text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxleRia.Controls
{
    public class ProTextBox : TextBox
    {
        #region enums
        /// <summary>
        /// Selects the per-character rule in OnPreviewTextInput: Int allows digits, String letters,
        /// AlphaNumNoSpace letters or digits.
        /// </summary>
        public enum DataType
        {
            Int,
            String,
            Float,
            AlphaNumNoSpace
        }
        #endregion

        #region parts
        protected TextBlock WTLabel;
        protected TextBox WTValue;
        protected TextBlock WTUnit;

        #endregion

        public ProTextBox()
        {
        }

        public override void OnApplyTemplate()
        {

            base.OnApplyTemplate();
        }

        #region DataType
        /// <summary>
        /// Defaults to Int, so a ProTextBox with no setting accepts only digits when typing.
        /// </summary>
        public DataType wtDataType
        {
            get { return (DataType)GetValue(wtDataTypeProperty); }
            set { this.SetValue(wtDataTypeProperty, value); }
        }

        // Using a DependencyProperty as the backing store for wtDataType.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty wtDataTypeProperty =
            DependencyProperty.Register("wtDataType",
            typeof(DataType),
            typeof(ProTextBox), new UIPropertyMetadata(DataType.Int));
        #endregion

        #region wtOrientation

        /// <summary>
        /// Defaults to Vertical when not set.
        /// </summary>
        public Orientation wtOrientation
        {
            get { return (Orientation)GetValue(wtOrientationProperty); }
            set { SetValue(wtOrientationProperty, value); }
        }

        // Using a DependencyProperty as the backing store for wtOrientation.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty wtOrientationProperty =
            DependencyProperty.Register("wtOrientation",
            typeof(Orientation),
            typeof(ProTextBox),
            new UIPropertyMetadata(Orientation.Vertical));
        #endregion

        #region wtLabel

        /// <summary>
        /// Defaults to null; wtUnit below behaves the same.
        /// </summary>
        public string wtLabel
        {
            get { return (string)GetValue(wtLabelProperty); }
            set { SetValue(wtLabelProperty, value); }
        }

        // Using a DependencyProperty as the backing store for wtLabel.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty wtLabelProperty =
            DependencyProperty.Register("wtLabel",
            typeof(string),
            typeof(ProTextBox), new UIPropertyMetadata(null));
        #endregion

        #region wtUnit

        public string wtUnit
        {
            get { return (string)GetValue(wtUnitProperty); }
            set { SetValue(wtUnitProperty, value); }
        }

        // Using a DependencyProperty as the backing store for wtUnit.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty wtUnitProperty =
            DependencyProperty.Register("wtUnit",
            typeof(string),
            typeof(ProTextBox), new UIPropertyMetadata(null));
        #endregion

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            base.OnPreviewTextInput(e);

            // An empty composition has nothing to check, so it passes through untouched.
            if (string.IsNullOrEmpty(e.Text))
            {
                return;
            }
            // A composition can carry more than one character, so each one is checked.
            foreach (char c in e.Text)
            {
                // The rule is looked up for every character, and a failure does not stop the loop.
                // Because Handled applies to the whole composition, with Int the input "4a" passes
                // '4', but 'a' sets Handled, so neither character is inserted.
                switch (wtDataType)
                {
                    case DataType.String:
                        // char.IsLetter and char.IsDigit follow Unicode categories, so letters
                        // such as 'é' and non-ASCII decimal digits also pass.
                        if (!char.IsLetter(c))
                        {
                            e.Handled = true;
                        }
                        break;
                    case DataType.Int:
                        if (!char.IsDigit(c))
                        {
                            e.Handled = true;
                        }
                        break;
                    case DataType.Float:
                        break;

                    case DataType.AlphaNumNoSpace:
                        if (!char.IsLetter(c) && !char.IsDigit(c))
                        {
                            e.Handled = true;
                        }
                        break;
                }
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);

            // Text can change without passing through OnPreviewTextInput, for example by paste or
            // by assignment, so only leading and trailing whitespace is removed here; inner spaces
            // stay. For example, " ab1 " becomes "ab1".
            if (wtDataType == DataType.AlphaNumNoSpace)
            {
                //keep cursor in proper position
                this.Text = this.Text.Trim();
                // Replacing Text moves the caret, so it is set again to just past the trimmed
                // text's length, for example 4 for "ab1".
                this.SelectionStart = this.Text.Length + 1;
            }
        }
    }
}
