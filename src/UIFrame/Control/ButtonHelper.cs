/*
 * Registers attached dependency properties that let XAML put a corner radius and hover and focus
 * colours or border thicknesses on existing controls, with a static Get/Set pair for each one.
 * Each pair reads or writes through GetValue/SetValue on the target element, so the value lives on
 * that element and not in this class. None of the registrations has a change callback, so setting
 * a value only stores it, and a style, template or trigger must bind to it before anything changes
 * on screen. Every getter returns a value equal to the registered default when handed null, and
 * every setter ignores null.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;

namespace Common.UIFrame.Control
{
    /// <summary>
    /// The class holds no state of its own. Because it is the owner type passed to
    /// RegisterAttached, XAML names these properties with the ButtonHelper prefix on other
    /// elements.
    /// </summary>
    public static class ButtonHelper
    {
        /// <summary>
        /// Defines the Corner Radius for a control
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.RegisterAttached("CornerRadius", typeof(CornerRadius), typeof(ButtonHelper), new UIPropertyMetadata(new CornerRadius(0)));

        /// <summary>
        /// The UIElement parameter type tells XAML which targets this attached property accepts.
        /// Unlike the other accessors here, which take any DependencyObject, it limits the property
        /// to UIElements.
        /// </summary>
        public static CornerRadius GetCornerRadius(UIElement element)
        {
            // A null element yields a zero radius, the same as the registered default, rather than
            // throwing. The cast holds because SetValue only accepts CornerRadius values for this
            // property.
            return element == null ? new CornerRadius(0) : (CornerRadius)element.GetValue(CornerRadiusProperty);
        }

        public static void SetCornerRadius(UIElement element, CornerRadius value)
        {
            // The null-conditional call turns a null element into a no-op instead of an exception.
            element?.SetValue(CornerRadiusProperty, value);
        }


        /// <summary>
        /// The default is null, so reading this on an element that never set it returns null.
        /// Templates binding to it get no brush until one is assigned.
        /// </summary>
        public static readonly DependencyProperty
            HoverForegroundBrushProperty = DependencyProperty.RegisterAttached("HoverForegroundBrush", typeof(Brush), typeof(ButtonHelper), new UIPropertyMetadata(null));

        /// <summary>
        /// 鼠标移入前景色
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [AttachedPropertyBrowsableForType(typeof(TextBox)), AttachedPropertyBrowsableForType(typeof(CheckBox)), AttachedPropertyBrowsableForType(typeof(RadioButton)), AttachedPropertyBrowsableForType(typeof(DatePicker)), AttachedPropertyBrowsableForType(typeof(ComboBox))]
        public static Brush GetHoverForegroundBrush(DependencyObject obj)
        {
            return obj == null ? null : (Brush)obj.GetValue(HoverForegroundBrushProperty);
        }

        /// <summary>
        /// The AttachedPropertyBrowsableForType attributes only decide which element types a XAML
        /// designer lists this property for. They do not stop XAML or code from setting it on any
        /// other DependencyObject.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(TextBox)),
            AttachedPropertyBrowsableForType(typeof(CheckBox)),
            AttachedPropertyBrowsableForType(typeof(RadioButton)),
            AttachedPropertyBrowsableForType(typeof(DatePicker)),
            AttachedPropertyBrowsableForType(typeof(ComboBox))]
        public static void SetHoverForegroundBrush(DependencyObject obj, Brush value)
        {
            // Setting a value here makes it a local value on obj. A local value outranks values
            // from styles and style triggers, even when it equals the default.
            obj?.SetValue(HoverForegroundBrushProperty, value);
        }



        /// <summary>
        /// Defines the background brush 
        /// </summary>
        public static readonly DependencyProperty
            HoverBackgroundBrushProperty = DependencyProperty.RegisterAttached("HoverBackgroundBrush", typeof(Brush), typeof(ButtonHelper), new UIPropertyMetadata(null));

        /// <summary>
        /// 鼠标移入背景色
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [AttachedPropertyBrowsableForType(typeof(TextBox)), AttachedPropertyBrowsableForType(typeof(CheckBox)), AttachedPropertyBrowsableForType(typeof(RadioButton)), AttachedPropertyBrowsableForType(typeof(DatePicker)), AttachedPropertyBrowsableForType(typeof(ComboBox))]
        public static Brush GetHoverBackgroundBrush(DependencyObject obj)
        {
            // Same null handling as the other brush getters: a null obj returns null, which
            // matches the registered default.
            return obj == null ? null : (Brush)obj.GetValue(HoverBackgroundBrushProperty);
        }

        [AttachedPropertyBrowsableForType(typeof(TextBox)), AttachedPropertyBrowsableForType(typeof(CheckBox)), AttachedPropertyBrowsableForType(typeof(RadioButton)), AttachedPropertyBrowsableForType(typeof(DatePicker)), AttachedPropertyBrowsableForType(typeof(ComboBox))]
        public static void SetHoverBackgroundBrush(DependencyObject obj, Brush value)
        {
            // As with the hover foreground setter, a null obj is skipped silently.
            obj?.SetValue(HoverBackgroundBrushProperty, value);
        }

        /// <summary>
        /// Defines the HoverBorderBrushProperty.
        /// </summary>
        public static readonly DependencyProperty HoverBorderBrushProperty =
            DependencyProperty.RegisterAttached("HoverBorderBrush", typeof(Brush), typeof(ButtonHelper), new UIPropertyMetadata(null));

        /// <summary>
        /// 鼠标移入边框色
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [AttachedPropertyBrowsableForType(typeof(TextBox)), AttachedPropertyBrowsableForType(typeof(CheckBox)), AttachedPropertyBrowsableForType(typeof(RadioButton)), AttachedPropertyBrowsableForType(typeof(DatePicker)), AttachedPropertyBrowsableForType(typeof(ComboBox))]
        public static Brush GetHoverBorderBrush(DependencyObject obj)
        {
            // This returns null both for a null obj and for an element where the border brush was
            // never set, so callers cannot tell the two cases apart.
            return obj == null ? null : (Brush)obj.GetValue(HoverBorderBrushProperty);
        }

        [AttachedPropertyBrowsableForType(typeof(TextBox)), AttachedPropertyBrowsableForType(typeof(CheckBox)), AttachedPropertyBrowsableForType(typeof(RadioButton)), AttachedPropertyBrowsableForType(typeof(DatePicker)), AttachedPropertyBrowsableForType(typeof(ComboBox))]
        public static void SetHoverBorderBrush(DependencyObject obj, Brush value)
        {
            obj?.SetValue(HoverBorderBrushProperty, value);
        }

        /// <summary>
        /// Registered as Thickness with a zero default, so an element that never set it reports 0
        /// on every side. Its accessors list ButtonBase rather than CheckBox and RadioButton among
        /// designer targets.
        /// </summary>
        public static readonly DependencyProperty HoverBorderThicknessProperty =
            DependencyProperty.RegisterAttached("HoverBorderThickness", typeof(Thickness), typeof(ButtonHelper), new UIPropertyMetadata(new Thickness(0)));

        /// <summary>
        /// 鼠标移入边框粗度
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [AttachedPropertyBrowsableForType(typeof(TextBox)), AttachedPropertyBrowsableForType(typeof(DatePicker)), AttachedPropertyBrowsableForType(typeof(ComboBox)), AttachedPropertyBrowsableForType(typeof(ButtonBase))]
        public static Thickness GetHoverBorderThickness(DependencyObject obj)
        {
            // new Thickness() has all four sides at 0, matching the registered default. A null obj
            // therefore reads the same as an element that never set the value.
            return obj == null ? new Thickness() : (Thickness)obj.GetValue(HoverBorderThicknessProperty);
        }

        [AttachedPropertyBrowsableForType(typeof(TextBox)),
         AttachedPropertyBrowsableForType(typeof(DatePicker)),
         AttachedPropertyBrowsableForType(typeof(ComboBox)),
         AttachedPropertyBrowsableForType(typeof(ButtonBase))]
        public static void SetHoverBorderThickness(DependencyObject obj, Thickness value)
        {
            // Thickness is a struct, so the value passed in is boxed and stored as is. Later edits
            // to the caller's variable do not reach the element.
            obj?.SetValue(HoverBorderThicknessProperty, value);
        }



        // ---------------------输入框焦点相关

        public static readonly DependencyProperty
            FocusForegroundBrushProperty = DependencyProperty.RegisterAttached("FocusForegroundBrush", typeof(Brush), typeof(ButtonHelper), new UIPropertyMetadata(null));

        /// <summary>
        /// 输入框焦点前景色
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [AttachedPropertyBrowsableForType(typeof(TextBox)), AttachedPropertyBrowsableForType(typeof(CheckBox)), AttachedPropertyBrowsableForType(typeof(RadioButton)), AttachedPropertyBrowsableForType(typeof(DatePicker)), AttachedPropertyBrowsableForType(typeof(ComboBox))]
        public static Brush GetFocusForegroundBrush(DependencyObject obj)
        {
            // The focus properties mirror the hover set one for one, with the same types, defaults
            // and null handling. Only the registered names differ, so hover and focus values on
            // one element are kept apart.
            return obj == null ? null : (Brush)obj.GetValue(FocusForegroundBrushProperty);
        }

        [AttachedPropertyBrowsableForType(typeof(TextBox)),
            AttachedPropertyBrowsableForType(typeof(CheckBox)),
            AttachedPropertyBrowsableForType(typeof(RadioButton)),
            AttachedPropertyBrowsableForType(typeof(DatePicker)),
            AttachedPropertyBrowsableForType(typeof(ComboBox))]
        public static void SetFocusForegroundBrush(DependencyObject obj, Brush value)
        {
            // A null obj is ignored, like every other setter in this class.
            obj?.SetValue(FocusForegroundBrushProperty, value);
        }



        /// <summary>
        /// Defines the background brush 
        /// </summary>
        public static readonly DependencyProperty
            FocusBackgroundBrushProperty = DependencyProperty.RegisterAttached("FocusBackgroundBrush", typeof(Brush), typeof(ButtonHelper), new UIPropertyMetadata(null));

        /// <summary>
        /// 输入框焦点背景色
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [AttachedPropertyBrowsableForType(typeof(TextBox)), AttachedPropertyBrowsableForType(typeof(CheckBox)), AttachedPropertyBrowsableForType(typeof(RadioButton)), AttachedPropertyBrowsableForType(typeof(DatePicker)), AttachedPropertyBrowsableForType(typeof(ComboBox))]
        public static Brush GetFocusBackgroundBrush(DependencyObject obj)
        {
            // The getter returns null for a null obj, matching the null default of the
            // registration.
            return obj == null ? null : (Brush)obj.GetValue(FocusBackgroundBrushProperty);
        }

        [AttachedPropertyBrowsableForType(typeof(TextBox)), AttachedPropertyBrowsableForType(typeof(CheckBox)), AttachedPropertyBrowsableForType(typeof(RadioButton)), AttachedPropertyBrowsableForType(typeof(DatePicker)), AttachedPropertyBrowsableForType(typeof(ComboBox))]
        public static void SetFocusBackgroundBrush(DependencyObject obj, Brush value)
        {
            // Assigning null as the value stores null as a local value. That still outranks a
            // style setter, unlike clearing the value with ClearValue.
            obj?.SetValue(FocusBackgroundBrushProperty, value);
        }

        /// <summary>
        /// Defines the FocusBorderBrushProperty.
        /// </summary>
        public static readonly DependencyProperty FocusBorderBrushProperty =
            DependencyProperty.RegisterAttached("FocusBorderBrush", typeof(Brush), typeof(ButtonHelper), new UIPropertyMetadata(null));

        /// <summary>
        /// 输入框焦点边框色
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [AttachedPropertyBrowsableForType(typeof(TextBox)), AttachedPropertyBrowsableForType(typeof(CheckBox)), AttachedPropertyBrowsableForType(typeof(RadioButton)), AttachedPropertyBrowsableForType(typeof(DatePicker)), AttachedPropertyBrowsableForType(typeof(ComboBox))]
        public static Brush GetFocusBorderBrush(DependencyObject obj)
        {
            // This reads the focus border brush from obj itself, not from its template parts. The
            // value must be set on the element the style targets.
            return obj == null ? null : (Brush)obj.GetValue(FocusBorderBrushProperty);
        }

        [AttachedPropertyBrowsableForType(typeof(TextBox)), AttachedPropertyBrowsableForType(typeof(CheckBox)), AttachedPropertyBrowsableForType(typeof(RadioButton)), AttachedPropertyBrowsableForType(typeof(DatePicker)), AttachedPropertyBrowsableForType(typeof(ComboBox))]
        public static void SetFocusBorderBrush(DependencyObject obj, Brush value)
        {
            obj?.SetValue(FocusBorderBrushProperty, value);
        }


        /// <summary>
        /// Registered as Thickness with a zero default, as for the hover thickness, and with the
        /// same designer target list.
        /// </summary>
        public static readonly DependencyProperty FocusBorderThicknessProperty =
            DependencyProperty.RegisterAttached("FocusBorderThickness", typeof(Thickness), typeof(ButtonHelper), new UIPropertyMetadata(new Thickness(0)));


        /// <summary>
        /// 输入框焦点边框粗细
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [AttachedPropertyBrowsableForType(typeof(TextBox)), AttachedPropertyBrowsableForType(typeof(DatePicker)), AttachedPropertyBrowsableForType(typeof(ComboBox)), AttachedPropertyBrowsableForType(typeof(ButtonBase))]
        public static Thickness GetFocusBorderThickness(DependencyObject obj)
        {
            // A null obj returns new Thickness(), all sides 0, which equals the registered
            // default.
            return obj == null ? new Thickness() : (Thickness)obj.GetValue(FocusBorderThicknessProperty);
        }

        [AttachedPropertyBrowsableForType(typeof(TextBox)),
         AttachedPropertyBrowsableForType(typeof(DatePicker)),
         AttachedPropertyBrowsableForType(typeof(ComboBox)),
         AttachedPropertyBrowsableForType(typeof(ButtonBase))]
        public static void SetFocusBorderThickness(DependencyObject obj, Thickness value)
        {
            // This stores the thickness as a local value on obj. A null obj is skipped.
            obj?.SetValue(FocusBorderThicknessProperty, value);
        }


    }
}
