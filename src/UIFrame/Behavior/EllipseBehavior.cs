using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;

namespace Common.UIFrame.Behavior
{
    /// <summary>
    /// Class to Ellipse a <seealso cref="TextBlock"/>
    /// </summary>
    public class EllipseBehavior : Behavior<DependencyObject>
    {
        private Style toolTipStyle;
        private MethodInfo getLineDetails;
        private object[] args;

        private TextBlock textBlock;

        /// <summary>
        /// The auto show tooltip when ellipsed property
        /// </summary>
        public static readonly DependencyProperty AutoShowTooltipWhenEllipsedProperty =
           DependencyProperty.RegisterAttached
           (
               "AutoShowTooltipWhenEllipsed",
               typeof(bool),
               typeof(EllipseBehavior)
            );
        /// <summary>
        /// Gets or sets the associated TextBlock.
        /// </summary>
        public TextBlock AssociatedObject { get; set; }
        /// <summary>
        /// Gets the original associated object.
        /// </summary>
        public DependencyObject OriginAssociatedObject { get; }
        /// <summary>
        /// Gets or sets the auto show tooltip when ellipsed.
        /// </summary>
        /// <value>
        /// The auto show tooltip when ellipsed.
        /// </value>
        public bool AutoShowTooltipWhenEllipsed
        {
            get { return (bool)this.GetValue(AutoShowTooltipWhenEllipsedProperty); }
            set { this.SetValue(AutoShowTooltipWhenEllipsedProperty, value); }
        }

        /// <summary>
        /// Called after the behavior is attached to an AssociatedObject.
        /// </summary>
        /// Override this to hook up functionality to the AssociatedObject.
        protected override void OnAttached()
        {
            // Accepts a TextBlock directly, or a SelectiveScrollingGrid whose first child is a
            // TextBlock, as in DataGrid templates. Anything else throws NotSupportedException.
            this.AssociatedObject = GetTextBlock(base.AssociatedObject);
            if (this.AssociatedObject == null)
            {
                throw new NotSupportedException("无法获取到TextBlock");
            }

            // FindResource throws when the key is missing, so this style must be in application
            // resources before any attach.
            this.toolTipStyle = Application.Current.FindResource("ws_UIFrame_ToolTipStyle") as Style;
            this.getLineDetails = typeof(TextBlock).GetMethod("GetLineDetails", BindingFlags.NonPublic | BindingFlags.Instance);

            //绑定事件
            this.AssociatedObject.SizeChanged += this.OnSizeChanged;
            this.AssociatedObject.Loaded += this.OnLoaded;
            DependencyPropertyDescriptor.FromProperty(TextBlock.TextProperty, typeof(TextBlock)).AddValueChanged(this.AssociatedObject, this.OnTextChanged);
        }

        /// <summary>
        /// Called when [detaching].
        /// </summary>
        protected override void OnDetaching()
        {
            this.AssociatedObject.SizeChanged -= this.OnSizeChanged;
            this.AssociatedObject.Loaded -= this.OnLoaded;
            DependencyPropertyDescriptor.FromProperty(TextBlock.TextProperty, typeof(TextBlock)).RemoveValueChanged(this.AssociatedObject, this.OnTextChanged);
        }

        /// <summary>
        /// Gets the text block.
        /// </summary>
        /// <param name="associatedObject">The associated object.</param>
        /// <returns>
        /// The TextBlock.
        /// </returns>
        private TextBlock GetTextBlock(DependencyObject associatedObject)
        {
            TextBlock textblock = associatedObject as TextBlock;
            if (textblock is null)
            {
                if (associatedObject is SelectiveScrollingGrid grid)
                {
                    // Children[0] throws ArgumentOutOfRangeException on a grid with no children. A
                    // first child of another type yields null, and OnAttached then throws.
                    textblock = grid.Children[0] as TextBlock;
                }
            }
            return textblock;
        }

        /// <summary>
        /// Called when [size changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.SizeChangedEventArgs"/> instance containing the event data.</param>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.AssociatedObject == null)
            {
                return;
            }

            if (this.CalculateIsTextTrimmed(this.AssociatedObject))
            {
                this.SetToolTip(this.AssociatedObject);
            }
            else if (this.AssociatedObject.TextWrapping == TextWrapping.NoWrap)
            {
                //主要处理解绑节点的情况
                this.AssociatedObject.ToolTip = null;
                // Only NoWrap text is reset here; wrapping text keeps whatever tooltip it had.
                // SetToolTip enables the tooltip again once the text is trimmed.
                ToolTipService.SetIsEnabled(this.AssociatedObject, false);
            }
        }

