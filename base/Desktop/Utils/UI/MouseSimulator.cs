using System.Runtime.InteropServices;

namespace JalleRio.Windows.Desktop.Utils.UI
{
    /// <summary>
    /// Clicks with the mouse as the user would, through the system's input; the pointer goes back where it was.
    /// </summary>
    public static class MouseSimulator
    {
        private const uint LeftDown = 0x0002;
        private const uint LeftUp = 0x0004;

        /// <summary>
        /// A left click at the point, in screen pixels.
        /// </summary>
        public static void SendClick(int x, int y)
        {
            Point previous;
            bool hasPrevious = GetCursorPos(out previous);

            SetCursorPos(x, y);
            mouse_event(LeftDown, 0, 0, 0, 0);
            mouse_event(LeftUp, 0, 0, 0, 0);

            if (hasPrevious)
            {
                SetCursorPos(previous.X, previous.Y);
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct Point
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetCursorPos(out Point point);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SetCursorPos(int x, int y);

        [DllImport("user32.dll")]
        private static extern void mouse_event(uint flags, int dx, int dy, int data, int extraInfo);
    }
}
