// Stands in for the host API's docked view (not served): a tab of the shell with content and title.
using System.Windows.Media;

namespace Agilent.SeriesM80XX.Api.Presentation.Views
{
    public interface IDockingView
    {
        object Content { get; set; }

        string Title { get; set; }

        Brush TabForeground { get; set; }

        void Open();

        void Close();

        void Activate();
    }
}
