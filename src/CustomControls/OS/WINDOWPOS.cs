/*
 * Carries a window handle, the handle it sits after, position, size and flags; ToString joins them
 * with colons and shows the flags as SWP_Flags names.
 */
namespace CustomControls.OS
{
    using System;

    public struct WINDOWPOS
    {
        public IntPtr hwnd;
        public IntPtr hwndAfter;
        public int x;
        public int y;
        public int cx;
        public int cy;
        public uint flags;
        public override string ToString()
        {
            return string.Concat(new object[] { this.x, ":", this.y, ":", this.cx, ":", this.cy, ":", ((SWP_Flags)this.flags) });
        }
    }
}
