// Stands in for the host API's Agilent.SeriesM80XX.Api.Presentation.Shell.IMenuService (not served):
// the shell's menu, where plug-ins add entries that open their views.
namespace Agilent.SeriesM80XX.Api.Presentation.Shell
{
    public interface IMenuService
    {
        void RegisterViewOpenMenu(MenuEntry menuEntry, OpenViewArgs openViewArgs);

        void RegisterViewOpenValidation(string viewModelName, ViewOpenValidation validation);
    }
}
