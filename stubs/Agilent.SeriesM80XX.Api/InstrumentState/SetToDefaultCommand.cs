// Stands in for the host's set-to-default command behind the API's ICommandSetToDefault and
// ICommandSetToFactoryDefault (not served); the state core executes it.
namespace Agilent.SeriesM80XX.Api.InstrumentState
{
    internal class SetToDefaultCommand : ICommandSetToFactoryDefault
    {
    }
}
