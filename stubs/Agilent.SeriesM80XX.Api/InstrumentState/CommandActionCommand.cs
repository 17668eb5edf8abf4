// Stands in for the host's command of a command action (not served), as returned by
// GetCommandActionCommand: executing it runs the command action's behaviour.
namespace Agilent.SeriesM80XX.Api.InstrumentState
{
    internal class CommandActionCommand : ICommandBase
    {
        public CommandActionCommand(GroupHandler handler)
        {
            Handler = handler;
        }

        public GroupHandler Handler { get; private set; }
    }
}
