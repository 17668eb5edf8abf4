// Stands in for the host API's Agilent.SeriesM80XX.Api.Presentation.Service.UserResponse (not served):
// which of the two buttons of a question the user chose.
namespace Agilent.SeriesM80XX.Api.Presentation.Service
{
    public enum UserResponse
    {
        One,
        Two
    }
}
