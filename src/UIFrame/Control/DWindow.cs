/*
 * Provides a custom-chrome window. A long list of dependency properties carries the border,
 * caption colours, caption-button visibility, icon, title, header and part styles for the
 * control's template, while the window itself only manages the WindowChrome and a few hooks. The
 * static constructor registers every property and computes the chrome caption height from the
 * system caption height before any instance exists, and each constructor copies that height into
 * CaptionGridHeight. Once the window handle exists, OnSourceInitialized sets a chrome whose resize
 * border follows UseResizeBorder, and later changes to that property rebuild it. The attached
 * MaximizedElement hands Borders to MaximizedWindowFixer, and SysmenuCommand opens the system menu
 * through WindowUtils.
 */
using Common.UIFrame.Command;
using Common.UIFrame.View;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shell;

namespace Common.UIFrame.Control
{
    public class DWindow : Window
    {
        /// <summary>
        /// Height of the draggable caption band given to WindowChrome. It is the system caption
        /// height plus one, fixed once per process by the static constructor: a system caption
        /// height of 23 gives 24. It is independent of the CaptionHeight property.
        /// </summary>
        private static readonly double _captionHeight;

        /// <summary>
        /// Resize grip width on each side, 8 px, used while UseResizeBorder is true.
        /// </summary>
        private static readonly Thickness _resizeBorderThickness;

        /// <summary>
        /// Glass frame set by WindowChromeCreate, which WindowChromeInitialize then replaces.
        /// </summary>
        private static readonly Thickness _glassFrameThickness;

        public static readonly DependencyProperty BorderRadiusProperty;

        public static readonly DependencyProperty ActiveBorderProperty;

        public static readonly DependencyProperty InactiveBorderProperty;

        /// <summary>
        /// Vertical offset SysmenuCommand uses to place the system menu, default 30. The chrome's
        /// drag band uses _captionHeight instead, so changing this property does not move the band.
        /// </summary>
        public static readonly DependencyProperty CaptionHeightProperty;

        /// <summary>
        /// Each constructor sets this to _captionHeight as a local value, so its registered default
        /// of 30 does not show on a constructed window.
        /// </summary>
        public static readonly DependencyProperty CaptionGridHeightProperty;

        public static readonly DependencyProperty ActiveCaptionProperty;

        public static readonly DependencyProperty ActiveCaptionTextProperty;

        public static readonly DependencyProperty InactiveCaptionProperty;

        public static readonly DependencyProperty InactiveCaptionTextProperty;

        public static readonly DependencyProperty ShowMinimizeButtonProperty;

        public static readonly DependencyProperty ShowMaximizeButtonProperty;

        public static readonly DependencyProperty ShowCloseButtonProperty;

        /// <summary>
        /// Attached to Border elements through SetMaximizedElement and GetMaximizedElement, not set
        /// on the window itself.
        /// </summary>
        public static readonly DependencyProperty MaximizedElementProperty;

        /// <summary>
        /// Registered as an ordinary DWindow property. The static Set/GetUseResizeBorder accessors
        /// can store it on any element, but only a DWindow reacts to the change.
        /// </summary>
        public static readonly DependencyProperty UseResizeBorderProperty;

        public static readonly DependencyProperty ShowIconProperty;

        public static readonly DependencyProperty ShowTitleProperty;     

        public static readonly DependencyProperty HeaderProperty;

        public static readonly DependencyProperty WindowIconStyleProperty;

        public static readonly DependencyProperty WindowTitleStyleProperty;

        public static readonly DependencyProperty WindowHeaderStyleProperty;

        public static readonly DependencyProperty WindowButtonStyleProperty;

        public CornerRadius BorderRadius
        {
            get
            {
                return (CornerRadius)GetValue(BorderRadiusProperty);
            }
            set
            {
                SetValue(BorderRadiusProperty, value);
            }
        }

        public Brush ActiveBorder
        {
            get
            {
                return (Brush)GetValue(ActiveBorderProperty);
            }
            set
            {
                SetValue(ActiveBorderProperty, value);
            }
        }

