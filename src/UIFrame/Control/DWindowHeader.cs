/*
 * Supplies the header content control of a DWindow with its own default style. After the template
 * is applied, releasing the right button on the PART_btnIcon part opens the owning DWindow's
 * system menu and marks the event handled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Common.UIFrame.Control;

public class DWindowHeader : ContentControl
{
    static DWindowHeader()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(DWindowHeader), new FrameworkPropertyMetadata(typeof(DWindowHeader)));
    }

    public DWindowHeader()
    {
        WindowUtils.UpdateWin32Style((DWindow)Window.GetWindow(this));
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        if (GetTemplateChild("PART_btnIcon") is UIElement iconPart)
        {
            iconPart.MouseRightButtonUp += delegate (object sender, MouseButtonEventArgs e)
            {
                if (Window.GetWindow(sender as UIElement) is DWindow window && e.ButtonState == MouseButtonState.Released)
                {
                    // Uses CaptionHeight's registered default of 30 as the menu's vertical offset,
                    // not the window's current value.
                    WindowUtils.ShowSystemMenu(window, new Point(0.0, DWindow.CaptionHeightProperty.DefaultMetadata.DefaultValue.ToString().ToDouble()));
                    e.Handled = true;
                }
            };
        }
    }
}
