using System;

namespace ZenleZa.Quaralix.ExternalLauncher.Native
{
    /// <summary>
    /// Several names share a value (WS_CHILD/WS_CHILDWINDOW, WS_GROUP/WS_MINIMIZEBOX,
    /// WS_TABSTOP/WS_MAXIMIZEBOX, WS_SIZEBOX/WS_THICKFRAME), so ToString may print either alias.
    /// WS_OVERLAPPED and WS_TILED are 0, so HasFlag with them is always true.
    /// </summary>
    [Flags]
    internal enum WindowStyles : uint
    {
        WS_BORDER = 0x00800000, // The window has a thin-line border. 
        /// <summary>
        /// WS_CAPTION contains the WS_BORDER and WS_DLGFRAME bits, so HasFlag(WS_BORDER) is true
        /// for any captioned window.
        /// </summary>
        WS_CAPTION = 0x00C00000, // The window has a title bar (includes the WS_BORDER style). 
        WS_CHILD = 0x40000000, // The window is a child window. 
        WS_CHILDWINDOW = 0x40000000, // Same as the WS_CHILD style. 
        WS_CLIPCHILDREN = 0x02000000,
        WS_CLIPSIBLINGS = 0x04000000,
        WS_DISABLED = 0x08000000, // The window is initially disabled. 
        WS_DLGFRAME = 0x00400000, // The window has a border of a style typically used with dialog boxes. 
        WS_GROUP = 0x00020000,
        WS_HSCROLL = 0x00100000, // The window has a horizontal scroll bar. 
        WS_ICONIC = 0x20000000, // The window is initially minimized. 
        WS_MAXIMIZE = 0x01000000, // The window is initially maximized. 
        WS_MAXIMIZEBOX = 0x00010000, // The window has a maximize button. 
        WS_MINIMIZE = 0x20000000, // The window is initially minimized. 
        WS_MINIMIZEBOX = 0x00020000, // The window has a minimize button. 
        WS_OVERLAPPED = 0x00000000, // The window is an overlapped window. 
        WS_OVERLAPPEDWINDOW = 0x00CF0000, // The window is an overlapped window. 
        WS_POPUP = 0x80000000U, // The window is a pop-up window. 
        WS_POPUPWINDOW = 0x80880000, // The window is a pop-up window. 
        WS_SIZEBOX = 0x00040000, // The window has a sizing border. 
        WS_SYSMENU = 0x00080000, // The window has a window menu on its title bar. 
        WS_TABSTOP = 0x00010000,
        WS_THICKFRAME = 0x00040000, // The window has a sizing border. 
        WS_TILED = 0x00000000, // The window is an overlapped window. 
        WS_TILEDWINDOW = 0x00CF0000, // The window is an overlapped window. 
        WS_VISIBLE = 0x10000000, // The window is initially visible. 
        WS_VSCROLL = 0x00200000 // The window has a vertical scroll bar. 
    }
}
