namespace MyVisualStyleApp
{
    using System;
    using System.Runtime.InteropServices;
    using CustomControls.OS;

    /// <summary>
    /// The uxtheme calls with which UGTree draws themed checkboxes.
    /// </summary>
    internal static class NativeMethods
    {
        [DllImport("uxtheme.dll")]
        public static extern int IsThemeActive();

        [DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr OpenThemeData(IntPtr hWnd, string classList);

        [DllImport("uxtheme.dll")]
        public static extern int CloseThemeData(IntPtr hTheme);

        [DllImport("uxtheme.dll")]
        public static extern int DrawThemeBackground(IntPtr hTheme, IntPtr hdc, int partId, int stateId, ref RECT rect, ref RECT clipRect);
    }
}
