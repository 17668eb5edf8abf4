// Stands in for the host API's Agilent.SeriesM80XX.Api.Presentation.Shell.OpenViewArgs (not served):
// which view model a menu entry opens, and whether a new instance each time.
namespace Agilent.SeriesM80XX.Api.Presentation.Shell
{
    public class OpenViewArgs
    {
        public OpenViewArgs(string viewModelName)
            : this(viewModelName, false)
        {
        }

        public OpenViewArgs(string viewModelName, bool newInstance)
        {
            ViewModelName = viewModelName;
            NewInstance = newInstance;
        }

        public string ViewModelName { get; private set; }

        public bool NewInstance { get; private set; }
    }
}
