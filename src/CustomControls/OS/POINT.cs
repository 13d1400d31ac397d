/*
 * Pairs an x and a y integer coordinate, set either directly or copied from a
 * System.Drawing.Point.
 */
namespace CustomControls.OS
{
    using System.Drawing;

    public struct POINT
    {
        public int x;
        public int y;
        public POINT(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public POINT(Point point)
        {
            this.x = point.X;
            this.y = point.Y;
        }
    }
}
