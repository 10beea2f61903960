using System.Windows;
using System.Windows.Controls;

namespace IxleRia.MessageBox

{
    /// <summary>

    /// Interaction logic for MainWindow.xaml

    /// </summary>

    public partial class MainWindow : Window

    {

        public MainWindow()

        {

            // Loads MainWindow.xaml; it must run before any named element is used.
            InitializeComponent();

        }

    }

}
