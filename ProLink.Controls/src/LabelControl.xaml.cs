/*
 * Shows a data item's label, value text and unit in one of three layouts: Plain, Line or Wave.
 * Initialize picks the layout from the concrete type of the definition. It then applies the
 * definition's font weight, margin, optional gradient border and width, and calls
 * ApplyControlState to place Label, Textcntrl and Unit in the grid. CreateControlDefinition works
 * the other way, building a definition whose type matches ControlType. Changing ControlType also
 * reruns the layout through the base class's ControlStyleChangedCallback.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace ProLink.Controls
{
    using ProLink.Core.UI;
    using ProLink.Core;
    using ProLink.Core.Configuration;

    /// <summary>
    /// Interaction logic for LabelControl.xaml
    /// </summary>
    public partial class LabelControl : ProLinkDataControl
    {
        public LabelControl() : base()
        {
            InitializeComponent();      
        }

        public override ControlDefinition CreateControlDefinition()
        {
            ControlDefinition control = null;

            switch (this.ControlType)
            {
                case ControlStyle.Line:
                    control = new LineLabelDefinition();
                    break;
                case ControlStyle.Wave:
                    control = new WaveLabelDefinition();
                    break;
                case ControlStyle.Plain:
                    control = new LabelDefinition();
                    break;
            }

            control.Name = this.ControlName;
            control.Label = this.ControlLabel;

            return control;
        }

        protected override void ApplyControlState()
        {

            switch (this.ControlType)
            {
                case ControlStyle.Line:
                    SetLineStyle();
                    break;
                case ControlStyle.Wave:
                    SetWaveStyle();
                    break;
                case ControlStyle.Plain:
                    SetPlainStyle();
                    break;
            }
        }

        /// <summary>
        /// The label fills the top row across three columns, with the value below it in column 0
        /// and the unit beside the value in column 1.
        /// </summary>
        private void SetWaveStyle()
        {
            Grid.SetRow(this.Label, 0);  
            Grid.SetColumn(this.Label, 0);
            Grid.SetColumnSpan(this.Label, 3);
            Grid.SetColumn(this.Textcntrl, 0);
            Grid.SetRow(this.Textcntrl, 1);
            this.Textcntrl.Margin = new Thickness(0,1,1,0);
            Grid.SetColumn(this.Unit, 1);
            Grid.SetRow(this.Unit, 1);         
        }

        /// <summary>
        /// Puts the value and unit on the label's row, in columns 1 and 2; the label keeps its own
        /// grid position.
        /// </summary>
        private void SetLineStyle()
        {
            Grid.SetColumn(this.Textcntrl, 1);
            Grid.SetRow(this.Textcntrl, 0);
            Grid.SetColumn(this.Unit, 2);
            Grid.SetRow(this.Unit, 0);
        }

        /// <summary>
        /// Only the label stays visible; value and unit are collapsed whatever ShowUnit says.
        /// </summary>
        private void SetPlainStyle()
        {
            this.Label.Visibility = Visibility.Visible;
            this.Textcntrl.Visibility = Visibility.Collapsed;
            this.Unit.Visibility = Visibility.Collapsed;
        }
       
        public override void OnCultureChanged(string culture)
        {
            ApplyLabels();
        }

        public override void Initialize()
        {
            base.Initialize();

            // Without a DataItem nothing is configured and DataContext stays unset.
            if (this.DataItem != null)
            {
                InitializeConverter();

                if (!Definition.ShowUnit)
                {
                    Unit.Visibility =Visibility.Collapsed;
                }
               
                // Setting ControlType fires the change callback and lays out at once, but only
                // when the value differs from the current one (default Wave). The later
                // ApplyControlState call covers the case where it does not change and also the
                // regrouping done for gradient definitions.
                if (this.Definition is LabelDefinition)
                {                                        
                    ControlType = ControlStyle.Plain;

                    var labelDef = this.Definition as LabelDefinition;

                    // Matches the exact string "Bold"; any other value keeps the default weight.
                    if(labelDef.FontWeight == "Bold")
                    {
                        Label.FontWeight = FontWeights.Bold;
                    }

                    if(!string.IsNullOrWhiteSpace(labelDef.Margin))
                    {
                        // Expects left, top, right and bottom in that order; "4,2,4,2" gives
                        // Thickness(4,2,4,2). Empty parts are dropped, so "4,,2,4,2" also yields
                        // four values, while fewer than four parts throw IndexOutOfRangeException.
                        var margins = labelDef.Margin.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        this.Margin = new Thickness(Convert.ToDouble(margins[0]), Convert.ToDouble(margins[1]), Convert.ToDouble(margins[2]), Convert.ToDouble(margins[3]));
                    }
                }
                else if (this.Definition is LineLabelDefinition)
                {
                    ControlType = ControlStyle.Line;
                }
                else if (this.Definition is WaveLabelDefinition)
                {
                    ControlType = ControlStyle.Wave;
                }

                // Checked on its own after the style chain, so it adds to whichever layout that
                // chain chose.
                if (this.Definition is GradientWaveLabelDefinition)
                {
                    var border = FindResource("GradientBorder") as Border;
                    Label.FontWeight = FontWeights.Bold;
                    // Adds 4 to the top and 2 to the bottom margin of the grid; a margin of
                    // (0,0,0,0) becomes (0,4,0,2).
                    Grid.Margin = new Thickness(Grid.Margin.Left, Grid.Margin.Top + 4, Grid.Margin.Right, Grid.Margin.Bottom + 2);
                    // If the resource is not a Border, the grid stays where it is and only the
                    // bold weight and the margin take effect.
                    if (border != null)
                    {
                        // The grid is detached from Root before it becomes the border's child,
                        // because a WPF element can have only one visual parent.
                        Root.Children.Remove(Grid);
                        border.Child = (UIElement)Grid;
                        Root.Children.Add(border);
                    }
                }

                ApplyControlState();

                // -1 leaves the label's width as the XAML defines it.
                if(Definition.Width != -1)
                {
                    Label.Width = Definition.Width;
                }

                // Lets the XAML bind to this control's own properties.
                this.DataContext = this;
            }
        }

        public override void Close()
        {
            base.Close();
        }
    }
}
