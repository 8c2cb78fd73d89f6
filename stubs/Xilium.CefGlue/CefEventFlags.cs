// Stand-in for Xilium.CefGlue (the Chromium Embedded Framework binding): no rendering, plain managed objects.
using System;

namespace Xilium.CefGlue
{
    /// <summary>
    /// The modifier keys held during a key event.
    /// </summary>
    [Flags]
    public enum CefEventFlags
    {
        ShiftDown = 2,
        ControlDown = 4,
        AltDown = 8
    }
}
