/*
 * A draggable converter in the guided connection wizard that first accepts a device dropped on it
 * and can then be dragged onto a port itself. Dropping a Devices control runs Converters_Drop,
 * which checks through IsConverMatch that the configuration maps this ConverterType to the
 * device's category. On a match it connects the two through UIHelper, records the device and
 * raises Dropped. The mouse handlers track a press on the converter image and show a
 * DragAndDropAdorner once the pointer passes the system drag threshold. On release they remove the
 * adorner and, only after a successful device drop, start a WPF drag-and-drop that carries the
 * control. configuration and UIHelper must be set before a device is dropped.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using ProLink.Core;
using log4net;
using log4net.Config;

namespace Connection
{    
    public partial class Converters : UserControl
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(Converters));

        #region Properties
        public string TransmitterClass
        {
            get
            {
                return _TransmitterClass;
            }
            set
            {
                _TransmitterClass = value;
            }
        }
        public string TransmitterControlName
        {
            get
            {
                return _TransmitterControlName;
            }
            set
            {
                _TransmitterControlName = value;
            }
        }
        public string ConverterType
        {
            get
            {
                return _ConverterType;
            }
            set
            {
                _ConverterType = value;
            }
        }
        public string ConverterCategory
        {
            get
            {
                return _ConverterCategory;
            }
            set
            {
                _ConverterCategory = value;
            }
        }
        public bool IsHotSpot
        {
            get
            {
                return _IsHotSpot;
            }
            set
            {
                _IsHotSpot = value;
            }
        }
        /// <summary>
        /// IsConverMatch looks up converterMapSection in this configuration, so it must be assigned
        /// before any drop or drag enter.
        /// </summary>
        public ProLink.Core.Configuration.Configuration configuration;
        private bool _IsHotSpot;
        private string _TransmitterClass = string.Empty;
        private string _TransmitterControlName = string.Empty;
        private string _ConverterType = string.Empty;
        private string _ConverterCategory = string.Empty;
        /// <summary>
        /// Set in the mouse-down handler to the control that received the press; mouse-up starts a
        /// drag-and-drop only when it is set.
        /// </summary>
        Converters Converter;
        /// <summary>
        /// Name of this control, stored when a matching device is dropped.
        /// </summary>
        private string strCurrentConverter = string.Empty;
        /// <summary>
        /// Becomes true only after a matching device is dropped; until then, releasing the mouse
        /// never starts a drag-and-drop.
        /// </summary>
        private bool IsActiveDragSource { get; set; }
        public event EventHandler Dropped;
        public FrameworkElement PointContainer { get; set; }
        public Canvas CanvasContainer { get; set; }
        #endregion

        #region DragNDrop
        /// <summary>
        /// _startPoint is relative to converterCanvas; _originalLeft and _originalTop are the
        /// image's Canvas position when dragging began; _isDown means the button is pressed, and
        /// _isDragging means the threshold was passed and the adorner is shown.
        /// </summary>
        Point _startPoint;
        double _originalLeft;
        double _originalTop;
        bool _isDown;
        bool _isDragging;
        UIElement _originalElement;
        DragAndDropAdorner _overlayElement;
        #endregion


        public Converters()
        {
            InitializeComponent();            
            PreviewMouseLeftButtonDown += new MouseButtonEventHandler(deviceCanvas_PreviewMouseLeftButtonDown);
            PreviewMouseMove += new MouseEventHandler(deviceCanvas_PreviewMouseMove);
            PreviewMouseLeftButtonUp += new MouseButtonEventHandler(deviceCanvas_PreviewMouseLeftButtonUp);
            Drop += new DragEventHandler(Converters_Drop);
        }

        private void deviceCanvas_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A release after a press ends the local drag as cancelled, so the adorner is removed
            // and the image is not moved.
            if (_isDown)
            {
                DragFinished(true);
                e.Handled = true;
            }
            if (Converter != null && IsActiveDragSource)
            {                
                // Blocks until the drag-and-drop ends, with the sender as the data and Copy as the
                // allowed effect.
                DragDrop.DoDragDrop(this, sender, DragDropEffects.Copy);
            }
        }

        /// <summary>
        /// Releases mouse capture and resets both flags. When cancelled is false, the image moves
        /// by the adorner's offsets: a start of (10, 20) with offsets (30, -5) ends at left 40, top
        /// 15.
        /// </summary>
        private void DragFinished(bool cancelled)
        {
            Mouse.Capture(null);
            if (_isDragging)
            {
                // Runs only once a drag has started, because the adorner is created in
                // DragStarted.
                AdornerLayer.GetAdornerLayer(_overlayElement.AdornedElement).Remove(_overlayElement);
                if (!cancelled)
                {
                    Canvas.SetTop(_originalElement, _originalTop + _overlayElement.TopOffset);
                    Canvas.SetLeft(_originalElement, _originalLeft + _overlayElement.LeftOffset);
                }

                _overlayElement = null;
            }
            _isDragging = false;
            _isDown = false;
        }

        void deviceCanvas_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_isDown)
            {
                if (!_isDragging)
                {
                    Point position = e.GetPosition(converterCanvas);
                    // Dragging starts only when the pointer moves further than the system minimum
                    // drag distance on either axis; with a 4-pixel minimum, a 3-pixel wobble stays
                    // a click while a 5-pixel move starts a drag.
                    if (Math.Abs(position.X - _startPoint.X) > SystemParameters.MinimumHorizontalDragDistance ||
                        Math.Abs(e.GetPosition(converterCanvas).Y - _startPoint.Y) > SystemParameters.MinimumVerticalDragDistance)
                    {
                        DragStarted();
                    }
                }
                // Checked again so that the same move that crosses the threshold already positions
                // the adorner.
                if (_isDragging)
                {
                    DragMoved();
                }
            }
        }

        void DragStarted()
        {
            _isDragging = true;
            // Remembers where the image sat, so DragFinished can add the adorner's offsets to it.
            _originalLeft = Canvas.GetLeft(_originalElement);
            _originalTop = Canvas.GetTop(_originalElement);                        
            if (_originalElement != null)
            {
                // The overlay is added to the image's adorner layer, so the image stays where it
                // is while only the offsets change during the drag.
                _overlayElement = new DragAndDropAdorner(_originalElement);
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(_originalElement);
                layer.Add(_overlayElement);
            }            
        }

        void DragMoved()
        {
            // The offsets are the pointer's movement since the press; they are stored on the
            // adorner, and DragFinished reads them.
            Point currentPosition = Mouse.GetPosition(this);
            _overlayElement.LeftOffset = currentPosition.X - _startPoint.X;
            _overlayElement.TopOffset = currentPosition.Y - _startPoint.Y;
        }

        void deviceCanvas_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {            
            this.Converter = sender as Converters;
            _isDown = true;
            _startPoint = e.GetPosition(converterCanvas);
            _originalElement = this.converterImage;
            // Capturing the mouse keeps move and release events coming while the pointer is
            // outside the canvas; DragFinished releases the capture. Marking the event handled
            // stops the press from going further.
            converterCanvas.CaptureMouse();
            e.Handled = true;
        }


        void Converters_MouseMove(object sender, MouseEventArgs e)
        {
        }


        public GuidedUIHealper UIHelper
        {
            get;
            set;
        }
        void Converters_Drop(object sender, DragEventArgs e)
        {

            // Only a dropped Devices object is handled; its Tag string is the device category
            // looked up in the converter map.
            Devices deviceObj = e.Data.GetData(typeof(Devices)) as Devices;
            Converters converterObj = sender as Converters;
            if (deviceObj != null)
            {
                string uiControlName = deviceObj.Tag as string;
                if (IsConverMatch(uiControlName))
                {
                    // Marks this converter as ready to be dragged onto a port and stores the
                    // device's name and Tag as the transmitter.
                    IsActiveDragSource = true;
                    strCurrentConverter = converterObj.Name;
                    UIHelper.Connect(deviceObj, this);
                    _TransmitterControlName = deviceObj.Name;
                    _TransmitterClass = deviceObj.Tag.ToString();
                    Dropped(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Returns true when converterMapSection has a ConverterDefinition named ConverterType with
        /// a ConverterMapDefinition child named deviceCategory. For example, if converter "X" maps
        /// "Y", category "Y" matches for ConverterType "X" but not for "Z". A missing section or no
        /// match gives false, and foreach casts each child, so a child of another type throws.
        /// </summary>
        private bool IsConverMatch(string deviceCategory)
        {

            ProLink.Core.Configuration.Section converterSection = configuration.GetSection("converterMapSection");
            if (converterSection == null)
            {
                return false;
            }
            foreach (ConverterDefinition converterChild in converterSection.Children)
            {
                if (ConverterType == converterChild.Name)
                {
                    foreach (ConverterMapDefinition converterMapChild in converterChild.Children)
                    {
                        if (converterMapChild.Name == deviceCategory)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        
        /// <summary>
        /// Sets the drag effect: Copy when the device category matches this converter, None when it
        /// does not; a missing or empty Tag leaves the effect as it came.
        /// </summary>
        void Converters_DragEnter(object sender, DragEventArgs e)
        {
            
            UserControl device = e.Data.GetData(typeof(Devices)) as UserControl;
            if (device != null)
            {
                if (device.Tag != null)
                {
                    string transmitter = device.Tag as string;                        
                    if (!string.IsNullOrEmpty(transmitter))
                    {

                        if (!IsConverMatch(transmitter))
                        {
                            e.Effects = DragDropEffects.None;
                        }
                        else
                            e.Effects = DragDropEffects.Copy;
                    }
                }
            }
            
        }

    }
}
