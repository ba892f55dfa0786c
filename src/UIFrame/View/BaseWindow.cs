#region << 文 件 说 明 >>

/*----------------------------------------------------------------
// 文件名称：BaseWindow
// 功能描述：基础窗体
// 创建时间：2018-11-29
//----------------------------------------------------------------*/

#endregion

using LangRD.Language;
using System;
using System.Windows;
using System.Windows.Input;
using XML.RD.Conf;

namespace Common.UIFrame.View
{
    public partial class BaseWindow : Window
    {
        /// <summary>
        /// Registered as dependency properties so XAML can bind and style them. Both titles default
        /// to null.
        /// </summary>
        public readonly static DependencyProperty TitleContentProperty = DependencyProperty.Register("TitleContent", typeof(object), typeof(BaseWindow),
           new PropertyMetadata(null, null));

        public readonly static DependencyProperty SubTitleContentProperty = DependencyProperty.Register("SubTitleContent", typeof(object), typeof(BaseWindow),
           new PropertyMetadata(null, null));

        /// <summary>
        /// Defaults to true, so the buttons show until the window is maximized.
        /// </summary>
        public readonly static DependencyProperty MinMaxWinButtonVisibleProperty = DependencyProperty.Register("MinMaxWinButtonVisible", typeof(bool), typeof(BaseWindow),
          new PropertyMetadata(true, null));

        /// <summary>
        /// 是否显示最大化和最小化按钮
        /// </summary>
        public bool MinMaxWinButtonVisible
        {
            set
            {
                SetValue(MinMaxWinButtonVisibleProperty, value);
            }
            get
            {
                return (bool)GetValue(MinMaxWinButtonVisibleProperty);
            }
        }

        /// <summary>
        /// Window size saved before maximizing. Zero means nothing is saved yet, and OnStateChanged
        /// then leaves that dimension alone.
        /// </summary>
        private double baseheight = 0;
        private double basewidth = 0;

        /// <summary>
        /// BaseWindow构造函数
        /// </summary>
        public BaseWindow()
        {
            InitializeComponent();
            Loaded += BaseWindow_Loaded;
            Unloaded += BaseWindow_UnLoaded;
            // Removes the system title bar and frame, so the window's own buttons, title area and
            // drag handler take over those jobs.
            this.WindowStyle = WindowStyle.None;
        }

        protected override void OnStateChanged(EventArgs e)
        {
            // Maximized swaps the maximize button for the restore button. Normal swaps them back
            // and puts back the size saved before maximizing.
            switch (WindowState)
            {
                // Minimized matches no case, so the buttons keep whatever state they had before.
                case WindowState.Maximized:
                    MinMaxWinButtonVisible = false;
                    maxBtn.Visibility = Visibility.Collapsed;
                    normalBtn.Visibility = Visibility.Visible;
                    break;

                case WindowState.Normal:
                    // Height comes back one less than the saved value, while width comes back
                    // exactly as saved.
                    if (baseheight != 0)
                        Height = baseheight - 1;
                    if (basewidth != 0)
                        Width = basewidth;
                    MinMaxWinButtonVisible = true;
                    maxBtn.Visibility = Visibility.Visible;
                    normalBtn.Visibility = Visibility.Collapsed;
                    break;
            }
            base.OnStateChanged(e);
        }

        /// <summary>
        /// 标题内容、默认用文字显示
        /// </summary>
        public object TitleContent
        {
            get
            {
                return GetValue(TitleContentProperty);
            }
            set
            {
                SetValue(TitleContentProperty, value);
            }
        }

        /// <summary>
        /// 子标题内容，放在header上面，用于整体布局
        /// </summary>
        public object SubTitleContent
        {
            get
            {
                return GetValue(SubTitleContentProperty);
            }
            set
            {
                SetValue(SubTitleContentProperty, value);
            }
        }

        private void BaseWindow_UnLoaded(object sender, RoutedEventArgs e)
        {
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void MinBtn_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void NormalBtn_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Normal;
        }

        private void MaxBtn_Click(object sender, RoutedEventArgs e)
        {
            // The size is saved here before maximizing, so restoring returns to it rather than to
            // the maximized bounds.
            baseheight = Height;
            basewidth = Width;
            WindowState = WindowState.Maximized;
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // With no system title bar, dragging this grid stands in for dragging the title bar to
            // move the window.
            DragMove();
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The window is disabled while the title is translated and the layout direction set,
            // then enabled again.
            IsEnabled = false;
            // Fills only sizes not already saved, so a later Loaded keeps a size saved earlier by
            // MaxBtn_Click.
            if (baseheight == 0)
            {
                baseheight = this.Height;
            }
            if (basewidth == 0)
                basewidth = this.Width;

            // The title set on the window is the lookup key and is replaced by the returned text.
            Title = XmlLanguage.Instance.GetLanguage(  this.Title, false);

            if (FlowDirection == FlowDirection.RightToLeft)
            {
                // Mirrors the title area when the window runs right to left.
                BaseTitle.FlowDirection = FlowDirection.RightToLeft;
            }
            IsEnabled = true;
        }
    }
}
