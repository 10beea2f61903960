using System;
using System.Windows;
using System.Windows.Controls;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for AxisSelectionDialog.xaml
    /// </summary>
	public partial class AxisSelectionDialog : Window
	{
        #region Properties

        /// <summary>
        /// AxisLocation stores the information chosen
        /// by the user as to the axis information to graph.
        /// </summary>
        public AxisLocation AxisLocation
        {
            get { return _axisLocation;  }
            set { _axisLocation = value; }
        }
        /// <summary>
        /// None stays the result unless a Y-axis button is clicked, so closing the window counts as
        /// cancel.
        /// </summary>
        AxisLocation _axisLocation = AxisLocation.None;
        #endregion

		#region Constructors

        /// <summary>
        /// Constructor that sets the message to the user and
        /// initializes the AxisLocation to none.
        /// </summary>
        /// <param name="message">What to display to the user.</param>
		public AxisSelectionDialog(String message)
		{
			InitializeComponent();
            AxisSelectionMessage.Text = message;
            _axisLocation = AxisLocation.None; 
		}
		#endregion

		#region Event Handling

        #region Button
		/// <summary>
		/// Each button records its choice and then closes the window. Callers read AxisLocation
		/// after ShowDialog returns.
		/// </summary>
		private void LeftY_Axis_Click(object sender, RoutedEventArgs e)
        {
            _axisLocation = AxisLocation.Left_Y;
            Close();
        }

        private void RightY_Axis_Click(object sender, RoutedEventArgs e)
        {
            _axisLocation = AxisLocation.Right_Y;
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel resets to None explicitly, so a choice set earlier through the property does
            // not survive.
            _axisLocation = AxisLocation.None;
            Close();
        }
        #endregion
		#endregion
	}
}
