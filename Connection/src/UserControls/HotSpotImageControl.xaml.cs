/*
 * A WPF control that shows a terminal image from a DeviceTerminalImageTabDefinition and lays
 * transparent, clickable rectangles over it, one for each HotSpotDefinition child. On its first
 * Loaded event it loads the image, builds a HotSpotElement and a Rectangle for each child, and
 * preselects the hot spots whose names fit Converter according to Compare. Selection is exclusive:
 * SetUserSelection draws the other rectangles thin and blue and the chosen one thick and red. Both
 * preselection and a left-button release raise HotStopClick with the chosen element. Definition
 * must be set before the control loads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Util;

using Unity;
using Microsoft.Practices.Composite.Events;

using ProLink.Controls;
using log4net;

namespace Connection.UserControls
{
    /// <summary>
    /// Signature of HotStopClick, called with the hot spot that became selected.
    /// </summary>
    public delegate void HotStopClickDelegate(HotSpotElement hotSpot);

    /// <summary>
    /// Interaction logic for HotSpotImageControl.xaml
    /// </summary>
    public partial class HotSpotImageControl : UserControl
    {
        #region Fields (4) 

        IUnityContainer _container;
        IEventAggregator _eventAggregator;
        

        /// <summary>
        /// Guards the Loaded handler so the image and rectangles are built only once.
        /// </summary>
        bool _isImagesLoaded;
        string _terminalType = string.Empty;

        #endregion Fields 

        #region Constructors (1) 

        public HotSpotImageControl(
            IUnityContainer container,
            IEventAggregator eventAggregator,
            string converter )
        {
            InitializeComponent();
            
            _container = container;
            _eventAggregator = eventAggregator;
            // Through Compare, Converter decides which terminals are preselected.
            Converter = converter;
            
            this.Loaded += new RoutedEventHandler(HotSpotImageControl_Loaded);
        }

        #endregion Constructors 

        #region Events (1) 

        public event HotStopClickDelegate HotStopClick;

        #endregion Events 

        #region Properties (3) 

        public DeviceTerminalImageTabDefinition Definition { get; set; }

        /// <summary>
        /// Rebuilt in the Loaded handler; it holds the hot spots in definition order, and
        /// SetUserSelection walks it to reset the others.
        /// </summary>
        public HotSpotElementCollection HotSpotCollection { get; set; }
        public string Converter
        {
            get;
            set;
        }

        #endregion Properties 

        #region Methods (5) 

        // Private Methods (5) 
        private System.Windows.Media.ImageSource ImagePathConverter(string filePath)
        {
            // Loader used for the error image.
            ImageSourceConverter imageConverter = new ImageSourceConverter();
            return (ImageSource)imageConverter.ConvertFrom(filePath);
        }

        private void HotSpotImageControl_Loaded(object sender, RoutedEventArgs e)
        {
            // WPF raises Loaded each time the control enters a visual tree; without this guard the
            // rectangles would be added to the canvas again.
            if (_isImagesLoaded)
            {
                return;
            }

            HotSpotCollection = new HotSpotElementCollection();

            try
            {
                // Any failure while loading the image falls back to the error image. If that fails
                // too, the image stays empty and the hot spots are still built.
                Uri uri = new Uri(ProLinkPath.GetAbsoultePath(Definition.ImagePath));

                BitmapImage image = new BitmapImage(uri);
                this.image.Source = image;
            }
            catch (Exception)
            {
                try
                {
                    this.image.Source = ImagePathConverter(ProLinkPath.GetAbsoultePath("TerminalImages\\Image\\ErrorImage.bmp"));
                }
                catch (Exception)
                {
                }
            }
            HotSpotCollection = new HotSpotElementCollection();
            foreach (ConfigurationElement element in Definition.Children)
            {
                HotSpotDefinition hotSpotDef = (HotSpotDefinition)element;
                HotSpotElement hotSpot = new HotSpotElement();
                // The corners X1,Y1 and X2,Y2 become a location and a size: (10, 20) and (60, 45)
                // give a rectangle at (10, 20) that is 50 wide and 25 high. A value that
                // Convert.ToInt32 rejects throws out of this handler.
                hotSpot.Location = new System.Drawing.Point(Convert.ToInt32(hotSpotDef.X1), Convert.ToInt32(hotSpotDef.Y1));
                hotSpot.Size = new System.Drawing.Size(Convert.ToInt32(hotSpotDef.X2) - Convert.ToInt32(hotSpotDef.X1),
                    Convert.ToInt32(hotSpotDef.Y2) - Convert.ToInt32(hotSpotDef.Y1));
                hotSpot.Name = hotSpotDef.Name;
                hotSpot.Selection = SelectionType.NotSet;
                hotSpot.HotSpotID = Convert.ToInt32(hotSpotDef.ID);
                Rectangle rectangle = new Rectangle();
                // The Tag links the rectangle back to its hot spot, which the mouse handlers read.
                rectangle.Tag = hotSpot;

                Canvas.SetLeft(rectangle, hotSpot.Location.X);
                Canvas.SetTop(rectangle, hotSpot.Location.Y);
                rectangle.MouseEnter += new MouseEventHandler(rectangle_MouseEnter);
                rectangle.MouseLeave += new MouseEventHandler(rectangle_MouseLeave);
                rectangle.MouseLeftButtonUp += new MouseButtonEventHandler(rectangle_MouseLeftButtonUp);
                rectangle.MouseLeftButtonDown += new MouseButtonEventHandler(rectangle_MouseLeftButtonDown);

                hotSpot.Color = hotSpotDef.Color;
                hotSpot.Description = hotSpotDef.Display;
                
                rectangle.Width = hotSpot.Size.Width;
                rectangle.Height = hotSpot.Size.Height;
                // A transparent fill, unlike no fill, makes the whole rectangle respond to the
                // mouse rather than only its outline.
                rectangle.Fill = Brushes.Transparent;
                rectangle.StrokeThickness = 4;

                hotSpot.Rectangle = rectangle;

                if (hotSpot.Name == Definition.DefaultTerminal)
                {
                    hotSpot.IsDefault = true;
                }
                // At this point SetUserSelection sees only hot spots added earlier, so when
                // several names match, each match raises HotStopClick and the last one ends up
                // selected.
                if (Compare(hotSpotDef.Name))
                {
                    SetUserSelection(hotSpot);
                    OnUpdateSelectedHotSpot(hotSpot);
                }
                else
                {
                    rectangle.Stroke = Brushes.Blue;
                    rectangle.StrokeThickness = 1.5;
                }
                canvas.Children.Add(rectangle);
                HotSpotCollection.Add(hotSpot);
            }
            _isImagesLoaded = true;
        }
        /// <summary>
        /// With Converter "RS485", the names ServicePort, SP_RS485, RS485, ModbusRTU and HART
        /// match; with any other Converter, including null, only Bell202 and LoopOnBell202 match.
        /// Matching is exact and case-sensitive.
        /// </summary>
        public bool Compare(string defaultTerminal)
        {
            if(Converter == "RS485")
            {
                if( defaultTerminal == "ServicePort" || defaultTerminal == "SP_RS485" || 
                    defaultTerminal == "RS485"||defaultTerminal == "ModbusRTU" ||
                    defaultTerminal == "HART")
                    return true;
            }
            else{
                if( defaultTerminal== "Bell202" || defaultTerminal == "LoopOnBell202")
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Red only for a focused element; every selection state, default or not, gives blue.
        /// </summary>
        private System.Windows.Media.SolidColorBrush GetColor(HotSpotElement element)
        {
            if (element.IsFocused)
            {
                return Brushes.Red;
            }
            switch (element.Selection)
            {
                case SelectionType.NotSet:
                    {
                        if (element.IsDefault)
                        {
                            return Brushes.Blue;
                        }
                        else
                        {
                            return Brushes.Blue;
                        }
                    }
                case SelectionType.Set_NotUse:
                    {
                        return Brushes.Blue;
                    }
                case SelectionType.Set_Use:
                    {
                        return Brushes.Blue;
                    }

                default:
                    {
                        return Brushes.Blue;
                    }
            }
        }

        void rectangle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        void OnUpdateSelectedHotSpot(HotSpotElement hotSpot)
        {
            if (this.HotStopClick != null)
            {
                HotStopClick(hotSpot);
            }
        }

        /// <summary>
        /// Resets every hot spot in the collection to NotSet with a thin blue outline, then marks
        /// element Set_Use with a 4-pixel red one; element need not be in the collection yet.
        /// </summary>
        public void SetUserSelection(HotSpotElement element)
        {
            foreach (HotSpotElement hotSpot in HotSpotCollection)
            {
                hotSpot.Selection = SelectionType.NotSet;
                Rectangle rectangle = hotSpot.Rectangle;
                rectangle.Stroke = Brushes.Blue;
                rectangle.StrokeThickness = 1.5;
            }
            element.Selection = SelectionType.Set_Use;
            element.Rectangle.Stroke = Brushes.Red;
            element.Rectangle.StrokeThickness = 4;
        }


        /// <summary>
        /// A left-button release on a rectangle selects its hot spot and notifies subscribers.
        /// </summary>
        void rectangle_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Rectangle rect = sender as Rectangle;
            if (rect != null)
            {
                HotSpotElement element = rect.Tag as HotSpotElement;
                if (element != null)
                {
                    SetUserSelection(element);
                    OnUpdateSelectedHotSpot(element);
                }
            }
        }

        /// <summary>
        /// Restores only the outline colour, red for the selected hot spot and blue for the others;
        /// the thickness set by SetUserSelection stays.
        /// </summary>
        void rectangle_MouseLeave(object sender, MouseEventArgs e)
        {
            Rectangle rect = sender as Rectangle;
            if (rect != null)
            {
                HotSpotElement element = rect.Tag as HotSpotElement;
                if (element.Selection != SelectionType.Set_Use)
                {
                    rect.Stroke = Brushes.Blue;
                }
                else
                {
                    rect.Stroke = Brushes.Red;
                }
            }
        }

        /// <summary>
        /// Shows the hot spot's Display text as the tooltip of the whole control; leaving the
        /// rectangle does not clear it.
        /// </summary>
        void rectangle_MouseEnter(object sender, MouseEventArgs e)
        {
            Rectangle rect = sender as Rectangle;
            if (rect != null)
            {
                HotSpotElement element = rect.Tag as HotSpotElement;
                this.ToolTip = element.Description;
            }
        }

        #endregion Methods 
    }
}
