/*
 * Defines a button control derived from ButtonBase that carries its own hover and pressed
 * appearance values (border brush, border thickness, background and foreground for each state)
 * plus a Geometry for a drawn shape. Each value is a regular dependency property owned by DButton,
 * with a CLR wrapper that goes straight to GetValue/SetValue, so bindings, styles and triggers can
 * target them. The class itself never reads these values and registers no change callbacks, so a
 * style or template for DButton decides how they show. Click handling and pressed state come from
 * ButtonBase.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Common.UIFrame.Control
{
    /// <summary>
    /// These are instance dependency properties, available only on DButton and types derived from
    /// it. The ButtonHelper attached properties, by contrast, can go on any element.
    /// </summary>
    public  class DButton : ButtonBase
    {
        /// <summary>
        /// nameof ties each registered name to its wrapper property. XAML and bindings look up the
        /// dependency property by that name, so renaming a wrapper also renames the property.
        /// </summary>
        public static readonly DependencyProperty
            HoverBorderBrushProperty = DependencyProperty.Register(nameof(HoverBorderBrush), typeof(Brush), typeof(DButton), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty
            HoverBorderThicknessProperty = DependencyProperty.Register(nameof(HoverBorderThickness), typeof(Thickness), typeof(DButton), new FrameworkPropertyMetadata(null));


        public static readonly DependencyProperty
            HoverBackgroundProperty = DependencyProperty.Register(nameof(HoverBackground), typeof(Brush), typeof(DButton), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty
            HoverForegroundProperty = DependencyProperty.Register(nameof(HoverForeground), typeof(Brush), typeof(DButton), new FrameworkPropertyMetadata(null));


        public static readonly DependencyProperty
            PressedBorderBrushProperty = DependencyProperty.Register(nameof(PressedBorderBrush), typeof(Brush), typeof(DButton), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty
            PressedBorderThicknessProperty = DependencyProperty.Register(nameof(PressedBorderThickness), typeof(Thickness), typeof(DButton), new FrameworkPropertyMetadata(null));


        public static readonly DependencyProperty
            PressedBackgroundProperty = DependencyProperty.Register(nameof(PressedBackground), typeof(Brush), typeof(DButton), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty
            PressedForegroundProperty = DependencyProperty.Register(nameof(PressedForeground), typeof(Brush), typeof(DButton), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// 鼠标悬停控件的边框画笔
        /// </summary>
        public Brush HoverBorderBrush
        {
            // Keep wrappers to GetValue/SetValue only. XAML and bindings set the dependency
            // property directly and bypass anything else added here.
            get => (Brush)GetValue(HoverBorderBrushProperty);
            set => SetValue(HoverBorderBrushProperty, value);
        }

        /// <summary>
        /// 鼠标悬停控件的边框大小
        /// </summary>
        public Thickness HoverBorderThickness
        {
            get => (Thickness)GetValue(HoverBorderThicknessProperty);
            set => SetValue(HoverBorderThicknessProperty, value);
        }

        /// <summary>
        /// 鼠标悬停控件的背景色
        /// </summary>
        public Brush HoverBackground
        {
            get => (Brush)GetValue(HoverBackgroundProperty);
            set => SetValue(HoverBackgroundProperty, value);
        }

        /// <summary>
        /// 鼠标悬停控件的前景色
        /// </summary>
        public Brush HoverForeground
        {
            get => (Brush)GetValue(HoverForegroundProperty);
            set => SetValue(HoverForegroundProperty, value);
        }

        /// <summary>
        /// 鼠标按下控件的边框画笔
        /// </summary>
        public Brush PressedBorderBrush
        {
            get => (Brush)GetValue(PressedBorderBrushProperty);
            set => SetValue(PressedBorderBrushProperty, value);
        }

        /// <summary>
        /// 鼠标按下控件的边框大小
        /// </summary>
        public Thickness PressedBorderThickness
        {
            get => (Thickness)GetValue(PressedBorderThicknessProperty);
            set => SetValue(PressedBorderThicknessProperty, value);
        }

        /// <summary>
        /// 鼠标按下控件的背景色
        /// </summary>
        public Brush PressedBackground
        {
            get => (Brush)GetValue(PressedBackgroundProperty);
            set => SetValue(PressedBackgroundProperty, value);
        }

        /// <summary>
        /// 鼠标按下控件的前景色
        /// </summary>
        public Brush PressedForeground
        {
            get => (Brush)GetValue(PressedForegroundProperty);
            set => SetValue(PressedForegroundProperty, value);
        }

        /// <summary>
        /// Data stores a Geometry that defaults to null, so no shape is held until one is assigned.
        /// </summary>
        public static readonly DependencyProperty
            DataProperty = DependencyProperty.Register(nameof(Data), typeof(Geometry), typeof(DButton), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// 按钮图形，由模板绘制
        /// </summary>
        public Geometry Data
        {
            get => (Geometry)GetValue(DataProperty);
            set => SetValue(DataProperty, value);
        }
    }
}
