using System.Windows.Input;

namespace Common.UIFrame.View
{
    /// <summary>
    /// Paging state of a list page.
    /// </summary>
    public interface IPageDefinition
    {
        int CurrentPageSize { get; set; }

        int TotalPageCount { get; set; }

        bool IsNoData { get; set; }

        ICommand CourrentPageCommand { get; }
    }
}
