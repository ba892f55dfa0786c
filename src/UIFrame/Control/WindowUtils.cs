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

    private const int GWL_STYLE = -16;

    private const int WS_MAXIMIZEBOX = 0x10000;

    private const int WS_MINIMIZEBOX = 0x20000;

    private const uint TPM_RETURNCMD = 0x100;

    private const uint WM_SYSCOMMAND = 0x112;

    private const int SC_MINIMIZE = 0xF020;

    private const int SC_MAXIMIZE = 0xF030;

    private const int SC_RESTORE = 0xF120;

    /// <summary>
    /// Gives the window's minimise and maximise boxes (and so the system menu's items) from
    /// ShowMinimizeButton and ShowMaximizeButton. A null window, or one without a handle yet, is
    /// left alone; DWindowHeader calls this before it is in a window.
    /// </summary>
    internal static void UpdateWin32Style(DWindow window)
    {
        if (window == null)
        {
            return;
        }
        IntPtr hwnd = new WindowInteropHelper(window).Handle;
        if (!IsWindow(hwnd))
        {
            return;
        }
        int style = GetWindowLong(hwnd, GWL_STYLE);
        style = window.ShowMinimizeButton ? (style | WS_MINIMIZEBOX) : (style & ~WS_MINIMIZEBOX);
        style = window.ShowMaximizeButton ? (style | WS_MAXIMIZEBOX) : (style & ~WS_MAXIMIZEBOX);
        SetWindowLong(hwnd, GWL_STYLE, style);
    }

    /// <summary>
    /// Opens the system menu at p (in the window's coordinates) and posts the chosen command back
    /// to the window as WM_SYSCOMMAND.
    /// </summary>
    internal static void ShowSystemMenu(Window window, Point p)
    {
        IntPtr hwnd = new WindowInteropHelper(window).Handle;
        if (!IsWindow(hwnd))
        {
            return;
        }
        Point screen = window.PointToScreen(p);
        uint command = TrackPopupMenuEx(GetSystemMenu(hwnd, false), TPM_RETURNCMD, (int)screen.X, (int)screen.Y, hwnd, IntPtr.Zero);
        if (command != 0)
        {
            PostMessage(hwnd, WM_SYSCOMMAND, new IntPtr(command), IntPtr.Zero);
        }
    }

    /// <summary>
    /// Sends the matching system command, as the caption buttons do. Before the window has a
    /// handle the state is set directly.
    /// </summary>
    internal static void SetState(Window window, WindowState state)
    {
        IntPtr hwnd = new WindowInteropHelper(window).Handle;
        if (!IsWindow(hwnd))
        {
            window.WindowState = state;
            return;
        }
        int command = state == WindowState.Minimized ? SC_MINIMIZE : (state == WindowState.Maximized ? SC_MAXIMIZE : SC_RESTORE);
        PostMessage(hwnd, WM_SYSCOMMAND, new IntPtr(command), IntPtr.Zero);
    }

    internal static void Minimize(Window window)
    {
        SetState(window, WindowState.Minimized);
    }

    internal static void Maximize(Window window)
    {
        SetState(window, WindowState.Maximized);
    }

    internal static void Restore(Window window)
    {
        SetState(window, WindowState.Normal);
    }
}
