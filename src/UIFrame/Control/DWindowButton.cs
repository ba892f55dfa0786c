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
        // A property-changed callback does not run for the default value, so a button left at Zoom
        // gets its Data from DWindowButton_Loaded.
        MoldProperty = DependencyProperty.Register("Mold", typeof(DWindowButtonMold), typeof(DWindowButton), new PropertyMetadata(DWindowButtonMold.Zoom, OnDWindowButtonMoldChanged));
        StatusProperty = DependencyProperty.Register("Status", typeof(DWindowButtonStatus), typeof(DWindowButton), new UIPropertyMetadata(DWindowButtonStatus.Normal));
    }

    public DWindowButton()
    {
        Loaded += DWindowButton_Loaded;
    }

    /// <summary>
    /// Acts on the button's window as its Mold shows: Max maximises, Zoom (the restore glyph)
    /// restores, Close closes. Drop, Open and Setting stay plain clicks.
    /// </summary>
    protected override void OnClick()
    {
        base.OnClick();
        if (_windown == null)
        {
            return;
        }
        switch (Mold)
        {
            case DWindowButtonMold.Max:
                WindowUtils.Maximize(_windown);
                break;
            case DWindowButtonMold.Zoom:
                WindowUtils.Restore(_windown);
                break;
            case DWindowButtonMold.Close:
                _windown.Close();
                break;
        }
    }

    private void DWindowButton_Loaded(object sender, RoutedEventArgs e)
    {
        _windown = Window.GetWindow(this);
        if (_windown != null)
        {
            _windown.StateChanged += _windown_StateChanged;
            _windown_StateChanged(_windown, EventArgs.Empty);
        }
        OnMoldChanged(Mold);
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
        // The maximise button shows Zoom (restore) while the window is maximised, Max otherwise.
        if (Mold == DWindowButtonMold.Max || Mold == DWindowButtonMold.Zoom)
        {
            Mold = _windown.WindowState == WindowState.Maximized ? DWindowButtonMold.Zoom : DWindowButtonMold.Max;
        }
    }

    /// <summary>
    /// Max maps to "Icon.Zoom" and Zoom maps to "Icon.Restore". A resource that is not a
    /// Geometry falls through to later checks and leaves Data unchanged. FindResource throws when a
    /// key is missing, and Application.Current must not be null.
    /// </summary>
    private void OnMoldChanged(DWindowButtonMold newValue)
    {
        if (newValue != DWindowButtonMold.Max || !(Application.Current.FindResource("Icon.Zoom") is Geometry zoomIcon))
        {
            if (newValue != DWindowButtonMold.Zoom || !(Application.Current.FindResource("Icon.Restore") is Geometry restoreIcon))
            {
                if (newValue != DWindowButtonMold.Drop || !(Application.Current.FindResource("Icon.Drop") is Geometry dropIcon))
                {
                    if (newValue != DWindowButtonMold.Open || !(Application.Current.FindResource("Icon.Open") is Geometry openIcon))
                    {
                        if (newValue != DWindowButtonMold.Setting || !(Application.Current.FindResource("Icon.Setting") is Geometry settingIcon))
                        {
                            if (newValue == DWindowButtonMold.Close && Application.Current.FindResource("Icon.Close") is Geometry closeIcon)
                            {
                                base.Data = closeIcon;
                            }
                        }
                        else
                        {
                            base.Data = settingIcon;
                        }
                    }
                    else
                    {
                        base.Data = openIcon;
                    }
                }
                else
                {
                    base.Data = dropIcon;
                }
            }
            else
            {
                base.Data = restoreIcon;
            }
        }
        else
        {
            base.Data = zoomIcon;
        }
    }
}
