using System;
using System.CodeDom;
using System.Windows;
using System.Windows.Media;

namespace Common.UIFrame.Control;

/// <summary>
/// Caption button whose geometry (Data) is chosen by Mold from application resources.
/// </summary>
public class DWindowButton : DButton
{
    public static readonly DependencyProperty MoldProperty;

    public static readonly DependencyProperty StatusProperty;

    /// <summary>
    /// Null until a window is captured, so handlers that use it assume Loaded has already run.
    /// </summary>
    private Window _windown;

    public DWindowButtonMold Mold
    {
        get
        {
            return (DWindowButtonMold)GetValue(MoldProperty);
        }
        set
        {
            SetValue(MoldProperty, value);
        }
    }

    public DWindowButtonStatus Status
    {
        get
        {
            return (DWindowButtonStatus)GetValue(StatusProperty);
        }
        set
        {
            SetValue(StatusProperty, value);
        }
    }

    private static void OnDWindowButtonMoldChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((DWindowButton)d).OnMoldChanged((DWindowButtonMold)e.NewValue);
    }

    static DWindowButton()
    {
        // Makes the theme style keyed on DWindowButton apply instead of the one for DButton.
        DefaultStyleKeyProperty.OverrideMetadata(typeof(DWindowButton), new FrameworkPropertyMetadata(typeof(DWindowButton)));
        // A property-changed callback does not run for the default value. A button left at Zoom
        // never calls OnMoldChanged and keeps whatever Data its style supplies.
        MoldProperty = DependencyProperty.Register("Mold", typeof(DWindowButtonMold), typeof(DWindowButton), new PropertyMetadata(DWindowButtonMold.Zoom, OnDWindowButtonMoldChanged));
        StatusProperty = DependencyProperty.Register("Status", typeof(DWindowButtonStatus), typeof(DWindowButton), new UIPropertyMetadata(DWindowButtonStatus.Normal));
    }

    public DWindowButton()
    {
        Loaded += DWindowButton_Loaded;
    }

    protected override void OnClick()
    {
        base.OnClick();
    }

    private void DWindowButton_Loaded(object sender, RoutedEventArgs e)
    {
        _windown = Window.GetWindow(this);
        if (_windown != null)
        {
            _windown.StateChanged += _windown_StateChanged;
        }
    }

    private void _windown_StateChanged(object sender, EventArgs e)
    {
        if (_windown.WindowState != WindowState.Normal)
        {
            base.Content = "草泥马";
        }
        else
        {
            base.Content = "逼";
        }
    }

    /// <summary>
    /// Enum value 0 maps to "Icon.Zoom" and Zoom maps to "Icon.Restore". A resource that is not a
    /// Geometry falls through to later checks and leaves Data unchanged. FindResource throws when a
    /// key is missing, and Application.Current must not be null.
    /// </summary>
    private void OnMoldChanged(DWindowButtonMold newValue)
    {
        if (newValue != default(DWindowButtonMold) || !(Application.Current.FindResource("Icon.Zoom") is Geometry geometry))
        {
            if (newValue != DWindowButtonMold.Zoom || !(Application.Current.FindResource("Icon.Restore") is Geometry geometry2))
            {
                if (newValue != DWindowButtonMold.Drop || !(Application.Current.FindResource("Icon.Drop") is Geometry geometry3))
                {
                    if (newValue != DWindowButtonMold.Open || !(Application.Current.FindResource("Icon.Open") is Geometry geometry4))
                    {
                        if (newValue != DWindowButtonMold.Setting || !(Application.Current.FindResource("Icon.Setting") is Geometry geometry5))
                        {
                            if (newValue == DWindowButtonMold.Close && Application.Current.FindResource("Icon.Close") is Geometry geometry6)
                            {
                                base.Data = geometry6;
                            }
                        }
                        else
                        {
                            base.Data = geometry5;
                        }
                    }
                    else
                    {
                        base.Data = geometry4;
                    }
                }
                else
                {
                    base.Data = geometry3;
                }
            }
            else
            {
                base.Data = geometry2;
            }
        }
        else
        {
            base.Data = geometry;
        }
    }
}
