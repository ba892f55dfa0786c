using System.Windows;

namespace Common.UIFrame.View
{
    /// <summary>
    /// What a view calls on its view model.
    /// </summary>
    public interface IViewViewModel
    {
        Window Window { get; set; }

        void ViewLoaded();

        void ViewUnLoaded();
    }
}
