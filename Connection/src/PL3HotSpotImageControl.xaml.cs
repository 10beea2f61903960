/*
 * Shows a terminal image on first load and lays a clickable transparent rectangle on a canvas over
 * it for each hot spot definition. Each rectangle is tagged with a HotSpotElement built from the
 * definition, and every element is kept in HotSpotCollection. Selection lives both in each
 * element's Selection value and in its rectangle's stroke: red and 4 thick when user-selected,
 * blue and 1.5 thick otherwise. Releasing the left button on a rectangle selects it and raises
 * HotSpotClick. During load, any hot spot whose name passes Compare against Converter is selected
 * and announced the same way.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using ProLink.Core;
using ProLink.Controls;
using ProLink.MessageBox;
using Unity;
using Microsoft.Practices.Composite.Events;
using System.IO.Ports;
using ProLink.Core.Util;

namespace Connection
{
    /// <summary>
    /// Interaction logic for HotSpotImageControl.xaml
    /// </summary>
    public partial class ProLinkHotSpotImageControl : UserControl
    {
        // define a Hotspot event
        public event HotSpotClickDelegate HotSpotClick;
        /// <summary>
        /// Shared by all instances; written to only when both the terminal image and the error
        /// image fail to load.
        /// </summary>
        readonly static log4net.ILog log = log4net.LogManager.GetLogger(typeof(ProLinkHotSpotImageControl));
    
        private IUnityContainer _container;
        private IEventAggregator _eventAggregator;


        /// <summary>
        /// Supplies the image path, the hot spot children and the default terminal name, all read
        /// in the Loaded handler, so it must be set before the control loads.
        /// </summary>
        public DeviceTerminalImageTabDefinition Definition { get; set; }
        /// <summary>
        /// Rebuilt on first load; SetUserSelection walks it to clear earlier selections.
        /// </summary>
        public HotSpotElementCollection HotSpotCollection { get; set; }

        /// <summary>
        /// Loaded can fire again when the control comes back into view, so this flag keeps the hot
        /// spots from being built twice.
        /// </summary>
        private bool _isImagesLoaded;
       
        private string _terminalType = string.Empty;

        /// <summary>
        /// Tested by Compare for "RS485" or "ServicePort" to decide which terminal names are
        /// preselected; it must not be null once loading starts.
        /// </summary>
        public String Converter { get; set; }
        public ProLinkHotSpotImageControl(IUnityContainer container, IEventAggregator eventAggregator, String converter)
            : base()
        {
            // Creates the image and canvas elements that the Loaded handler fills.
            InitializeComponent();

            // indicates that the window has been loaded only once
            _isImagesLoaded = false;

            _container = container;
            _eventAggregator = eventAggregator;
            Converter = converter;
         

            // load event after the window is ready
            this.Loaded += new RoutedEventHandler(HotSpotImageControl_Loaded);
        }

        #region Convert String to Image path
        /// <summary>
        /// Conver the string input to the Image
        /// create Image control at run time....
        /// </summary>
        /// <param name="filePath"></param>
        private ImageSource ImagePathConverter(String filePath)
        {
            // Parses the path string into an image source; a missing or unreadable file throws,
            // which the caller catches.
            ImageSourceConverter theImageSourceConverter = new ImageSourceConverter();
            return (ImageSource)theImageSourceConverter.ConvertFrom(filePath);
        }
        #endregion

        #region HotSpot Image loaded...
        /// <summary>
        /// Called only when the PL3 HOT SPOT WINDOWS loaded
        /// 1) Create HotspotElement for each HotSpot Item
        /// 2) Create Rectangle for each HotAreaItem
        /// </summary>
        void HotSpotImageControl_Loaded(object sender, RoutedEventArgs e)
        {
            //to update when user come back from the next screen...
            if (_isImagesLoaded)
                return;

            HotSpotCollection = new HotSpotElementCollection();

            Uri uri;
            BitmapImage image;
            try
            {
                // The relative path is made absolute first; a bad path or a failed bitmap load
                // drops to the error image below.
                uri = new Uri(ProLinkPath.GetAbsoultePath(Definition.ImagePath));
                image = new BitmapImage(uri);
                this.image.Source = image;
            }
            catch (Exception wex)
            {
                // If the error bitmap also fails, the first exception is logged and the image is
                // left without a source.
                try
                {
                    this.image.Source = ImagePathConverter(ProLinkPath.GetAbsoultePath("TerminalImages\\Image\\ErrorImage.bmp"));
                }

                catch (Exception)
                {
                    log.Error("Terminal Image Could not found", wex);
                }
            }

            HotSpotCollection = new HotSpotElementCollection();
            // Each child is cast to HotSpotDefinition, so a child of another type throws here.
            foreach (var item in Definition.Children.Cast<HotSpotDefinition>())
            {
                HotSpotElement hotSpot = new HotSpotElement();
                hotSpot.Location = new System.Drawing.Point(Convert.ToInt32(item.X1), Convert.ToInt32(item.Y1));
                // Size comes from the two corners: X1=10, Y1=20, X2=60, Y2=45 gives location
                // (10,20) and size 50 by 25.
                hotSpot.Size = new System.Drawing.Size(Convert.ToInt32(item.X2) - Convert.ToInt32(item.X1), Convert.ToInt32(item.Y2) - Convert.ToInt32(item.Y1));
                hotSpot.Name = item.Name;
                hotSpot.Selection = SelectionType.NotSelected;
                hotSpot.HotSpotID = Convert.ToInt32(item.ID);

                Rectangle rectangle = new Rectangle();
                // The tag lets the mouse handlers get back from the rectangle to its element.
                rectangle.Tag = hotSpot;
                Canvas.SetLeft(rectangle, hotSpot.Location.X);
                Canvas.SetTop(rectangle, hotSpot.Location.Y);
                rectangle.MouseEnter += new MouseEventHandler(rectangle_MouseEnter);
                rectangle.MouseLeave += new MouseEventHandler(rectangle_MouseLeave);
                rectangle.MouseLeftButtonUp += new MouseButtonEventHandler(rectangle_MouseLeftButtonUp);
                rectangle.MouseLeftButtonDown += new MouseButtonEventHandler(rectangle_MouseLeftButtonDown);


                hotSpot.Color = item.Color;
                hotSpot.Description = item.Display;
                rectangle.Width = hotSpot.Size.Width;
                rectangle.Height = hotSpot.Size.Height;
                // A transparent fill, unlike no fill, makes the whole area respond to the mouse,
                // not just the outline.
                rectangle.Fill = Brushes.Transparent;

                rectangle.StrokeThickness = 4;
                hotSpot.Rectangle = rectangle;

                // The initial selection below is chosen by Compare, not by this flag.
                if (hotSpot.Name == Definition.DefaultTerminal)
                {
                    hotSpot.IsDefault = true;
                }
                // while switching between terminals highlight the appropriate terminal accordingly
                HotSpotCollection.Add(hotSpot);
          
                // The element is added first so SetUserSelection's reset covers it; if several
                // names match, each later match clears the earlier one and the last one stays
                // selected.
                if (Compare(item.Name))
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
                
            }


            _isImagesLoaded = true;
        }
        #endregion

        /// <summary>
        /// With a Converter containing "RS485" or "ServicePort", names containing ServicePort,
        /// SP_RS485, RS485, ModbusRTU or HART match; otherwise only names containing Bell202 match.
        /// Converter "RS485 link" with name "HART_1" gives true, while Converter "USB" with the
        /// same name gives false. The checks are case-sensitive.
        /// </summary>
        public bool Compare(String defaultTerminal)
        {
           if (Converter.Contains("RS485") || Converter.Contains( "ServicePort"))
                    {
                        if ((defaultTerminal.Contains("ServicePort")) || (defaultTerminal.Contains("SP_RS485")) || (defaultTerminal.Contains("RS485")) || (defaultTerminal.Contains("ModbusRTU")) || (defaultTerminal.Contains("HART")))
                        {
                            return true;
                        }
                    }

                    else if ((defaultTerminal.Contains("Bell202")) || (defaultTerminal.Contains("LoopOnBell202")))
                    {
                        return true;
                    }

            return false;

        }

        #region MouseLeft clicked
        /// <summary>
        /// using the Rectangle mouse event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void rectangle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
        #endregion

        #region On UpadateSelectedHotSpot
        /// <summary>
        /// deledgate call hotspot click event and call the evnet handler
        /// </summary>
        /// <param name="hotSpot"></param>
        private void OnUpdateSelectedHotSpot(HotSpotElement hotSpot)
        {
            // Handlers run at once on the calling thread; with no subscriber nothing happens.
            if (HotSpotClick != null)
            {
                HotSpotClick(hotSpot);
            }
        }
        #endregion

        #region set the User Selection

        /// <summary>
        /// Once user select the Appropirate Socket terminal
        /// Clear the Default Selecion
        /// Set the user Selection Flag
        /// </summary>
        /// <param name="element"></param>
        public void SetUserSelection(HotSpotElement element)
        {
            // Every element is reset to NotSelected with a blue thin stroke, so at most one
            // element stays UserSelected afterwards.
            foreach (HotSpotElement ele in HotSpotCollection)
            {
                // clear all the hot spot selections
                ele.Selection = SelectionType.NotSelected;
                var rectangle = ele.Rectangle;
                rectangle.Stroke = Brushes.Blue;
                rectangle.StrokeThickness = 1.5;
            }

            // now select the selected hotspot
            element.Selection = SelectionType.UserSelected;
            element.Rectangle.Stroke = Brushes.Red;
            element.Rectangle.StrokeThickness = 4;
        }
        #endregion

        #region MOUSELeftButton UP

        /// <summary>
        /// Reset all the Hotspot selectin
        /// Selet the Current Hot Spot selection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void rectangle_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only rectangles with a HotSpotElement tag act; anything else is ignored.
            Rectangle r = sender as Rectangle;
            if (r != null)
            {
                var hs = r.Tag as HotSpotElement;
                if (hs != null)
                {
                    SetUserSelection(hs);

                    //call click event
                    OnUpdateSelectedHotSpot(hs);
                }
            }
        }
      #endregion

        #region MOUSE EVENTS....

        void rectangle_MouseLeave(object sender, MouseEventArgs e)
        {
            Rectangle r = sender as Rectangle;
            if (r != null)
            {
                var hs = r.Tag as HotSpotElement;

                // Undoes the hover highlight by restoring the style that matches the element's
                // selection state.
                if (hs.Selection == SelectionType.UserSelected)
                {
                    r.Stroke = Brushes.Red;
                    hs.Rectangle.StrokeThickness = 4;
                }
                else
                {
                    r.Stroke = Brushes.Blue;
                    hs.Rectangle.StrokeThickness = 1.5;
                }

            }
        }
         
        void rectangle_MouseEnter(object sender, MouseEventArgs e)
        {
            Rectangle r = sender as Rectangle;
            if (r != null)
            {
                var hs = r.Tag as HotSpotElement;
                // The tooltip is set on the whole control, so it shows the description of
                // whichever rectangle was entered last.
                this.ToolTip = hs.Description;

                hs.Rectangle.Stroke = Brushes.Red;
                // Hover uses red at 1.5 thickness, so a selected rectangle looks thinner while the
                // mouse is over it until MouseLeave restores the 4 thickness.
                hs.Rectangle.StrokeThickness = 1.5;
            }
        }
      # endregion
    }
}
