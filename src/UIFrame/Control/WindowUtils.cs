using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Common.UIFrame.Control;

/// <summary>
/// Win32 helpers for the system menu, window style and window state, built on user32 imports.
/// </summary>
internal static class WindowUtils
{
    /// <summary>
    /// None of these imports set SetLastError, so Marshal.GetLastWin32Error does not report their
    /// failures.
    /// </summary>
    [DllImport("user32")]
    private static extern bool IsWindow(IntPtr hWnd);

    [DllImport("user32")]
    private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

    [DllImport("user32")]
    private static extern uint TrackPopupMenuEx(IntPtr hmenu, uint fuFlags, int x, int y, IntPtr hwnd, IntPtr lptpm);

    [DllImport("user32")]
    private static extern bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

    /// <summary>
    /// These 32-bit signatures read and write style values as int.
    /// </summary>
    [DllImport("user32")]
    private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

    [DllImport("user32")]
    private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

    internal static void UpdateWin32Style(DWindow window)
    {
    }

    internal static void ShowSystemMenu(Window window, Point p)
    {
     
    }

    internal static void SetState(Window window, WindowState state)
    {
    
    }

    internal static void Minimize(Window window)
    {
       
    }

    internal static void Maximize(Window window)
    {
       
    }

    internal static void Restore(Window window)
    {
       
    }
}
