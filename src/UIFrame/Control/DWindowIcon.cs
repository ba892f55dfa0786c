/*
 * Provides a window icon button that closes its DWindow on double-click.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Common.UIFrame.Control;

public class DWindowIcon : ButtonBase
{
    static DWindowIcon()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(DWindowIcon), new FrameworkPropertyMetadata(typeof(DWindowIcon)));
    }

    public DWindowIcon()
    {
    }

    protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
    {
        // Outside a DWindow, the double-click goes to the base handler unchanged.
        if (Window.GetWindow(this) is DWindow window)
        {
            window.Close();
            e.Handled = true;
        }
        else
        {
            base.OnMouseDoubleClick(e);
        }
    }
}
