using System.Windows;

namespace Common.UIFrame.View
{
    /// <summary>
    /// View model of a DWindow. DWindow.InitializeViewModel sets View, which is the Window of
    /// BaseViewModel.
    /// </summary>
    public class ViewModelDefault : BaseViewModel
    {
        public Window View
        {
            get { return Window; }
            set { Window = value; }
        }
    }
}
