/*
 * Draws three-segment connector lines on CanvasContainer between a transmitter and a communication
 * converter, and between that converter and the communication ports. Each Connect overload
 * computes the segments in ConnectNow, creates them with AddLine, records them in a per-link list
 * and shows them. The list lets the next call remove the old lines first. Redrawing the
 * transmitter link also wipes the converter-to-ports link, which then has to be connected again.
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
    public class UIHelperForGuidedConnection
    {
        /// <summary>
        /// Each list holds the lines now drawn for one link, so they can be taken off the canvas
        /// before the link is redrawn.
        /// </summary>
        private List<Line> DeviceToConvertLines = new List<Line>();
        private List<Line> ConverterToComportLines = new List<Line>();
        public Canvas CanvasContainer { get; set; }

        /// <summary>
        /// Designated Function for Connectig between source and Destination Control
        /// </summary>
        /// <param name="device">Control From Diagram </param>
        /// <param name="converter">Control From Diagram </param>
        public void Connect(Transmitters device, CommunicationConverters converter)
        {
            // Removal happens before the null checks, so a null transmitter or converter leaves
            // both links erased and nothing drawn.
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

        public void Connect(CommunicationConverters converter, CommunicationPorts ports)
        {
            // Here the null check comes first, so a null argument leaves the existing
            // converter-to-ports lines untouched.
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
            // TransformToAncestor requires CanvasContainer to be set and to contain these
            // controls. Example: source container X=10, width 100, destination container X=410
            // place the vertical segment at X = 10 + 100 + (410 - 10) / 4 = 210.
            Point vSourceContainerPoint = sourceContainer.TransformToAncestor(CanvasContainer).Transform(new Point(0, 0));
            Point vDestinationContainerPoint = destinationContainer.TransformToAncestor(CanvasContainer).Transform(new Point(0, 0));

            Point vCrossChekPoint = vSourceContainerPoint;
            // ActualWidth and ActualHeight are zero before the controls have been laid out, which
            // draws the path from their top-left corners.
            vCrossChekPoint.X += sourceContainer.ActualWidth;

            vCrossChekPoint.X += (vDestinationContainerPoint.X - vSourceContainerPoint.X) / 4;

            // Start point is the middle of the source's right edge: a source at (20,50), width 80,
            // height 40 starts the path at (100,70).
            Point vFromPoint = source.TransformToAncestor(CanvasContainer).Transform(new Point(0, 0));

            vFromPoint.X += source.ActualWidth;
            vFromPoint.Y += source.ActualHeight / 2;

            vCrossChekPoint.Y = vFromPoint.Y;

            // X is left at the destination's left edge; with the destination at (420,200), height
            // 60, the path ends at (420,230) after segments (100,70)-(210,70), (210,70)-(210,230),
            // (210,230)-(420,230).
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