        /// <summary>
        /// Called when [loaded].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // No null check is needed here because OnAttached already throws when no TextBlock is
            // found.
            if (this.CalculateIsTextTrimmed(this.AssociatedObject))
            {
                this.SetToolTip(this.AssociatedObject);
            }
            else if (this.AssociatedObject.TextWrapping == TextWrapping.NoWrap)
            {
                //主要处理解绑节点的情况
                this.AssociatedObject.ToolTip = null;
                ToolTipService.SetIsEnabled(this.AssociatedObject, false);
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            
            base.OnPropertyChanged(e);
        }

        /// <summary>
        /// Called when [text changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnTextChanged(object sender, EventArgs e)
        {
            if (this.CalculateIsTextTrimmed(this.AssociatedObject))
            {
                this.SetToolTip(sender);
            }
            else
            {
                if (sender is TextBlock textBlock)
                {
                    SetToolTipValue(textBlock, textBlock.Text);
                }
            }
        }

        /// <summary>
        /// Sets the tool tip.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void SetToolTip(object obj)
        {
            if (!this.AutoShowTooltipWhenEllipsed)
            {
                return;
            }

            // The whole text in a TextBlock, the form SetToolTipValue updates, shown in the
            // application's tooltip style.
            if (obj is TextBlock tb)
            {
                tb.ToolTip = new ToolTip
                {
                    Style = this.toolTipStyle,
                    Content = new TextBlock { Text = tb.Text, TextWrapping = TextWrapping.Wrap }
                };
                ToolTipService.SetIsEnabled(tb, true);
            }
        }

        /// <summary>
        /// Calculates the is text trimmed.
        /// </summary>
        /// <param name="tb">The tb.</param>
        /// <returns>
        /// returns is text trime or not.
        /// </returns>
        /// <remarks>http://stackoverflow.com/questions/2023054/how-does-one-measure-the-width-of-text-in-a-tb</remarks>
        public virtual bool CalculateIsTextTrimmed(TextBlock tb)
        {
            // The probe TextBlock is built on the first call and rebuilt only while tb.Text is
            // null. Each call gives it tb's current text and measures it without a width limit.
            if (this.textBlock == null || tb.Text == null)
            {
                this.textBlock = new TextBlock();
                this.textBlock.FontFamily = this.AssociatedObject.FontFamily;
                this.textBlock.FontSize = this.AssociatedObject.FontSize;
                this.textBlock.FontStretch = this.AssociatedObject.FontStretch;
                this.textBlock.FontStyle = this.AssociatedObject.FontStyle;
                this.textBlock.FontWeight = this.AssociatedObject.FontWeight;
                this.textBlock.TextTrimming = TextTrimming.WordEllipsis;
                this.textBlock.TextWrapping = this.AssociatedObject.TextWrapping;
                // Margin is zeroed while Padding is copied, so the probe's width includes the same
                // padding as the source.
                this.textBlock.Margin = new Thickness(0, 0, 0, 0);
                this.textBlock.Padding = this.AssociatedObject.Padding;
                this.textBlock.Text = this.AssociatedObject.Text;
                this.textBlock.UpdateLayout();
                // Runs only when tb has no inlines. A 1-pixel-wide Image is laid out once and then
                // removed, so the probe ends with no inlines.
                if (tb.Inlines.Count == 0)
                {
                    var image = new System.Windows.Controls.Image();
                    image.Width = 1;
                    this.textBlock.Inlines.Add(image);
                    this.textBlock.UpdateLayout();
                    this.textBlock.Inlines.Clear();
                }
            }

            this.textBlock.Text = tb.Text;
            this.textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            // The comparison is strictly greater, so equal widths count as not trimmed.
            return this.textBlock.DesiredSize.Width > this.AssociatedObject.ActualWidth;
        }

        private void SetToolTipValue(TextBlock tb, string text)
        {
            // Null or empty text removes the tooltip entirely.
            if (string.IsNullOrEmpty(text))
            {
                tb.ToolTip = null;
                return;
            }

            // Only a ToolTip object whose Content is a TextBlock is updated; a plain string
            // tooltip is left as it is. Clearing the style makes the ToolTip fall back to its
            // default style.
            if (tb.ToolTip is ToolTip tip)
            {
                if (tip.Content is TextBlock textBlock)
                {
                    textBlock.Text = text;
                }
                tip.Style = null;
            }
        }
    }
}
