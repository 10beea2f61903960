/*
 * Shows one labelled text box with an optional unit and status icon, arranged in one of four grid
 * layouts. Initialize reads the definition already set on the control. It picks the layout from
 * the definition's concrete type, applies background, size and margin overrides, and arranges the
 * grid through ApplyControlState. It then assigns a tab index, subscribes to dynamic label updates
 * when the item's configuration tag names one, and sets the watermark. CreateControlDefinition
 * works the other way, building a definition from the control's own properties. The key,
 * text-input and paste handlers all end in OnDataChanged, which sets IsHot on the bound data item,
 * and several public setters marshal onto the dispatcher thread before they touch child elements.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using System.Security;



namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for WaterMarkTextControl.xaml
    /// </summary>
    public partial class WaterTextControl : ProLinkDataControl
    {
        /// <summary>
        /// Backing value for MaxLength. Initialize can set the text box's own limit from the
        /// definition without changing this field, so the two can differ.
        /// </summary>
        private int _MaxLength;

        public WaterTextControl()
        {
            InitializeComponent();
            // Show the definition's description, not the label's description
            this.MouseEnter += new System.Windows.Input.MouseEventHandler(ProLinkLineText_MouseEnter);
        }

        public override void OnCultureChanged(string culture)
        {
            // The base culture handling runs first, then ApplyLabels, so the labels are refreshed
            // after the base class has taken the new culture.
            base.OnCultureChanged(culture);
            
            ApplyLabels();
        }

        void ProLinkLineText_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Without a definition there is no description or label key to resolve, so the handler
            // does nothing.
            if (Definition == null)
            {
                return;
            }

            if (sender == this)
            {
                // The help text comes from the definition's description key, resolved through the
                // widget's resource provider.
                DeviceWidget.ShowControlHelp(DeviceWidget.ResourceProvider.GetString(Definition.Description));

                // When any of the three gas-measurement features is enabled, the two concentration
                // curve controls get a computed label instead of their static one. The return
                // below skips the default label.
                if (Context.Device.IsFeatureEnabled("IsOrionSpecificGravity") || Context.Device.IsFeatureEnabled("IsOrionRelativeDensity") || Context.Device.IsFeatureEnabled("IsOrionMolecularWeight"))
                {
                    if (Definition.Name == "CurveTemperature1Concentration2" || Definition.Name == "CurveTemperature1Concentration1")
                    {
                        string Lable = GetConfigLabel(Definition.Name);
                        DeviceWidget.ShowControlLabel(Lable);
                       return;
                    }                
                }

                // Default path: the definition's label key resolved to display text.
                DeviceWidget.ShowControlLabel(DeviceWidget.ResourceProvider.GetString(Definition.Label));
            }
        }

        /// <summary>
        /// Builds a label by using one resource string as the format and the active measurement's
        /// name as its argument. DensityPureGas is the format for CurveTemperature1Concentration2
        /// and SecondaryGas for any other name. The features are tested in order, specific gravity
        /// then relative density then molecular weight, so the first enabled one wins. For example,
        /// with relative density enabled and Name "CurveTemperature1Concentration1", the result is
        /// SecondaryGas formatted with RelativeDensity. If none of the three is enabled, the
        /// initial empty string is returned.
        /// </summary>
        private string GetConfigLabel(string Name)
        {
            string lable = string.Empty;
            if (Context.Device.IsFeatureEnabled("IsOrionSpecificGravity"))
            {
                if (Name == "CurveTemperature1Concentration2")
                {
                    lable = string.Format(Context.ResourceProvider.GetString("DensityPureGas"), Context.ResourceProvider.GetString("SpecificGravity"));
                }
                else
                {
                    lable = string.Format(Context.ResourceProvider.GetString("SecondaryGas"), Context.ResourceProvider.GetString("SpecificGravity"));
                }
            }
            else if (Context.Device.IsFeatureEnabled("IsOrionRelativeDensity"))
            {
                if (Name == "CurveTemperature1Concentration2")
                {
                    lable = string.Format(Context.ResourceProvider.GetString("DensityPureGas"), Context.ResourceProvider.GetString("RelativeDensity"));
                }
                else
                {
                    lable = string.Format(Context.ResourceProvider.GetString("SecondaryGas"), Context.ResourceProvider.GetString("RelativeDensity"));
                }
            }
            else if (Context.Device.IsFeatureEnabled("IsOrionMolecularWeight"))
            {
                if (Name == "CurveTemperature1Concentration2")
                {
                    lable = string.Format(Context.ResourceProvider.GetString("DensityPureGas"), Context.ResourceProvider.GetString("MolecularWeight"));
                }
                else
                {
                    lable = string.Format(Context.ResourceProvider.GetString("SecondaryGas"), Context.ResourceProvider.GetString("MolecularWeight"));
                }
            }
            return lable;
        }
       

        #region IProLinkControl Member

        /// <summary>
        /// Maps the control's layout style to the matching definition subtype, then copies name,
        /// label, enabled, visible and include-if onto it. It is the reverse of the type test in
        /// Initialize.
        /// </summary>
        public override ControlDefinition CreateControlDefinition()
        {
            ControlDefinition controlDefinition = null;
            switch (this.ControlType)
            {
                 
                case ControlStyle.Line:
                    controlDefinition = new LineTextDefinition();
                    break;
                case ControlStyle.Wave:
                    controlDefinition = new WaveTextDefinition();
                    break;
                case ControlStyle.Plain:
                     controlDefinition = new TextDefinition();
                    break;
                case ControlStyle.TextUnit:
                    controlDefinition = new TextUnitDefinition();
                    break;
            }

            controlDefinition.Name = this.ControlName;
            controlDefinition.Label = this.ControlLabel;
            controlDefinition.Enabled = this.Enabled;
            controlDefinition.Visible = this.Visible;
            controlDefinition.IncludeIf = this.IncludeIf;

            return controlDefinition;
        }

        /// <summary>
        /// Each style rearranges the same four children (Label, StatusIcon, TextWaterMark and Unit)
        /// in the grid. Initialize calls this once ControlType has been set from the definition.
        /// </summary>
        protected override void ApplyControlState()
        {
            switch (this.ControlType)
            {
                case ControlStyle.Line:
                    SetLineStyle() ;
                    break;
                case ControlStyle.Wave:
                    SetWaveStyle();
                    break;
                case ControlStyle.Plain:
                    SetPlainStyle();
                    break;
                case ControlStyle.TextUnit:
                    SetTextUnitStyle();
                    break;
            }
        }

        /// <summary>
        /// Enabled is expressed through the text box's read-only flag rather than IsEnabled, so a
        /// disabled control still shows its text. The setter runs synchronously on the UI thread
        /// through the dispatcher, so it can be called from any thread.
        /// </summary>
        public override bool Enabled 
        {
            get { return !TextWaterMark.IsReadOnly; }
            set
            {
                this.Dispatcher.Invoke(new Action(() =>
                    {
                        TextWaterMark.IsReadOnly = !value;
                    }));
            }
        }

        /// <summary>
        /// Sets the stored value and the text box's character limit together.
        /// </summary>
        public int MaxLength
        {
            get { return _MaxLength; }
            set 
            { 
               _MaxLength = value;
               TextWaterMark.MaxLength = value; 
            }
        }

        /// <summary>
        /// Definition-driven setup. The layout style must be known before ApplyControlState runs,
        /// and the size, background and margin overrides are applied to the elements before the
        /// grid is arranged.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            InitializeConverter();


            // Hides the unit text entirely, with no space reserved, when the definition asks for
            // no unit.
            if (!Definition.ShowUnit)
            {
                Unit.Visibility = System.Windows.Visibility.Collapsed;
            }


            // The first matching type wins, and any definition that is none of the three tested
            // types is treated as TextUnit.
            if (Definition is WaveTextDefinition)
            {
                this.ControlType = ControlStyle.Wave;

            }
            else if (Definition is LineTextDefinition)
            {
                ControlType = ControlStyle.Line;
            }
            else if (Definition is TextDefinition)
            {
                ControlType = ControlStyle.Plain;
            }
            else
            {
                ControlType = ControlStyle.TextUnit;
            }
         

            // The background string is parsed by WPF's BrushConverter, so it takes forms such as a
            // colour name or a "#RRGGBB" value.
            if (!string.IsNullOrEmpty(Definition.Background))
            {
                System.Windows.Media.BrushConverter converter = new BrushConverter();
                System.Windows.Media.Brush brush = (System.Windows.Media.Brush)converter.ConvertFrom(Definition.Background);
                TextWaterMark.Background = brush;
            }

            // -1 means not set for MaxLength, Width and Height. Any other value overrides the text
            // box's XAML setting.
            if (Definition.MaxLength != (-1))
            {
                TextWaterMark.MaxLength = Definition.MaxLength;
            }

            if (Definition.Width != (-1))
            {
                TextWaterMark.Width = Definition.Width;
  
            }

            // Giving a height makes the box multi-line: text wraps and is aligned to the top of
            // the box.
            if (Definition.Height != (-1))
            {
                TextWaterMark.Height = Definition.Height;
                TextWaterMark.TextWrapping = TextWrapping.Wrap;
                TextWaterMark.VerticalContentAlignment = System.Windows.VerticalAlignment.Top;
            }

            if (!string.IsNullOrWhiteSpace(Definition.Margin))
            {
                string[] MarginValue;
                MarginValue = Definition.Margin.Split(',');
                this.Margin = new Thickness(Convert.ToDouble(MarginValue[0]), Convert.ToDouble(MarginValue[1]), Convert.ToDouble(MarginValue[2]), Convert.ToDouble(MarginValue[3]));
            }

            this.ApplyControlState();
            


            // Bindings in the XAML resolve against this control's own properties.
            this.DataContext = this;

            TextWaterMark.TabIndex = DeviceControlFactory.GetTabOrder();
            TextWaterMark.IsTabStop = true;

            // Only data items whose configuration tag names a dynamic label join the shared
            // "DynamicLabelAssignment" subscription. Each of its events relabels this control
            // through DataSubscription_DeviceSubscriptionEvent.
            NDDADataItemDefinition tag = this.DeviceWidget.Device.NDDADeviceConfiguration.GetDataItemTag(Definition.DataItem);
            if (tag != null && !string.IsNullOrWhiteSpace(tag.DynamicLabel))
            {
                IDeviceDataSubscription subscription = this.Context.Device.GetOrCreateSubscription("DynamicLabelAssignment");
                if (subscription != null)
                {
                    subscription.DeviceSubscriptionEvent += new DeviceSubscriptionEventDelegate(DataSubscription_DeviceSubscriptionEvent);
                }
            }
            LineTextDefinition DefintionValue = Definition as LineTextDefinition;
           
            // waterMark holds a resource key, not display text. Only a line definition has one;
            // the others get an empty watermark.
            MahApps.Metro.Controls.TextBoxHelper.SetWatermark(TextWaterMark, Context.ResourceProvider.GetString(DefintionValue?.waterMark));
        }

        /// <summary>
        /// Looks up the tag again on each event instead of keeping it from Initialize, which only
        /// subscribes when the tag exists. A non-empty label from the device replaces the label
        /// text. An empty one restores the definition's static label key.
        /// </summary>
        void DataSubscription_DeviceSubscriptionEvent(object sender, ProLink.Core.Client.SubscriptionEvent eventArgs)
        {   
            NDDADataItemDefinition tag = this.DeviceWidget.Device.NDDADeviceConfiguration.GetDataItemTag(Definition.DataItem);
            if (!string.IsNullOrWhiteSpace(tag.DynamicLabel))
            {
                string label = this.Context.Device.GetDynamicLabel(tag.DynamicLabel);
                
                if (!string.IsNullOrWhiteSpace(label))
                {
                    SetLabelText(label);
                }
                else
                {
                    SetLabelText(this.Context.ResourceProvider.GetString(Definition.Label));  
                }
            }
        }


        /// <summary>
        /// Sets the margin of the Label only, from four numeric strings. Off the UI thread it
        /// re-invokes itself synchronously through the dispatcher, so the second call takes the
        /// CheckAccess branch.
        /// </summary>
        public void SetTextMargin(string Left, string Top, string Right, string Bottom)
        {

            if (this.Dispatcher.CheckAccess())
            {
                this.Label.Margin = new System.Windows.Thickness(Convert.ToDouble(Left), Convert.ToDouble(Top), Convert.ToDouble(Right), Convert.ToDouble(Bottom));
            }
            else
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new SetTextMarginDelegate(this.SetTextMargin), Left, Top, Right, Bottom);
            }
        }

        private delegate void SetTextMarginDelegate(string Left, string Top, string Right, string Bottom);

        /// <summary>
        /// Gives the status icon, text box and unit the same margin. Each Thickness is parsed
        /// separately from the same four strings, using the same marshalling pattern as
        /// SetTextMargin.
        /// </summary>
        public void SetTextBoxMargin(string Left, string Top, string Right, string Bottom)
        {

            if (this.Dispatcher.CheckAccess())
            {
                this.StatusIcon.Margin = new System.Windows.Thickness(Convert.ToDouble(Left), Convert.ToDouble(Top), Convert.ToDouble(Right), Convert.ToDouble(Bottom));
                this.TextWaterMark.Margin = new System.Windows.Thickness(Convert.ToDouble(Left), Convert.ToDouble(Top), Convert.ToDouble(Right), Convert.ToDouble(Bottom));
                this.Unit.Margin = new System.Windows.Thickness(Convert.ToDouble(Left), Convert.ToDouble(Top), Convert.ToDouble(Right), Convert.ToDouble(Bottom));
            }
            else
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new SetTextBoxMarginDelegate(this.SetTextBoxMargin), Left, Top, Right, Bottom);
            }
        }

        private delegate void SetTextBoxMarginDelegate(string Left, string Top, string Right, string Bottom);

        /// <summary>
        /// Sets the label width, marshalling to the UI thread in the same way as the margin
        /// setters.
        /// </summary>
        public void SetLabelWidth(int Width)
        {

            if (this.Dispatcher.CheckAccess())
            {
                this.Label.Width = Width;
            }
            else
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new SetlabelWidthDelegate(this.SetLabelWidth), Width);
            }
        }
        private delegate void SetlabelWidthDelegate(int Width);

        /// <summary>
        /// Every edit gesture caught by the handlers below ends here. It sets IsHot on the bound
        /// item and does nothing when no item is bound.
        /// </summary>
        private void OnDataChanged()
        {
            if (DataItem != null)
            {
                DataItem.IsHot = true;
            }
        }

        public override void Close()
        {
            base.Close();
        }
        /// <summary>
        /// Records the status in the base class and mirrors it on the status icon.
        /// </summary>
        public override void SetStatus(IOStatus status)
        {
            base.SetStatus(status);
            this.StatusIcon.SetStatus(status);
        }
        /// <summary>
        /// Fixes the text box width and shifts both the box and the status icon 10 units left. It
        /// does not marshal, so it must be called on the UI thread.
        /// </summary>
        public void SetTextBoxWidth(int width)
        {
            TextWaterMark.Width = width;
            TextWaterMark.Margin = new System.Windows.Thickness(-10, 0, 0, 0);
            StatusIcon.Margin = new System.Windows.Thickness(-10, 0, 0, 0);
        }

        /// <summary>
        /// Shows or hides the status icon, marshalling to the UI thread when needed.
        /// </summary>
        public void SetStatusVisibility(System.Windows.Visibility visibility)
        {
            if (this.Dispatcher.CheckAccess())
            {
                StatusIcon.Visibility = visibility;
            }
            else
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new SetStatusVisibilityDelegate(this.SetStatusVisibility), visibility);
            }
        }

        delegate void SetStatusVisibilityDelegate(System.Windows.Visibility visibility);

        /// <summary>
        /// Takes the same four-part "left,top,right,bottom" string as the definition's Margin and
        /// applies it to the unit only.
        /// </summary>
        public void SetunitMargin(string Margin)
        {

            if (this.Dispatcher.CheckAccess())
            {
                string[] MarginValue;
                MarginValue = Margin.Split(',');
                this.Unit.Margin = new System.Windows.Thickness(Convert.ToDouble(MarginValue[0]), Convert.ToDouble(MarginValue[1]), Convert.ToDouble(MarginValue[2]), Convert.ToDouble(MarginValue[3]));
            }
            else
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new SetUnitmarginDelegate(this.SetunitMargin), Margin);
            }
        }

        private delegate void SetUnitmarginDelegate(string Margin);

        /// <summary>
        /// Label sits in row 0, starting at column 1 and spanning three columns. The icon and text
        /// box share row 2, and the unit is in row 3, column 2.
        /// </summary>
        private void SetWaveStyle()
        {
            // LableControl should be on the top.
            Label.Width = 180;
            Label.Margin = new System.Windows.Thickness(4, 0, 0, 0);
            Label.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            Grid.SetColumn(Label, 1);
            Grid.SetRow(Label, 0);
            Grid.SetColumnSpan(Label, 3);


            Grid.SetColumn(StatusIcon, 0);
            Grid.SetRow(StatusIcon, 2);


            Grid.SetColumn(TextWaterMark, 1);
            Grid.SetRow(TextWaterMark, 2);

            Grid.SetColumn(Unit, 2);
            Grid.SetRow(Unit, 3);
        }


        /// <summary>
        /// Single-row layout: label, icon, text box and unit in columns 0 to 3 of row 0.
        /// </summary>
        private void SetLineStyle()
        {
            //For text with line label we adjust the label with so that it looks aligned with the regular label.
            Label.Width = 230;

            Grid.SetColumn(Label, 0);
            Grid.SetRow(Label, 0);


            Grid.SetColumn(StatusIcon, 1);
            Grid.SetRow(StatusIcon, 0);


            Grid.SetColumn(TextWaterMark, 2);
            Grid.SetRow(TextWaterMark, 0);

            Grid.SetColumn(Unit, 3);
            Grid.SetRow(Unit, 0);
        }

        /// <summary>
        /// Hides the label and status icon, leaving the text box in column 0 and the unit in column
        /// 2 of row 0.
        /// </summary>
        private void SetTextUnitStyle()
        {
            Label.Visibility = System.Windows.Visibility.Collapsed;
            StatusIcon.Visibility = System.Windows.Visibility.Collapsed;


            Grid.SetColumn(TextWaterMark, 0);
            Grid.SetRow(TextWaterMark, 0);

            Grid.SetColumn(Unit, 2);
            Grid.SetRow(Unit, 0);
        }

        /// <summary>
        /// Hides only the label. The text box starts at column 0 and spans all four columns, so it
        /// takes the full row.
        /// </summary>
        private void SetPlainStyle()
        {
            Label.Visibility = System.Windows.Visibility.Collapsed;


            StatusIcon.Margin = new System.Windows.Thickness(10, 0, 0, 0);

            Grid.SetColumn(TextWaterMark, 0);
            Grid.SetRow(TextWaterMark, 0);
            Grid.SetColumnSpan(TextWaterMark, 4);
        }

        /// <summary>
        /// Marks edits that come from keys on an editable box: space, Ctrl+V, Ctrl+X, Backspace and
        /// Delete. The paste test uses IsControlKeyDown from Text_KeyDown, while the cut test reads
        /// the current keyboard modifiers directly.
        /// </summary>
        private void Text_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (!(sender as TextBox).IsReadOnly)
            {
                if (Key.Space == e.Key)
                {
                    this.OnDataChanged();
                }
                if (Key.V == e.Key && IsControlKeyDown)
                {
                    this.OnDataChanged();
                }
                if (Key.X == e.Key && Keyboard.Modifiers == ModifierKeys.Control)
                {
                    this.OnDataChanged();
                }              
                if (e.Key == Key.Back || e.Key == Key.Delete)
                {
                    this.OnDataChanged();
                }
            }
        }


        /// <summary>
        /// Written by Text_KeyDown: true when the key pressed was Left or Right Ctrl, and false for
        /// any other key.
        /// </summary>
        public bool IsControlKeyDown { get; set; }
        /// <summary>
        /// Marks paste, cut, Backspace and Delete as edits on key down, and the key-up handler may
        /// mark them again. It then swallows every key on a read-only or disabled box. On an
        /// editable box it inserts the numeric keypad's plus and minus as literal "+" and "-"
        /// characters at the caret.
        /// </summary>
        private void Text_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {

            if (Key.LeftCtrl == e.Key || Key.RightCtrl == e.Key)
            {
                IsControlKeyDown = true;
            }
            else
            {
                IsControlKeyDown = false;
            }
            if (Key.V == e.Key && Keyboard.Modifiers == ModifierKeys.Control)
            {
                this.OnDataChanged();
            }
            if (Key.X == e.Key && Keyboard.Modifiers == ModifierKeys.Control)
            {
                this.OnDataChanged();
            }
            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                this.OnDataChanged();
            }

            var textBox = (TextBox)sender;
            if (null != textBox)
            {
                if (textBox.IsReadOnly || !textBox.IsEnabled)
                {
                    e.Handled = true;
                    return;
                }

                if (e.Key == System.Windows.Input.Key.Add || e.Key == System.Windows.Input.Key.Subtract)
                {
                    // Example: with text "12" and the caret at 0, keypad minus gives "-12" and
                    // moves the caret to 1, just after the inserted sign.
                    string textToInsert = e.Key == Key.Add ? "+" : "-";

                    int oldCaretIndex = textBox.CaretIndex;
                    textBox.Text = textBox.Text.Insert(oldCaretIndex, textToInsert);
                    textBox.CaretIndex = oldCaretIndex + 1;
                    this.OnDataChanged();

                    // mark this input as handled so it will not be handled twice
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Any typed character on an editable box marks the item hot, before the text itself
        /// changes.
        /// </summary>
        private void Text_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!(sender as TextBox).IsReadOnly)
            {
                this.OnDataChanged();
            }
        }

        /// <summary>
        /// A triple click (ClickCount 3 or more) selects all text and focuses the box. Single and
        /// double clicks keep the text box's default behaviour.
        /// </summary>
        private void Text_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount > 2)
            {
                TextWaterMark.SelectAll();
                TextWaterMark.Focus();
            }
        }

        #endregion
    }
}
