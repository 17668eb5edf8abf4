// Stands in for the host API's Agilent.SeriesM80XX.Api.Presentation.Service.UserMessageIcon (not
// served): the icon of a user message.
namespace Agilent.SeriesM80XX.Api.Presentation.Service
{
    public enum UserMessageIcon
    {
        Information,
        Warning,
        Error,
        Question
    }
}
