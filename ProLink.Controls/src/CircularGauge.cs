/*
 * Draws a 150 by 150 round gauge on a Canvas. DrawScale clears the children, adds major and minor
 * tick lines along a 270 degree arc starting at 135 degrees, then adds the pointer. Setting
 * CurrentValue only moves the pointer line. The scale must be drawn once, and again after the
 * range or divisions change, for the pointer to appear on the canvas.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ProLink.Controls
{
    /// <summary>
    /// A round gauge: a 270 degree scale from MinValue to MaxValue with major and minor ticks, and a
    /// pointer at CurrentValue. DrawScale redraws the scale after the range or divisions change.
    /// </summary>
    public class CircularGauge : Canvas
    {
        private const double StartAngle = 135, SweepAngle = 270;
        private readonly Line _Pointer = new Line { Stroke = Brushes.Red, StrokeThickness = 2 };
        private double _CurrentValue;

        public CircularGauge()
        {
            Width = Height = 150;
            MinValue = 0;
            MaxValue = 100;
            MajorDivisionsCount = 10;
            MinorDivisionsCount = 5;
        }

        public double MinValue { get; set; }

        public double MaxValue { get; set; }

        public double MajorDivisionsCount { get; set; }

        public double MinorDivisionsCount { get; set; }

        public double CurrentValue
        {
            get { return _CurrentValue; }
            set
            {
                _CurrentValue = value;
                SetPointer();
            }
        }

        public void DrawScale()
        {
            Children.Clear();
            double radius = Width / 2;
            // Division counts are truncated to whole numbers and floored at 1. With 10 major and 5
            // minor divisions there are 51 ticks, and every fifth one is long and thick.
            int major = Math.Max(1, (int)MajorDivisionsCount), minor = Math.Max(1, (int)MinorDivisionsCount);
            for (int i = 0; i <= major * minor; i++)
            {
                // On screen, angles grow clockwise because WPF's y axis points down. So 135
                // degrees is lower left, and the arc ends at 405, that is 45 degrees, lower right.
                double angle = (StartAngle + SweepAngle * i / (major * minor)) * Math.PI / 180;
                double inner = i % minor == 0 ? radius * 0.8 : radius * 0.9;
                Children.Add(new Line
                {
                    X1 = radius + inner * Math.Cos(angle), Y1 = radius + inner * Math.Sin(angle),
                    X2 = radius + radius * Math.Cos(angle), Y2 = radius + radius * Math.Sin(angle),
                    Stroke = Brushes.Black, StrokeThickness = i % minor == 0 ? 2 : 1
                });
            }
            Children.Add(_Pointer);
            SetPointer();
        }

        private void SetPointer()
        {
            double radius = Width / 2;
            double span = MaxValue - MinValue;
            // The value is clamped into the range, and an empty range puts the pointer at the
            // start. With 0..100 and a value of 50, part is 0.5, giving 270 degrees, straight up.
            double part = span == 0 ? 0 : Math.Max(0, Math.Min(1, (CurrentValue - MinValue) / span));
            double angle = (StartAngle + SweepAngle * part) * Math.PI / 180;
            _Pointer.X1 = radius;
            _Pointer.Y1 = radius;
            _Pointer.X2 = radius + radius * 0.75 * Math.Cos(angle);
            _Pointer.Y2 = radius + radius * 0.75 * Math.Sin(angle);
        }
    }
}
