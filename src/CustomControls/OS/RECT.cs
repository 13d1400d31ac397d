/*
 * Keeps a rectangle as four unsigned edges taken from a System.Drawing.Rectangle. Location, Width
 * and Height are computed from those edges and write back into them.
 */
namespace CustomControls.OS
{

    public struct RECT
    {
        public uint left;
        public uint top;
        public uint right;
        public uint bottom;
        public RECT(System.Drawing.Rectangle rect)
        {
            this.left = (uint)rect.Left;
            this.top = (uint)rect.Top;
            this.right = (uint)rect.Right;
            this.bottom = (uint)rect.Bottom;
        }
        public POINT Location
        {
            get
            {
                return new POINT((int)this.left, (int)this.top);
            }
            set
            {
                // Moves right and bottom by the same shift as left and top, so the size is kept;
                // with unsigned wraparound, left 10 and right 50 moved to x 30 gives right 70.
                this.right -= this.left - ((uint)value.x);
                this.bottom -= this.top - ((uint)value.y);
                this.left = (uint)value.x;
                this.top = (uint)value.y;
            }
        }
        public uint Width
        {
            get
            {
                return (this.right - this.left);
            }
            set
            {
                // Setting Width or Height keeps left and top fixed and moves only the far edge.
                this.right = this.left + value;
            }
        }
        public uint Height
        {
            get
            {
                return (this.bottom - this.top);
            }
            set
            {
                this.bottom = this.top + value;
            }
        }
        public override string ToString()
        {
            return string.Concat(new object[] { this.left, ":", this.top, ":", this.right, ":", this.bottom });
        }
    }
}
