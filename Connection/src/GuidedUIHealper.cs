/*
 * Draws elbow-shaped connector lines on CanvasContainer from a device to a converter and from a
 * converter to a port control. Each Connect overload builds three black segments through
 * ConnectNow and AddLine, keeps them in that link's own list and adds them to the canvas, so the
 * next call can take exactly those lines off again. Connecting a device to a converter also erases
 * the converter-to-port lines, so that link must be drawn again afterwards.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Media;


namespace Connection
{
    #region GuidedConnectionUUIHelper
    /// <summary>
    /// UIHelper class for Guided Connection Use to draw the line between controls If Any one control is Draggable then we need to calculate New Point Containers
    /// </summary>
    public class GuidedUIHealper
    {
        /// <summary>
        /// Lines currently on the canvas for each link; kept so the next Connect can remove exactly
        /// these before redrawing.
        /// </summary>
        private List<Line> DeviceToConvertLines = new List<Line>();
        private List<Line> ConverterToComportLines = new List<Line>();
        public Canvas CanvasContainer { get; set; }

        /// <summary>
        /// Designated Function for Connectig between source and Destination Control
        /// </summary>
        /// <param name="device">Control From Diagram </param>
        /// <param name="converter">Control From Diagram </param>
        public void Connect(Devices device, Converters converter)
        {
            // Both links are erased before the null checks, so passing a null device or converter
            // just clears the drawn connections.
            RemoveLines(this.DeviceToConvertLines);
            DeviceToConvertLines.Clear();
            RemoveLines(this.ConverterToComportLines);
            ConverterToComportLines.Clear();

            if (device == null)
                return;

            if (converter == null)
                return;

            ConnectNow(device, device.PointContainer, converter, converter.PointContainer, DeviceToConvertLines);

            ShowLines(DeviceToConvertLines);
            
        }

        public void Connect(Converters converter, CommunicationPortControl ports)
        {
            // Unlike the device overload, a null argument here returns before anything is removed,
            // so the old lines stay on the canvas.
            if (converter == null || ports == null)
                return;
            RemoveLines(this.ConverterToComportLines);
            ConverterToComportLines.Clear();
            ConnectNow(converter, converter.PointContainer, ports, ports.PointContainer, ConverterToComportLines);
            ShowLines(this.ConverterToComportLines);
        }

        /// <summary>
        /// Draw Lines
        /// </summary>
        /// <param name="source">Source Control</param>
        /// <param name="sourceContainer">Source Control Child</param>
        /// <param name="destination">Destination Control</param>
        /// <param name="destinationContainer">Destination Control Child</param>
        /// <param name="lines">Line Collection</param>
        private void ConnectNow(FrameworkElement source, FrameworkElement sourceContainer, FrameworkElement destination, FrameworkElement destinationContainer, List<Line> lines)
        {
            // Both TransformToAncestor calls need CanvasContainer to be set and to be an ancestor
            // of the controls. Worked example: a source container at X=10 with width 100 and a
            // destination container at X=410 put the vertical segment at X = 10 + 100 + 400/4 =
            // 210.
            Point vSourceContainerPoint = sourceContainer.TransformToAncestor(CanvasContainer).Transform(new Point(0, 0));
            Point vDestinationContainerPoint = destinationContainer.TransformToAncestor(CanvasContainer).Transform(new Point(0, 0));

            Point vCrossChekPoint = vSourceContainerPoint;
            // ActualWidth and ActualHeight are zero until layout has run, so before that the
            // offsets collapse and the path is drawn from the top-left corners.
            vCrossChekPoint.X += sourceContainer.ActualWidth;

            vCrossChekPoint.X += (vDestinationContainerPoint.X - vSourceContainerPoint.X) / 4;

            // The path starts at the middle of the source's right edge: a source at (20,50) with
            // width 80 and height 40 gives (100,70).
            Point vFromPoint = source.TransformToAncestor(CanvasContainer).Transform(new Point(0, 0));

            vFromPoint.X += source.ActualWidth;
            vFromPoint.Y += source.ActualHeight / 2;

            vCrossChekPoint.Y = vFromPoint.Y;

            // Only Y is moved, so the path ends on the destination's left edge: a destination at
            // (420,200) with height 60 gives (420,230), and the segments are (100,70)-(210,70),
            // (210,70)-(210,230) and (210,230)-(420,230).
            Point vToPoint = destination.TransformToAncestor(CanvasContainer).Transform(new Point(0, 0));

            vToPoint.Y += destination.ActualHeight / 2;

            Point vCrossCheck1Point = vCrossChekPoint;
            vCrossCheck1Point.Y = vToPoint.Y;

            AddLine(lines, vFromPoint, vCrossChekPoint);
            AddLine(lines, vCrossChekPoint, vCrossCheck1Point);
            AddLine(lines, vCrossCheck1Point, vToPoint);
        }

        /// <summary>
        /// To Show Lines on canvas
        /// </summary>
        private void ShowLines(List<Line> lines)
        {
            foreach (Line l in lines)
            {
                CanvasContainer.Children.Add(l);
            }
        }

        /// <summary>
        /// TO Remove Lines From canvas
        /// </summary>
        private void RemoveLines(List<Line> lines)
        {
            foreach (Line l in lines)
            {
                CanvasContainer.Children.Remove(l);
            }
        }

        /// <summary>
        /// Builds the segment and stores it in the list only; it is not visible until ShowLines
        /// adds it to the canvas.
        /// </summary>
        protected void AddLine(List<Line> lines, Point From, Point To)
        {
            Line vLine = new Line();
            vLine.StrokeEndLineCap = PenLineCap.Round;
            vLine.StrokeStartLineCap = PenLineCap.Round;

            vLine.Stroke = System.Windows.Media.Brushes.Black;
            vLine.StrokeThickness = 2;
            vLine.X1 = From.X;
            vLine.Y1 = From.Y;
            vLine.X2 = To.X;
            vLine.Y2 = To.Y;
            lines.Add(vLine);
        }
    }
    #endregion
}
