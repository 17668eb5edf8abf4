// Stands in for the host API's Agilent.SeriesM80XX.Api.Presentation.ITitledContent (not served): a
// view whose window shows its title.
namespace Agilent.SeriesM80XX.Api.Presentation
{
    public interface ITitledContent
    {
        string Title { get; set; }

        string FormattedTitle { get; }

        bool HasUnsavedData { get; }

        bool ShowUnsavedIndicator { get; }
    }
}
