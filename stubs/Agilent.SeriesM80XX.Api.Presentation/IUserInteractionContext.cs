// Stands in for the host API's Agilent.SeriesM80XX.Api.Presentation.IUserInteractionContext (not
// served): the window the shell opened a view in.
namespace Agilent.SeriesM80XX.Api.Presentation
{
    public interface IUserInteractionContext
    {
        void Close();
    }
}
