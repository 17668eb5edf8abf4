// Stands in for the host API's Agilent.SeriesM80XX.Api.Presentation.IUserInteractionAware (not
// served): a view or view model that the shell hands its context and parameter when it opens.
namespace Agilent.SeriesM80XX.Api.Presentation
{
    public interface IUserInteractionAware
    {
        void Initiated(IUserInteractionContext context, object parameter);
    }
}