        public Brush InactiveBorder
        {
            get
            {
                return (Brush)GetValue(InactiveBorderProperty);
            }
            set
            {
                SetValue(InactiveBorderProperty, value);
            }
        }

        public double CaptionHeight
        {
            get
            {
                return (double)GetValue(CaptionHeightProperty);
            }
            set
            {
                SetValue(CaptionHeightProperty, value);
            }
        }

        private static void OnCaptionHeighChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
           
        }

        private static void OnCaptionGridHeighChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public Brush ActiveCaption
        {
            get
            {
                return (Brush)GetValue(ActiveCaptionProperty);
            }
            set
            {
                SetValue(ActiveCaptionProperty, value);
            }
        }

        public Brush ActiveCaptionText
        {
            get
            {
                return (Brush)GetValue(ActiveCaptionTextProperty);
            }
            set
            {
                SetValue(ActiveCaptionTextProperty, value);
            }
        }

        public Brush InactiveCaption
        {
            get
            {
                return (Brush)GetValue(InactiveCaptionProperty);
            }
            set
            {
                SetValue(InactiveCaptionProperty, value);
            }
        }

        public Brush InactiveCaptionText
        {
            get
            {
                return (Brush)GetValue(InactiveCaptionTextProperty);
            }
            set
            {
                SetValue(InactiveCaptionTextProperty, value);
            }
        }

        public bool ShowMinimizeButton
        {
            get
            {
                return (bool)GetValue(ShowMinimizeButtonProperty);
            }
            set
            {
                SetValue(ShowMinimizeButtonProperty, value);
            }
        }

        public bool ShowMaximizeButton
        {
            get
            {
                return (bool)GetValue(ShowMaximizeButtonProperty);
            }
            set
            {
                SetValue(ShowMaximizeButtonProperty, value);
            }
        }

        public bool ShowCloseButton
        {
            get
            {
                return (bool)GetValue(ShowCloseButtonProperty);
            }
            set
            {
                SetValue(ShowCloseButtonProperty, value);
            }
        }

        public bool MaximizedElement
        {
            get
            {
                return (bool)GetValue(MaximizedElementProperty);
            }
            set
            {
                SetValue(MaximizedElementProperty, value);
            }
        }

        public bool UseResizeBorder
        {
            get
            {
                return (bool)GetValue(UseResizeBorderProperty);
            }
            set
            {
                SetValue(UseResizeBorderProperty, value);
            }
        }

