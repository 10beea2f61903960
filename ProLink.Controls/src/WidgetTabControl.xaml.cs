/*
 * A tab header control that binds to itself: it serves as its own DataContext and exposes maximize
 * state, tooltip text and min/max button visibility as properties that raise PropertyChanged. It
 * also keeps a private list of document names, which the new-tab button extends with the lowest
 * unused number.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for WidgetTabControl.xaml
    /// </summary>

    public partial class WidgetTabControl : INotifyPropertyChanged
    {
        /// <summary>
        /// Created in the constructor after InitializeComponent; it holds unique numeric strings.
        /// </summary>
        private readonly ObservableCollection<string> _DocumentItems;
        private bool _IsMaximized;
        private string _ToolTipText;
        private Visibility _IsMinMaxEnable;

        public bool IsMaximized
        {
            get { return _IsMaximized; }

            // Each setter raises PropertyChanged on every assignment, even when the value is
            // unchanged.
            set
            {
                _IsMaximized = value;

                OnPropertyChanged("IsMaximized");
            }
        }

        public string ToolTipText
        {
            get { return _ToolTipText; }

            set
            {
                _ToolTipText = value;

                OnPropertyChanged("ToolTipText");
            }
        }

        public Visibility IsMinMaxEnable
        {
            get { return _IsMinMaxEnable; }

            set
            {
                _IsMinMaxEnable = value;

                OnPropertyChanged("IsMinMaxEnable");
            }
        }

        public WidgetTabControl()
        {
            InitializeComponent();

            _DocumentItems = new ObservableCollection<string>();
            // Setting DataContext to the control itself makes XAML bindings resolve against
            // IsMaximized, ToolTipText and IsMinMaxEnable.
            DataContext = this;
        }

        private void OnNewTabButtonClick(object sender, RoutedEventArgs e)
        {
            AddDocument();
        }

        /// <summary>
        /// Opens the tab list below its button. The button is the menu's placement target, so the menu's
        /// ActivateDocument routes through this control to WidgetPlaceHolderContentControl; the button's
        /// MenuPath command, raised after this Click, fills the list.
        /// </summary>
        private void OnMenuButtonClick(object sender, RoutedEventArgs e)
        {
            ToggleButton button = (ToggleButton)sender;
            button.ContextMenu.PlacementTarget = button;
            button.ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Adds the lowest number from 1 to 10000 that is not yet used, as a string. Example: with
        /// "1" and "3" present, 1 is taken and 2 is free, so "2" is added. When all 10000 are in
        /// use, First throws InvalidOperationException.
        /// </summary>
        public void AddDocument()
        {
            _DocumentItems.Add((from i in Enumerable.Range(1, 10000)
                                select Convert.ToString(i)).First(d => !_DocumentItems.Contains(d)));
        }

        /// <summary>
        /// Raises PropertyChanged only when a handler is subscribed.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
