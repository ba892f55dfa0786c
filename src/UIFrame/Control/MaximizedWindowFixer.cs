using System;
using System.Windows;
using System.Windows.Controls;

namespace Common.UIFrame.Control;

/// <summary>
/// Keeps a border's padding tied to window state. Maximised calls UpdatePadding; any other state
/// restores the padding captured at construction.
/// </summary>
internal sealed class MaximizedWindowFixer
{
    private readonly Border border;

    private readonly Thickness oldThickness;

    private readonly DWindow win;

    public MaximizedWindowFixer(DWindow window, Border border)
    {
        this.border = border;
        win = window;
        // Captured once. Padding set on the border later is overwritten by this value at the next
        // change out of the maximised state.
        oldThickness = border.Padding;
        window.Loaded += LoadedHandler;
        window.StateChanged += StateChangedHandler;
        // A fixer made once its border has loaded comes after the window's Loaded, so it checks now.
        if (window.IsLoaded)
        {
            LoadedHandler(window, null);
        }
    }

    private void LoadedHandler(object sender, RoutedEventArgs e)
    {
        // Handles a window that is already maximised when it loads, before any state change has
        // run.
        if (win.WindowState == WindowState.Maximized)
        {
            UpdatePadding(win);
        }
    }

    private void StateChangedHandler(object sender, EventArgs e)
    {
        if (win.WindowState == WindowState.Maximized)
        {
            UpdatePadding(win);
        }
        else
        {
            border.Padding = oldThickness;
        }
    }

    /// <summary>
    /// A maximised window reaches past the screen by the system resize border on every side, so
    /// the border is padded by that much to keep its content on screen.
    /// </summary>
    private void UpdatePadding(DWindow window)
    {
        border.Padding = SystemParameters.WindowResizeBorderThickness;
    }
}