        /// <summary>
        /// A Border marked True in a DWindow (its template or content) gets a MaximizedWindowFixer.
        /// A Border not yet in its window (one in a template) gets it once loaded.
        /// </summary>
        private static void OnMaximizedElementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a Border switched to true is handled. Switching back to false leaves any fixer
            // already created in place, and other element types are ignored.
            if (d is Border border && (bool)e.NewValue)
            {
                if (Window.GetWindow(border) is DWindow window)
                {
                    // The fixer is not stored; it stays reachable through the Loaded and
                    // StateChanged handlers it hooks on the window.
                    new MaximizedWindowFixer(window, border);
                }
                else
                {
                    border.Loaded += MaximizedElement_Loaded;
                }
            }
        }

        private static void MaximizedElement_Loaded(object sender, RoutedEventArgs e)
        {
            Border border = (Border)sender;
            // The handler is unhooked first so the check runs once, even if the border loads again
            // later. If the loaded border is not inside a DWindow, nothing is attached.
            border.Loaded -= MaximizedElement_Loaded;
            if (Window.GetWindow(border) is DWindow window)
            {
                new MaximizedWindowFixer(window, border);
            }
        }

        private static void OnUseResizeBorderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Before the source is initialised there is no chrome yet; OnSourceInitialized then
            // reads the new value itself.
            if (d is DWindow window && WindowChrome.GetWindowChrome(window) != null)
            {
                // Builds and sets a whole new chrome from the new value: true gives an 8 px resize
                // border per side, false gives 0.
                window.ApplyWindowChrome((bool)e.NewValue);
            }
        }

        /// <summary>
        /// Accessors for the attached MaximizedElement; a null element throws
        /// NullReferenceException.
        /// </summary>
        public static void SetMaximizedElement(UIElement element, bool value)
        {
            element.SetValue(MaximizedElementProperty, value);
        }

        public static bool GetMaximizedElement(UIElement element)
        {
            return (bool)element.GetValue(MaximizedElementProperty);
        }

        public static void SetUseResizeBorder(UIElement element, bool value)
        {
            element.SetValue(UseResizeBorderProperty, value);
        }

        public static bool GetUseResizeBorder(UIElement element)
        {
            return (bool)element.GetValue(UseResizeBorderProperty);
        }

        public bool ShowIcon
        {
            get
            {
                return (bool)GetValue(ShowIconProperty);
            }
            set
            {
                SetValue(ShowIconProperty, value);
            }
        }

        public bool ShowTitle
        {
            get
            {
                return (bool)GetValue(ShowTitleProperty);
            }
            set
            {
                SetValue(ShowTitleProperty, value);
            }
        }

        public DWindowHeader Header
        {
            get
            {
                return (DWindowHeader)GetValue(HeaderProperty);
            }
            set
            {
                SetValue(HeaderProperty, value);
            }
        }


        /// <summary>
        /// Shows the system menu of the window holding the command parameter (the window itself or
        /// any element in it), below the caption.
        /// </summary>
        public static ICommand SysmenuCommand { get; }

        public Style WindowIconStyle
        {
            get
            {
                return (Style)GetValue(WindowIconStyleProperty);
            }
            set
            {
                SetValue(WindowIconStyleProperty, value);
            }
        }

        public Style WindowTitleStyle
        {
            get
            {
                return (Style)GetValue(WindowTitleStyleProperty);
            }
            set
            {
                SetValue(WindowTitleStyleProperty, value);
            }
        }

        public Style WindowHeaderStyle
        {
            get
            {
                return (Style)GetValue(WindowHeaderStyleProperty);
            }
            set
            {
                SetValue(WindowHeaderStyleProperty, value);
            }
        }

        public Style WindowButtonStyle
        {
            get
            {
                return (Style)GetValue(WindowButtonStyleProperty);
            }
            set
            {
                SetValue(WindowButtonStyleProperty, value);
            }
        }

        /// <summary>
        /// Runs once before the first DWindow is created, so _captionHeight and SysmenuCommand are
        /// ready for every constructor and template.
        /// </summary>
        static DWindow()
        {
            _resizeBorderThickness = new Thickness(8.0, 8.0, 8.0, 8.0);
            _glassFrameThickness = new Thickness(0.0, 0.0, 0.0, 1.0);
            BorderRadiusProperty = DependencyProperty.Register("BorderRadius", typeof(CornerRadius), typeof(DWindow), new FrameworkPropertyMetadata(new CornerRadius(5.0), FrameworkPropertyMetadataOptions.AffectsArrange));
            // The default brushes are single instances created here, so every window that keeps a
            // default shares the same brush object.
            ActiveBorderProperty = DependencyProperty.Register("ActiveBorder", typeof(Brush), typeof(DWindow), new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromArgb(byte.MaxValue, 220, 220, 220)), FrameworkPropertyMetadataOptions.AffectsArrange));
            InactiveBorderProperty = DependencyProperty.Register("InactiveBorder", typeof(Brush), typeof(DWindow), new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromArgb(byte.MaxValue, 240, 240, 240)), FrameworkPropertyMetadataOptions.AffectsArrange));
            // CaptionHeight and CaptionGridHeight both default to 30.0 and trigger a re-arrange
            // when changed.
            CaptionHeightProperty = DependencyProperty.Register("CaptionHeight", typeof(double), typeof(DWindow), new FrameworkPropertyMetadata(30.0, FrameworkPropertyMetadataOptions.AffectsArrange, OnCaptionHeighChanged));
            CaptionGridHeightProperty = DependencyProperty.Register("CaptionGridHeight", typeof(double), typeof(DWindow), new FrameworkPropertyMetadata(30.0, FrameworkPropertyMetadataOptions.AffectsArrange, OnCaptionGridHeighChanged));
            ActiveCaptionProperty = DependencyProperty.Register("ActiveCaption", typeof(Brush), typeof(DWindow), new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromArgb(byte.MaxValue, 241, 241, 241)), FrameworkPropertyMetadataOptions.AffectsArrange));
            ActiveCaptionTextProperty = DependencyProperty.Register("ActiveCaptionText", typeof(Brush), typeof(DWindow), new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromArgb(byte.MaxValue, 10, 10, 10)), FrameworkPropertyMetadataOptions.AffectsArrange));
            InactiveCaptionProperty = DependencyProperty.Register("InactiveCaption", typeof(Brush), typeof(DWindow), new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromArgb(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue)), FrameworkPropertyMetadataOptions.AffectsArrange));
            InactiveCaptionTextProperty = DependencyProperty.Register("InactiveCaptionText", typeof(Brush), typeof(DWindow), new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromArgb(byte.MaxValue, 168, 164, 168)), FrameworkPropertyMetadataOptions.AffectsArrange));
            ShowMinimizeButtonProperty = DependencyProperty.Register("ShowMinimizeButton", typeof(bool), typeof(DWindow), new UIPropertyMetadata(true));
            ShowMaximizeButtonProperty = DependencyProperty.Register("ShowMaximizeButton", typeof(bool), typeof(DWindow), new UIPropertyMetadata(true));
            ShowCloseButtonProperty = DependencyProperty.Register("ShowCloseButton", typeof(bool), typeof(DWindow), new UIPropertyMetadata(true));
            // RegisterAttached lets XAML set DWindow.MaximizedElement on a Border in the template
            // or content. Its default of false means the callback never runs for elements left
            // untouched.
            MaximizedElementProperty = DependencyProperty.RegisterAttached("MaximizedElement", typeof(bool), typeof(DWindow), new FrameworkPropertyMetadata(false, OnMaximizedElementChanged));
            // Defaults to true, so windows get the 8 px resize grip unless it is turned off.
            UseResizeBorderProperty = DependencyProperty.Register("UseResizeBorder", typeof(bool), typeof(DWindow), new FrameworkPropertyMetadata(true, OnUseResizeBorderChanged));
            // The icon is hidden by default, while the title and all three caption buttons default
            // to shown.
            ShowIconProperty = DependencyProperty.Register("ShowIcon", typeof(bool), typeof(DWindow), new UIPropertyMetadata(false));
            ShowTitleProperty = DependencyProperty.Register("ShowTitle", typeof(bool), typeof(DWindow), new UIPropertyMetadata(true));
            HeaderProperty = DependencyProperty.Register("Header", typeof(DWindowHeader), typeof(DWindow));
            WindowIconStyleProperty = DependencyProperty.Register("WindowIconStyle", typeof(Style), typeof(DWindow), new UIPropertyMetadata());
            WindowTitleStyleProperty = DependencyProperty.Register("WindowTitleStyle", typeof(Style), typeof(DWindow), new UIPropertyMetadata());
            WindowHeaderStyleProperty = DependencyProperty.Register("WindowHeaderStyle", typeof(Style), typeof(DWindow), new UIPropertyMetadata());
            WindowButtonStyleProperty = DependencyProperty.Register("WindowButtonStyle", typeof(Style), typeof(DWindow), new UIPropertyMetadata());
            // Adds DWindow as an owner of the MouseDown routed event; the returned event is not
            // kept.
            UIElement.MouseDownEvent.AddOwner(typeof(DWindow));
            double captionHeight = SystemParameters.WindowCaptionHeight;
            // GetGridHeight(x).Value yields x unchanged, so this is simply captionHeight + 1.
            _captionHeight = GetGridHeight(captionHeight + 1.0).Value;
            SysmenuCommand = new DelegateCommand
            {
                ExecuteAction = delegate (object parameter)
                {
                    // Accepts the window itself or any element inside one. A null parameter, an
                    // element outside any window, or an element in a plain Window does nothing.
                    if (parameter is DependencyObject element && (element as DWindow ?? Window.GetWindow(element)) is DWindow window)
                    {
                        // The point is in window coordinates, so the menu opens at the left edge,
                        // CaptionHeight below the top. With the default of 30 that is 30 units
                        // down, which ShowSystemMenu converts to screen coordinates.
                        WindowUtils.ShowSystemMenu(window, new Point(0.0, window.CaptionHeight));
                    }
                }
            };
        }
 
        public DWindow()
        {
            // A local value outranks styles and the registered default of 30.
            this.SetValue(CaptionGridHeightProperty, _captionHeight);
            Loaded += DWindow_Loaded;
            Unloaded += DWindow_UnLoaded;
        }

        private void DWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
         
        }

        private void DWindow_UnLoaded(object sender, RoutedEventArgs e)
        {
           
        }

        private void DWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Forces a synchronous layout pass as soon as the window has loaded.
            base.UpdateLayout();
        }

        public override void OnApplyTemplate()
        {
            
            base.OnApplyTemplate();
        }

        protected override void OnStateChanged(EventArgs e)
        {
            base.OnStateChanged(e);
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The handle exists at this point, so the chrome can be set and UpdateWin32Style can
            // reach the window. Null makes the chrome read the current UseResizeBorder.
            ApplyWindowChrome(null);
        }

        public void InitializeViewModel()
        {
        }

        public void InitializeViewModel<T>(ref T viewModel) where T : ViewModelDefault
        {
            // Links the view model back to this window; a null viewModel throws
            // NullReferenceException.
            viewModel.View = this;
        }

        private void HeaderPanel_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Creates a chrome with no caption band, an 8 px resize border and a one-pixel bottom
        /// glass frame. ApplyWindowChrome passes it straight to WindowChromeInitialize, which sets
        /// all five settings again.
        /// </summary>
        private WindowChrome WindowChromeCreate()
        {
            WindowChrome windowChrome = new WindowChrome();
            windowChrome.GlassFrameThickness = _glassFrameThickness;
            windowChrome.UseAeroCaptionButtons = false;
            windowChrome.CornerRadius = new CornerRadius(0.0);
            windowChrome.ResizeBorderThickness = _resizeBorderThickness;
            windowChrome.CaptionHeight = 0.0;
            return windowChrome;
        }

        private void WindowChromeInitialize(WindowChrome wc, bool? useResizeBorder = null)
        {
            // Uses the explicit argument when one is given, otherwise the UseResizeBorder
            // property. True gives 8 px per side; false gives 0 and so no resize grip.
            wc.ResizeBorderThickness = ((!(useResizeBorder ?? UseResizeBorder)) ? new Thickness(0.0) : _resizeBorderThickness);
            // The drag band is _captionHeight tall, not CaptionHeight.
            wc.CaptionHeight = _captionHeight;
            wc.CornerRadius = default(CornerRadius);
            wc.GlassFrameThickness = new Thickness(0.0, 0.0, 0.01, 0.0);
            wc.UseAeroCaptionButtons = false;
            // Applies ShowMinimizeButton and ShowMaximizeButton to the window style; before the
            // handle exists this returns without effect.
            WindowUtils.UpdateWin32Style(this);
        }

        /// <summary>
        /// Sets a new chrome on this window, so the window handle picks up the changed settings.
        /// </summary>
        private void ApplyWindowChrome(bool? useResizeBorder)
        {
            WindowChrome windowChrome = WindowChromeCreate();
            WindowChromeInitialize(windowChrome, useResizeBorder);
            WindowChrome.SetWindowChrome(this, windowChrome);
        }

        /// <summary>
        /// Wraps the value as a fixed pixel GridLength.
        /// </summary>
        private static GridLength GetGridHeight(double value)
        {
            return new GridLength(value, GridUnitType.Pixel);
        }
    }
}
