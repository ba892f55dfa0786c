using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Common.UIFrame.Behavior
{
    using System.Windows.Interactivity;

    /// <summary>
    /// Used To Limit The TextBlock Width In ComboBox MaxDropDownHeight Changed 
    /// </summary>
    public class ComBoxEllipseBehavior : Behavior<DependencyObject>
    {
        private TextBlock _associatedTextBlock;

        /// <summary>
        /// The auto show tooltip when ellipsed property
        /// </summary>
        public static readonly DependencyProperty AutoShowTooltipWhenEllipsedProperty =
            DependencyProperty.Register("AutoShowTooltipWhenEllipsed", typeof(bool), typeof(ComBoxEllipseBehavior));

        /// <summary>
        /// Gets or sets the associated object.
        /// </summary>
        public TextBlock AssociatedObject { get => _associatedTextBlock; set => _associatedTextBlock = value; }
       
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

        private MethodInfo m_GetLineDetails;

        /// <summary>
        /// Called after the behavior is attached to an AssociatedObject.
        /// </summary>
        /// <remarks>Override this to hook up functionality to the AssociatedObject.</remarks>
        protected override void OnAttached()
        {
            // GetLineDetails is a non-public TextBlock method looked up by name. If the framework
            // lacks it, attaching fails with NotSupportedException.
            m_GetLineDetails = typeof(TextBlock).GetMethod("GetLineDetails", BindingFlags.NonPublic | BindingFlags.Instance);
            if (m_GetLineDetails == null)
            {
                throw new NotSupportedException("未获取到TextBlock类的GetLineDetails方法，无法进行处理");
            }

            // The attached element must be a TextBlock, because the handlers below are hooked on
            // the result of this cast.
            this.AssociatedObject = base.AssociatedObject as TextBlock;

            this.AssociatedObject.SizeChanged += this.OnSizeChanged;
            // TargetUpdated is raised only for bindings with NotifyOnTargetUpdated set. Text
            // changes from other bindings never reach OnTextChanged.
            this.AssociatedObject.TargetUpdated += this.OnTextChanged;
            // 控件卸载时，不让tip显示
            ContentPresenter contentPresenter = this.AssociatedObject.Parent as ContentPresenter;
            // Load and unload handling applies only when the TextBlock's parent is a
            // ContentPresenter, as in item templates. OnDetaching removes these two handlers.
            if (contentPresenter != null)
            {
                contentPresenter.Loaded += new RoutedEventHandler(this.ContentPresent_Loaded);
                contentPresenter.Unloaded += new RoutedEventHandler(this.ContentPresenter_UnLoaded);
            }
        }

        /// <summary>
        /// 获取卸载The content.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void ContentPresenter_UnLoaded(object sender, RoutedEventArgs e)
        {
            if (this.AutoShowTooltipWhenEllipsed == true)
            {
                this.AssociatedObject.ToolTip = null;
            }
        }

        /// <summary>
        /// 加载The content.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void ContentPresent_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.AutoShowTooltipWhenEllipsed == true)
            {
                this.AssociatedObject.ToolTip = "";
            }
        }

        /// <summary>
        /// Called when [detaching].
        /// </summary>
        protected override void OnDetaching()
        {
            this.AssociatedObject.SizeChanged -= this.OnSizeChanged;
            this.AssociatedObject.TargetUpdated -= this.OnTextChanged;
            if (this.AssociatedObject.Parent is ContentPresenter contentPresenter)
            {
                contentPresenter.Loaded -= this.ContentPresent_Loaded;
                contentPresenter.Unloaded -= this.ContentPresenter_UnLoaded;
            }
        }

        /// <summary>
        /// Called when [size changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SizeChangedEventArgs" /> instance containing the event data.</param>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Trimmed text sets the tooltip here; once the text fits again it is cleared.
            if (this.CalculateIsTextTrimmed(this.AssociatedObject))
            {
                this.SetToolTip(sender);
            }
            else if (this.AutoShowTooltipWhenEllipsed)
            {
                this.AssociatedObject.ToolTip = null;
            }
        }

        /// <summary>
        /// Called when [text changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void OnTextChanged(object sender, EventArgs e)
        {
            // With the flag on, trimmed text gets the whole text as its tooltip, and text that fits
            // gets none.
            if (this.CalculateIsTextTrimmed(this.AssociatedObject))
            {
                this.SetToolTip(sender);
            }
            else if (this.AutoShowTooltipWhenEllipsed)
            {
                this.AssociatedObject.ToolTip = null;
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

            SetToopTipValue(this.AssociatedObject, this.AssociatedObject.Text);
        }

        private void SetToopTipValue(TextBlock tb, string text)
        {
            // Null or empty text leaves the existing tooltip unchanged rather than clearing it.
            if (tb == null || string.IsNullOrEmpty(text))
            {
                return;
            }
           tb.ToolTip = text;
        }

        /// <summary>
        /// Calculates the is text trimmed.
        /// </summary>
        /// <param name="tb">The tb.</param>
        /// <returns>
        /// <c>true</c> if the text is trimmed, <c>false</c> otherwise.
        /// </returns>
        /// <remarks>http://stackoverflow.com/questions/2023054/how-does-one-measure-the-width-of-text-in-a-tb</remarks>
        [Obsolete("Use the PixelsPerDip override")]
        private bool CalculateIsTextTrimmed(TextBlock tb)
        {
            System.Drawing.Size size;

            using (var g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            using (var font = new System.Drawing.Font
                            (
                                tb.FontFamily.Source,
                                (float)tb.FontSize,
                                tb.FontWeight.ToOpenTypeWeight() == 400
                                ? System.Drawing.FontStyle.Regular
                                : System.Drawing.FontStyle.Bold
                             ))
            {
                // Measures with GDI+ against a screen device context, separately from WPF layout.
                size = g.MeasureString(tb.Text, font).ToSize();
            }

            // ToSize truncates, so a measured width of 120.7 becomes 120. Before layout
            // ActualWidth is 0, and any non-empty text counts as trimmed.
            return size.Width > tb.ActualWidth;
        }
    }
}
