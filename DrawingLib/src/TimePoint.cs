/*
 * Pairs a WPF point with a caller-supplied long timestamp in public mutable fields, without
 * validating either.
 */
using System.Windows;
using System.Windows.Ink;
using System.Windows.Controls;

namespace DrawingLib
{
    public class TimePoint
    {
        public Point point;
        public long time;

        public TimePoint(Point pt, long ms)
        {
            point = pt;
            time = ms;
        }
    }
}
