// Stands in for the host API's Agilent.SeriesM80XX.Api.Presentation.Shell.ViewOpenValidation (not
// served): whether a view may be open only once.
namespace Agilent.SeriesM80XX.Api.Presentation.Shell
{
    public class ViewOpenValidation
    {
        public ViewOpenValidation(bool singleInstance)
        {
            SingleInstance = singleInstance;
        }

        public bool SingleInstance { get; private set; }
    }
}
